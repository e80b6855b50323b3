/*
 * Reads Key,Param rows from a text asset into a dictionary and copies recognised keys into
 * GameFixedValue; GOAL_HAMSTER_COUNT is the only key recognised, and it sets IncursionMaxCount.
 */
using System;
using System.Collections.Generic;
using Vallara;
using UnityEngine;

namespace GameSystem
{
	internal class GameData : Singleton<GameData>
	{
		private GameData()
		{
		}

		public void LoadAssetFile(TextAsset i_asset)
		{
			VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
			Dictionary<string, string> dataTable = new Dictionary<string, string>();
			string[] lines = i_asset.text.Split('\n');
			foreach (string line in lines)
			{
				string[] param = line.Split(',');
				if (param.Length < Enum.GetValues(typeof(EFormat)).Length)
				{
					continue;
				}
				// A repeated key makes Dictionary.Add throw; rows with a single field are skipped,
				// and keys SettingData does not know are ignored.
				dataTable.Add(param[(int)EFormat.Key], param[(int)EFormat.Param]);
			}
			SettingData(dataTable);
		}

		private void SettingData(Dictionary<string, string> i_table)
		{
			if (i_table.ContainsKey(GOAL_HAMSTER_COUNT_KEY))
			{
				GameFixedValue.IncursionMaxCount = ulong.Parse(i_table[GOAL_HAMSTER_COUNT_KEY]);
			}
		}

		enum EFormat
		{
			Key,
			Param
		}

		#region Constant

		private const string GOAL_HAMSTER_COUNT_KEY = "GOAL_HAMSTER_COUNT";

		#endregion
	}
}

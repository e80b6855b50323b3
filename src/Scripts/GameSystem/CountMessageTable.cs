/*
 * Holds count thresholds with their messages, loaded from a comma-separated text asset, and
 * returns the message for the highest threshold that does not exceed a given count.
 */
using System;
using System.Collections.Generic;
using Vallara;
using UnityEngine;

namespace GameSystem
{
	internal class CountMessageTable : Singleton<CountMessageTable>
	{
		private enum EFormat
		{
			Count,
			Message,
		}

		private class MessageInfo
		{
			public MessageInfo(ulong i_count, string i_msg)
			{
				Count = i_count;
				Message = i_msg;
			}

			public ulong Count { get; private set; }
			public string Message { get; private set; }
		}

		private List<MessageInfo> m_messageList = new List<MessageInfo>();

		private CountMessageTable()
		{
		}

		/// <summary>
		/// Appends rather than replaces, so loading twice doubles the list; rows with fewer than
		/// two fields are skipped, and a non-numeric count makes ulong.Parse throw.
		/// </summary>
		public void LoadAssetFile(TextAsset i_asset)
		{
			VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");
			string[] lines = i_asset.text.Split('\n');
			foreach (string line in lines)
			{
				string[] param = line.Split(',');
				if (param.Length < Enum.GetValues(typeof(EFormat)).Length)
				{
					continue;
				}
				ulong count = ulong.Parse(param[(int)EFormat.Count]);
				string message = param[(int)EFormat.Message];
				m_messageList.Add(new MessageInfo(count, message));
			}
		}

		public string GetMessage(ulong i_count)
		{
			if (m_messageList.Count == 0)
			{
				return "NullMessage";
			}
			// Rows are read in file order as ascending thresholds. With 0,100,1000, a count of 150
			// stops at 1000 and returns the 100 row. A count above 1000 keeps the last row, and
			// one below 0 returns the first.
			MessageInfo msgInfo = m_messageList[m_messageList.Count - 1];
			for (int i = 0, n = m_messageList.Count; i < n; ++i)
			{
				MessageInfo info = m_messageList[i];
				if (info.Count > i_count)
				{
					msgInfo = (i > 0) ? m_messageList[i - 1] : m_messageList[0];
					break;
				}
			}
			return msgInfo.Message;
		}
	}
}

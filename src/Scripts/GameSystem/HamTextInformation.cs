/*
 * Reads a text asset in which each line lists alternatives separated by '|', and builds a random
 * text by choosing one alternative per line. Load must run first; GetText picks anew on each call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem
{
	internal abstract class HamTextInformationBase
	{
		protected const char PIPELINE = '|';
		
		public abstract void Load(TextAsset i_asset);
		public abstract string GetText();
	}

	internal class DefaultHamTextInformation : HamTextInformationBase
	{
		private List<List<string>> m_textListTable = new List<List<string>>();

		public override void Load(TextAsset i_asset)
		{
			Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			Vallara.VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");

			//Unity_TextAsset上での改行は「LF」
			string rawText = i_asset.text;
			rawText = rawText.Replace("\r\n", "\n");
			rawText = rawText.Replace("\r", "\n");
			string[] lineList = rawText.Split('\n');
			foreach(string line in lineList)
			{
				List<string> singleTextList = new List<string>();

				// Empty pieces and pieces starting with a control character are skipped, and a
				// line left with none adds no entry.
				string[] texts = line.Split(PIPELINE);
				foreach(string text in texts)
				{
					if(string.IsNullOrEmpty(text)) { continue; }
					//制御コードは省く
					if(GameUtility.ConvertStringToUnicode(text)[0] < 0x20) { continue; }

					singleTextList.Add(text);
				}

				if(singleTextList.Count > 0)
				{
					m_textListTable.Add(singleTextList);
				}
			}
		}

		public override string GetText()
		{
			// With nothing loaded a fixed placeholder string is returned.
			if(m_textListTable.Count == 0)
			{
				return "未設定！";
			}

			List<string> textList = new List<string>();
			foreach(List<string> strList in m_textListTable)
			{
				textList.Add(strList[Random.Range(0, strList.Count)]);
			}

			string showText = string.Empty;
			textList.ForEach(delegate(string text){
				// Each piece ends with a space, which CharacterFontTable.ApplyLinefeed treats as a
				// line break.
				showText += text + " ";
			});

			return showText;
		}
	}
}

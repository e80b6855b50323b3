/*
 * Holds the text laid out on the field as one CharacterFontInformation per character and hands out
 * their dots one at a time. SetText breaks the string into lines at spaces and at the field width,
 * builds and centres the characters of up to DefaultTextLineMax lines, mirrors a few of them and
 * picks the normal and mirrored colours. IsHitFont and GetRandomHamFont then return the next dot
 * of a character with its colour, limited to characters near the slowest one so the text fills in
 * evenly; CompletionRate averages progress over all characters.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem
{
	internal class CharacterFontTable : Vallara.Singleton<CharacterFontTable>
	{
		private List<CharacterFontInformation> m_fieldFontList = new List<CharacterFontInformation>();

		private Color m_fontColor;
		private Color m_flipFontColor;

		private CharacterFontTable()
		{
			m_fontColor = Color.black;
			m_flipFontColor = Color.white;
		}

		private List<string> m_textList = new List<string>();
		public string Text
		{
			get
			{
				// Lines are joined with nothing between them, since ApplyLinefeed has already
				// dropped the spaces.
				string showText = string.Empty;
				m_textList.ForEach(delegate(string textLine) {
					showText += textLine;
				});

				return showText;
			}
		}

		public int CountNecessaryForText
		{
			get
			{
				int dotCT = 0;
				foreach(CharacterFontInformation fontInfo in m_fieldFontList)
				{
					dotCT += fontInfo.DotCount;
				}
				return dotCT;
			}
		}
		public bool ValidText
		{
			get { return m_fieldFontList != null && m_fieldFontList.Count > 0; }
		}

		public void ResetText()
		{
			m_fieldFontList.Clear();
			m_textList.Clear();
		}

		public void SetText(string i_text)
		{
			// Order matters: lines must exist before characters are built, and characters before
			// any can be mirrored.
			ResetText();

			m_textList = ApplyLinefeed(i_text);
			SetFieldFonts();
			ApplyTransformationText();

			Color[] hamTextColors = GameFixedValue.HamTextColors;
			if(hamTextColors != null && hamTextColors.Length > 0)
			{
				m_fontColor = hamTextColors[Random.Range(0, hamTextColors.Length)];
			}

			Color[] hamflipTextColors = GameFixedValue.HamFlipTextColors;
			if(hamflipTextColors != null && hamflipTextColors.Length > 0)
			{
				m_flipFontColor = hamflipTextColors[Random.Range(0, hamflipTextColors.Length)];
			}
		}

		public void ResetPosition()
		{
			m_fieldFontList.ForEach(delegate(CharacterFontInformation fontInfo) {
				fontInfo.ResetPosition();
			});
		}

		public bool CanUseText(string i_text)
		{
			int[] unicodeIDList = GameUtility.ConvertStringToUnicode(i_text);
			return CanUseUnicode(unicodeIDList);
		}

		public bool IsCompleteText()
		{
			// Each character's rate is capped at 1, so the average reaches 1 only when every
			// character is finished.
			return CompletionRate() >= 1.0f;
		}

		public float CompletionRate()
		{
			int total = m_fieldFontList.Count;
			if(total == 0)
			{
				return 0.0f;
			}

			float nowRate = 0.0f;
			foreach(CharacterFontInformation fontInfo in m_fieldFontList)
			{
				nowRate += fontInfo.CompletionRate();
			}
			return nowRate > 0.0f ? nowRate / total : 0.0f;
		}

		public HamFontInformation IsHitFont(Vector2 i_pos)
		{
			// Only characters inside the progress window are tested, and the first whose hit
			// circle holds the point wins; null means none qualify or the text is finished.
			List<CharacterFontInformation> fontList = FindCanSetFont();
			foreach(CharacterFontInformation fontInfo in fontList)
			{
				if(fontInfo.IsHit(i_pos))
				{
					// The index is read before advancing, so the caller gets the dot not yet
					// handed out.
					int dotIndex = fontInfo.CurrentDotIndex;
					Color color = fontInfo.HFlip || fontInfo.VFlip ? m_flipFontColor : m_fontColor;
					++(fontInfo.CurrentDotIndex);

					return new HamFontInformation(fontInfo, dotIndex, color);
				}
			}

			return null;
		}

		public HamFontInformation GetRandomHamFont()
		{
			List<CharacterFontInformation> fontList = FindCanSetFont();
			// When every character is finished the window is empty, so all characters are used
			// again and their dot indexes wrap back to earlier dots.
			if(fontList.Count == 0)
			{
				fontList = m_fieldFontList;
			}

			// Checked after the fallback: with no characters at all there is nothing to pick, so
			// null is returned.
			if(ValidText == false)
			{
				Vallara.VallaraDebug.WarningLog("Invalid m_fieldFontList!");
				return null;
			}

			int fontIndex = Random.Range(0, fontList.Count);
			CharacterFontInformation fontInfo = fontList[fontIndex];

			int dotIndex = fontInfo.CurrentDotIndex;

			Color color = fontInfo.HFlip || fontInfo.VFlip ? m_flipFontColor : m_fontColor;
			++(fontInfo.CurrentDotIndex);

			return new HamFontInformation(fontInfo, dotIndex, color);
		}

		private List<string> ApplyLinefeed(string i_text)
		{
			//等価記号で文字数判定
			int[] unicodeList = GameUtility.ConvertStringToUnicode(i_text);
			int startIndex = 0;
			int fontCT = 0;
			float width = 0.0f;
			List<string> result = new List<string>();
			for(int i=0 ; i < unicodeList.Length ; i++)
			{
				int uni = unicodeList[i];
				// Spaces are dropped and always end the pending word as its own line, so "AB CD"
				// gives two lines.
				if(IsSpaceFont(uni))
				{
					if(fontCT > 0)
					{
						result.Add(i_text.Substring(startIndex, fontCT));
					}
					startIndex = i + 1;
					width = 0.0f;
					fontCT = 0;
				}
				else
				{
					DotFontInformation fontInfo = Vallara.Singleton<DotFontTable>.Instance.FindFontInfo(uni);
					Vallara.VallaraDebug.NullAssert(fontInfo, "Invalid unicode! id="+uni);
					
					// Same scaled width as CharacterFontInformation.FontSize.x, so line breaking
					// agrees with the later layout.
					float w = fontInfo.Width * GameFixedValue.DefaultFontHeightScale / fontInfo.Height;
					width += w;

					// The first glyph of a line is never moved down, even if it alone is wider
					// than the field.
					if(fontCT > 0)
					{
						// The gap after a glyph is added only after this check, so the last
						// glyph's gap never counts. With glyphs 3 wide, offset 1 and field 10, the
						// width checked is 7 for the second glyph and 11 for the third, so two
						// glyphs form a line and the third restarts the width at 3.
						if(width > GameFixedValue.FieldSize.x)
						{
							//現在のfontが次の段に行ってしまう
							string line = i_text.Substring(startIndex, fontCT);
							result.Add(line);
							startIndex = i;
							width = w;
							fontCT = 0;
						}
					}
					width += GameFixedValue.TextOffset.x;
					fontCT++;
				}
			}
			//最後の1段
			if(fontCT > 0)
			{
				string line = i_text.Substring(startIndex, fontCT);
				result.Add(line);
			}

			return result;
		}

		private void SetFieldFonts()
		{
			// Lines beyond DefaultTextLineMax get no characters, though they stay in m_textList
			// and in Text.
			int lineCT = Mathf.Min(m_textList.Count, GameFixedValue.DefaultTextLineMax);
			for(int i=0 ; i < lineCT ; i++)
			{
				string line = m_textList[i];
				CreateFieldFonts(line, i, lineCT);
			}

			string str = string.Empty;
			for(int i=0,num=m_textList.Count ; i < num ; i++)
			{
				str += m_textList[i];
				str += " ";
			}
			Vallara.VallaraDebug.Log("Text: "+str);
		}

		private void CreateFieldFonts(string i_text, int i_heightIdx, int i_heightNum)
		{
			//等価記号で文字数判定
			int[] unicodeList = GameUtility.ConvertStringToUnicode(i_text);
			if(unicodeList.Length == 0)
			{
				return ;
			}

			//このメソッドの目的の 中央に配置する
			float totalWidth = 0.0f, maxHeight = 0.0f;
			List<CharacterFontInformation> fontList = new List<CharacterFontInformation>();
			foreach(int unicodeID in unicodeList)
			{
				DotFontInformation dotFontInfo = Vallara.Singleton<DotFontTable>.Instance.FindFontInfo(unicodeID);
				Vallara.VallaraDebug.NullAssert(dotFontInfo, "Not found unicodeID! id="+unicodeID);

				CharacterFontInformation charFontInfo = new CharacterFontInformation(dotFontInfo);
				totalWidth += charFontInfo.FontSize.x;
				if(maxHeight < charFontInfo.FontSize.y)
				{
					maxHeight = charFontInfo.FontSize.y;
				}
				fontList.Add(charFontInfo);
			}

			//ドット間のオフセットもコミしたおおさに・・・
			Vector2 offset = GameFixedValue.TextOffset;
			// Gaps come only between characters, so n characters add n-1 offsets.
			totalWidth += (unicodeList.Length-1) * offset.x;
			//行数も考慮にしたはいち
			float totalHeight = maxHeight * i_heightNum + (i_heightNum-1)*offset.y;
			//フィールドを外れない様に
			float allPosY = Mathf.Min(totalHeight * 0.5f, GameFixedValue.MaxFieldPosition.y);

			Vector2 basePosition = Vector2.zero;
			basePosition.x = -totalWidth * 0.5f;
			// allPosY is the top of the line block, clamped to MaxFieldPosition.y; each line's
			// centre sits half a height below it, moved down one height plus offset.y per line.
			// With 2 lines of height 1 and offset.y 0.2 the block is 2.2 high, the top 1.1 and the
			// centres 0.6 and -0.6; maxHeight is only this line's tallest glyph.
			basePosition.y = allPosY - maxHeight * 0.5f - maxHeight * i_heightIdx;
			basePosition.y -= i_heightIdx * offset.y;

			//中央配置済み
			foreach(CharacterFontInformation characterFontInfo in fontList)
			{
				// BasePosition is each character's centre: two characters 1 wide with offset 0.2
				// start at x = -1.1 and land at -0.6 and 0.6.
				float halfFontWidth = characterFontInfo.FontSize.x * 0.5f;

				basePosition.x += halfFontWidth;

				characterFontInfo.BasePosition = basePosition;

				basePosition.x += halfFontWidth;
				basePosition.x += offset.x;
			}

			fontList.ForEach(delegate(CharacterFontInformation fontInfo) {
				m_fieldFontList.Add(fontInfo);
			});
		}

		private List<CharacterFontInformation> FindCanSetFont()
		{
			List<CharacterFontInformation> result = new List<CharacterFontInformation>();

			//完成しているなら、配置できるフォントはないぜ
			if(IsCompleteText())
			{
				return result;
			}

			//一番遅いフォントを探して
			float minCompRate = 1.0f;
			m_fieldFontList.ForEach(delegate(CharacterFontInformation font){
				float compRate = font.CompletionRate();
				if(minCompRate > compRate)
				{
					minCompRate = compRate;
				}
			});

			//そこから＋0.2しか配置できない
			float maxCompRate = Mathf.Min(minCompRate + 0.2f, 1.0f);
			// Eligible are unfinished characters whose rate lies from the minimum up to 0.2 above
			// it; with a minimum of 0.1 only characters up to 0.3 qualify, so faster ones wait.
			result = m_fieldFontList.FindAll(delegate(CharacterFontInformation font){
				float compRate = font.CompletionRate();
				return compRate < 1.0f && compRate >= minCompRate && compRate <= maxCompRate;
			});
			return result;
		}

		//フォントの上下左右反転
		private void ApplyTransformationText()
		{
			if(m_fieldFontList.Count == 0)
			{
				return ;
			}

			List<CharacterFontInformation> hFlipFontList = m_fieldFontList.FindAll(delegate(CharacterFontInformation font){
				return CanHFlipFont(font.UnicodeID);
			});

			if(hFlipFontList.Count == 0)
			{
				return ;
			}

			// About 30% of the flippable characters, at least 1, is the upper limit: 10 candidates
			// give a limit of 3 and between 1 and 3 picks.
			int flipNumHalf = Mathf.Max((int)(hFlipFontList.Count * 0.3f), 1);
			int flipNum = Mathf.Min(Random.Range(1, flipNumHalf+1), hFlipFontList.Count);
			for(int i=0 ; i < flipNum ; i++)
			{
				// Picks may repeat, so fewer distinct characters can end up mirrored than flipNum;
				// only HFlip is set here.
				int index = Random.Range(0, hFlipFontList.Count);
				hFlipFontList[index].HFlip = true;
			}
		}

		private bool CanUseUnicode(int[] i_unicodeList)
		{
			Vallara.VallaraDebug.NullAssert(i_unicodeList, "Not set i_unicodeList!");

			foreach(int unicode in i_unicodeList)
			{
				if(IsSpaceFont(unicode)) { continue; }
				if(!Vallara.Singleton<DotFontTable>.Instance.IsFontInfo(unicode))
				{
					Vallara.VallaraDebug.WarningLog("Disable Unicode : "+unicode.ToString("X"));
					return false;
				}
			}

			return true;
		}

		private bool IsSpaceFont(int i_unicodeID)
		{
			// ASCII space and the ideographic space U+3000.
			return i_unicodeID == 0x0020 || i_unicodeID == 0x3000;
		}
		private bool CanHFlipFont(int i_unicodeID)
		{
			// Accepted are ASCII digits and letters, hiragana, katakana, and full-width digits and
			// letters; anything else is never mirrored.
			if(i_unicodeID >= 0x0030 && i_unicodeID <= 0x0039)
			{
				return true;
			}
			if((i_unicodeID >= 0x0041 && i_unicodeID <= 0x005A)
			|| (i_unicodeID >= 0x0061 && i_unicodeID <= 0x007A))
			{
				return true;
			}
			if(i_unicodeID >= 0x3041 && i_unicodeID <= 0x3096)
			{
				return true;
			}
			if(i_unicodeID >= 0x30A1 && i_unicodeID <= 0x30F6)
			{
				return true;
			}

			if(i_unicodeID >= 0xFF10 && i_unicodeID <= 0xFF19)
			{
				return true;
			}
			if((i_unicodeID >= 0xFF21 && i_unicodeID <= 0xFF3A)
			|| (i_unicodeID >= 0xFF41 && i_unicodeID <= 0xFF5A))
			{
				return true;
			}
			return false;
		}
	}
}

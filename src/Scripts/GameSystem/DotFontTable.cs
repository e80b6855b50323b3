/*
 * Loads dot glyphs from a binary TextAsset into a table keyed by code point and answers lookups
 * from it. AddFontInfo is an iterator: nothing is read until it is enumerated, and it yields after
 * every ONE_READCOUNT glyphs so loading can be spread across frames, for example by a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameSystem
{
	/// <summary>
	/// ドットフォント情報
	/// </summary>
	internal class DotFontTable : Vallara.Singleton<DotFontTable>
	{
		private const int ONE_READCOUNT = 200;

		private Dictionary<int, DotFontInformation> m_table = new Dictionary<int, DotFontInformation>();


		public DotFontTable()
		{}

		public IEnumerable AddFontInfo(TextAsset i_asset)
		{
			Vallara.VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
			Vallara.BytesDataConverter byteConverter = new Vallara.BytesDataConverter(i_asset.bytes);

			// Layout read here: a compression flag byte and a glyph count, then per glyph its code
			// point, width, height and bitmap.
			byte compressionFlag = byteConverter.GetByte();
			int fontCount = byteConverter.GetInt();

			for(int i=0 ; i < fontCount ; i++)
			{
				int unicodeID = byteConverter.GetInt();
				int width = byteConverter.GetInt();
				int height = byteConverter.GetInt();

				List<Vector2> positions = new List<Vector2>();

				byte[,] dotDataList = new byte[width, height];

				#region フォントデータの取得
				if(compressionFlag != 0)
				{
					for(int y=0 ; y < height ; y++)
					{
						// A compressed row is one uint read from its most significant bit, so only
						// the first 32 columns can be set.
						uint compressionData = byteConverter.GetUInt();
						for(int x=0 ; x < width ; x++)
						{
							uint bit = (compressionData & 0x80000000) >> 31;
							dotDataList[x, y] = (byte)bit;
							compressionData <<= 1;
						}
					}
				}
				else
				{
					for(int y=0 ; y < height ; y++)
					{
						for(int x=0 ; x < width ; x++)
						{
							dotDataList[x, y] = byteConverter.GetByte();
						}
					}
				}
				#endregion //フォントデータの取得

				#region Positions作成

				for(int y=0 ; y < height ; y++)
				{
					for(int x=0 ; x < width ; x++)
					{
						if(dotDataList[x, y] != 0)
						{
							float posX = x - width/2;
							// Row 0 of the bitmap is the top, so y is flipped: with height 16 row
							// 0 gives 7 and row 15 gives -8; both axes are shifted by half the
							// grid using integer division.
							float posY = (height - (y+1)) - height/2;
							positions.Add(new Vector2(posX, posY));
						}
					}
				}

				#endregion //Positions作成

				DotFontInformation fontInfo = new DotFontInformation(unicodeID, width, height, positions.ToArray());

				Vallara.VallaraDebug.Assert(!IsFontInfo(fontInfo.UnicodeID), "Already dotFont! UnicodeID="+fontInfo.UnicodeID);

				// Dictionary.Add throws if the code point is already present.
				m_table.Add(fontInfo.UnicodeID, fontInfo);

				if((i+1) % ONE_READCOUNT == 0)
				{
					yield return null;
				}
			}
		}

		public bool IsFontInfo(int i_unicodeID)
		{
			return m_table.ContainsKey(i_unicodeID);
		}
		public DotFontInformation FindFontInfo(int i_unicodeID)
		{
			if(IsFontInfo(i_unicodeID))
			{
				return m_table[i_unicodeID];
			}
			return null;
		}
	}
}

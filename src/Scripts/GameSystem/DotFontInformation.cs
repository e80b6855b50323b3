/*
 * Stores one glyph's dot positions and sizes; on construction it measures the real horizontal
 * extent of the dots as Width and, when that is narrower than the grid width BaseWidth, shifts
 * every dot so the extent is centred on x = 0.
 */
using UnityEngine;

namespace GameSystem
{
	public class DotFontInformation
	{
		public DotFontInformation(int i_unicode, int i_width, int i_height, Vector2[] i_positions)
		{
			UnicodeID = i_unicode;
			Vallara.VallaraDebug.Assert(i_width > 0, "Invalid baseWidth! unicode="+UnicodeID.ToString("X4"));
			BaseWidth = i_width;
			Vallara.VallaraDebug.Assert(i_height > 0, "Invalid height! unicode="+UnicodeID.ToString("X4"));
			Height = i_height;
			Vallara.VallaraDebug.NullAssert(i_positions, "Not set i_positions! unicode="+UnicodeID.ToString("X4"));
			Vallara.VallaraDebug.Assert(i_positions.Length > 0, "Invalid i_positions! unicode="+UnicodeID.ToString("X4"));
			Positions = i_positions;

			Apply();
		}

		public int UnicodeID { get; private set; }
		public int Width { get; private set; }
		public int Height { get; private set; }
		public Vector2[] Positions { get; private set; }
		public int BaseWidth { get; private set; }

		private void Apply()
		{
			Vallara.VallaraDebug.NullAssert(Positions, "Not set Positions!");
			//とりあえず、横方向の最大値を算出して
			int min = int.MaxValue, max = int.MinValue;
			foreach(Vector2 pos in Positions)
			{
				min = Mathf.Min((int)pos.x, min);
				max = Mathf.Max((int)pos.x, max);
			}
			// Width counts columns from the leftmost to the rightmost dot inclusive.
			Width = max - min + 1;
			Vallara.VallaraDebug.Assert(Width > 0, "Invalid width! unicode="+UnicodeID.ToString("X4"));
			Vallara.VallaraDebug.Assert(Width <= BaseWidth, "Invalid width! unicode="+UnicodeID.ToString("X4")+" Size: "+Width+" Base: "+BaseWidth);

			//中央補正
			if(Width == BaseWidth)
			{
				return ;
			}

			// The shift edits the caller's array in place and leaves y unchanged; dots spanning x
			// -3 to 1 give Width 5 and centre -1, so all move right by 1 to span -2 to 2.
			float center = (max + min) / 2.0f;
			float addValue = -center;
			for(int i=0,num=Positions.Length ; i < num ; i++)
			{
				Positions[i].x += addValue;
			}
		}
	}
}

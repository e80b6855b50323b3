/*
 * Tracks one character placed on the field: it scales a glyph's dots so every character has the
 * same height, keeps a shuffled order for handing out those dots, and turns a dot index into a
 * field position using BasePosition and the flip flags. CharacterFontTable creates one per
 * character, sets BasePosition and advances CurrentDotIndex for each dot it hands out, which
 * drives CompletionRate.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameSystem
{
	public class CharacterFontInformation 
	{
		private DotFontInformation m_dotFontInfo;
		private float m_fontScale;
		private int m_currentPositionIndex;
		private List<int> m_positionIndexes = new List<int>();

		public CharacterFontInformation(DotFontInformation i_dotFontInfo)
		{
			Vallara.VallaraDebug.NullAssert(i_dotFontInfo, "Not set i_dotFontInfo!");

			m_dotFontInfo = i_dotFontInfo;

			BasePosition = Vector2.zero;
			// Dividing by the glyph's dot height gives every character the height
			// DefaultFontHeightScale; a glyph 12 dots wide and 16 high gets FontSize (0.75, 1)
			// times that constant.
			m_fontScale = GameFixedValue.DefaultFontHeightScale / i_dotFontInfo.Height;
			FontSize = new Vector2(m_dotFontInfo.Width * m_fontScale, m_dotFontInfo.Height * m_fontScale);
			HFlip = false;
			VFlip = false;

			ResetPosition();
		}

		public Vector2 BasePosition { get; set; }

		public Vector2 FontSize { get; private set; }
		public int UnicodeID
		{
			get { return m_dotFontInfo != null ? m_dotFontInfo.UnicodeID : 0; }
		}
		public int DotCount
		{
			get { return m_dotFontInfo.Positions.Length; }
		}
		public bool HFlip { get; set; }
		public bool VFlip { get; set; }
		public int CurrentDotIndex
		{
			// The raw counter keeps growing past the dot count while reads wrap modulo the count:
			// with 5 dots and counter 4, ++ adds 5-4=1, so the counter becomes 5, this reads 0 and
			// CompletionRate reports 1.
			get { return m_currentPositionIndex % m_positionIndexes.Count; }
			set { m_currentPositionIndex += value - CurrentDotIndex; }
		}

		public void ResetPosition()
		{
			//構成するドットの位置を、順番に指定する
			//このとき、1回目は毎回一緒なのは良くない
			m_currentPositionIndex = 0;
			// The shuffled order is built only once; later resets just rewind the counter and
			// reuse the same order.
			if(m_positionIndexes.Count == 0)
			{
				for(int i=0,length=m_dotFontInfo.Positions.Length ; i < length ; i++)
				{
					m_positionIndexes.Add(i);
				}

				ShufflePositionIndex();
			}
		}

		public Vector2 GetDotPosition(int i_index)
		{
			Vallara.VallaraDebug.Assert(i_index < m_dotFontInfo.Positions.Length, "Invalid Index! idx="+i_index);

			Vector2 pos = m_dotFontInfo.Positions[m_positionIndexes[i_index]];
			pos.x *= m_fontScale;
			pos.y *= m_fontScale;

			if(HFlip)
			{
				pos.x = -pos.x;
			}
			if(VFlip)
			{
				pos.y = -pos.y;
			}

			return pos + BasePosition;
		}

		public float CompletionRate()
		{
			if(m_positionIndexes.Count <= m_currentPositionIndex)
			{
				return 1.0f;
			}
			float totalDot = m_dotFontInfo.Positions.Length;
			float currentIdx = m_currentPositionIndex;
			return currentIdx / totalDot;
		}

		public bool IsHit(Vector2 i_pos)
		{
			Vector2 diff = i_pos - BasePosition;

			// A hit is any point inside the circle whose radius is half the larger side, so
			// FontSize (0.8, 1.0) gives radius 0.5.
			float baseSize = FontSize.x > FontSize.y ? FontSize.x : FontSize.y;
			float judgeDist = baseSize * 0.5f;

			return judgeDist * judgeDist >= diff.sqrMagnitude;
		}

		private void ShufflePositionIndex()
		{
			if(m_positionIndexes == null)
			{
				return;
			}
			for(int i=m_positionIndexes.Count - 1 ; i > 0 ; i--)
			{
				int swapIdx = Random.Range(0, i);

				int back = m_positionIndexes[swapIdx];
				m_positionIndexes[swapIdx] = m_positionIndexes[i];
				m_positionIndexes[i] = back;
			}
		}
	}
}

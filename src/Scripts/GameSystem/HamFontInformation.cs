/*
 * Immutable result of handing out one dot: the character, the dot index in its shuffled order, and
 * the colour to draw it with.
 */
using UnityEngine;

namespace GameSystem
{
	internal class HamFontInformation
	{
		public HamFontInformation(CharacterFontInformation i_fontInfo, int i_dotIndex, Color i_color)
		{
			FontInfo = i_fontInfo;
			DotIndex = i_dotIndex;
			Color = i_color;
		}
		public CharacterFontInformation FontInfo { get; private set; }
		public int DotIndex { get; private set; }
		public Color Color { get; private set; }
	}
}

/*
 * Static settings shared across the game and read directly by any caller; GameData assigns
 * IncursionMaxCount, and every other value keeps its default until someone assigns it.
 */
using UnityEngine;

namespace GameSystem
{
	class GameFixedValue
	{
		public static Vector2 MinFieldPosition { get; set; }
		public static Vector2 MaxFieldPosition { get; set; }
		/// <summary>
		/// Derived on each read rather than stored: min (-5,-3) and max (5,3) give (10,6).
		/// </summary>
		public static Vector2 FieldSize
		{
			get
			{
				return GameFixedValue.MaxFieldPosition - GameFixedValue.MinFieldPosition;
			}
		}
		public static Vector2 GrowFieldSize { get; set; }
		public static Vector2 TextOffset { get; set; }
		public static float DefaultFontHeightScale { get; set; }
		public static int DefaultTextLineMax { get; set; }
		public static float ShowWebButtonPercent { get; set; }
		public static WebsiteInfo[] WebsiteList { get; set; }
		public static ulong IncursionMaxCount { get; set; }
		public static Color[] HamTextColors { get; set; }
		public static Color[] HamFlipTextColors { get; set; }
		public static bool HighSpeedMode { get; set; }
		public static string HomepageURL { get; set; }
		public static string SupportURL { get; set; }
		public static bool UnlockMandragoraMode { get; set; }
		public static int UnlockMandragoraLevel { get; set; }
		public static bool ShowFlurryLog { get; set; }
		public static bool DebugInvincibleUFOMode { get; set; }
	}
}

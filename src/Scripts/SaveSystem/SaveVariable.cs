/*
 * A singleton that holds the game's saved values: hamster counts, the farm grid, harvest records
 * per mandragora, norm and reward flags, event flags, play records and minigame scores. The
 * private constructor adds one entry per enum value to the norm, search-count, hi-score and
 * play-count dictionaries, so callers can index them by any enum member without a missing-key
 * check. CropInformation packs its count and its NEW flag into one int for storage, and its Count
 * setter raises the flag on the first harvest.
 */
using System;
using System.Collections.Generic;
using Vallara;
using Norm;
using GameSystem;
using GameSystem.Minigame;
using Mandragora;

namespace SaveSystem
{
	/// <summary>
	/// セーブする値の置き場 (SaveManager が PlayerPrefs と読み書きする)
	/// </summary>
	internal class SaveVariable : Singleton<SaveVariable>
	{
		// ---------------------------------------------------------
		// カスタム定義
		/// <summary>
		/// マンドラゴラ毎の収穫情報
		/// </summary>
		public class CropInformation
		{
			/// <summary>
			/// The sign bit of an int: SaveData stores the NEW flag here and the count in the other
			/// 31 bits; unchecked is needed because 0x80000000 is a uint literal above
			/// int.MaxValue.
			/// </summary>
			private const int NEW_FLAG_BIT = unchecked((int)0x80000000);

			private int m_count;

			/// <summary>
			/// 収穫回数 (初めて収穫したら図鑑のNEWを付ける)
			/// </summary>
			public int Count
			{
				get { return m_count; }
				set
				{
					// Only the step from 0 to a positive value raises the flag; later increments,
					// or setting the count back to 0, leave NewFlag as it is.
					if( m_count == 0 && value > 0 )
					{
						NewFlag = true;
					}
					m_count = value;
				}
			}

			/// <summary>
			/// 図鑑でまだ見ていないか
			/// </summary>
			public bool NewFlag { get; set; }

			/// <summary>
			/// 保存値 (最上位ビットがNEW、残りが収穫回数)
			/// </summary>
			public int SaveData
			{
				// Example: a count of 5 with NewFlag set gives 0x80000005, a negative int; the
				// count's own top bit is masked off, so it never collides with the flag.
				get { return ( m_count & ~NEW_FLAG_BIT ) | ( NewFlag ? NEW_FLAG_BIT : 0 ); }
				set
				{
					// Loading writes the field directly rather than going through Count, so a
					// loaded count does not raise NewFlag again; e.g. 0x80000003 gives count 3
					// with NewFlag true, and 3 gives count 3 with NewFlag false.
					m_count = value & ~NEW_FLAG_BIT;
					NewFlag = ( value & NEW_FLAG_BIT ) != 0;
				}
			}

			public override string ToString()
			{
				return Count + ( NewFlag ? " new" : string.Empty );
			}
		}

		/// <summary>
		/// ノルマ種類毎のフラグ (ビット位置がノルマ番号)
		/// </summary>
		public class NormSaveData
		{
			public int ShowFlags { get; set; }
			public int NewFlags { get; set; }
			public int CompleteFlags { get; set; }
		}

		private SaveVariable()
		{
			// If two members of one of these enums share a value, Enum.GetValues lists that value
			// twice and Dictionary.Add throws ArgumentException.
			foreach( ENormCategory type in Enum.GetValues(typeof(ENormCategory)) )
			{
				NormFlagsList.Add(type, new NormSaveData());
			}
			foreach( TextTable.ETextType type in Enum.GetValues(typeof(TextTable.ETextType)) )
			{
				HamSearchCountList.Add(type, 0);
			}
			foreach( EMinigameType type in Enum.GetValues(typeof(EMinigameType)) )
			{
				// Each hi-score list starts as DEFAULT_DATASIZE zeros, so a slot can be read
				// before any score has been stored in it.
				MinigameHiScoreList.Add(type, new List<int>(new int[MinigameStorage.DEFAULT_DATASIZE]));
				MinigamePlayCountList.Add(type, 0);
			}
		}

		public string SaveVersionString { get; set; }

		// Hamster
		public ulong HamsterCount { get; set; }
		public ulong AddHamsterCount { get; set; }
		public ulong BombHamsterCount { get; set; }
		public int PlayerKilledHamsterCount { get; set; }
		public int DeadSearchHamsterCount { get; set; }

		// Farm
		public int FarmPointHeightSize { get; set; }
		public int FarmPointWidthSize { get; set; }
		public GrowPointInformation[] GrowPoints { get; set; }

		// Crop
		public Dictionary<int, CropInformation> CropMandragoraList { get; private set; } = new Dictionary<int, CropInformation>();
		public Dictionary<int, int> CropMandragoraStorage { get; private set; } = new Dictionary<int, int>();
		/// <summary> Ver1.0 のセーブデータにあった収穫済みハムスター数 </summary>
		public ulong m_cropMandragoraAddHamsterCount_Ver1_0;

		// Norm, Reward
		public Dictionary<ENormCategory, NormSaveData> NormFlagsList { get; private set; } = new Dictionary<ENormCategory, NormSaveData>();
		public List<int> RewardUnlockFlagsList { get; private set; } = new List<int>();

		public Dictionary<TextTable.ETextType, int> HamSearchCountList { get; private set; } = new Dictionary<TextTable.ETextType, int>();

		public Tutorial.ETutorialStep TutorialStep { get; set; }

		// Event
		public int[] SaveEventFlagsList { get; set; } = new int[0];

		// 記録
		public ulong PlayTime { get; set; }
		public ulong EnterCount { get; set; }
		public DateTime InstallDate { get; set; }
		public DateTime LastPlayDate { get; set; }
		public ulong ViralityActionCount { get; set; }
		public DateTime LastViralityDate { get; set; }
		public float NoahRewardPoint { get; set; }

		// Minigame
		public Dictionary<EMinigameType, List<int>> MinigameHiScoreList { get; private set; } = new Dictionary<EMinigameType, List<int>>();
		public Dictionary<EMinigameType, int> MinigamePlayCountList { get; private set; } = new Dictionary<EMinigameType, int>();
		public ulong MinigameBetCount { get; set; }

		/// <summary>
		/// 全マンドラゴラの収穫回数
		/// </summary>
		public ulong GetCropCount()
		{
			ulong count = 0;
			foreach( KeyValuePair<int, CropInformation> pair in CropMandragoraList )
			{
				// Each int count is added as ulong, so the sum can go beyond the int range.
				count += (ulong)pair.Value.Count;
			}
			return count;
		}

		/// <summary>
		/// イベント表示済みフラグを立てる
		/// </summary>
		public void AddSaveEventFlags(int i_index, int i_flags)
		{
			// The array starts empty and ClearSaveEventFlagsList empties it again, so it must be
			// assigned an array long enough for the index before this is called; otherwise the
			// array access itself throws IndexOutOfRangeException.
			VallaraDebug.Assert(i_index >= 0 && i_index < SaveEventFlagsList.Length, "Invalid event flag index! index=" + i_index);
			// OR keeps the bits already set: flags 0b0101 with i_flags 0b0010 become 0b0111.
			SaveEventFlagsList[i_index] |= i_flags;
		}

		public void ClearSaveEventFlagsList()
		{
			// Replaces the array with an empty one instead of zeroing it, so every index is out of
			// range until SaveEventFlagsList is assigned again.
			SaveEventFlagsList = new int[0];
		}
	}
}

/*
 * Builds one mandragora's data from a single table row, which is a list of strings indexed by
 * EFormat. The constructor sizes the odds grid, then Format parses every column into properties,
 * seed-level bitmasks, optional month and day lists, and a weekday-by-time-zone odds grid. At run
 * time, AddCount draws a value in the row's min–max range, and Odds returns the grid value for the
 * current weekday and time zone once the month and day filters pass. CanPlant tests the seed
 * bitmasks. The remaining methods build sprite names from the Sprite prefix and load atlases
 * through ResourceCache to set up UI sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using Vallara;
using GameSystem;

namespace Mandragora
{
	/// <summary>
	/// マンドラゴラ情報.
	/// </summary>
	public class MandragoraInformation
	{
		/// <summary>
		/// 基底となる文字列フォーマット.
		/// </summary>
		public enum EFormat
		{
			/// <summary>
			/// Each value is the column index Format reads, so inserting or reordering a value
			/// shifts every later column. The odds loop also needs Sun_Mon through Sat_Mid to stay
			/// contiguous, grouped by day.
			/// </summary>
			ID,
			Name,
			Atlas,
			Sprite,
			Rare,
			AddCountMin,
			AddCountMax,
			HiSpeedSeed_Lv1,
			HiSpeedSeed_Lv2,
			HiSpeedSeed_Lv3,
			HiSpeedSeed_Lv4,
			NormalSeed_Lv1,
			NormalSeed_Lv2,
			NormalSeed_Lv3,
			NormalSeed_Lv4,
			HeavySeed_Lv1,
			HeavySeed_Lv2,
			HeavySeed_Lv3,
			HeavySeed_Lv4,
			IdleAnimeSpeed,
			IdleAnimeScale,
			EnableUniteEffect,
			UniteHintAtlas,
			UniteHintFile,
			UniteHintDirtyAtlas,
			UniteHintDirtyFile,
			SEPitch,
			Generation,
			UnlockGeneration,
			DesignatedMonth,
			DesignatedDay,
			Sun_Mon,
			Sun_Day,
			Sun_Nig,
			Sun_Mid,
			Mon_Mon,
			Mon_Day,
			Mon_Nig,
			Mon_Mid,
			Tue_Mon,
			Tue_Day,
			Tue_Nig,
			Tue_Mid,
			Web_Mon,
			Web_Day,
			Web_Nig,
			Web_Mid,
			Thu_Mon,
			Thu_Day,
			Thu_Nig,
			Thu_Mid,
			Fri_Mon,
			Fri_Day,
			Fri_Nig,
			Fri_Mid,
			Sat_Mon,
			Sat_Day,
			Sat_Nig,
			Sat_Mid,
			Description,
			HintMessage,
		}

		/// <summary>
		/// Suffixes appended to Sprite by the sprite-name properties below.
		/// </summary>
		private const string GROW_SPRITE = "_grow_00";
		private const string RUN_SPRITE = "_run_";
		private const string IDLE_SPRITE = "_run_00";
		private const string EAT_SPRITE = "_eat_";
		private const string ATLAS_PATH =				"Atlas/Mandragora/";
		private const string UNITE_HINT_ATLAS_PATH =	"Atlas/PictureBook/Report/";
		private const string UNITE_HINTDIRTY_ATLAS_PATH=	"Atlas/PictureBook/Report/";

		/// <summary>
		/// Read from the AddCountMin and AddCountMax columns; AddCount uses the pair as an
		/// inclusive range.
		/// </summary>
		private ulong m_addCountMin = 0;
		/// <summary>
		/// Rows are DayOfWeek values with Sunday first, and columns are TextTable time zones.
		/// </summary>
		private float[,] m_oddsList;
		/// <summary>
		/// A null list means no month restriction; the same applies to m_adventDays for days.
		/// </summary>
		private int[] m_adventMonths;
		private int[] m_adventDays;

		private string m_atlasName				= string.Empty;
		private string m_uniteHintAtlasName		= string.Empty;
		private string m_uniteHintFile			= string.Empty;
		private string m_uniteHintDirtyAtlasName= string.Empty;
		private string m_uniteHintDirtyFile		= string.Empty;

		/// <summary>
		/// ID
		/// </summary>
		public int ID{ private set; get; }
		/// <summary>
		/// 名前
		/// </summary>
		public string Name{ private set; get; }
		/// <summary>
		/// アトラスのパス.(Resourceファイル)
		/// </summary>
		public string AtlasPath{ get{ return ATLAS_PATH + m_atlasName; } }
		/// <summary>
		/// 種スプライト名.(アトラスファイルから取得する時に使用.)
		/// </summary>
		public string Sprite{ private set; get; }
		/// <summary>
		/// レア度.
		/// </summary>
		public int Rare{ private set; get; }
		/// <summary>
		/// 最大加算数値.
		/// </summary>
		private ulong m_addCountMax = 1;
		/// <summary>
		/// 高速のタネ可否.
		/// </summary>
		public int HiSpeedSeed{ private set; get; }
		/// <summary>
		/// 種類1のタネ可否.
		/// </summary>
		public int NormalSeed{ private set; get; }
		/// <summary>
		/// 種類2のタネ可否.
		/// </summary>
		public int HeavySeed{ private set; get; }
		/// <summary>
		/// Idle遷移時のアニメーションスピード.
		/// </summary>
		public float IdleAnimeSpeed{ private set; get; }
		/// <summary>
		/// Idle遷移時のアニメーションサイズ.
		/// </summary>
		public float IdleAnimeScale{ private set; get; }
		/// <summary>
		/// 子供が生まれる際のSEのPitch値.
		/// </summary>
		public float SEPitch{ private set; get; }
		/// <summary>
		/// 何世代目か
		/// </summary>
		public int Generation{ private set; get; }
		/// <summary>
		/// 〇世代目突破ボーナスで解放するために必要な世代数
		/// </summary>
		public int UnlockGeneration{ private set; get; }
		/// <summary>
		/// ユニットが出現したときのエフェクトを出すかどうか
		/// </summary>
		public bool EnableUnitEffect{private set; get; }
		/// <summary>
		/// ユニット存在するか?.
		/// </summary>
		public bool ExistUnitHint{ get{ return m_uniteHintFile != string.Empty;} }
		/// <summary>
		/// マンドラゴラ説明.
		/// </summary>
		public string Description{ private set; get; }
		/// <summary>
		/// ヒントメッセージ.
		/// </summary>
		public string HintMessage{ private set; get; }

		/// 成長中の文字列.
		public string GrowSprite{ get{ return Sprite + GROW_SPRITE; } }

		/// <summary>
		/// 移動スプライト名.
		/// </summary>
		public string MoveSprite{ get{ return Sprite + RUN_SPRITE; } }
		/// <summary>
		/// 停止スプライト名.
		/// </summary>
		public string IdleSprite{ get{ return Sprite + IDLE_SPRITE; } }
		/// <summary>
		/// Sprite followed by the eat suffix.
		/// </summary>
		public string EatSprite{ get{ return Sprite + EAT_SPRITE; } }

		public ulong AddCount
		{
			get
			{
				ulong ans = m_addCountMax;
				// The random path is taken only when min < max and both fit in an int, because the
				// integer Random.Range takes int arguments. Otherwise the max is returned as is;
				// for example, min 10 and max 10 give 10.
				if( m_addCountMin < m_addCountMax
						&& m_addCountMin <= int.MaxValue
						&& m_addCountMax < int.MaxValue )
				{	// 乱数を使用する場合,Unityの乱数上int.maxまでしか使えない.
					// The integer Random.Range excludes its upper bound, hence the + 1; for
					// example, min 3 and max 5 yield 3, 4 or 5.
					ans = (ulong)Random.Range(
								(int)m_addCountMin,
								(int)m_addCountMax + 1);
				}
				if( GameFixedValue.HighSpeedMode )
				{
					// High speed mode scales every draw; for example, 4 becomes 40000.
					ans *= 10000;
				}
				return ans;
			}
		}

		public float Odds
		{
			get
			{
				VallaraDebug.NullAssert(m_oddsList, "Not set m_oddsList!");
				// Uses the device's local time.
				System.DateTime date = System.DateTime.Now;
				// 指定月以外
				if( CanAdventMonth(date.Month) == false )
					return 0;
				// 指定日以外
				if( CanAdventDay(date.Day) == false )
					return 0;

				// DayOfWeek numbers Sunday as 0, which matches row 0, filled from the Sun_
				// columns.
				var dayOfWeek	= (int)date.DayOfWeek;
				var timeZone	= (int)Singleton<TextTable>.Instance.GetCurrentTimeZone();
				return m_oddsList[dayOfWeek, timeZone];
			}
		}

		/// <summary>
		/// タネを育てられるか?.
		/// </summary>
		public bool CanPlant( ESeedType i_seed, int i_level )
		{
			// Negative levels are rejected before being used as a shift amount.
			if( i_level < 0 )
				return false;
			// UnlockGeneration 0 means there is no generation requirement.
			if( UnlockGeneration != 0 && ! Singleton<MandragoraTable>.Instance.IsUnlockGeneration(UnlockGeneration) )
				return false;
			int t = i_seed == ESeedType.HiSpeed	? HiSpeedSeed :
					i_seed == ESeedType.Normal		? NormalSeed : HeavySeed;
			// The level is a zero-based bit index, so level 0 tests the Lv1 bit; for example, mask
			// 5 (Lv1 and Lv3 filled) allows levels 0 and 2.
			return ( t & (1<<i_level) ) != 0;
		}

		/// <summary>
		/// スプライトを現在のものに変更する.
		/// </summary>
		public void ChangeAtlas( UISprite i_sprite )
		{
			VallaraDebug.NullAssert(i_sprite, "Not set i_sprite!");

			GameObject resource = Singleton<ResourceCache>.Instance.LoadResource(AtlasPath) as GameObject;
			VallaraDebug.NullAssert(resource, "Not found atlas! path=" + AtlasPath);
			i_sprite.atlas = resource.GetComponent<UIAtlas>();
		}

		/// <summary>
		/// 待機スプライトの適用.
		/// </summary>
		public void ApplyIdleSprite( UISprite o_sprite )
		{
			VallaraDebug.NullAssert(o_sprite, "Not set o_sprite!");

			// The atlas is set first, then the idle sprite name within it.
			ChangeAtlas(o_sprite);
			o_sprite.spriteName = IdleSprite;
		}

		/// <summary>
		/// 移動アニメーションの適用.
		/// </summary>
		public void ApplyMoveAnimation( UISpriteAnimation io_animation )
		{
			VallaraDebug.NullAssert(io_animation);
			io_animation.namePrefix = MoveSprite;
			// The move animation always loops.
			io_animation.loop = true;
		}

		/// <summary>
		/// 図鑑スプライトの適用.
		/// </summary>
		public void ApplyHintReport( UISprite o_sprite )
		{
			// Without a hint file, the sprite is left untouched.
			if( ExistUnitHint == false )
				return ;

			VallaraDebug.NullAssert(o_sprite, "Not set o_sprite!");

			string path = UNITE_HINT_ATLAS_PATH + m_uniteHintAtlasName;
			GameObject resource = Singleton<ResourceCache>.Instance.LoadResource(path) as GameObject;
			VallaraDebug.NullAssert(resource, "Not found atlas! path=" + AtlasPath);
			o_sprite.atlas = resource.GetComponent<UIAtlas>();
			o_sprite.spriteName = m_uniteHintFile;
		}

		/// <summary>
		/// 図鑑スプライトの適用.
		/// </summary>
		public void ApplyHintDirty( UISprite o_sprite )
		{
			// Returns early on the same condition as ApplyHintReport, so the dirty hint is applied
			// only when the hint file is set.
			if( ExistUnitHint == false )
				return ;

			VallaraDebug.NullAssert(o_sprite, "Not set o_sprite!");

			string path = UNITE_HINTDIRTY_ATLAS_PATH + m_uniteHintDirtyAtlasName;
			GameObject resource = Singleton<ResourceCache>.Instance.LoadResource(path) as GameObject;
			VallaraDebug.NullAssert(resource, "Not found atlas! path=" + AtlasPath);
			o_sprite.atlas = resource.GetComponent<UIAtlas>();
			o_sprite.spriteName = m_uniteHintDirtyFile;
		}

		/// <summary>
		/// 一番生育がはやいタネを取得.
		/// </summary>
		public ESeedType GetCanEasySeed()
		{
			// The first nonzero mask wins, in the order hi-speed then normal; Heavy is the
			// fallback even when its mask is also 0.
			return	(HiSpeedSeed != 0) ? ESeedType.HiSpeed : 
					(NormalSeed != 0) ? ESeedType.Normal : ESeedType.Heavy;
		}

		/// <summary>
		/// 待機アニメーションのサイズの計算.
		/// </summary>
		public Vector3 GetIdleAnimationScale( UISprite i_sprite )
		{
			VallaraDebug.NullAssert(i_sprite, "Not set i_sprite!");
			// localScale is a Vector3 struct, so only this copy's y is multiplied by
			// IdleAnimeScale and the sprite's transform is unchanged.
			Vector3 ans = i_sprite.transform.localScale;
			ans.y *= IdleAnimeScale;
			return ans;
		}

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		/// <param name="i_formatData">Format data.</param>
		public MandragoraInformation( List<string> i_formatData )
		{
			int dayNum				= System.Enum.GetValues(typeof(System.DayOfWeek)).Length;
			int timeZoneNum			= System.Enum.GetValues(typeof(TextTable.ETimeZone)).Length;
			// Allocated before Format because Format writes into it; DayOfWeek has seven values.
			m_oddsList				= new float[dayNum, timeZoneNum];
			Format(i_formatData);
		}

		/// <summary>
		/// マンドラゴラ情報の適用.
		/// </summary>
		private void Format( List<string> i_formatData )
		{
			ID = int.Parse(i_formatData[(int)EFormat.ID]);
			Name = i_formatData[(int)EFormat.Name];
			m_atlasName = i_formatData[(int)EFormat.Atlas];
			Sprite = i_formatData[(int)EFormat.Sprite];
			Rare = int.Parse(i_formatData[(int)EFormat.Rare]);
			// ulong.Parse throws on an empty or negative cell, so both columns must hold a number.
			m_addCountMin = ulong.Parse(i_formatData[(int)EFormat.AddCountMin]);
			m_addCountMax = ulong.Parse(i_formatData[(int)EFormat.AddCountMax]);
			
			HiSpeedSeed = 0;
		    	// Each non-empty level cell sets one bit (Lv1 → 1, Lv2 → 2, Lv3 → 4, Lv4 → 8), so
		    	// filled Lv1 and Lv4 cells give 9; NormalSeed and HeavySeed are built the same
		    	// way.
		    	HiSpeedSeed			|= (i_formatData[(int)EFormat.HiSpeedSeed_Lv1].Length > 0) ? 1 : 0;
		    	HiSpeedSeed			|= (i_formatData[(int)EFormat.HiSpeedSeed_Lv2].Length > 0) ? 2 : 0;
		    	HiSpeedSeed			|= (i_formatData[(int)EFormat.HiSpeedSeed_Lv3].Length > 0) ? 4 : 0;
		    	HiSpeedSeed			|= (i_formatData[(int)EFormat.HiSpeedSeed_Lv4].Length > 0) ? 8 : 0;
			
			NormalSeed = 0;
		    	NormalSeed			|= (i_formatData[(int)EFormat.NormalSeed_Lv1].Length > 0) ? 1 : 0;
		    	NormalSeed			|= (i_formatData[(int)EFormat.NormalSeed_Lv2].Length > 0) ? 2 : 0;
		    	NormalSeed			|= (i_formatData[(int)EFormat.NormalSeed_Lv3].Length > 0) ? 4 : 0;
		    	NormalSeed			|= (i_formatData[(int)EFormat.NormalSeed_Lv4].Length > 0) ? 8 : 0;
			
			HeavySeed = 0;
		    	HeavySeed			|= (i_formatData[(int)EFormat.HeavySeed_Lv1].Length > 0) ? 1 : 0;
		    	HeavySeed			|= (i_formatData[(int)EFormat.HeavySeed_Lv2].Length > 0) ? 2 : 0;
		    	HeavySeed			|= (i_formatData[(int)EFormat.HeavySeed_Lv3].Length > 0) ? 4 : 0;
		    	HeavySeed			|= (i_formatData[(int)EFormat.HeavySeed_Lv4].Length > 0) ? 8 : 0;

			// InvariantCulture makes '.' the decimal separator whatever the device locale.
			IdleAnimeSpeed = float.Parse(i_formatData[(int)EFormat.IdleAnimeSpeed], CultureInfo.InvariantCulture);
			IdleAnimeScale = float.Parse(i_formatData[(int)EFormat.IdleAnimeScale], CultureInfo.InvariantCulture);
			// Any non-empty cell turns the effect on.
			EnableUnitEffect = i_formatData[(int)EFormat.EnableUniteEffect] != string.Empty;
			m_uniteHintAtlasName = i_formatData[(int)EFormat.UniteHintAtlas];
			m_uniteHintFile = i_formatData[(int)EFormat.UniteHintFile];
			m_uniteHintDirtyAtlasName = i_formatData[(int)EFormat.UniteHintDirtyAtlas];
			m_uniteHintDirtyFile = i_formatData[(int)EFormat.UniteHintDirtyFile];
			SEPitch = float.Parse(i_formatData[(int)EFormat.SEPitch], CultureInfo.InvariantCulture);
			Generation = int.Parse(i_formatData[(int)EFormat.Generation]);
			// An empty cell gives 0, which CanPlant treats as no unlock requirement.
			UnlockGeneration = ( i_formatData[(int)EFormat.UnlockGeneration].Length>0 ) ? 
				int.Parse(i_formatData[(int)EFormat.UnlockGeneration]) : 0;

			SetAdventDate(ref m_adventMonths, i_formatData[(int)EFormat.DesignatedMonth]);
			SetAdventDate(ref m_adventDays, i_formatData[(int)EFormat.DesignatedDay]);

			int dayNum			= System.Enum.GetValues(typeof(System.DayOfWeek)).Length;
			int timeZoneNum		= System.Enum.GetValues(typeof(TextTable.ETimeZone)).Length;
			for( int dayIndex=0; dayIndex<dayNum; ++dayIndex )
			{
				for( int timeIndex=0; timeIndex<timeZoneNum; ++timeIndex )
				{
					// The columns run day by day; with four time zones, Monday (dayIndex 1) and
					// timeIndex 2 read Sun_Mon + 2 + 4 = Sun_Mon + 6, the Mon_Nig column.
					int t = (int)EFormat.Sun_Mon + timeIndex + dayIndex*timeZoneNum;
					m_oddsList[dayIndex, timeIndex] = float.Parse(i_formatData[t], CultureInfo.InvariantCulture);
				}
			}

			Description = i_formatData[(int)EFormat.Description];
			// Every space becomes a line break in the displayed text.
			Description = Description.Replace( " ", "\n" );

			HintMessage = i_formatData[(int)EFormat.HintMessage];
			HintMessage = HintMessage.Replace( " ", "\n" );
		}

		/// <summary>
		/// 設定した日/月を取得する文字列.
		/// </summary>
		private void SetAdventDate( ref int[] io_numList, string i_formatStr )
		{
			// The list is reset to null first, so an empty cell leaves no restriction.
			io_numList = null;
			if( string.IsNullOrEmpty(i_formatStr) )
				return;

			// For example, "1|5|12" becomes [1, 5, 12]; int.Parse throws on a piece that is not a
			// number.
			string[] numStrList = i_formatStr.Split('|');
			int max = numStrList.Length;
			if( max <= 0 )
				return;

			io_numList = new int[max];
			for( int i=0; i<max; ++i )
			{
				var str = numStrList[i];
				io_numList[i] = int.Parse(str);
			}
		}

		/// <summary>
		/// 指定月に出現可能か?.
		/// </summary>
		private bool CanAdventMonth( int i_month )
		{
			// Months and days are checked separately; for example, months [12] with days [24, 25]
			// allow only 24 and 25 December.
			return CanAdventDate( m_adventMonths, i_month );
		}

		/// <summary>
		/// 指定日に出現可能か?.
		/// </summary>
		private bool CanAdventDay( int i_day )
		{
			return CanAdventDate( m_adventDays, i_day );
		}

		/// <summary>
		/// 期日があっているか?.
		/// </summary>
		private bool CanAdventDate( int[] i_numList, int i_current )
		{
			// A null list allows every value.
			if( i_numList == null )
				return true;

			foreach( var cur in i_numList )
			{
				if( cur == i_current )
					return true;
			}
			return false;
		}
	}
}

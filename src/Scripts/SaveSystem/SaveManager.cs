/*
 * Saves the game's progress and settings to UnityEngine.PlayerPrefs and restores them, reading and
 * writing the shared Singleton<SaveVariable> state and, for audio, the SoundManger instance. The
 * private constructor builds a table that maps ESaveType values to a pair of save and load
 * delegates. Save and Load walk the whole enum through SetParameter and GetParameter, while
 * Save(ESaveType) handles a single entry. Most loaders leave a field at its current value when its
 * key is absent, so SaveVariable must already hold defaults, including the sizes of lists and
 * arrays that several loaders iterate, before Load runs. Values that PlayerPrefs cannot hold
 * directly are encoded: a ulong as two ints, a DateTime as a string of ticks, a bool as 1 or 0,
 * and grow point data as one bit-packed int.
 */
using UnityEngine;
using Mandragora;
using System;
using System.Collections.Generic;
using Norm;
using GameSystem;
using Vallara;
using Sound;

namespace SaveSystem
{
	/// <summary>
	/// Holds the PlayerPrefs key names and the table from ESaveType to its save and load delegates,
	/// which is filled once in the private constructor.
	/// </summary>
	internal class SaveManager : Singleton<SaveManager>
	{
		// カスタム定義
		// SaveSystem 内でのKey
		private const string SAVEVERSIONSTRING_KEY = "SaveVersionString";
		/// <summary>
		/// Each Top/Bottom pair holds the two int halves that GameUtility.ConvertUlongToInt makes
		/// from one ulong. The matching loader rebuilds the value only when both halves are
		/// present.
		/// </summary>
		private const string HAMSTERCOUNT_TOP_KEY = "HamsterCountTop";
		private const string HAMSTERCOUNT_BOTTOM_KEY = "HamsterCountBottom";
		private const string ADDHAMSTERCOUNT_TOP_KEY = "AddHamsterCountTop";
		private const string ADDHAMSTERCOUNT_BOTTOM_KEY = "AddHamsterCountBottom";
		private const string BOMBHAMSTERCOUNT_TOP_KEY = "BombHamsterCountTop";
		private const string BOMBHAMSTERCOUNT_BOTTOM_KEY = "BombHamsterCountBottom";
		/// <summary>
		/// These two counters are plain ints, so each is stored under one key with no split.
		/// </summary>
		private const string PLAYERKILLEDHAMSTERCOUNT_KEY = "PlayerKilledHamsterCount";
		private const string DEADSEARCHHAMSTERCOUNT_KEY = "DeadSearchHamsterCount";
		/// <summary>
		/// Base for per-slot keys: slot i uses GrowPoint{i}_Param and GrowPoint{i}_Time, so slot 3
		/// gives GrowPoint3_Param. The slot count is kept under the literal key GrowPointCount.
		/// </summary>
		private const string GROWPOINT_KEY = "GrowPoint";			// 後ろに数字を入れる
		private const string FARM_HEIGHT_KEY = "FarmHeight";
		private const string FARM_WIDTH_KEY = "FarmWidth";
		/// <summary>
		/// Suffixed with the CropMandragoraList key without padding, so key 12 gives CropCount_12.
		/// </summary>
		private const string CROPCOUNT_KEY = "CropCount_";			// 後ろに数字を入れる
		/// <summary>
		/// These legacy keys are read once by LoadCropCache and then deleted; no method in this
		/// class writes them.
		/// </summary>
		private const string CROPCACHE_COUNT_TOP_KEY  = "CropCacheCountTop";
		private const string CROPCACHE_COUNT_BOTTOM_KEY = "CropCacheCountBottom";
		private const string CROPCACHE_RARE_KEY = "CropCacheRare";
		private const string CROPCACHE_HISTORY_KEY = "CropCacheHistory_";
		/// <summary>
		/// Suffixed with the mandragora ID padded to three digits, so 7 gives CropStorage_007. IDs
		/// of 1000 or more simply get more digits.
		/// </summary>
		private const string CROPSTORAGE_KEY = "CropStorage_";		// 後ろに数字を入れる
		/// <summary>
		/// These three keys take the ENormCategory member name as suffix, so renaming a member
		/// leaves its stored flags under a name that is never read again.
		/// </summary>
		private const string NORMLIST_SHOW_KEY = "NormShow_";		// 後ろに種類を入れる
		private const string NORMLIST_NEW_KEY = "NormNew_";			// 後ろに種類を入れる
		private const string NORMLIST_COMPLETE_KEY = "NormComplete_";	// 後ろに種類を入れる
		private const string REWARDUNLOCK_KEY = "RewardUnlock_";	// 後ろに数字を入れる
		/// <summary>
		/// Suffixed with the ETextType member name, so it has the same sensitivity to renaming as
		/// the Norm keys.
		/// </summary>
		private const string HAMSEARCHCOUNT_KEY = "HamSearchCount_";//後ろに種類を入れる
		private const string TUTORIALSTEP_KEY = "TutorialStep";
		/// <summary>
		/// Suffixed with the array index padded to two digits, so index 5 gives EventFlags_05.
		/// </summary>
		private const string EVENTFLAGS_KEY = "EventFlags_";		// 後ろに数字を入れる
		/// <summary>
		/// These are the sound settings, which are read from and written to SoundManger rather than
		/// SaveVariable.
		/// </summary>
		private const string BGMVOLUME_KEY = "BGMVolume";
		private const string SEVOLUME_KEY = "SEVolume";
		private const string BGMENABLE_KEY = "BGMEnable";
		private const string SEENABLE_KEY = "SEEnable";
		private const string PLAYTIME_TOP_KEY = "PlayTimeTop";
		private const string PLAYTIME_BOTTOM_KEY = "PlayTimeBottom";
		private const string ENTERCOUNT_TOP_KEY = "EnterCountTop";
		private const string ENTERCOUNT_BOTTOM_KEY = "EnterCountBottom";
		/// <summary>
		/// The three date keys store DateTime.Ticks as a decimal string, because PlayerPrefs has
		/// only int, float and string setters.
		/// </summary>
		private const string INSTALLDATE_KEY = "InstallDate";
		private const string LASTPLAYDATE_KEY = "LastPlayDate";
		private const string VIRALITYACTIONCOUNT_TOP_KEY = "ViralityActionCountTop";
		private const string VIRALITYACTIONCOUNT_BOTTOM_KEY = "ViralityActionCountBottom";
		private const string LASTVIRALITYDATE_KEY = "LastViralityDate";
		private const string NOAHREWARDPOINT_KEY = "NoahRewardPoint";
		/// <summary>
		/// Minigame keys start with the EMinigameType member name, so a member named X gives
		/// X_MinigameScore_01 for rank 1 and X_MinigameCount for its play count.
		/// </summary>
		private const string MINIGAMESCORELIST_KEY = "_MinigameScore_";
		private const string MINIGAMEPLAYCOUNTLIST_KEY = "_MinigameCount";
		private const string BETHAMSTERCOUNT_TOP_KEY = "BetHamsterCountTop";
		private const string BETHAMSTERCOUNT_BOTTOM_KEY = "BetHamsterCountBottom";

		// 保存、取得メソッドリスト
		private Dictionary<ESaveType, SaveFuncInfo> m_saveFuncList = new Dictionary<ESaveType, SaveFuncInfo>();

		// ##########################################
		// Singleton Pattern
		private SaveManager()
		{
			// save key と SaveFuncInfo を紐づけ
			m_saveFuncList.Add(ESaveType.SaveVersion,			new SaveFuncInfo(SaveVersion,			LoadVersion) );
			// Every ESaveType value that Save or Load visits needs an entry here. A missing entry
			// only logs a warning on each pass. Registering the same type twice makes
			// Dictionary.Add throw while the singleton is being built.
			m_saveFuncList.Add(ESaveType.HamsterCount,			new SaveFuncInfo(SaveHamsterCount,		LoadHamsterCount) );
			m_saveFuncList.Add(ESaveType.AddHamsterCount,		new SaveFuncInfo(SaveAddHamsterCount,	LoadAddHamsterCount) );
			m_saveFuncList.Add(ESaveType.BombHamsterCount,		new SaveFuncInfo(SaveBombHamsterCount,	LoadBombHamsterCount) );
			m_saveFuncList.Add(ESaveType.PlayerKilledHamsterCount, new SaveFuncInfo(SavePlayerKilledHamsterCount,	LoadPlayerKilledHamsterCount) );
			m_saveFuncList.Add(ESaveType.DeadSearchHamsterCount, new SaveFuncInfo(SaveDeadSearchHamsterCount, LoadDeadSearchHamsterCount) );

			m_saveFuncList.Add(ESaveType.GrowPoint,				new SaveFuncInfo(SaveGrowPoint,			LoadGrowPoint) );
			m_saveFuncList.Add(ESaveType.CropCount,				new SaveFuncInfo(SaveCropCount,			LoadCropCount) );
			m_saveFuncList.Add(ESaveType.CropCache,				new SaveFuncInfo(SaveCropCache,			LoadCropCache) );

			m_saveFuncList.Add(ESaveType.NormList,				new SaveFuncInfo(SaveNormList,			LoadNormList) );
			m_saveFuncList.Add(ESaveType.RewardUnlockList,		new SaveFuncInfo(SaveRewardUnlockList,	LoadRewardUnlockList) );

			m_saveFuncList.Add(ESaveType.HamSearchCount,		new SaveFuncInfo(SaveHamSearchCount,	LoadHamSearchCount) );

			m_saveFuncList.Add(ESaveType.TutorialStep,			new SaveFuncInfo(SaveTutorialStep,		LoadTutorialStep) );
			m_saveFuncList.Add(ESaveType.EventFlags,			new SaveFuncInfo(SaveEventFlags,		LoadEventFlags) );

			m_saveFuncList.Add(ESaveType.SoundSystem,			new SaveFuncInfo(SaveSoundSystem,		LoadSoundSystem) );

			m_saveFuncList.Add(ESaveType.PlayTime,				new SaveFuncInfo(SavePlayTime,			LoadPlayTime) );
			m_saveFuncList.Add(ESaveType.EnterCount,			new SaveFuncInfo(SaveEnterCount,		LoadEnterCount) );
			m_saveFuncList.Add (ESaveType.InstallDate,			new SaveFuncInfo(SaveInstallDate,		LoadInstallDate));
			m_saveFuncList.Add(ESaveType.LastPlayDate,			new SaveFuncInfo(SaveLastPlayDate,		LoadLastPlayDate));
			m_saveFuncList.Add(ESaveType.ViralityActionCount,	new SaveFuncInfo(SaveViralityActionCount,LoadViralityActionCount));
			m_saveFuncList.Add(ESaveType.LastViralityDate,		new SaveFuncInfo(SaveLastViralityActionDate, LoadLastViralityActionDate));
			m_saveFuncList.Add(ESaveType.NoahRewardPoint,		new SaveFuncInfo(SaveRewardNoahPoint,	LoadRewardNoahPoint));

			m_saveFuncList.Add(ESaveType.MinigameScoreList,	    new SaveFuncInfo(SaveMinigameScoreList,	LoadMinigameScoreList));

			m_saveFuncList.Add(ESaveType.MinigameBetCount,		new SaveFuncInfo(SaveBetHamsterCount,	LoadBetHamsterCount) );
			m_saveFuncList.Add(ESaveType.MinigamePlayCount,	    new SaveFuncInfo(SaveMinigamePlayCount,	LoadMinigamePlayCount));
		}

		/// <summary>
		/// Writes every registered section in ascending numeric ESaveType order, which is the order
		/// Enum.GetValues returns, then flushes PlayerPrefs once at the end.
		/// </summary>
		public void Save()
		{
			foreach( ESaveType type in Enum.GetValues(typeof(ESaveType)) )
			{
				SetParameter(type);
			}
			UnityEngine.PlayerPrefs.Save();
		}

		/// <summary>
		/// Writes one section, but the flush commits every pending PlayerPrefs change, not only
		/// this section's keys.
		/// </summary>
		public void Save(ESaveType i_type)
		{
			SetParameter(i_type);
			UnityEngine.PlayerPrefs.Save();
		}

		/// <summary>
		/// Restores sections in ascending ESaveType order. Nothing is flushed here, so keys that a
		/// loader deletes, such as the legacy crop cache keys, stay on disk until PlayerPrefs is
		/// next saved.
		/// </summary>
		public void Load()
		{
			foreach( ESaveType type in Enum.GetValues(typeof(ESaveType)) )
			{
				GetParameter(type);
			}
		}

		private void SetParameter(ESaveType i_type)
		{
			// An unregistered type or a null Set delegate is logged and skipped rather than
			// thrown, so one gap does not stop the remaining sections of Save.
			if( m_saveFuncList.ContainsKey(i_type) && m_saveFuncList[i_type].Set != null )
			{
				m_saveFuncList[i_type].Set();
			}
			else
			{
				VallaraDebug.WarningLog("Invalid save type! type="+i_type);
			}
		}

		private void GetParameter(ESaveType i_type)
		{
			// Same guard for loading: a missing entry or null Get only warns, and the fields of
			// that section keep their current values.
			if( m_saveFuncList.ContainsKey(i_type) && m_saveFuncList[i_type].Get != null )
			{
				m_saveFuncList[i_type].Get();
			}
			else
			{
				VallaraDebug.WarningLog("Invalid save type! type="+i_type);
			}
		}

		private void SaveVersion()
		{
			// The version string is written as is, with no check against any stored value.
			UnityEngine.PlayerPrefs.SetString(SAVEVERSIONSTRING_KEY, Singleton<SaveVariable>.Instance.SaveVersionString);
			VallaraDebug.Log("Save Version : " + Singleton<SaveVariable>.Instance.SaveVersionString);
		}

		private void LoadVersion()
		{
			// With no stored version, the in-memory SaveVersionString is left unchanged.
			if( !UnityEngine.PlayerPrefs.HasKey(SAVEVERSIONSTRING_KEY) )
			{
				return;
			}
			Singleton<SaveVariable>.Instance.SaveVersionString = UnityEngine.PlayerPrefs.GetString(SAVEVERSIONSTRING_KEY);
			VallaraDebug.Log("Load Version : " + Singleton<SaveVariable>.Instance.SaveVersionString);
		}

		// #############
		// Hamster 保存
		private void SaveHamsterCount()
		{
			// PlayerPrefs stores only 32-bit ints, so the ulong is split into two ints here and
			// rebuilt by ConvertIntToUlong in LoadHamsterCount. Both halves must always be written
			// together.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.HamsterCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(HAMSTERCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(HAMSTERCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save HamsterCount : " + Singleton<SaveVariable>.Instance.HamsterCount);
		}

		// Hamster 読み込み
		private void LoadHamsterCount()
		{
			// If either half is missing, HamsterCount keeps its current value instead of being
			// rebuilt from half a number.
			if( !UnityEngine.PlayerPrefs.HasKey(HAMSTERCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(HAMSTERCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(HAMSTERCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(HAMSTERCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.HamsterCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load HamsterCount : " + Singleton<SaveVariable>.Instance.HamsterCount);
		}

		// Hamster 加算数 保存
		private void SaveAddHamsterCount()
		{
			// Uses the same two-int split as HamsterCount, under the AddHamsterCount key pair.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.AddHamsterCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(ADDHAMSTERCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(ADDHAMSTERCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save AddHamsterCount : " + Singleton<SaveVariable>.Instance.AddHamsterCount);
		}

		// Hamster 加算数 読み込み
		private void LoadAddHamsterCount()
		{
			// Both halves are required, as in LoadHamsterCount.
			if( !UnityEngine.PlayerPrefs.HasKey(ADDHAMSTERCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(ADDHAMSTERCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(ADDHAMSTERCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(ADDHAMSTERCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.AddHamsterCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load AddHamsterCount : " + Singleton<SaveVariable>.Instance.AddHamsterCount);
		}

		// Hamster 爆弾取得数 保存
		private void SaveBombHamsterCount()
		{
			// Uses the same two-int split, under the BombHamsterCount key pair.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.BombHamsterCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(BOMBHAMSTERCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(BOMBHAMSTERCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save BombHamsterCount : " + Singleton<SaveVariable>.Instance.BombHamsterCount);
		}

		// Hamster 爆弾取得数 読み込み
		private void LoadBombHamsterCount()
		{
			// Both halves are required, otherwise BombHamsterCount is left as it is.
			if( !UnityEngine.PlayerPrefs.HasKey(BOMBHAMSTERCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(BOMBHAMSTERCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(BOMBHAMSTERCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(BOMBHAMSTERCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.BombHamsterCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load BombHamsterCount : " + Singleton<SaveVariable>.Instance.BombHamsterCount);
		}

		private void SavePlayerKilledHamsterCount()
		{
			string key = PLAYERKILLEDHAMSTERCOUNT_KEY;
			int param = Singleton<SaveVariable>.Instance.PlayerKilledHamsterCount;
			UnityEngine.PlayerPrefs.SetInt(key, param);
			VallaraDebug.Log("Save "+key+" : " + param);
		}

		private void LoadPlayerKilledHamsterCount()
		{
			string key = PLAYERKILLEDHAMSTERCOUNT_KEY;
			// When no key is stored, PlayerKilledHamsterCount keeps its in-memory value.
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			int param = UnityEngine.PlayerPrefs.GetInt(key);
			Singleton<SaveVariable>.Instance.PlayerKilledHamsterCount = param;
			VallaraDebug.Log("Load "+key+" : " + param);
		}

		private void SaveDeadSearchHamsterCount()
		{
			string key = DEADSEARCHHAMSTERCOUNT_KEY;
			int param = Singleton<SaveVariable>.Instance.DeadSearchHamsterCount;
			UnityEngine.PlayerPrefs.SetInt(key, param);
			VallaraDebug.Log("Save "+key+" : " + param);
		}

		private void LoadDeadSearchHamsterCount()
		{
			string key = DEADSEARCHHAMSTERCOUNT_KEY;
			// When no key is stored, DeadSearchHamsterCount keeps its in-memory value.
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			int param = UnityEngine.PlayerPrefs.GetInt(key);
			Singleton<SaveVariable>.Instance.DeadSearchHamsterCount = param;
			VallaraDebug.Log("Load "+key+" : " + param);
		}

		private void SaveGrowPoint()
		{
			// The farm height and width are saved first, on every call, even when there are no
			// grow points to write below.
			int height = Singleton<SaveVariable>.Instance.FarmPointHeightSize;
			string heightKey = FARM_HEIGHT_KEY;
			UnityEngine.PlayerPrefs.SetInt(heightKey, height);
			VallaraDebug.Log("Save "+heightKey+" : " + height);
			int width = Singleton<SaveVariable>.Instance.FarmPointWidthSize;
			string widthKey = FARM_WIDTH_KEY;
			UnityEngine.PlayerPrefs.SetInt(widthKey, width);
			VallaraDebug.Log("Save "+widthKey+" : " + width);

			// With a null or empty array, the method returns before writing the count, so any
			// count and slot keys from an earlier save stay in place and a later load restores
			// those older slots.
			if( Singleton<SaveVariable>.Instance.GrowPoints == null || Singleton<SaveVariable>.Instance.GrowPoints.Length == 0 )
			{
				VallaraDebug.WarningLog("Not created GrowPoint!");
				return;
			}
			// This literal must match the one in LoadGrowPoint, since that key alone decides how
			// many slots are read back.
			string cntKey = "GrowPointCount";
			UnityEngine.PlayerPrefs.SetInt(cntKey, Singleton<SaveVariable>.Instance.GrowPoints.Length);
			VallaraDebug.Log("Save GrowPoint Count : " + Singleton<SaveVariable>.Instance.GrowPoints.Length);
			int length = Singleton<SaveVariable>.Instance.GrowPoints.Length;
			for( int i = 0; i < length; ++i )
			{
				GrowPointInformation gp = Singleton<SaveVariable>.Instance.GrowPoints[i];
				string baseKey = GROWPOINT_KEY+i.ToString();
				string paramKey = baseKey+"_Param";
				// A null slot removes its _Param key, so LoadGrowPoint yields null at that index.
				// Its _Time key is left behind, but it is never read without _Param.
				if( gp == null )
				{
					if( UnityEngine.PlayerPrefs.HasKey(paramKey) )
					{
						UnityEngine.PlayerPrefs.DeleteKey(paramKey);
						VallaraDebug.Log("Save "+paramKey+" : Delete");
					}
					continue;
				}
				// Packs the slot into one int as SeedType<<24 | SeedLevel<<16 | MandragoraID. For
				// example, type 2, level 3 and ID 261 (0x0105) give 0x02030105. The OR does not
				// mask, so SeedLevel must stay below 256 and MandragoraID below 65536, or they
				// spill into the fields above them.
				int param = 0;
				param |= (int)gp.SeedType;
				param <<= 8;
				param |= gp.SeedLevel;		// 8bit
				param <<= 16;
				param |= gp.MandragoraID;	// 16bit
				UnityEngine.PlayerPrefs.SetInt(paramKey, param);
				VallaraDebug.Log("Save "+paramKey+" : " + param.ToString("x"));
				
				string timeKey = baseKey+"_Time";
				// The planting time goes through Ticks as a string, because a 64-bit tick count
				// does not fit SetInt.
				UnityEngine.PlayerPrefs.SetString(timeKey, gp.PlantedDate.Ticks.ToString());
				VallaraDebug.Log("Save "+timeKey+" : " + gp.PlantedDate.ToString());
			}
		}

		private void LoadGrowPoint()
		{
			// Height and width are restored independently; a missing key keeps that dimension's
			// current value.
			if( UnityEngine.PlayerPrefs.HasKey(FARM_HEIGHT_KEY) )
			{
				string heightKey = FARM_HEIGHT_KEY;
				int height = UnityEngine.PlayerPrefs.GetInt(heightKey);
				Singleton<SaveVariable>.Instance.FarmPointHeightSize = height;
				VallaraDebug.Log("Load "+heightKey+" : " + height);
			}
			if( UnityEngine.PlayerPrefs.HasKey(FARM_WIDTH_KEY) )
			{
				string widthKey = FARM_WIDTH_KEY;
				int width = UnityEngine.PlayerPrefs.GetInt(widthKey);
				Singleton<SaveVariable>.Instance.FarmPointWidthSize = width;
				VallaraDebug.Log("Load "+widthKey+" : " + width);
			}

			// GrowPoints is cleared first so that, when no count is stored, it ends up null rather
			// than keeping an earlier array.
			Singleton<SaveVariable>.Instance.GrowPoints = null;
			string cntKey = "GrowPointCount";
			if( !UnityEngine.PlayerPrefs.HasKey(cntKey) )
			{
				return;
			}
			List<GrowPointInformation> gp_list = new List<GrowPointInformation>();
			// Slots are read from 0 to the stored count minus one. Keys left over from a longer
			// earlier save, beyond that count, are ignored.
			int length = UnityEngine.PlayerPrefs.GetInt(cntKey);
			VallaraDebug.Log("Load GrowPoint Count : " + length);
			for( int i = 0; i < length; ++i )
			{
				string baseKey = GROWPOINT_KEY+i.ToString();
				string paramKey = baseKey+"_Param";
				if( !UnityEngine.PlayerPrefs.HasKey(paramKey) )
				{
					// A slot without _Param becomes null, so later slots keep their original
					// indices.
					gp_list.Add(null);
					continue;
				}
				int param = UnityEngine.PlayerPrefs.GetInt(paramKey);
				// Unpacks the layout written by SaveGrowPoint: 0x02030105 gives ID 0x0105 (261),
				// level 3 and type 2. The 0xff000000 literal is a uint, so that AND is done in
				// long. Cast back to int and shifted arithmetically, a type byte of 128 or more
				// comes out negative.
				int mandragoraID = param & 0x0000ffff;		// 16bit
				int lv = (param & 0x00ff0000) >> 16;	// 後で 8bit
				int type = ((int)(param & 0xff000000)) >> 24;		// 先に 8bit
				// The clamp moves any out-of-range type to the nearest end, so a negative value
				// becomes 0. Because the bounds come from the member count, they match the valid
				// range only when ESeedType members are numbered from 0 upward.
				type = Mathf.Clamp(type, 0, Enum.GetValues(typeof(ESeedType)).Length-1);
				ESeedType st = (ESeedType)type;
				VallaraDebug.Log("Load "+paramKey+" : " + mandragoraID +", "+st +", "+ lv);

				string timeKey = baseKey+"_Time";
				// _Time is read without a HasKey check. This relies on SaveGrowPoint always
				// writing it together with _Param for every non-null slot.
				string str_time = UnityEngine.PlayerPrefs.GetString(timeKey);
				DateTime plantedTime = new DateTime(Convert.ToInt64(str_time));
				VallaraDebug.Log("Load "+timeKey+" : " + plantedTime.ToString());
				gp_list.Add(new GrowPointInformation(plantedTime, st, mandragoraID, lv));
			}
			// The whole array is replaced, and its length equals the stored count, including any
			// null slots.
			Singleton<SaveVariable>.Instance.GrowPoints = gp_list.ToArray();
			VallaraDebug.Log("GetGrowField : " + length);
		}

		// Crop 保存
		private void SaveCropCount()
		{
			// Writes one int of SaveData for each entry in CropMandragoraList, keyed by the
			// dictionary key.
			foreach( KeyValuePair<int, SaveVariable.CropInformation> pair in Singleton<SaveVariable>.Instance.CropMandragoraList )
			{
				string key = CROPCOUNT_KEY + pair.Key.ToString();
				UnityEngine.PlayerPrefs.SetInt(key, pair.Value.SaveData);
				VallaraDebug.Log("Save Crop key=" + key + ", count=" + pair.Value);
			}
		}

		// Crop 読み込み
		private void LoadCropCount()
		{
			// 存在するkeyのリスト
			Dictionary<string, int> keys = new Dictionary<string, int>();

			// マップデータに基づいた Key を収集
			foreach( KeyValuePair<int, SaveVariable.CropInformation> pair in Singleton<SaveVariable>.Instance.CropMandragoraList )
			{
				// Only IDs already in CropMandragoraList are looked up, so stored entries for
				// other IDs are ignored, and the dictionary must be populated before Load.
				string key = CROPCOUNT_KEY + pair.Key.ToString();
				if( !UnityEngine.PlayerPrefs.HasKey(key) )
				{
					continue;
				}
				// The first pass records only the keys that exist in storage, paired with their
				// crop ID.
				keys.Add(key, pair.Key);
			}

			// セーブデータの値を読み取る
			foreach( KeyValuePair<string, int> pair in keys )
			{
				// The second pass sets SaveData on the CropInformation objects already in the
				// dictionary; entries with no stored key keep their values.
				int param = UnityEngine.PlayerPrefs.GetInt(pair.Key);
				Singleton<SaveVariable>.Instance.CropMandragoraList[pair.Value].SaveData = param;
				VallaraDebug.Log("Load Crop key="+pair.Key+", count=" + param.ToString("x"));
			}
		}
        
        // CropCache 保存
        private void SaveCropCache()
        {
            // Storage
            // Storage は ID とセーブデータを持っている
            foreach( KeyValuePair<int, int> pair in Singleton<SaveVariable>.Instance.CropMandragoraStorage )
            {
                // Iterates the storage dictionary, so only IDs present in memory at save time are
                // written.
                string key = CROPSTORAGE_KEY + pair.Key.ToString("D3");
                UnityEngine.PlayerPrefs.SetInt(key, pair.Value);
                VallaraDebug.Log("Save Crop Storage key=" + key + ", count=" + pair.Value);
            }
        }
        
        // CropCache 読み込み
        private void LoadCropCache()
        {
			// storage
			List<int> idList = Singleton<MandragoraTable>.Instance.GetIDList();
			// Iterates the MandragoraTable IDs rather than the storage dictionary and reads
			// without HasKey. Every table ID therefore gets an entry, set to 0, the GetInt
			// default, when nothing was saved. The indexer adds or overwrites that entry.
			foreach( int id in idList )
			{
				string key = CROPSTORAGE_KEY + id.ToString("D3");
				int param = UnityEngine.PlayerPrefs.GetInt(key);
				Singleton<SaveVariable>.Instance.CropMandragoraStorage[id] = param;
				VallaraDebug.Log("Load Crop Storage key=" + key + ", count=" + param);
			}

			// 旧データに CropCache の Save データがあったら取得する
			if( UnityEngine.PlayerPrefs.HasKey(CROPCACHE_COUNT_TOP_KEY) &&  UnityEngine.PlayerPrefs.HasKey(CROPCACHE_COUNT_BOTTOM_KEY))
			{
				// Older saves kept a single ulong under these two keys. It is moved into
				// m_cropMandragoraAddHamsterCount_Ver1_0 and the keys are deleted, so the
				// migration does not repeat once the deletion is flushed.
				int top = UnityEngine.PlayerPrefs.GetInt(CROPCACHE_COUNT_TOP_KEY);
				int bottom = UnityEngine.PlayerPrefs.GetInt(CROPCACHE_COUNT_BOTTOM_KEY);
				ulong param = GameUtility.ConvertIntToUlong(top, bottom);
				Singleton<SaveVariable>.Instance.m_cropMandragoraAddHamsterCount_Ver1_0 = param;
				VallaraDebug.Log("Load CropCache Count : " + param);  
				
				// 読込み完了したので削除
				UnityEngine.PlayerPrefs.DeleteKey(CROPCACHE_COUNT_TOP_KEY);
				UnityEngine.PlayerPrefs.DeleteKey(CROPCACHE_COUNT_BOTTOM_KEY);
			}

			// The legacy rare-crop key is deleted without being read.
			if( UnityEngine.PlayerPrefs.HasKey(CROPCACHE_RARE_KEY) )
			{
				UnityEngine.PlayerPrefs.DeleteKey(CROPCACHE_RARE_KEY);
			}

			// Exactly ten legacy history slots, 00 to 09, are checked and removed; a slot with a
			// higher number would be left untouched.
			for( int i = 0; i < 10; ++i )
			{	// CropCacheHistory_00 ～ CropCacheHistory_09 のデータは不要なので削除

				string key = CROPCACHE_HISTORY_KEY + i.ToString("D2");
				if( UnityEngine.PlayerPrefs.HasKey(key) )
				{
					UnityEngine.PlayerPrefs.DeleteKey(key);
				}
			}
		}

		// 図鑑 保存
		private void SaveNormList()
		{
			// For each ENormCategory, writes three int bit sets (show, new and complete), which
			// the log prints as eight hex digits.
			foreach( ENormCategory type in Enum.GetValues(typeof(ENormCategory)) )
			{
				SaveVariable.NormSaveData data = Singleton<SaveVariable>.Instance.NormFlagsList[type];
				
				string showKey = NORMLIST_SHOW_KEY+type.ToString();
				UnityEngine.PlayerPrefs.SetInt(showKey, data.ShowFlags);
				string newKey = NORMLIST_NEW_KEY+type.ToString();
				UnityEngine.PlayerPrefs.SetInt(newKey, data.NewFlags);
				string completeKey = NORMLIST_COMPLETE_KEY+type.ToString();
				UnityEngine.PlayerPrefs.SetInt(completeKey, data.CompleteFlags);

				VallaraDebug.Log("Save Norm_"+type+" : "+data.ShowFlags.ToString("x8")+", "+data.NewFlags.ToString("x8")+", "+data.CompleteFlags.ToString("x8"));
			}
		}
		
		// 図鑑 読み込み
		private void LoadNormList()
		{
			foreach( ENormCategory type in Enum.GetValues(typeof(ENormCategory)) )
			{
				string showKey = NORMLIST_SHOW_KEY+type.ToString();
				// Each of the three flag sets is restored on its own, so a missing key keeps only
				// that set's current value.
				if( UnityEngine.PlayerPrefs.HasKey( showKey ) )
				{
					Singleton<SaveVariable>.Instance.NormFlagsList[type].ShowFlags = UnityEngine.PlayerPrefs.GetInt(showKey);
				}
				string newKey = NORMLIST_NEW_KEY+type.ToString();
				if( UnityEngine.PlayerPrefs.HasKey( newKey ) )
				{
					Singleton<SaveVariable>.Instance.NormFlagsList[type].NewFlags = UnityEngine.PlayerPrefs.GetInt(newKey);
				}
				string completeKey = NORMLIST_COMPLETE_KEY+type.ToString();
				if( UnityEngine.PlayerPrefs.HasKey( completeKey ) )
				{
					Singleton<SaveVariable>.Instance.NormFlagsList[type].CompleteFlags = UnityEngine.PlayerPrefs.GetInt(completeKey);
				}

				VallaraDebug.Log("Load Norm_"+type+" : "+Singleton<SaveVariable>.Instance.NormFlagsList[type].ShowFlags.ToString("x8")+", "
					+Singleton<SaveVariable>.Instance.NormFlagsList[type].NewFlags.ToString("x8")+", "
					+Singleton<SaveVariable>.Instance.NormFlagsList[type].CompleteFlags.ToString("x8"));
			}
		}

		// 報酬取得状態リスト 保存
		private void SaveRewardUnlockList()
		{
			// The number of keys written comes from the current list. If the list shrinks, keys
			// above its new Count stay in storage.
			int length = Singleton<SaveVariable>.Instance.RewardUnlockFlagsList.Count;
			for( int i=0; i<length; ++i )
			{
				string key = REWARDUNLOCK_KEY+i.ToString();
				UnityEngine.PlayerPrefs.SetInt(key, Singleton<SaveVariable>.Instance.RewardUnlockFlagsList[i]);
				VallaraDebug.Log("Save RewardUnlock_"+i+" : "+Singleton<SaveVariable>.Instance.RewardUnlockFlagsList[i].ToString("x"));
			}
		}

		// 報酬取得状態リスト 読み込み
		private void LoadRewardUnlockList()
		{
			// The number of keys read also comes from the current list, so it must already have
			// its full size before Load; stored indices beyond Count are never read.
			int length = Singleton<SaveVariable>.Instance.RewardUnlockFlagsList.Count;
			for( int i=0; i<length; ++i )
			{
				string key = REWARDUNLOCK_KEY+i.ToString();
				if( !UnityEngine.PlayerPrefs.HasKey( key ) )
				{
					continue;
				}
				Singleton<SaveVariable>.Instance.RewardUnlockFlagsList[i] = UnityEngine.PlayerPrefs.GetInt(key);
				VallaraDebug.Log("Load RewardUnlock_"+i+" : "+Singleton<SaveVariable>.Instance.RewardUnlockFlagsList[i].ToString("x"));
			}
		}

		// ハムスター探索回数保持
		private void SaveHamSearchCount()
		{
			// Writes one count per ETextType member, read from HamSearchCountList by indexer.
			foreach( GameSystem.TextTable.ETextType type in Enum.GetValues(typeof(GameSystem.TextTable.ETextType)) )
			{
				string key = HAMSEARCHCOUNT_KEY+type.ToString();
				int param = Singleton<SaveVariable>.Instance.HamSearchCountList[type];
				UnityEngine.PlayerPrefs.SetInt(key, param);
				VallaraDebug.Log("Save "+key+" : " + param);
			}
		}
		
		// ハムスター探索回数保持
		private void LoadHamSearchCount()
		{
			foreach( GameSystem.TextTable.ETextType type in Enum.GetValues(typeof(GameSystem.TextTable.ETextType)) )
			{
				string key = HAMSEARCHCOUNT_KEY+type.ToString();
				// A type with no stored key keeps its current count.
				if( !UnityEngine.PlayerPrefs.HasKey(key) )
				{
					continue;
				}
				int param = UnityEngine.PlayerPrefs.GetInt(key);
				Singleton<SaveVariable>.Instance.HamSearchCountList[type] = param;
				VallaraDebug.Log("Load "+key+" : " + param);
			}
		}
		
		// TutorialStep 保存
		private void SaveTutorialStep()
		{
			// The step is stored as its underlying int value.
			UnityEngine.PlayerPrefs.SetInt(TUTORIALSTEP_KEY, (int)Singleton<SaveVariable>.Instance.TutorialStep);
			VallaraDebug.Log("Save TutorialStep : " + Singleton<SaveVariable>.Instance.TutorialStep);
		}

		// TutorialStep 読み込み
		private void LoadTutorialStep()
		{
			if( !UnityEngine.PlayerPrefs.HasKey( TUTORIALSTEP_KEY ) )
			{
				return;
			}
			int buf_step = UnityEngine.PlayerPrefs.GetInt(TUTORIALSTEP_KEY);
			// IsDefined rejects numbers that are not ETutorialStep members. Such a value resets
			// the step to Prologue with a warning instead of leaving an undefined enum value.
			if( Enum.IsDefined(typeof(Tutorial.ETutorialStep), buf_step) )
			{
				Singleton<SaveVariable>.Instance.TutorialStep = (Tutorial.ETutorialStep)buf_step;
			}
			else
			{
				VallaraDebug.WarningLog("Invalid ETutorialStep! value="+buf_step);
				Singleton<SaveVariable>.Instance.TutorialStep = Tutorial.ETutorialStep.Prologue;
			}
			VallaraDebug.Log("Load TutorialStep : " + Singleton<SaveVariable>.Instance.TutorialStep);
		}
		
		// Event制御用フラグ 保存
		private void SaveEventFlags()
		{
			// One key is written per array element, indexed from 0.
			int[] flags = Singleton<SaveVariable>.Instance.SaveEventFlagsList;
			for( int i = 0, length = flags.Length; i<length; ++i )
			{
				string key = EVENTFLAGS_KEY + i.ToString("D2");
				int param = flags[i];
				UnityEngine.PlayerPrefs.SetInt(key, param);
				VallaraDebug.Log("Save "+key+" : " + param.ToString("x"));
			}
		}
		
		// Event制御用フラグ 読み込み
		private void LoadEventFlags()
		{
			// Builds a new list with the length of the current array. Unlike most loaders, missing
			// keys become 0 instead of keeping the in-memory value, and stored indices beyond that
			// length are ignored.
			List<int> buf = new List<int>();
			for( int i = 0, length = Singleton<SaveVariable>.Instance.SaveEventFlagsList.Length; i<length; ++i )
			{
				string key = EVENTFLAGS_KEY + i.ToString("D2");
				int param = 0;
				if( UnityEngine.PlayerPrefs.HasKey(key) )
				{
					param = UnityEngine.PlayerPrefs.GetInt(key);
				}
				buf.Add(param);
				VallaraDebug.Log("Load "+key+" : " + param.ToString("x"));
			}
			// The array reference is replaced, so any code holding the old array no longer sees
			// updates.
			Singleton<SaveVariable>.Instance.SaveEventFlagsList = buf.ToArray();
		}

		// サウンド系設定 保存
		private void SaveSoundSystem()
		{
			// The volumes are stored as floats and the enable flags as 1 or 0, since PlayerPrefs
			// has no bool setter.
			float bgmVolume = SingletonMonoBehaviour<SoundManger>.Instance.BGMVolume;
			float seVolume = SingletonMonoBehaviour<SoundManger>.Instance.SEVolume;
			bool bgmEnable = SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable;
			bool seEnable = SingletonMonoBehaviour<SoundManger>.Instance.SEEnable;
			int bgmIsEnable = ( bgmEnable ) ? 1 : 0;
			int seIsEnable = ( seEnable ) ? 1 : 0;
			UnityEngine.PlayerPrefs.SetFloat(BGMVOLUME_KEY, bgmVolume);
			VallaraDebug.Log("Save BGMVolume: "+bgmVolume);
			UnityEngine.PlayerPrefs.SetFloat(SEVOLUME_KEY, seVolume);
			VallaraDebug.Log("Save SEVolume: "+seVolume);
			UnityEngine.PlayerPrefs.SetInt(BGMENABLE_KEY, bgmIsEnable);
			VallaraDebug.Log("Save BGMEnable: "+bgmIsEnable);
			UnityEngine.PlayerPrefs.SetInt(SEENABLE_KEY, seIsEnable);
			VallaraDebug.Log("Save SEEnable: "+seIsEnable);
		}

		// サウンド系設定 読み込み
		private void LoadSoundSystem()
		{
			// Each of the four settings is restored only when its key exists.
			if( UnityEngine.PlayerPrefs.HasKey(BGMVOLUME_KEY) )
			{
				float bgmVolume = UnityEngine.PlayerPrefs.GetFloat(BGMVOLUME_KEY);
				SingletonMonoBehaviour<SoundManger>.Instance.BGMVolume = bgmVolume;
				VallaraDebug.Log("Load BGMVolume: "+bgmVolume);
			}
			if( UnityEngine.PlayerPrefs.HasKey(SEVOLUME_KEY) )
			{
				float seVolume = UnityEngine.PlayerPrefs.GetFloat(SEVOLUME_KEY);
				SingletonMonoBehaviour<SoundManger>.Instance.SEVolume = seVolume;
				VallaraDebug.Log("Load SEVolume: "+seVolume);
			}
			if( UnityEngine.PlayerPrefs.HasKey(BGMENABLE_KEY) )
			{
				int bgmIsEnable = UnityEngine.PlayerPrefs.GetInt(BGMENABLE_KEY);
				// Any nonzero stored value counts as enabled.
				SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable = bgmIsEnable != 0;
				VallaraDebug.Log("Load BGMEnable: "+bgmIsEnable);
			}
			if( UnityEngine.PlayerPrefs.HasKey(SEENABLE_KEY) )
			{
				int seIsEnable = UnityEngine.PlayerPrefs.GetInt(SEENABLE_KEY);
				SingletonMonoBehaviour<SoundManger>.Instance.SEEnable = seIsEnable != 0;
				VallaraDebug.Log("Load SEEnable: "+seIsEnable);
			}
		}

		// プレイ時間数 保存
		private void SavePlayTime()
		{
			// PlayTime uses the same two-int split as the other ulong counters.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.PlayTime, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(PLAYTIME_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(PLAYTIME_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save PlayTime : " + Singleton<SaveVariable>.Instance.PlayTime);
		}
		
		// プレイ時間数 読み込み
		private void LoadPlayTime()
		{
			// Both halves are required, otherwise PlayTime is left unchanged.
			if( !UnityEngine.PlayerPrefs.HasKey(PLAYTIME_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(PLAYTIME_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(PLAYTIME_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(PLAYTIME_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.PlayTime = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load PlayTime : " + Singleton<SaveVariable>.Instance.PlayTime);
		}

		// 起動回数取得 保存
		private void SaveEnterCount()
		{
			// EnterCount uses the same two-int split under its own key pair.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.EnterCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(ENTERCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(ENTERCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save EnterCount : " + Singleton<SaveVariable>.Instance.EnterCount);
		}

		// 起動回数取得 読み込み
		private void LoadEnterCount()
		{
			// Both halves are required, otherwise EnterCount is left unchanged.
			if( !UnityEngine.PlayerPrefs.HasKey(ENTERCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(ENTERCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(ENTERCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(ENTERCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.EnterCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load EnterCount : " + Singleton<SaveVariable>.Instance.EnterCount);
		}

		/// <summary>
		/// Writes only once: after the key exists, later Save calls keep the first stored date, so
		/// changes to InstallDate in memory afterwards are not persisted.
		/// </summary>
		private void SaveInstallDate()
		{
			// 保存されている場合はスルー
			if( UnityEngine.PlayerPrefs.HasKey(INSTALLDATE_KEY) )
			{
				return;
			}
		
			string key = INSTALLDATE_KEY;
			string param = Singleton<SaveVariable>.Instance.InstallDate.Ticks.ToString();
			UnityEngine.PlayerPrefs.SetString(key, param);
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.InstallDate);
		}

		private void LoadInstallDate()
		{
			string key = INSTALLDATE_KEY;
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			// Parses the tick string back into a DateTime. The result's Kind is Unspecified,
			// because only Ticks were stored.
			string str_param = UnityEngine.PlayerPrefs.GetString(key);
			DateTime param = new DateTime(Convert.ToInt64(str_param));
			Singleton<SaveVariable>.Instance.InstallDate = param;
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.InstallDate);
		}

		private void SaveLastPlayDate()
		{
			// Unlike InstallDate, this is overwritten on every Save.
			string key = LASTPLAYDATE_KEY;
			string param = Singleton<SaveVariable>.Instance.LastPlayDate.Ticks.ToString();
			UnityEngine.PlayerPrefs.SetString(key, param);
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.LastPlayDate);
		}

		private void LoadLastPlayDate()
		{
			string key = LASTPLAYDATE_KEY;
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			string str_param = UnityEngine.PlayerPrefs.GetString(key);
			DateTime param = new DateTime(Convert.ToInt64(str_param));
			Singleton<SaveVariable>.Instance.LastPlayDate = param;
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.LastPlayDate);
		}
		

		// 拡散アクション実行回数
		private void SaveViralityActionCount()
		{
			// ViralityActionCount uses the same two-int split as the other ulong counters.
			int top, bottom;
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.ViralityActionCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(VIRALITYACTIONCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(VIRALITYACTIONCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save ViralityActionCount : " + Singleton<SaveVariable>.Instance.ViralityActionCount);
		}

		private void LoadViralityActionCount()
		{
			// Both halves are required, otherwise the count is left unchanged.
			if( !UnityEngine.PlayerPrefs.HasKey(VIRALITYACTIONCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(VIRALITYACTIONCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(VIRALITYACTIONCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(VIRALITYACTIONCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.ViralityActionCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load ViralityActionCount : " + Singleton<SaveVariable>.Instance.ViralityActionCount);
		}

		// 最後に拡散実行した日時
		private void SaveLastViralityActionDate()
		{
			string key = LASTVIRALITYDATE_KEY;
			// Stored as a string of ticks, like the other dates.
			string param = Singleton<SaveVariable>.Instance.LastViralityDate.Ticks.ToString();
			UnityEngine.PlayerPrefs.SetString(key, param);
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.LastViralityDate);
		}

		private void LoadLastViralityActionDate()
		{
			string key = LASTVIRALITYDATE_KEY;
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			// Rebuilt from ticks only, so the DateTime.Kind of the saved value is not kept.
			string str_param = UnityEngine.PlayerPrefs.GetString(key);
			DateTime param = new DateTime(Convert.ToInt64(str_param));
			Singleton<SaveVariable>.Instance.LastViralityDate = param;
			VallaraDebug.Log("Save "+key+" : " + Singleton<SaveVariable>.Instance.LastViralityDate);
		}
		
		// Noah報酬保留ポイント 保存
		private void SaveRewardNoahPoint()
		{
			string key = NOAHREWARDPOINT_KEY;
			// The point value is stored as a float directly.
			float param = Singleton<SaveVariable>.Instance.NoahRewardPoint;
			UnityEngine.PlayerPrefs.SetFloat(key, param);
			VallaraDebug.Log("Save "+key+" : " + param);
		}

		// Noah報酬保留ポイント 読み込み
		private void LoadRewardNoahPoint()
		{
			string key = NOAHREWARDPOINT_KEY;
			// When no key is stored, NoahRewardPoint keeps its in-memory value.
			if( !UnityEngine.PlayerPrefs.HasKey(key) )
			{
				return;
			}
			float param = UnityEngine.PlayerPrefs.GetFloat(key);
			Singleton<SaveVariable>.Instance.NoahRewardPoint = param;
			VallaraDebug.Log("Save "+key+" : " + param);
		}
		
		private void SaveMinigameScoreList()
		{
			foreach( GameSystem.Minigame.EMinigameType minigame in Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)) )
			{
				// The assertion expects every minigame to have a score list. The number of ranks
				// saved is that list's length, with rank numbers starting at 1.
				VallaraDebug.Assert(Singleton<SaveVariable>.Instance.MinigameHiScoreList.ContainsKey(minigame),"Not set minigameScore! type=" + minigame);
				List<int> scoreList = Singleton<SaveVariable>.Instance.MinigameHiScoreList[minigame];
				
				for( int i = 0, length = scoreList.Count; i < length; ++i )
				{
					int rank = i + 1; 
					// For a member named X, index 0 gives X_MinigameScore_01; ranks of 100 or more
					// get three digits.
					string key = minigame + MINIGAMESCORELIST_KEY + rank.ToString("D2");
					int param = scoreList[i];
					UnityEngine.PlayerPrefs.SetInt(key, param);
					VallaraDebug.Log("Save "+key+" : " + param);
				}
			}
		}
		
		private void LoadMinigameScoreList()
		{
			foreach( GameSystem.Minigame.EMinigameType minigame in Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)) )
			{
				VallaraDebug.Assert(Singleton<SaveVariable>.Instance.MinigameHiScoreList.ContainsKey(minigame),"Not set minigameScore! type=" + minigame);
				// The list is updated in place, so MinigameHiScoreList needs no reassignment, and
				// stored ranks past the list's current Count are not read.
				List<int> scoreList = Singleton<SaveVariable>.Instance.MinigameHiScoreList[minigame];

				for( int i = 0, length = scoreList.Count; i < length; ++i )
				{
					int rank = i + 1; 
					string key = minigame + MINIGAMESCORELIST_KEY + rank.ToString("D2");
					// A rank with no stored key keeps its current score.
					if( !UnityEngine.PlayerPrefs.HasKey( key ) )
					{
						continue;
					}
					int param = UnityEngine.PlayerPrefs.GetInt(key);
					scoreList[i] = param;
					VallaraDebug.Log("Load "+key+" : " + param);
				}
			}
		}
		
		private void SaveMinigamePlayCount()
		{
			foreach( GameSystem.Minigame.EMinigameType minigame in Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)) )
			{
				VallaraDebug.Assert(Singleton<SaveVariable>.Instance.MinigamePlayCountList.ContainsKey(minigame),"Not set MinigamePlayCountList! type=" + minigame);
				// One play count per minigame, keyed by member name plus the suffix.
				string key = minigame + MINIGAMEPLAYCOUNTLIST_KEY;
				int param = Singleton<SaveVariable>.Instance.MinigamePlayCountList[minigame];
				UnityEngine.PlayerPrefs.SetInt(key, param);
				VallaraDebug.Log("Save "+key+" : " + param);
			}
		}
		
		private void LoadMinigamePlayCount()
		{
			foreach( GameSystem.Minigame.EMinigameType minigame in Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)) )
			{
				VallaraDebug.Assert(Singleton<SaveVariable>.Instance.MinigamePlayCountList.ContainsKey(minigame),"Not set MinigamePlayCountList! type=" + minigame);

				string key = minigame + MINIGAMEPLAYCOUNTLIST_KEY;
				// A minigame with no stored key keeps its current count.
				if( !UnityEngine.PlayerPrefs.HasKey( key ) )
				{
					continue;
				}
				int param = UnityEngine.PlayerPrefs.GetInt(key);
				Singleton<SaveVariable>.Instance.MinigamePlayCountList[minigame] = param;
				VallaraDebug.Log("Load "+key+" : " + param);
			}
		}

		private void SaveBetHamsterCount()
		{
			int top, bottom;
			// MinigameBetCount uses the same two-int split under the BetHamsterCount key pair.
			GameUtility.ConvertUlongToInt(Singleton<SaveVariable>.Instance.MinigameBetCount, out top, out bottom);
			UnityEngine.PlayerPrefs.SetInt(BETHAMSTERCOUNT_TOP_KEY, top);
			UnityEngine.PlayerPrefs.SetInt(BETHAMSTERCOUNT_BOTTOM_KEY, bottom);
			VallaraDebug.Log("Save MinigameBetCount : " + Singleton<SaveVariable>.Instance.MinigameBetCount);
		}

		private void LoadBetHamsterCount()
		{
			// Both halves are required, otherwise MinigameBetCount is left unchanged.
			if( !UnityEngine.PlayerPrefs.HasKey(BETHAMSTERCOUNT_TOP_KEY) || !UnityEngine.PlayerPrefs.HasKey(BETHAMSTERCOUNT_BOTTOM_KEY) )
			{
				return;
			}
			int top = UnityEngine.PlayerPrefs.GetInt(BETHAMSTERCOUNT_TOP_KEY);
			int bottom = UnityEngine.PlayerPrefs.GetInt(BETHAMSTERCOUNT_BOTTOM_KEY);
			Singleton<SaveVariable>.Instance.MinigameBetCount = GameUtility.ConvertIntToUlong(top, bottom);
			VallaraDebug.Log("Load MinigameBetCount : " + Singleton<SaveVariable>.Instance.MinigameBetCount);
		}
		
		// ---------------------------------------------------------
		// カスタム定義
		private class SaveFuncInfo
		{
			// 保存メソッド
			public System.Action Set;
			// 読み取りメソッド
			public System.Action Get;

			/// <summary>
			/// Set writes a section to PlayerPrefs and Get reads it back. Either may be null, which
			/// SetParameter and GetParameter treat like a missing registration.
			/// </summary>
			public SaveFuncInfo( System.Action i_setFunc, System.Action i_getFunc)
			{
				Set = i_setFunc;
				Get = i_getFunc;
			}
		}
	}
}

/*
 * Sets the app up from inspector values when it wakes. It fixes the frame rate and rotation,
 * copies UI, farm and debug settings into GameFixedValue and GrowPointManager, stamps save and
 * session times, initializes the social singletons, loads the base hierarchy and registers its
 * single FSM state. InitializeGame then runs a coroutine that loads every data table from
 * Resources in a fixed order, loads the save, waits for NoahManager's GUID and reports the outcome
 * to the queued callbacks. Pause, resume and quit add up play time and save, but only after
 * initialization has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Vallara;
using SaveSystem;
using GameSystem;
using GameSystem.Social;
using Social;

namespace Gameplay
{
    class GameDaemon : SingletonMonoBehaviour<GameDaemon>
	{
		/// <summary>
		/// None until InitializeGame is called, Initializing while the coroutine runs, then Success
		/// or Failure_GetGUID once the GUID wait ends.
		/// </summary>
		public enum EInitializeState
		{
			None,
			Initializing,
			Success,
			Failure_GetGUID,
		};
	
		/// <summary>
		/// Awake maps Fps30 to a target of 30 frames per second and any other value to 60.
		/// </summary>
		private enum EFps
		{
			Fps30,
			Fps60,
		}
			
		/// <summary>
		/// CreateTable picks HAMFONT16_ASSET for Pixel16 and HAMFONT12_ASSET for any other value.
		/// </summary>
		private enum EFontPixel
		{
			Pixel16,
			Pixel12,
		}
	
		[SerializeField]
		private EFps m_fps;	
		[SerializeField]
		private Color[] m_hamTextColors;
		[SerializeField]
		private Color[] m_hamFlipTextColors;
		[SerializeField]
		private EFontPixel m_fontPixel;
		[SerializeField]
		private ELanguage m_defaultLanguage;
        [SerializeField]
        private string m_gameVersion = "1.0";
        
        [HeaderAttribute( "Debug" )]
		[SerializeField]
        private bool m_debugHighSpeedMode;
        [SerializeField]
        private bool m_debugUnlockMandragoraMode;
        [SerializeField]
        private int m_debugUnlockMandragoraLevel;
        [SerializeField]
        private bool m_debugLog;
        [SerializeField]
        private bool m_debugFlurryLog;
        [SerializeField]
        private bool m_debugInvincibleUFOMode;

        /// <summary>
        /// Only Success makes GameDataInitialized true. That flag blocks repeat calls to
        /// InitializeGame and gates SaveGame and OnApplicationPause.
        /// </summary>
        private EInitializeState m_initializeState = EInitializeState.None;
        public bool GameDataInitialized { get { return m_initializeState == EInitializeState.Success; } }

        public string GameVersion {get{ return m_gameVersion; }}
		[SerializeField]
        private Vector2 m_textOffset = Vector2.zero;
        [SerializeField]
        private float m_defaultFontHeightScale = 300.0f;
        [SerializeField]
        private int m_defaultTextLineMax = 3;
        [SerializeField]
        private float m_showWebButtonPercent = 0.7f;

        /// <summary>
        /// Both farm sizes are pushed into GrowPointManager in Awake and read back in CreateTable
        /// for the MergeTable load, so the merge table sees a grid of 6 wide by 4 high by default.
        /// </summary>
        [SerializeField]
        private int m_farmPointHeightSize = 4;
        [SerializeField]
        private int m_farmPointWidthSize = 6;

		public UILabel m_debugLabe = null;
		/// <summary>
		/// With no label assigned, get returns an empty string and set does nothing. A null value
		/// resets the text to "Message", and any other value is appended on a new line. For
		/// example, setting null and then "A" leaves "Message\nA".
		/// </summary>
		public static string DebugMessage
		{
			get
			{
				if( SingletonMonoBehaviour<GameDaemon>.Instance.m_debugLabe != null )
				{
					return SingletonMonoBehaviour<GameDaemon>.Instance.m_debugLabe.text;
				}
				return string.Empty;
			}
			set
			{
				if( SingletonMonoBehaviour<GameDaemon>.Instance.m_debugLabe == null )
				{
					return;
				}

				if( value == null )
				{
					SingletonMonoBehaviour<GameDaemon>.Instance.m_debugLabe.text = "Message";
					return;
				}
				
				SingletonMonoBehaviour<GameDaemon>.Instance.m_debugLabe.text += "\n" + value;
			}
		}
		
		/// <summary>
		/// At the end of CreateTable, each path is registered as a resident cache path, one per
		/// frame.
		/// </summary>
		[SerializeField]
		private List<string> m_residentFileList = new List<string>();
		
		[SerializeField]
		private string m_fadePanelResource = "GameMain/_FadePanel";	
		[SerializeField]
		private string m_framePanelResource = "GameMain/_FramePanel";	
		[SerializeField]
        private string m_vallaraHomepageURL = "http://www.homepage.example/";	
		[SerializeField]
        private string m_supportURL = "https://support.example/";	
		#region Engine

		/// <summary>
		/// Inspector values are copied out first so that later steps, such as the MergeTable sizing
		/// in CreateTable, read them. RegistryState has to run here, because Start switches the FSM
		/// into State_Main.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			
			Application.targetFrameRate = m_fps == EFps.Fps30 ? 30 : 60;
			
			// All four auto-rotation targets are disallowed.
			Screen.autorotateToLandscapeLeft    = false;  
			Screen.autorotateToLandscapeRight   = false;  
			Screen.autorotateToPortrait         = false;  
			Screen.autorotateToPortraitUpsideDown = false;
			
			LanguageManager.CurrentLanguage = m_defaultLanguage;
			// There is no level between the two: debug logging is either All or None.
			VallaraDebug.LogLevel = m_debugLog ? VallaraDebug.ELogLevel.All : VallaraDebug.ELogLevel.None;

            //UIの挙動定義の反映
            GameFixedValue.DefaultFontHeightScale = m_defaultFontHeightScale;
            GameFixedValue.DefaultTextLineMax = m_defaultTextLineMax;
            GameFixedValue.TextOffset = m_textOffset;
            GameFixedValue.ShowWebButtonPercent = m_showWebButtonPercent;
            GameFixedValue.HamTextColors = m_hamTextColors;
            GameFixedValue.HamFlipTextColors = m_hamFlipTextColors;
            GameFixedValue.HomepageURL = m_vallaraHomepageURL;
            GameFixedValue.SupportURL = m_supportURL;

            //マイファーム点数
            Mandragora.GrowPointManager.Instance.HeightSize = m_farmPointHeightSize;
            Mandragora.GrowPointManager.Instance.WidthSize = m_farmPointWidthSize;

            //Debug反映
            GameFixedValue.HighSpeedMode = m_debugHighSpeedMode;
            GameFixedValue.UnlockMandragoraMode = m_debugUnlockMandragoraMode;
            GameFixedValue.UnlockMandragoraLevel = m_debugUnlockMandragoraLevel;
            GameFixedValue.ShowFlurryLog = m_debugFlurryLog;
            GameFixedValue.DebugInvincibleUFOMode = m_debugInvincibleUFOMode;
			
            // Uses the inspector's m_gameVersion, which defaults to "1.0".
            SaveVariable.Instance.SaveVersionString = GameVersion;
			//Save値の更新
			SaveVariable.Instance.InstallDate = DateTime.Now;
			SaveVariable.Instance.LastPlayDate = DateTime.Now;
			SaveVariable.Instance.LastViralityDate = DateTime.Now;

			//ゲーム変数初期化
			GameSystem.GameVariable.GameEnterDate = DateTime.Now;
			// GameEnterDate and StateVisitDate are the baselines OnApplicationPause subtracts when
			// the app pauses, and StateStayTime starts at 0 to collect the resulting seconds.
			GameSystem.GameVariable.StateStayTime = 0;
			GameSystem.GameVariable.StateVisitDate = DateTime.Now;

			InitializeSocial();
			InitializeHierarchy();
			RegistryState();
		}
		
		/// <summary>
		/// Entering State_Main also fires State_Main_Begin, as registered in RegistryState.
		/// </summary>
		private void Start()
		{
			m_fsmState.ChangeState( State_Main );
		}
		
		/// <summary>
		/// Advances the FSM every frame; while in State_Main, this updates GameInput and GameShake.
		/// </summary>
		private void Update()
		{
			m_fsmState.Update();
		}
		
		/// <summary>
		/// Ignored until the FSM is in State_Main and initialization has succeeded. On resume, it
		/// logs a session start, counts an entry and resets both time baselines. On pause, it banks
		/// the elapsed seconds, logs, saves and resets the resource cache.
		/// </summary>
		private void OnApplicationPause( bool i_paused )
		{
			if( !m_fsmState.IsCurrent( State_Main ) ){ return; }
			if( !GameDataInitialized ){ return; }

			if( !i_paused )
			{
				//開始
				Singleton<Social.FlurryManager>.Instance.SendLogEvent( EFlurryID.StartSession );

				SaveVariable.Instance.EnterCount ++;
				GameSystem.GameVariable.GameEnterDate = DateTime.Now;
				GameSystem.GameVariable.StateVisitDate = DateTime.Now;
			}
			else
			{
				//中断
				ulong playSeconds = (ulong)(DateTime.Now - GameSystem.GameVariable.GameEnterDate).TotalSeconds;
				SaveVariable.Instance.PlayTime += playSeconds;
				GameSystem.GameVariable.GameEnterTotalTime += playSeconds;

				ulong visitSeconds = (ulong)(DateTime.Now - GameSystem.GameVariable.StateVisitDate).TotalSeconds;
				GameSystem.GameVariable.StateStayTime += visitSeconds;
				
				Singleton<Social.FlurryManager>.Instance.SendLogEvent( EFlurryID.EndSession );
				Singleton<Social.FlurryManager>.Instance.SendLogEvent( EFlurryID.PageVisit );

				SaveVariable.Instance.LastPlayDate = DateTime.Now;
	            SaveGame ();
				GameSystem.ResourceCache.Instance.Reset();
			}
		}

		/// <summary>
		/// SaveGame applies its own guards, so quitting before the tutorial is complete or before
		/// data is initialized saves nothing.
		/// </summary>
		private void OnApplicationQuit()
		{
			SaveGame ();
		}
		#endregion
		
        #region API

        /// <summary>
        /// Only a completed Success is rejected. A call made while still Initializing, or after
        /// Failure_GetGUID, queues its callback and starts the coroutine again.
        /// </summary>
        public void InitializeGame( System.Action<EInitializeState> i_callback )
        {
            if( GameDataInitialized )
            {
                VallaraDebug.WarningLog( "Not start InitializeGame! state=" + m_initializeState );
                return;
            }
            m_initializeState = EInitializeState.Initializing;
            m_onFinishInitialize.Add( i_callback );
            // The coroutine is started by its name string, so renaming InitializeGameCoroutine
            // would stop this call from finding it.
            StartCoroutine( "InitializeGameCoroutine" );
        }

        #endregion

        #region Implement

		/// <summary>
		/// Loads the frame panel, then the fade panel, creates the norm message UI with a null
		/// second argument and loads the state manager. All of this runs in Awake, before any data
		/// table is read.
		/// </summary>
		private void InitializeHierarchy()
		{
            GameSystem.ResourceCache.Instance.LoadGameObject( m_framePanelResource );
			GameSystem.ResourceCache.Instance.LoadGameObject( m_fadePanelResource );

			UI.UIManager.Instance.CreateUI( NORM_MANAGER_PATH, null );
			GameSystem.ResourceCache.Instance.LoadGameObject( STATE_MANAGER_PATH );
		}

		/// <summary>
		/// NoahManager is the only manager here given this object, and its GUID is requested later
		/// by InitializeGameCoroutine.
		/// </summary>
		private void InitializeSocial()
		{
			//ソーシャルマネージャーの初期化
			Singleton<FlurryManager>.Instance.Initialize();
			Singleton<FacebookManager>.Instance.Initialize();
			Singleton<TwitterManager>.Instance.Initialize();
			Singleton<ADManager>.Instance.Initialize();

			Singleton<NoahManager>.Instance.Initialize( gameObject );
		}
	
		/// <summary>
		/// An iterator that InitializeGameCoroutine walks, passing each yielded value on to Unity.
		/// INITIALIZE_WAIT is 0, so each WaitForSeconds only splits the loads across frames.
		/// FieldUIRewardCard looks rewards up in RewardTable, so it relies on this having finished.
		/// </summary>
		private IEnumerable CreateTable()
		{
			//テーブル読込
            Singleton<GameData>.Instance.LoadAssetFile( 
                Resources.Load( GAMEDATA_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );
            //アプリ起動時情報
			GameFixedValue.WebsiteList = RSSReader.LoadAssetFile(
                Resources.Load( WEBSITE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

            //メニューテキスト
            TextAsset hamWordMenuAsset = 
                Resources.Load( HAMWORD_MENU_ASSET ) as TextAsset;
            // Only the word-list and font assets are asserted; the other Resources.Load results go
            // to their loaders unchecked, and "as TextAsset" gives null when an asset is missing
            // or of another type.
            VallaraDebug.NullAssert( hamWordMenuAsset, "Not found Asset! file=" + HAMWORD_MENU_ASSET );
            Singleton<TextTable>.Instance.LoadAssetFile( hamWordMenuAsset, TextTable.ETextType.Menu );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            //ラッキーアイテム用テキスト
            TextAsset hamWordLuckyAsset = 
                Resources.Load( HAMWORD_LUCKY_ASSET ) as TextAsset;
            VallaraDebug.NullAssert( hamWordLuckyAsset, "Not found Asset! file=" + HAMWORD_LUCKY_ASSET );
            Singleton<TextTable>.Instance.LoadAssetFile( hamWordLuckyAsset, TextTable.ETextType.LuckyItem );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            //名言（日替わり）用テキスト
            TextAsset hamWordAdageAsset = 
                Resources.Load( HAMWORD_ADAGE_ASSET ) as TextAsset;
            VallaraDebug.NullAssert( hamWordAdageAsset, "Not found Asset! file=" + HAMWORD_ADAGE_ASSET );
            Singleton<TextTable>.Instance.LoadAssetFile( hamWordAdageAsset, TextTable.ETextType.Adage );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            //つぶやき用テキスト
            TextAsset hamWordTweetAsset = 
                Resources.Load( HAMWORD_TWEET_ASSET ) as TextAsset;
            VallaraDebug.NullAssert( hamWordTweetAsset, "Not found Asset! file=" + HAMWORD_TWEET_ASSET );
            Singleton<TextTable>.Instance.LoadAssetFile( hamWordTweetAsset, TextTable.ETextType.Tweet );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            //つぶやき用タイムゾーン情報
            Singleton<TextTable>.Instance.LoadTimeZoneAssetFile(
                Resources.Load( HAMWORD_TIMEZONE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );
            //カウント状態の説明テキスト
            Singleton<CountMessageTable>.Instance.LoadAssetFile(
                Resources.Load( COUNTTEXT_ASSET ) as TextAsset );
            yield return new WaitForSeconds( INITIALIZE_WAIT );

			// マンドラゴラ情報の初期化
			Singleton<Mandragora.MandragoraTable>.Instance.LoadAssetFile(
                Resources.Load( MANDRAGORA_INFO_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );
			// Called after the MandragoraTable file load above.
			Singleton<Mandragora.MandragoraTable>.Instance.InitializeCropList();
			yield return new WaitForSeconds( INITIALIZE_WAIT );

			// マージするマンドラゴラリストの初期化
            int height = Mandragora.GrowPointManager.Instance.HeightSize;
            int width  = Mandragora.GrowPointManager.Instance.WidthSize;
			Singleton<Mandragora.MergeTable>.Instance.LoadAssetFile(
                Resources.Load( MERGETABLE_ASSET ) as TextAsset, height, width );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

			//種子テーブル初期化
			Singleton<Mandragora.SeedTable>.Instance.LoadAssetFile( 
					Resources.Load( SEEDTABLE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

			//NormTable初期化
			Singleton<Norm.NormTable>.Instance.LoadAssetFile( 
					Resources.Load( NORMTABLE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

			//RewardTable初期化
			Singleton<Norm.RewardTable>.Instance.LoadAssetFile( 
					Resources.Load( REWARDTABLE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

            //スタッフメッセージテーブル初期化
			Singleton<GameSystem.StaffMessageTable>.Instance.LoadAssetFile( 
					Resources.Load( STAFFMESSAGE_ASSET ) as TextAsset );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

            // FlashEventテーブル初期化
            Singleton<GameSystem.EventTable>.Instance.LoadFlashEventAssetFile( 
                Resources.Load(FLASHEVENTTABLE_ASSET) as TextAsset );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            // SaveEventテーブル初期化
            Singleton<GameSystem.EventTable>.Instance.LoadSaveEventAssetFile( 
                Resources.Load(SAVEEVENTTABLE_ASSET) as TextAsset );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
            
            //ミニゲームのデータの初期化
            Singleton<GameSystem.Minigame.MinigameStorage>.Instance.LoadAssetFile( 
                Resources.Load(UFOMINIGAMETABLE_ASSET) as TextAsset,
                GameSystem.Minigame.EMinigameType.UFO );
            yield return new WaitForSeconds( INITIALIZE_WAIT );
			
			//フォントデータの初期化
			string hamFontAssetPath = m_fontPixel == EFontPixel.Pixel16 
				? HAMFONT16_ASSET
                : HAMFONT12_ASSET;
			TextAsset hamFontAsset = Resources.Load( hamFontAssetPath ) as TextAsset;
			VallaraDebug.NullAssert( hamFontAsset, "Not found FontData! file=" + hamFontAssetPath );
			yield return new WaitForSeconds( INITIALIZE_WAIT );

            // Each item the font table yields is passed straight through, so font loading is
            // spread over frames at whatever pace AddFontInfo's sequence sets.
            foreach( var fontInfo in Singleton<GameSystem.DotFontTable>.Instance.AddFontInfo( hamFontAsset ) )
            {
                yield return fontInfo;
            }

			foreach( string filePath in m_residentFileList )
			{
				Singleton<GameSystem.ResourceCache>.Instance.AddResidentCachePath( filePath );
				yield return null;
			}
            // Resets the cache once all resident paths are registered.
            Singleton<GameSystem.ResourceCache>.Instance.Reset();
			yield return new WaitForSeconds( INITIALIZE_WAIT );
		}
		
		/// <summary>
		/// Returns without saving until the tutorial is Complete and data is initialized.
		/// Otherwise, CropStorage and GrowPointManager apply their save data before
		/// SaveManager.Save runs.
		/// </summary>
		private void SaveGame()
		{
            if( SaveVariable.Instance.TutorialStep != Tutorial.ETutorialStep.Complete )
            {
                return;//チュートリアルが終わってないなら保存しない。
            }

			//まずDataがロードできて無いと始まらない。
			if( !GameDataInitialized ){ return; }
			
            Mandragora.CropStorage.Instance.ApplySaveData();
            Mandragora.GrowPointManager.Instance.ApplySaveData();

			SaveManager.Instance.Save();
		}

		/// <summary>
		/// SaveManager.Load must come first; the crop, grow-point and minigame post-load steps run
		/// after it.
		/// </summary>
		private void LoadGame()
		{
			SaveManager.Instance.Load();
            Mandragora.CropStorage.Instance.LoadCropStorage ();
			Mandragora.GrowPointManager.Instance.PostLoadGrowPointList ();
            GameSystem.Minigame.MinigameStorage.Instance.PostLoadSaveData ();
		}
        #endregion

        #region CoRoutine

        /// <summary>
        /// Filled by InitializeGame; each queued callback is called once with the final state and
        /// then dropped.
        /// </summary>
        private List<System.Action<EInitializeState>> m_onFinishInitialize 
            = new List<System.Action<EInitializeState>>();
        private const string STATE_MANAGER_PATH = "GameMain/StateManager";
        private const string SOUND_MANAGER_PATH = "GameMain/SoundManger";
        private const string NORM_MANAGER_PATH = "Norm/NormMessageManager";
		
		private const string HAMFONT16_ASSET = "ExternalData/HamFont16";
		private const string HAMFONT12_ASSET = "ExternalData/HamFont12";
        private const string WEBSITE_ASSET = "ExternalData/WebLinkList";
		private const string HAMWORD_MENU_ASSET = "ExternalData/MenuWordList";
		private const string HAMWORD_LUCKY_ASSET = "ExternalData/LuckyItemWordList";
		private const string HAMWORD_ADAGE_ASSET = "ExternalData/AdageWordList";
		private const string HAMWORD_TWEET_ASSET = "ExternalData/TweetWordList";
		private const string HAMWORD_TIMEZONE_ASSET = "ExternalData/TimeZone";
		private const string MANDRAGORA_INFO_ASSET = "ExternalData/MandragoraTable";
		private const string MERGETABLE_ASSET = "ExternalData/MergeTable";
        private const string COUNTTEXT_ASSET = "ExternalData/CountText";

		private const string NORMTABLE_ASSET = "ExternalData/NormTable";
		private const string REWARDTABLE_ASSET = "ExternalData/RewardTable";
	
		private const string SEEDTABLE_ASSET = "ExternalData/SeedTable";

        private const string GAMEDATA_ASSET = "ExternalData/GameData";

		private const string STAFFMESSAGE_ASSET = "ExternalData/StaffMessage";

		private const string FLASHEVENTTABLE_ASSET = "ExternalData/FlashEventTable";

        private const string SAVEEVENTTABLE_ASSET = "ExternalData/SaveEventTable";

        //UFO
        private const string UFOMINIGAMETABLE_ASSET = "ExternalData/UFOMinigameTable";
        
		private const float INITIALIZE_WAIT = 0;
		/// <summary>
		/// The GUID request starts before the tables load and is only waited on afterwards.
		/// LoadGame, the norm list update and the unlock generation update run between these steps,
		/// in that order.
		/// </summary>
		private IEnumerator InitializeGameCoroutine()
		{
			VallaraDebug.Log("InitializeGame");

			Singleton<GameSystem.Social.NoahManager>.Instance.InitializeGUID();
			foreach( var c in CreateTable() )
			{
				yield return c;
			}

			//*********************
			//*	このロードはGUID取得前
			//*********************
			LoadGame();

			//Load直後の次回ノルマ生成を行う.これはGemeLoad後、Noahの前で行わないといけない
			Singleton<Norm.NormTable>.Instance.UpdateNormList();
            //生成段位情報の初期化　セーブデータに段位情報がなかったら行う
            Singleton<Mandragora.MandragoraTable>.Instance.UpdateUnlockGenerationList();

			//***IDの取得・本当は最後にもう一度したいけどやらない***
			//IDは最後に引く必要がある
            while( Singleton<NoahManager>.Instance.IsLoadingGUID() )
			{
				yield return null;
			}
			
			// A null GUID marks the run as failed, and the check below keeps that failure from
			// being overwritten.
			if( Singleton<NoahManager>.Instance.GUID == null )
			{
				//GUIDが不正
				m_initializeState = EInitializeState.Failure_GetGUID;
			}
			
			if( m_initializeState == EInitializeState.Initializing )
			{
				m_initializeState = EInitializeState.Success;
			}

			// Called whether initialization succeeded or failed.
			Singleton<NoahManager>.Instance.GetRewardPoint();

			// Callbacks run in the order they were queued, and the list is cleared so none of them
			// fires twice.
			m_onFinishInitialize.ForEach( (System.Action<EInitializeState> func) =>
        {
				func( m_initializeState );
			} );
			m_onFinishInitialize.Clear();
        }
        #endregion

        #region FSM

            #region FunctionTable
        /// <summary>
        /// Resets the FSM and registers State_Main with its begin and end handlers; it must run
        /// before Start calls ChangeState.
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry( State_Main, State_Main_Begin, State_Main_End );
        }

            #endregion

        private void State_Main_Begin()
        {
            // Reuses the pause path to save and bank time, which does nothing unless
            // GameDataInitialized is true.
            OnApplicationPause( true );
        }
        private void State_Main()
        {
            GameSystem.GameInput.Update();
            GameSystem.GameShake.Instance.Update();
        }
        private void State_Main_End(){}
		#endregion
		
		#region DataMember
        /// <summary>
        /// Built by the field initializer, so it already exists when Awake calls RegistryState.
        /// </summary>
        private Vallara.FSMState m_fsmState = new Vallara.FSMState();
		#endregion

    }
}

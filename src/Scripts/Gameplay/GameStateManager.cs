/*
 * Drives the game's top-level screen flow. An inspector list maps each game state to a UI prefab
 * path, a BGM and an ad type. A SwitchState command records the target state, blocks input and
 * fades out. After the fade-out, the current UI is destroyed, the resource cache is reset, and
 * NextState is hooked onto the per-frame UpdateAction until game data is initialized. CreateNextUI
 * then builds the new UI and updates the static current and previous state, the BGM, the ad and
 * the stay-time bookkeeping, and the fade-in ends by re-enabling input; while m_nextState is not
 * None a transition is in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSystem;
using Vallara;
using Social;
using Sound;
using UI;

namespace Gameplay
{
    class GameStateManager : UIBase
    {
        #region public Property
        /// <summary>
        /// Static, so any code can read the state of the last built screen; it changes only in
        /// CreateNextUI.
        /// </summary>
        public static EGameState CurrentState { get { return s_currentState; } }
        /// <summary>
        /// Holds the value CurrentState had before the latest switch; for example, going from Title
        /// to Field leaves PrevState at Title.
        /// </summary>
        public static EGameState PrevState { get { return s_prevState; } }
        #endregion

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            // Routes the SwitchState command to SwitchState, which receives the target state's
            // name as a string.
            m_commandActionList.Add( EStateCommand.SwitchState, SwitchState );
        }

		private void Start()
		{
            // Start builds the first screen directly, with no fade and no SwitchState guard, using
            // m_nextState as it stands; the stay timer starts at zero so that screen's time counts
            // from now.
            GameVariable.StateStayTime = 0;
            GameVariable.StateVisitDate = DateTime.Now;
            CreateNextUI();
		}

        protected override void Update()
        {
            base.Update();

            // Runs whatever is subscribed to UpdateAction this frame; during a transition that is
            // NextState, which retries each frame until game data is ready.
            UpdateAction();
        }
        #endregion

        #region private method
        /// <summary>
        /// Builds the prefab for a state under this object and keeps it in m_currentUI. The
        /// previous UI must already be destroyed and m_currentUI cleared, as OnFadeOutFinished
        /// does. With no list entry for the state it warns and leaves m_currentUI null.
        /// </summary>
        private void CreateUI( EGameState i_state )
        {
            // CreatedUIの削除確認
            VallaraDebug.WarningLog( m_currentUI == null
                                 , "Not destroy currentUI! next=" + i_state );

            // Stateリソースパスを探す
            StateResourceInfo info = FindStateInfo( i_state );
            if( info == null )
            {
                VallaraDebug.WarningLog( "Nor found resource! state=" + i_state );
                return;
            }

            // UI生成
            m_currentUI = UIManager.Instance.CreateUI( info.Path, this.gameObject );
            VallaraDebug.NullAssert( m_currentUI, "Not created UI! path=" + info.Path );
        }

        private StateResourceInfo FindStateInfo( EGameState i_state )
        {
            // List.Find returns the first entry whose State matches, or null when none does, so
            // duplicate entries after the first are ignored.
            return m_resourceList.Find( ( StateResourceInfo param ) => { return param.State == i_state; } );
        }

        private void SetEnableUserControl( bool i_enable )
        {
            // Switches the UICamera component on or off on every current camera that has one and
            // sets UIBase.AndroidReturnEnable to match. Called with false when a switch starts and
            // with true after the fade-in, so the screens do not react to touches during the
            // fades.
            List<Camera> cameras = new List<Camera>( Camera.allCameras );
            cameras.ForEach( ( Camera cam ) =>
            {
                UICamera uiCam = cam.GetComponent<UICamera>();
                if( uiCam != null )
                {
                    uiCam.enabled = i_enable;
                }
            } );
            UIBase.AndroidReturnEnable = i_enable;
        }
        #endregion

        #region command method
        /// <summary>
        /// Starts a transition to the state named i_nextState. A second call before CreateNextUI
        /// resets m_nextState to None only warns, so two fades and two UI builds cannot overlap.
        /// </summary>
        private void SwitchState( string i_nextState )
        {
            //------------
            // 多重遷移防止
            //------------
            if( m_nextState != EGameState.None )
            {
                VallaraDebug.WarningLog( "already change state! next=" + m_nextState );
                return;
            }

            VallaraDebug.Log( "SwitchState :" + i_nextState );

            // 文字列から型情報へ
            foreach( EGameState check in Enum.GetValues( typeof( EGameState ) ) )
            {
                // The name must equal an EGameState name exactly; for example "Field" selects
                // EGameState.Field.
                if( i_nextState == check.ToString() )
                {
                    m_nextState = check;
                    break;
                }
            }

            //----------------
            // フェードアウト
            //----------------
            SetEnableUserControl( false );
            // The handler unsubscribes itself when it fires, so each fade-out runs it only once
            // for this transition.
            FadeController.Instance.OnFadeOutFinished += OnFadeOutFinished;
            FadeController.Instance.StartFadeOut();
        }
        #endregion

		#region Action Method
        /// <summary>
        /// Subscribed to UpdateAction once the old UI is gone. While GameDaemon reports game data
        /// not initialized it returns and tries again next frame. Once ready, it builds the new UI,
        /// starts the fade-in and unsubscribes itself so it runs once.
        /// </summary>
        private void NextState()
        {
            if( !GameDaemon.Instance.GameDataInitialized )
            {
                return;
            }

            //------------
            //UI生成
            //------------
            CreateNextUI();

            //--------------
            // フェードイン
            FadeController.Instance.OnFadeInFinished += OnFadeInFinished;
            FadeController.Instance.StartFadeIn();
            UpdateAction -= NextState;
        }

        private void CreateNextUI()
        {
            // Adds the whole seconds spent in the state being left; the cast drops the fraction,
            // so 42.7 s adds 42. The total stays in StateStayTime until after the PageVisit event
            // is sent and is then reset along with the visit time.
            GameVariable.StateStayTime += (ulong)(DateTime.Now - GameVariable.StateVisitDate).TotalSeconds;
            // 遷移
            CreateUI( m_nextState );
            // Clearing m_nextState here lets SwitchState accept new requests again.
            m_currentState = m_nextState;
            m_nextState = EGameState.None;

            //-----------------
            // 現在のStateを保存
            //-----------------
            s_prevState = s_currentState;
            s_currentState = m_currentState;

            // BGM判定
            StateResourceInfo info = FindStateInfo( m_currentState );
            VallaraDebug.NullAssert( info, "Not found state! state=" + m_currentState );
            // The BGM restarts only when it differs, so consecutive states that share a track keep
            // it playing.
            if( GameVariable.CurrentBGM != info.BGM )
            {
                SoundManger.Instance.PlayBGM( info.BGM, true );
                GameVariable.CurrentBGM = info.BGM;
            }

            //------------
            // 広告表示
            //------------
            ADManager.Instance.ShowAd( info.ADType );

            //------------
            // Flurry
            //------------
            FlurryManager.Instance.SendLogEvent( EFlurryID.PageVisit );
            GameVariable.StateVisitDate = DateTime.Now;
            GameVariable.StateStayTime = 0;
        }

        /// <summary>
        /// フェードアウト終了後処理
        /// </summary>
        private void OnFadeOutFinished()
        {
            // フェードアウト終了処理解除
            FadeController.Instance.OnFadeOutFinished -= OnFadeOutFinished;

            // ダイアログをすべて削除
            if( m_currentUI != null )
            {
                // m_currentUI is cleared at once so CreateUI later finds no leftover; OnDestroyUI
                // continues the switch when DestroyUI invokes it.
                m_currentUI.DestroyUI( OnDestroyUI );
                m_currentUI = null;
            }
            else
            {
                // With no current UI the same continuation runs immediately, with null.
                OnDestroyUI( null );
            }
        }

        /// <summary>
        /// フェードイン終了後処理
        /// </summary>
        private void OnFadeInFinished()
        {
            // フェードイン終了処理解除
            FadeController.Instance.OnFadeInFinished -= OnFadeInFinished;

            // Input returns only after the new screen has fully faded in.
            SetEnableUserControl( true );
        }

        /// <summary>
        /// Resets ResourceCache between screens and schedules NextState on the per-frame event
        /// rather than building the UI here.
        /// </summary>
        private void OnDestroyUI( UIBase i_ui )
        {
            // キャッシュ削除
            ResourceCache.Instance.Reset();

            //-----------------
            // 次のUI生成
            //-----------------
            UpdateAction += NextState;
        }
        #endregion
        #region SerializeField
        /// <summary>
        /// One inspector row per state: the prefab path to build, the BGM to play and the ad type
        /// to show; m_adType defaults to EAdType.Help.
        /// </summary>
        [Serializable]
        class StateResourceInfo
        {
            #region Property
            public EGameState State { get { return m_state; } }
            public string Path { get { return m_path; } }
            public EBGMType BGM { get { return m_bgm; } }
            public EAdType ADType { get { return m_adType; } }
            #endregion
            #region field
            [SerializeField]
            private EGameState m_state;
            [SerializeField]
            private EBGMType m_bgm;
            [SerializeField]
            private string m_path = string.Empty;
            [SerializeField]
            private EAdType m_adType = EAdType.Help;
            #endregion
        }

        [SerializeField]
        [EnumListLabel( typeof( EGameState ) )]
        private List<StateResourceInfo> m_resourceList = new List<StateResourceInfo>();
        #endregion
        #region private field
        /// <summary>
        /// Starts with an empty handler so invoking it in Update never meets a null delegate, even
        /// with no subscribers.
        /// </summary>
        event Action UpdateAction = () => { };

        private UIBase m_currentUI;
        private EGameState m_currentState;
        /// <summary>
        /// Non-None while a switch is pending; SwitchState uses it as its guard.
        /// </summary>
        private EGameState m_nextState;

        /// <summary>
        /// Static copies shared by all instances, backing CurrentState and PrevState.
        /// </summary>
        private static EGameState s_currentState     = EGameState.None;
        private static EGameState s_prevState        = EGameState.None;
        #endregion
    }
}

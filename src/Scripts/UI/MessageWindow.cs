/**
    @file       「MessageWindow.cs」
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI
{
    /*==========================================================================================*/
    /*    クラス                                                                                */
    /*==========================================================================================*/
    /*------------------------------------------------------------------------------------------*/
    /*  メッセージウィンドウ                                                                    */
    /*------------------------------------------------------------------------------------------*/
    public class MessageWindow : MonoBehaviour
    {
        //==========================================================================================
        // 外部参照用enum
        //==========================================================================================
        public enum EAnswer
        {
            /// <summary>
            /// Invalid is the value Answer holds from Awake until OnYes or OnNo is called.
            /// </summary>
            Invalid,
            Yes,
            No,
        }

        // 開く/閉じるアクション
        private enum EAction
        {
            /// <summary>
            /// Selects the open/close tween. Scale grows the window from CLOSE_SCALE to OPEN_SCALE;
            /// Move slides it in vertically from two screen heights below.
            /// </summary>
            Scale = 0,
            Move,
        };

        //==========================================================================================
        // メッセージ情報
        //==========================================================================================
        public class MessageInfo
        {
            //==============================================================
            // コンストラクタ
            //==============================================================
            public MessageInfo(string i_message)
            {
                // A message created this way has no OnChange callback, so paging past it runs
                // nothing extra.
                Message = i_message;
                OnChange = null;
            }

            public MessageInfo(string i_message, System.Action i_callback)
            {
                Message = i_message;
                OnChange = i_callback;
            }

            //==============================================================
            // プロパティ
            //==============================================================
            public string Message { get; private set; }         // メッセージ
            /// <summary>
            /// Invoked by NextPageInternal and PrevPageInternal for the message being left, before
            /// the index moves in either direction.
            /// </summary>
            public System.Action OnChange { get; private set; } // 遷移した時に呼ばれるCallback
        };

        //==========================================================================================
        // パラメータ
        //==========================================================================================
        // ウィンドウ表示完了時に呼ばれるコールバック
        public event System.Action<MessageWindow> OnOpenedCallback = delegate { };

        // ウィンドウが消えた時に呼ばれるコールバック
        public event System.Action<MessageWindow> OnClosedCallback = delegate { };

        // メッセージの最後まで表示された時に呼ばれるコールバック
        public event System.Action<MessageWindow> OnEndMessageCallback = delegate { };

        /// <summary>
        /// When true, Start moves straight into the opening animation. When false, the window waits
        /// in Hide until Show is called.
        /// </summary>
        [SerializeField][Header("Parameter")]
        private bool m_autoStart = true;    // 自動起動設定

        /// <summary>
        /// When true, the window hides itself once the last message has been passed. When false, it
        /// stays open and fires OnEndMessageCallback again on every further touch.
        /// </summary>
        [SerializeField]
        private bool m_closeIfTouch = true; // タッチした時に閉じるか

        [SerializeField][Header("ActionParameter")]
        private EAction m_actionType = EAction.Scale; // 開く/閉じるアクションの種類

        /// <summary>
        /// Maps the elapsed fraction of m_openActionTime to the tween's progress from 0 to 1.
        /// </summary>
        [SerializeField]
        private AnimationCurve m_openAnimationCurve = new AnimationCurve(   // 開くアニメーションカーブ
            new Keyframe(0.0f, 0.0f, 0.0f, 1.0f),
            new Keyframe(1.0f, 1.0f, 1.0f, 0.0f)
            );

        [SerializeField]
        private AnimationCurve m_closeAnimationCurve = new AnimationCurve(  // 閉じるアニメーションカーブ
            new Keyframe(0.0f, 0.0f, 0.0f, 1.0f),
            new Keyframe(1.0f, 1.0f, 1.0f, 0.0f)
            );

        [SerializeField]
        private float m_openActionTime = 0.5f;  // 開く時間(ｓ)

        [SerializeField]
        private float m_closeActionTime = 0.5f;  // 閉じる時間(ｓ)

        /// <summary>
        /// If this is not assigned, the Message setter and AddMessage do nothing. NextPageInternal
        /// then treats the first advance as the end of the messages.
        /// </summary>
        [SerializeField]
        private UILabel m_messageLabel = null;   // メッセージ表示Label

        /// <summary>
        /// Filled in Awake. The colliders are enabled only during the Show state, so touches cannot
        /// land while the window is opening, closing or hidden.
        /// </summary>
        private List<Collider> m_touchColliderList = new List<Collider>();                  // タッチするColliderリスト
        /// <summary>
        /// Pages of text shown in order; m_messageIndex points into this list.
        /// </summary>
        private List<MessageInfo> m_messageList = new List<MessageInfo>();                  // メッセージ管理リスト
        private Vallara.FSMState m_fsmState = new Vallara.FSMState();                               // 状態管理クラス
        /// <summary>
        /// Can go up to Count, or past it when m_closeIfTouch is false, meaning every message has
        /// been read.
        /// </summary>
        private int m_messageIndex = 0;                                                     // メッセージ位置
        /// <summary>
        /// Set by OnFinishedTween and polled by the Opening and Closing states to know when the
        /// tween is done.
        /// </summary>
        private bool m_finishedTween = false;                                               // Tween再生終了フラグ

        /// <summary>
        /// Shared by all windows: incremented in Awake and decremented in OnDestroy. IsExistWindow
        /// reads it to tell whether any window currently exists.
        /// </summary>
        private static int s_existWindowCount = 0;                                          // 現在存在するウィンドウの数
        
        //==========================================================================================
        // 公開プロパティ
        //==========================================================================================
        public string Message { // 表示するテキスト
            // Reads the label's current text rather than the message list, so the getter returns
            // what is on screen.
            get { return (m_messageLabel != null) ? m_messageLabel.text : string.Empty; }
            set {
                if (m_messageLabel == null) { return; }
                // Setting Message discards any queued messages and restarts at the single new one,
                // unlike AddMessage, which appends.
                m_messageList.Clear();
                m_messageList.Add(new MessageInfo(value));
                m_messageIndex = 0;
                m_messageLabel.text = value;
            }
        }

        /// <summary>
        /// Write-only helper that switches every collected collider on or off at once.
        /// </summary>
        private bool TouchCollider { set { m_touchColliderList.ForEach((col) => { col.enabled = value; }); } }      // Colliderの有効化
        public EAnswer Answer { get; private set; }     // YesNoの選択受けた時の結果
        public static bool IsExistWindow { get { return s_existWindowCount > 0; } }

        //==========================================================================================
        // プライベート定数
        //==========================================================================================
        private readonly Vector3 CLOSE_SCALE = new Vector3( 0.0f, 0.0f, 1.0f );   // 表示状態で動きを取る時の最小サイズ
        /// <summary>
        /// CLOSE_SCALE keeps z at 1, so only the x and y axes animate between the closed and open
        /// sizes.
        /// </summary>
        private readonly Vector3 OPEN_SCALE = new Vector3( 1.0f, 1.0f, 1.0f );    // 表示状態で動きを取る時の最大サイズ

        //==========================================================================================
        // メッセージ種類別の生成リソースパス
        //==========================================================================================
        private static readonly Dictionary<EMessageWindowType, string> RESOURCE_LIST = new Dictionary<EMessageWindowType, string>
        {
            { EMessageWindowType.Small, "MessageWindow/Small" },
            { EMessageWindowType.Terms, "MessageWindow/Terms" },
            { EMessageWindowType.PrivacyPolicy, "MessageWindow/PrivacyPolicy" },
            { EMessageWindowType.Question, "MessageWindow/Question" },
            { EMessageWindowType.SmallForStaff, "MessageWindow/SmallForStaff" },

            { EMessageWindowType.Bomb, "MessageWindow/Bomb" },
            { EMessageWindowType.UpdateVersion, "MessageWindow/UpdateVersion" },
            { EMessageWindowType.UpdateInformation, "MessageWindow/UpdateInformation" },
            
            { EMessageWindowType.MinigameHint, "MessageWindow/MinigameHint" },
            { EMessageWindowType.MinigameAbort, "MessageWindow/MinigameAbort" },
            { EMessageWindowType.MinigameResult, "Minigame/Common/Result/MinigameResult" },

            { EMessageWindowType.HamsterCounter, "MessageWindow/HamsterCounter" },
            
            { EMessageWindowType.Record_Start, "MessageWindow/Record/RecordStart" },
            { EMessageWindowType.Record_Finish, "MessageWindow/Record/RecordFinish" },
            { EMessageWindowType.Record_Cancel, "MessageWindow/Record/RecordCancel" },
        };
        

        //==========================================================================================
        //    パブリック メソッド
        //==========================================================================================
        /*------------------------------------------------------------------------------------------*/
        /*  初期化処理                                                                              */
        /*------------------------------------------------------------------------------------------*/
        protected virtual void Awake()
        {
            // Paired with the decrement in OnDestroy to track how many windows are alive.
            s_existWindowCount++;

            // 全てのCollierを取得
            m_touchColliderList = new List<Collider>( gameObject.GetComponentsInChildren<Collider>() );
            // Also adds the collider reached through the component's collider property on this
            // GameObject.
            if( collider != null ) { m_touchColliderList.Add( collider ); }

            // 動作アクションによってスケールを初期化
            if( m_actionType == EAction.Scale ) {
                // Starting at zero scale lets the opening TweenScale grow the window from nothing
                // to OPEN_SCALE.
                transform.localScale = CLOSE_SCALE;
            } else if( m_actionType == EAction.Move ) {
                Vector3 pos = transform.localPosition;
                // The window is pushed two screen heights down, and State_Opening_Begin adds the
                // same amount back. For example, y 0 on a 1080-pixel-high screen becomes -2160,
                // and the opening tween targets 0 again.
                pos.y -= Screen.height * 2.0f;
                transform.localPosition = pos;
            }

            // YesNoの結果リセット
            Answer = EAnswer.Invalid;

            // ステートパターンを登録
            RegistryState();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  起動処理                                                                                */
        /*------------------------------------------------------------------------------------------*/
        protected virtual void Start()
        {
            // Start picks the first state after Awake has registered all the states.
            if (m_autoStart) {
                m_fsmState.ChangeState( State_Opening );
            } else {
                m_fsmState.ChangeState( State_Hide );
            }
        }

        /*------------------------------------------------------------------------------------------*/
        /*  更新                                                                                    */
        /*------------------------------------------------------------------------------------------*/
        private void Update()
        {
            // ステート更新
            m_fsmState.Update();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  破棄処理                                                                                */
        /*------------------------------------------------------------------------------------------*/
        private void OnDestroy()
        {
            s_existWindowCount--;
            // Clamps the counter so that an extra OnDestroy can never leave it negative.
            s_existWindowCount = Mathf.Max( s_existWindowCount, 0 );
        }

        /*------------------------------------------------------------------------------------------*/
        /*  メッセージウィンドウの生成                                                              */
        /*------------------------------------------------------------------------------------------*/
        /**
         *  @param[in]  i_parent    子にするオブジェクト
         *  @return 生成したウィンドウ
         */
        public static MessageWindow CreateWindow( EMessageWindowType i_type, GameObject i_parent )
        {
            // Non-generic shortcut that returns the base MessageWindow component.
            return CreateWindow<MessageWindow>(i_type, i_parent);
        }

        /*------------------------------------------------------------------------------------------*/
        /*  メッセージウィンドウの生成                                                              */
        /*------------------------------------------------------------------------------------------*/
        /**
         *  @param[in]  i_parent    子にするオブジェクト
         *  @return 生成したウィンドウ
         */
        public static TWindow CreateWindow<TWindow>(EMessageWindowType i_type, GameObject i_parent) where TWindow : MessageWindow
        {
            // The type must have an entry in RESOURCE_LIST; the entry supplies the prefab path to
            // load.
            Vallara.VallaraDebug.Assert(RESOURCE_LIST.ContainsKey(i_type), "Not resource type! type=" + i_type);
            var go = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject( RESOURCE_LIST[i_type] );
            // Parents the loaded object under i_parent through GameUtility before the component is
            // looked up.
            GameSystem.GameUtility.AttachParentGameObject( ref go, i_parent );
            // The prefab must carry a component of type TWindow. A subclass such as
            // MinigameHintWindow needs its own prefab for this lookup to succeed.
            var messageWindow = go.GetComponent<TWindow>();
            Vallara.VallaraDebug.NullAssert(messageWindow, "Not found component=" + typeof(TWindow));
            return messageWindow;
        }

        /*------------------------------------------------------------------------------------------*/
        /*  メッセージウィンドウの表示                                                              */
        /*------------------------------------------------------------------------------------------*/
        public void Show()
        {
            // Show has an effect only from the Hide state. Calls made while the window is opening,
            // closing or already shown are ignored.
            if( m_fsmState.IsCurrent( State_Hide ) ) {

                // 隠す状態でない場合は処理を行わない
                m_fsmState.ChangeState( State_Opening );
            }
        }

        /*------------------------------------------------------------------------------------------*/
        /*  メッセージウィンドウを非表示                                                            */
        /*------------------------------------------------------------------------------------------*/
        public void Hide()
        {
            // Hide has an effect only from the Show state, so repeated touches cannot restart the
            // closing tween.
            if( m_fsmState.IsCurrent( State_Show ) ) {

                // 表示中でない場合は処理を行わない
                m_fsmState.ChangeState( State_Closing );
            }
        }

        /*------------------------------------------------------------------------------------------*/
        /*  メッセージの追加                                                                        */
        /*------------------------------------------------------------------------------------------*/
        /**
         *  @param[in]  i_message   追加するメッセージ
         */
        public void AddMessage(string i_message)
        {
            // Wraps the text in a MessageInfo with no OnChange callback.
            AddMessage(new MessageInfo(i_message));
        }

        public void AddMessage(MessageInfo i_messageInfo)
        {
            Vallara.VallaraDebug.NullAssert(i_messageInfo, "Not set i_messageInfo!");

                        
            if (m_messageLabel == null) {

                // メッセージ表示Labelがない場合は処理を行わない
                return;
            }

            // 一つ目のメッセージの場合は設定
            if (m_messageList.Count == 0) {
                // Only the first message is written to the label immediately; later ones wait in
                // the list until NextPageInternal reaches them.
                m_messageLabel.text = i_messageInfo.Message;
            }
            m_messageList.Add(i_messageInfo);
        }

        /*------------------------------------------------------------------------------------------*/
        /*  次のページへ                                                                            */
        /*------------------------------------------------------------------------------------------*/
        public void NextPage()
        {
            // 待機状態ではない場合は処理を行わない
            if (!m_fsmState.IsCurrent(State_Show)) {
                // Touches and button presses during the open or close tweens never move the page.
                return;
            }
            NextPageInternal();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  前のページへ                                                                            */
        /*------------------------------------------------------------------------------------------*/
        public void PrevPage()
        {
            // 待機状態ではない場合は処理を行わない
            if (!m_fsmState.IsCurrent(State_Show)) {
                return;
            }
            PrevPageInternal();
        }
        
        //==========================================================================================
        //    プロテクト メソッド
        //==========================================================================================
        /*------------------------------------------------------------------------------------------*/
        /*  ウィンドウの状態更新                                                                    */
        /*------------------------------------------------------------------------------------------*/
        protected virtual void UpdateWindowState()
        {
        }

        /*------------------------------------------------------------------------------------------*/
        /*  次へページ内部処理                                                                      */
        /*------------------------------------------------------------------------------------------*/
        protected virtual void NextPageInternal()
        {
            // 終わったメッセージ情報を処理
            if (m_messageIndex < m_messageList.Count && m_messageList[m_messageIndex].OnChange != null) {
                m_messageList[m_messageIndex].OnChange();
            }
            
            // メッセージを進める
            m_messageIndex++;

            // 次のメッセージ情報を設定、終わっていた場合は画面を閉じる
            if (m_messageLabel != null && m_messageIndex < m_messageList.Count) {
                m_messageLabel.text = m_messageList[m_messageIndex].Message;
            } else {
                OnEndMessageCallback(this);

                // メッセージを読み終わったら自身を閉じる
                if (m_closeIfTouch) {
                    Hide();
                }
            }
        }

        /*------------------------------------------------------------------------------------------*/
        /*  前へページ内部処理                                                                      */
        /*------------------------------------------------------------------------------------------*/
        protected virtual void PrevPageInternal()
        {
            // At the first message there is nothing to go back to, and no callback runs.
            if (m_messageIndex == 0) { return; }

            // 終わったメッセージ情報を処理
            if (m_messageIndex < m_messageList.Count && m_messageList[m_messageIndex].OnChange != null) {
                m_messageList[m_messageIndex].OnChange();
            }

            // メッセージを戻す
            m_messageIndex--;

            // 前のメッセージ情報を設定
            if (m_messageLabel != null) {
                // After the step back the index is at most Count-1, so the list read stays in
                // range unless the list is empty.
                m_messageLabel.text = m_messageList[m_messageIndex].Message;
            } else {
                return;
            }
        }


        //==========================================================================================
        //    パブリック メソッド（コールバック用）
        //==========================================================================================
        /*------------------------------------------------------------------------------------------*/
        /*  タッチ時のコールバック                                                                  */
        /*------------------------------------------------------------------------------------------*/
        public virtual void OnTouch()
        {
            // Default touch behaviour is to advance one message. Subclasses override this, and
            // Android's Escape key also routes through it.
            NextPage();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  YesNoでYesを選択                                                                        */
        /*------------------------------------------------------------------------------------------*/
        public void OnYes()
        {
            // Answer is set before NextPage so that OnChange and OnEndMessageCallback handlers can
            // read the choice.
            Answer = EAnswer.Yes;
            NextPage();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  YesNoでNoを選択                                                                         */
        /*------------------------------------------------------------------------------------------*/
        public void OnNo()
        {
            Answer = EAnswer.No;
            NextPage();
        }

        /*------------------------------------------------------------------------------------------*/
        /*  アニメーション終了時に呼ばれるコールバック                                              */
        /*------------------------------------------------------------------------------------------*/
        private void OnFinishedTween()
        {
            // Registered on each open and close tween; the state polling m_finishedTween then
            // makes the transition.
            m_finishedTween = true;
        }

        //==========================================================================================
        //    プライベート メソッド(ステート)
        //==========================================================================================
        /*------------------------------------------------------------------------------------------*/
        /*  ステートパターンの登録                                                                  */
        /*------------------------------------------------------------------------------------------*/
        private void RegistryState()
        {
            // Reset clears earlier registrations. Each state is then registered with its per-frame
            // update, its entry and its exit method.
            m_fsmState.Reset();
            m_fsmState.Registry(State_Hide,     State_Hide_Begin,       State_Hide_End);
            m_fsmState.Registry(State_Opening,  State_Opening_Begin,    State_Opening_End);
            m_fsmState.Registry(State_Show,     State_Show_Begin,       State_Show_End);
            m_fsmState.Registry(State_Closing,  State_Closing_Begin,    State_Closing_End);
        }

        // Hide状態
        private void State_Hide_Begin() {   }

        private void State_Hide() {   }

        private void State_Hide_End() {   }

        // Opening状態
        private void State_Opening_Begin()
        {
            UITweener tween;

            // スケールによる登場
            if( m_actionType == EAction.Scale ) {

                // TweenScale drives the window from its current scale, CLOSE_SCALE after Awake or
                // a close, up to OPEN_SCALE.
                tween = TweenScale.Begin( gameObject, m_openActionTime, OPEN_SCALE );

            // 移動による登場
            } else {

                Vector3 pos = transform.localPosition;

                // Adds back the two screen heights taken off in Awake or State_Closing_Begin, so
                // the window ends at its placed position.
                pos.y += Screen.height * 2.0f;
                tween = TweenPosition.Begin( gameObject, m_openActionTime, pos );
            }
            tween.animationCurve = m_openAnimationCurve;
            // Clearing first keeps exactly one OnFinishedTween handler, even if the tween
            // component is reused across opens and closes.
            tween.onFinished.Clear();
            tween.onFinished.Add( new EventDelegate( OnFinishedTween ) );
            
            // The flag is cleared here so that a finish left over from an earlier tween cannot end
            // this state early.
            m_finishedTween = false;
        }

        private void State_Opening()
        {
            // アニメーション終了
            if( m_finishedTween ) {
                // The state moves on only after the tween reports completion, so the colliders are
                // not enabled mid-animation.
                m_fsmState.ChangeState( State_Show );
            }
        }

        private void State_Opening_End()
        {
            // Fired as Opening exits, which happens only when the tween has finished.
            OnOpenedCallback.Invoke( this );
        }
        
        // Show状態
        private void State_Show_Begin()
        {
            // Touch input is accepted only in this state; State_Show_End turns it off again.
            TouchCollider = true;
        }

        private void State_Show()
        {
            // 派生先の状態更新
            UpdateWindowState();

            // エスケープキーで戻るの処理
            if( Application.platform == RuntimePlatform.Android ) {
                // On Android, Escape acts like a touch, going through the possibly overridden
                // OnTouch.
                if( Input.GetKeyDown( KeyCode.Escape ) ) { OnTouch(); }
            }
        }
        
        private void State_Show_End()
        {
            TouchCollider = false;
        }

        // Closing状態
        private void State_Closing_Begin()
        {
            UITweener tween;

            // スケールによる退場
            if( m_actionType == EAction.Scale ) {

                // Shrinks back to CLOSE_SCALE so that a later Show can replay the same opening
                // tween.
                tween = TweenScale.Begin( gameObject, m_closeActionTime, CLOSE_SCALE );

                // 移動による退場
            } else {

                Vector3 pos = transform.localPosition;

                pos.y -= Screen.height * 2.0f;
                // Moves the window two screen heights down again, which restores the offset that
                // the next opening expects.
                tween = TweenPosition.Begin( gameObject, m_closeActionTime, pos );
            }
            tween.animationCurve = m_closeAnimationCurve;
            tween.onFinished.Clear();
            tween.onFinished.Add( new EventDelegate( OnFinishedTween ) );

            m_finishedTween = false;
        }

        private void State_Closing()
        {
            // アニメーション終了
            if( m_finishedTween ) {
                // The window ends in Hide rather than being destroyed, so Show can open it again.
                m_fsmState.ChangeState( State_Hide );
            }
        }

        private void State_Closing_End()
        {
            // Fired as Closing exits. Subscribers such as the hint window's finish callback run
            // once the close animation is complete.
            OnClosedCallback.Invoke( this );
        }
    }
}

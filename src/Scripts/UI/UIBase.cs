/*
 * Abstract base for screens that form a chain of parent and child UIs, which talk to each other
 * through Unity SendMessage. Awake groups every anchored child object by screen side so the UI can
 * be shown or hidden one side at a time. A command or parameter sent by a child reaches the
 * parent's OnReceiveCommand or OnReceiveParameter. There it runs a handler registered in the
 * matching dictionary, or else is forwarded one level up. Function calls run locally and are
 * always forwarded. DestroyUI tears down the tracked child first, calls OnRelease and then
 * destroys the object; callbacks run from OnDestroy.
 */
using System;
using System.Collections.Generic;
using GameSystem;
using UnityEngine;
using UI;

namespace UI
{

    /// <summary>
    /// 全てのUIの規定クラス
    /// </summary>
    public abstract class UIBase : MonoBehaviour
    {
        /// <summary>
        /// オブジェクトを表示する位置の種類
        /// </summary>
        public enum EObjectPosition
        {
            Top = 0,
            Bottom,
            Left,
            Right,
            Center,
        };


        /// <summary>
        /// ボタンを無効にするための情報
        /// </summary>
        private class DisableButtonInformation
        {
            /// <summary>
            /// Pairs a collider with whether it was enabled before DisableButtonCollision turned it
            /// off, so EnableButtonCollision can put back that exact state.
            /// </summary>
            public DisableButtonInformation(Collider i_col, bool i_oldCollision)
            {
                Collision = i_col;
                OldCollisionFlag = i_oldCollision;
            }
            /// <summary>
            /// 管理Collider
            /// </summary>
            public Collider Collision { get; private set; }
            /// <summary>
            /// 元のコリジョン状態
            /// </summary>
            public bool OldCollisionFlag { get; private set; }
        };


        /// <summary>
        /// 生成したUIの親オブジェクト
        /// </summary>
        protected GameObject m_parentObject = null;

        /// <summary>
        /// 子UI
        /// </summary>
        protected UIBase m_childUI = null;

        /// <summary>
        /// コマンド対応タブル
        /// </summary>
        protected Dictionary<EStateCommand, Action<string>> m_commandActionList = new Dictionary<EStateCommand, Action<string>>();
        /// <summary>
        /// パラメータ設定対応タブル
        /// </summary>
        protected Dictionary<string, Action<object>> m_setParamActionList = new Dictionary<string, Action<object>>();
        /// <summary>
        /// 関数対応タブル
        /// </summary>
        protected Dictionary<string, Action<GameObject>> m_funcActionList = new Dictionary<string, Action<GameObject>>();
        /// <summary>
        /// oUIが持つオブジェクトのリスト
        /// </summary>
        private Dictionary<EObjectPosition, List<GameObject>> m_objectList = new Dictionary<EObjectPosition, List<GameObject>>();
        /// <summary>
        /// 無効にするボタンの情報
        /// </summary>
        private List<DisableButtonInformation> m_disableButtonInfoList = new List<DisableButtonInformation>();


        /// <summary>
        /// 破棄時のコールバック
        /// </summary>
        private event Action<UIBase> OnDestroyCallback = delegate { };


        /// <summary>
        /// アンドロイドの戻るボタンが有効かどうか
        /// </summary>
        public static bool AndroidReturnEnable { get; set; }


        /// <summary>
        /// Overrides must call base.Awake, as TotalPageUIManager does. Otherwise m_objectList has
        /// no keys, and ShowObject and HideObject throw KeyNotFoundException.
        /// </summary>
        protected virtual void Awake()
        {
            CollectGameObject();
        }

        protected virtual void Update()
        {
            // The back key is handled only when all five conditions hold: the platform is Android,
            // Escape went down this frame, the static flag is on, no MessageWindow is open and the
            // saved tutorial step is Complete. Every instance that runs this base Update checks
            // the same key press on its own.
            if (Application.platform == RuntimePlatform.Android
              && Input.GetKeyDown(KeyCode.Escape)
              && AndroidReturnEnable
              && !MessageWindow.IsExistWindow
              && (Vallara.Singleton<SaveSystem.SaveVariable>.Instance.TutorialStep == Tutorial.ETutorialStep.Complete))
            {
                OnAndroidReturn();
            }
        }

        protected virtual void OnDestroy()
        {
            // The event starts with an empty delegate, so it can be invoked even when no callback
            // was added. Callbacks passed to DestroyUI run here.
            Vallara.VallaraDebug.Log("UI Destroy " + gameObject.name);
            // 破棄時のコールバックを呼ぶ
            OnDestroyCallback(this);
        }

        ///---------------------------------------------------------
        /// <summary>
        ///  UI初期化 本来のコンストラクタ
        /// 親のオブジェクトを初期化するための処理
        /// </summary>
        public void Initialize(GameObject i_parent)
        {
            Vallara.VallaraDebug.NullAssert(i_parent, "Not found i_parent!");

            // SendCommand, SendParameter and CallParentFunc deliver their messages to this object.
            m_parentObject = i_parent;
        }

        /// <summary>
        /// UIを削除する
        /// </summary>
        public void DestroyUI()
        {
            DestroyUI(null);
        }

        /// <summary>
        /// UIを削除する
        /// </summary>
        /// <param name="i_callback">完了時のコールバック関数</param>
        public void DestroyUI(Action<UIBase> i_callback)
        {
            // A null callback is skipped. A non-null callback is added once per call, so calling
            // DestroyUI twice with the same callback runs it twice.
            if (i_callback != null)
            {
                OnDestroyCallback += i_callback;
            }

            // The tracked child is asked to destroy itself first, then OnRelease runs, then this
            // object is destroyed. With a child, OnDeletedAllChildUI runs later from the child's
            // OnDestroy through OnDestroyChildUI. With no child, it runs at once, before
            // OnRelease.
            DeleteChildUI();
            OnRelease();

            // Unityの file → Builtting settings → Player Setting→　で
            // 「Defered Call On Destroy」を設定してないと、
            // これが終わるまではDestroyやAwakeが呼ばれない。
            Destroy(gameObject);
        }

        /// <summary>
        /// 全てのオブジェクトを表示する
        /// </summary>
        public void ShowObject()
        {
            // 全ての種類ごとにオブジェクトを表示する
            foreach (EObjectPosition objpos in Enum.GetValues(typeof(EObjectPosition)))
            {
                // Covers all five positions, Center included.
                ShowObject(objpos);
            }
        }

        /// <summary>
        /// 指定した種類のオブジェクトを表示する
        /// </summary>
        public void ShowObject(EObjectPosition i_objPos)
        {
            // 回転しながら対象のオブジェクトを表示する
            m_objectList[i_objPos].ForEach((GameObject obj) =>
            {
                // Only objects collected in Awake are listed, so anchors added later are not
                // affected.
                obj.SetActive(true);
            });
        }

        /// <summary>
        /// 全てのオブジェクトを非表示にする
        /// </summary>
        public void HideObject()
        {
            // 全ての種類ごとにオブジェクトを非表示にする
            foreach (EObjectPosition objpos in Enum.GetValues(typeof(EObjectPosition)))
            {
                HideObject(objpos);
            }
        }

        /// <summary>
        /// 指定した種類のオブジェクトを非表示にする
        /// </summary>
        public void HideObject(EObjectPosition i_objPos)
        {
            // 回転しながら対象のオブジェクトを非表示にする
            m_objectList[i_objPos].ForEach((GameObject obj) =>
            {
                obj.SetActive(false);
            });
        }

        /// <summary>
        /// ボタンの接触判定を有効にする
        /// </summary>
        public void EnableButtonCollision()
        {
            // Each collider gets back its saved state rather than simply true, so one that was
            // already off stays off. Clearing the list lets the next DisableButtonCollision record
            // fresh states.
            m_disableButtonInfoList.ForEach((info) =>
            {
                info.Collision.enabled = info.OldCollisionFlag;
            });

            m_disableButtonInfoList.Clear();
        }

        /// <summary>
        /// ボタンの接触判定を無効にする
        /// </summary>
        public void DisableButtonCollision()
        {
            // GetComponentsInChildren without includeInactive includes this object's own colliders
            // but skips colliders on inactive objects, so those are neither recorded nor changed.
            Collider[] colliderList = this.gameObject.GetComponentsInChildren<Collider>();

            foreach (Collider col in colliderList)
            {
                // すでに無効にしているコリジョンは判定を行わない
                if (m_disableButtonInfoList.Find(info => (info.Collision == col)) != null)
                {
                    // Skipping a collider that is already recorded keeps its original state. For
                    // example, an enabled collider is saved as true and turned off. A second
                    // DisableButtonCollision finds it and skips it instead of saving false, so
                    // EnableButtonCollision still turns it back on.
                    continue;
                }

                // 無効にする前の判定情報を入れておく
                m_disableButtonInfoList.Add(new DisableButtonInformation(col, col.enabled));

                col.enabled = false;
            }
        }

        ///---------------------------------------------------------
        /// <summary>
        /// 削除前処理
        /// 継承先でこれを上書きする
        /// </summary>
        protected virtual void OnRelease()
        {

        }

        /// <summary>
        /// UI削除後処理
        /// 継承先でこれを上書きすることで
        /// UI削除後処理内容を決められる
        /// </summary>
        protected virtual void OnDeletedAllChildUI()
        {

        }

        /// <summary>
        /// Android端末の戻るボタンが押されたときの処理
        /// </summary>
        protected virtual void OnAndroidReturn()
        {

        }



        /// <summary>
        /// 子UIを生成
        /// </summary>
        protected TUIType CreateChildUI<TUIType>(string i_resourcePath) where TUIType : UIBase
        {
            // The new UI is parented under this object and initialized with it, so its commands
            // arrive at this object's OnReceiveCommand. It is not stored in m_childUI here.
            // Callers must assign it if DeleteChildUI or SendCommandToChild should reach it.
            Vallara.VallaraDebug.Assert(string.IsNullOrEmpty(i_resourcePath) == false, "Not set i_resourcePath!");

            GameObject obj = Vallara.Singleton<ResourceCache>.Instance.LoadGameObject(i_resourcePath);
            GameUtility.AttachParentGameObject(ref obj, this.gameObject);

            TUIType ctrl = obj.GetComponent<TUIType>();
            Vallara.VallaraDebug.NullAssert(ctrl, "Not set UIBase!");

            ctrl.Initialize(this.gameObject);

            return ctrl;
        }

        /// <summary>
        /// 子UIを生成
        /// </summary>
        protected UIBase CreateChildUI(string i_resourcePath)
        {
            return CreateChildUI<UIBase>(i_resourcePath);
        }

        /// <summary>
        /// 子UIを破棄する
        /// </summary>
        protected void DeleteChildUI()
        {
            if (m_childUI != null)
            {
                // 破棄できたらOnDestroyChildUIを呼ぶように指定しておく
                m_childUI.DestroyUI(OnDestroyChildUI);
            }
            else
            {
                OnDeletedAllChildUI();
            }
        }

        ///---------------------------------------------------------
        /// <summary>
        /// 状態遷移管理オブジェクトにコマンドを送る
        /// </summary>
        /// <param name="i_command">送るコマンド</param>
        protected void SendCommand(EStateCommand i_command)
        {
            SendCommand(i_command, string.Empty);
        }

        /// <summary>
        /// 状態遷移管理オブジェクトにコマンドを送る
        /// </summary>
        /// <param name="i_command">送るコマンド</param>
        /// <param name="i_option">オプション</param>
        protected void SendCommand(EStateCommand i_command, string i_option)
        {
            Vallara.VallaraDebug.WarningLog(m_parentObject != null, "Not found ParentObject!");

            if (m_parentObject != null)
            {
                // SendMessage calls OnReceiveCommand on every component of the parent object that
                // has that method. With the default options, Unity logs an error if none does. The
                // StateCommand carries this object as the sender.
                m_parentObject.SendMessage("OnReceiveCommand", new StateCommand(this.gameObject, i_command, i_option));
            }
        }

        /// <summary>
        /// 状態遷移管理オブジェクトにパラメータを送る
        /// </summary>
        protected void SendParameter(string i_name, object i_param)
        {
            // Unlike SendCommand, a missing parent is passed over without a warning call.
            if (m_parentObject != null)
            {
                var arg = new StateParameter(this.gameObject, i_name, i_param);
                m_parentObject.SendMessage("OnReceiveParameter", arg);
            }
        }

        /// <summary>
        /// 親UIの関数をよびだす
        /// </summary>
        protected void CallParentFunc(string i_name)
        {
            if (m_parentObject != null)
            {
                var arg = new StateFunc(this.gameObject, i_name);
                m_parentObject.SendMessage("OnReceiveCallFunc", arg);
            }
        }

        /// <summary>
        /// 子UIにコマンドを送る
        /// </summary>
        protected void SendCommandToChild(string i_func)
        {
            if (m_childUI != null)
            {
                // Calls the named method on every component of the child's object that has it.
                m_childUI.SendMessage(i_func);
            }
        }

        ///---------------------------------------------------------
        /// <summary>
        /// 子UIを削除後処理
        /// </summary>
        private void OnDestroyChildUI(UIBase i_ui)
        {
            // 子UIを削除後処理を呼ぶ
            OnDeletedAllChildUI();
        }


        /// <summary>
        /// オブジェクトの収集
        /// </summary>
        private void CollectGameObject()
        {
            // オブジェクトリストを初期化
            m_objectList.Clear();
            // Every position gets a list up front, even when no anchor uses it, so a lookup by
            // position always finds its key.
            foreach (EObjectPosition key in Enum.GetValues(typeof(EObjectPosition)))
            {
                m_objectList.Add(key, new List<GameObject>());
            }


            // 制御するオブジェクトを探す
            // UIAnchorコンポーネントを探す
            UIAnchor[] anchorList = this.gameObject.GetComponentsInChildren<UIAnchor>();

            // Each UIAnchor found on this object or its active children is filed by side. The
            // anchor's whole GameObject is what later gets shown or hidden.
            foreach (UIAnchor anchor in anchorList)
            {
                // コンポーネントが含まれているオブジェクトは表示オブジェクトとみなす
                EObjectPosition objpos = ConvertUIAnchorSideToObjectPos(anchor);

                // リストに含める
                m_objectList[objpos].Add(anchor.gameObject);
            }
        }

        /// <summary>
        /// UIAnchorのサイド情報をオブジェクト種類情報に変換する
        /// </summary>
        private EObjectPosition ConvertUIAnchorSideToObjectPos(UIAnchor i_anchor)
        {
            Vallara.VallaraDebug.NullAssert(i_anchor, "Not set i_anchor!");

            // The three bottom sides map to Bottom and the three top sides to Top. Left and Right
            // map directly, and any other side, such as Center, maps to Center.
            if ((i_anchor.side == UIAnchor.Side.Bottom)
              || (i_anchor.side == UIAnchor.Side.BottomLeft)
              || (i_anchor.side == UIAnchor.Side.BottomRight))
            {
                return EObjectPosition.Bottom;
            }
            else if ((i_anchor.side == UIAnchor.Side.Top)
              || (i_anchor.side == UIAnchor.Side.TopLeft)
              || (i_anchor.side == UIAnchor.Side.TopRight))
            {
                return EObjectPosition.Top;
            }
            else if (i_anchor.side == UIAnchor.Side.Left)
            {
                return EObjectPosition.Left;
            }
            else if (i_anchor.side == UIAnchor.Side.Right)
            {
                return EObjectPosition.Right;
            }

            return EObjectPosition.Center;
        }

        /// <summary>
        /// コマンドを子UIから受け取った時
        /// </summary>
        private void OnReceiveCommand(StateCommand i_command)
        {
            // A command is handled by the nearest level that registered it and stops there.
            // Otherwise SendCommand forwards it to this object's own parent, with this object as
            // the new sender. At a UI with no parent, it goes no further.
            Vallara.VallaraDebug.NullAssert(i_command, "Not set i_command!");


            // 自分で処理するコマンドを探す
            if (m_commandActionList.ContainsKey(i_command.Command))
            {
                // この場合は関数実行
                m_commandActionList[i_command.Command](i_command.Option);

                return;
            }

            // 親に送る
            SendCommand(i_command.Command, i_command.Option);
        }

        /// <summary>
        /// パラメータを子UIから受け取った時
        /// </summary>
        private void OnReceiveParameter(StateParameter i_param)
        {
            // Parameters follow the same rule as commands: the first level with a handler for the
            // name consumes the parameter, otherwise it moves up a level. At a UI with no parent
            // it is dropped.
            Vallara.VallaraDebug.NullAssert(i_param, "Not set i_command!");
            
            // 自分で処理するコマンドを探す
            if (m_setParamActionList.ContainsKey(i_param.Name))
            {
                // この場合は関数実行
                m_setParamActionList[i_param.Name](i_param.Param);

                return;
            }

            // 親に送る
            SendParameter(i_param.Name, i_param.Param);
        }

        /// <summary>
        /// 関数の呼び出し 自分の関数を探して実行し
        /// 親の関数の呼び出しも行う
        /// </summary>
        void OnReceiveCallFunc(StateFunc i_param)
        {
            // Unlike a command, a function call does not stop at a match. Each level runs its
            // handler if it has one and then forwards the name, so every ancestor that registered
            // it runs it. Each forwarding step builds a new StateFunc, so a handler receives the
            // immediate child's object as Sender, not the original caller's.
            Vallara.VallaraDebug.NullAssert(i_param, "Not set i_command!");

            // 自分で処理するコマンドを探す
            if (m_funcActionList.ContainsKey(i_param.Name))
            {
                // この場合は関数実行
                m_funcActionList[i_param.Name](i_param.Sender);
            }

            CallParentFunc(i_param.Name);
        }
    };
}

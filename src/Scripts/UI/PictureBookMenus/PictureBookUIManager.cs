/*
 * Drives the picture book screen as a two-state machine whose catalog and detail states each show
 * a child UI that is built on first entry and only hidden afterwards. Awake registers both states
 * and hooks the switch-state and button commands, plus the "MandragoraID" parameter, into the base
 * class's handler tables. Start enters the catalog, and Update ticks the machine every frame. A
 * mandragora ID set through the parameter is held in a field and passed to the detail UI each time
 * the detail state begins, so the ID must be set before switching to Detail.
 */
using Vallara;
using Gameplay.PictureBook;
using GameSystem;
using UnityEngine;

namespace UI
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// 図鑑担当UIクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookUIManager : UIBase
    {
        /// <summary>
        /// ステートにおける使用メニュー
        /// </summary>
        public enum EMenu
        { 
            /// <summary>
            /// Names must match the strings sent with the switch-state command, since OnSelectPanel
            /// parses them by name.
            /// </summary>
            Catalog,
            Detail, 
        }

        //-------------------------------------------------------------------------
        // Private Method.
        //-------------------------------------------------------------------------

        /// <summary>
        /// 起動.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            RegistryState();
            m_commandActionList.Add(EStateCommand.SwitchState, OnSelectPanel);
            m_commandActionList.Add(EStateCommand.PushedButton, OnPushButton);
            m_setParamActionList.Add("MandragoraID", OnSetMandragoraID);
        }
        
        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            // 開始ステートにする.
            m_fsmState.ChangeState(State_Catalog);
        }

        /// <summary>
        /// 更新.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            m_fsmState.Update();
        }

        /// <summary>
        /// アンドロイドのBackボタンを受け取る.
        /// </summary>
        protected override void OnAndroidReturn()
        {
            base.OnAndroidReturn();
            // Back steps out one level: from the catalog it leaves the picture book for the Farm
            // game state, and from the detail it returns to the catalog.
            if (m_fsmState.IsCurrent(State_Catalog))
            {
                SendCommand(EStateCommand.SwitchState, EGameState.Farm.ToString());
            }
            else
            {
                m_fsmState.ChangeState(State_Catalog);
            }

        }

        /// <summary>
        /// ステートを登録する.
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Registry(State_Catalog, State_Catalog_Begin, State_Catalog_End);
            m_fsmState.Registry(State_Detail, State_Detail_Begin, State_Detail_End);
        }

        /// <summary>
        /// パネルを遷移する.
        /// </summary>
        private void OnSelectPanel(string i_idStr)
        {
            // Enum.Parse is case-sensitive and throws for a name outside EMenu, but a numeric
            // string such as "5" parses to an undefined value that matches neither branch below,
            // so nothing changes.
            EMenu id = (EMenu)System.Enum.Parse(typeof(EMenu), i_idStr);

            if (EMenu.Catalog == id)
            {
                m_fsmState.ChangeState(State_Catalog);
                return;
            }
            if (EMenu.Detail == id)
            {
                m_fsmState.ChangeState(State_Detail);
                return;
            }
        }

        /// <summary>
        /// ボタンが押された.
        /// </summary>
        private void OnPushButton(string i_button)
        {
            // Only "Return" is handled, going back to the catalog from whichever state is current;
            // any other name just logs a warning.
            switch (i_button)
            {
                case "Return":
                    m_fsmState.ChangeState(State_Catalog);
                    break;
                default:
                    Vallara.VallaraDebug.WarningLog("Invalid pushed button! name=" + i_button);
                    break;
            }
        }

        /// <summary>
        /// マンドラゴラのIDをセットされた.
        /// </summary>
        private void OnSetMandragoraID(object i_param)
        {
            // The boxed parameter must be an int or the unboxing cast throws; the stored ID is
            // taken from the table entry found for it.
            Mandragora.MandragoraInformation mandragoraInfo = Singleton<Mandragora.MandragoraTable>.Instance.GetInfo((int)i_param);
            VallaraDebug.NullAssert(mandragoraInfo, "Not found Mandragora! id=" + (int)i_param);
            m_currentMandragoraID = mandragoraInfo.ID;
        }

        /// <summary>
        /// フィールドに戻る
        /// </summary>
        public void OnMoveTextField()
        {
            SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
        }

        /// <summary>
        /// Public entry for a button to leave for the Farm game state, the same target the back
        /// button uses from the catalog.
        /// </summary>
        public void OnMoveFarm()
        {
            SendCommand(EStateCommand.SwitchState, EGameState.Farm.ToString());
        }

        /// <summary>
        /// カタログステート開始.
        /// </summary>
        private void State_Catalog_Begin()
        {
            // カタログがなければ作る.
            if (m_catalogMenuObject == null)
            {
                // Built once from the serialized resource path and kept, so later entries only
                // reactivate it.
                m_catalogMenuObject = CreateChildUI(m_catalogResourcePath);
            }
            m_catalogMenuObject.gameObject.SetActive(true);
        }

        /// <summary>
        /// カタログステート実行.
        /// </summary>
        private void State_Catalog()
        {
        }

        /// <summary>
        /// カタログステート終了.
        /// </summary>
        private void State_Catalog_End()
        {
            // Hidden rather than destroyed so the next entry reuses it; this relies on the begin
            // step having created it.
            m_catalogMenuObject.gameObject.SetActive(false);
        }

        /// <summary>
        /// 詳細ステート開始.
        /// </summary>
        private void State_Detail_Begin()
        {
            // 詳細がなければ作る.
            if (m_detailMenuObject == null)
            {
                m_detailMenuObject = CreateChildUI(m_detailResourcePath);
            }
            m_detailMenuObject.gameObject.SetActive(true);
            // Pushed on every entry so the detail view shows the latest ID, which stays 0 if none
            // was ever set.
            m_detailMenuObject.SendMessage("SetID", m_currentMandragoraID);
        }

        /// <summary>
        /// 詳細ステート実行.
        /// </summary>
        private void State_Detail()
        {
        }

        /// <summary>
        /// 詳細ステート終了.
        /// </summary>
        private void State_Detail_End()
        {
            m_detailMenuObject.gameObject.SetActive(false);
        }


        //-------------------------------------------------------------------------
        // Mutable Field.
        //-------------------------------------------------------------------------
        // Child UI.

        [SerializeField]
        private string m_catalogResourcePath = string.Empty;
        [SerializeField]
        private string m_detailResourcePath = string.Empty;

        /// <summary>
        /// Both stay null until their state first begins.
        /// </summary>
        private UIBase m_catalogMenuObject = null;
        private UIBase m_detailMenuObject = null;
        private int m_currentMandragoraID = 0;

        // private Member.
        //-------------------------------------------------------------------------

        private FSMState m_fsmState = new FSMState();
    }
}

/*
 * Tutorial version of the field main menu. On wake it disables every button, re-enables only the
 * buttons listed for the saved tutorial step, hides the menu and locks field touch. Start picks
 * one of two FSM states from the same saved step, and each state's Begin method shows the staff
 * cut-in. The cut-in's events then drive the flow: when the staff has come up, a message chosen by
 * the current state is shown; when the message ends, the staff is hidden; and when the staff has
 * returned, the menu appears and the step's buttons get hand icons.
 */
using UnityEngine;
using GameSystem;
using System.Collections.Generic;
using SaveSystem;
using Vallara;
using Tutorial;
using Gameplay;

namespace UI
{
    /// <summary>
    /// 農場で、チュートリアル用メニュー
    /// </summary>
    class FieldTutorialMainMenu : FieldMainMenu
    {
        /// <summary>
        /// Inspector entry that maps one tutorial step to the buttons that stay enabled and get
        /// hand icons during that step.
        /// </summary>
        [System.Serializable]
        class TutorialButton
        {
            [SerializeField]
            ETutorialStep m_tutorialStep = ETutorialStep.Complete;
            public ETutorialStep TutorialStep
            {
                get { return m_tutorialStep; }
            }

            [SerializeField]
            List<UIButton> m_buttonList = new List<UIButton>(); 
            public List<UIButton> ButtonList
            {
                get { return m_buttonList; }
            }
        }

        /// <summary>
        /// Looked up with Find, so if several entries share a step only the first is used, and a
        /// step with no entry leaves every button disabled and without a hand icon.
        /// </summary>
        [SerializeField]
        List<TutorialButton> m_turorialButtonList = new List<TutorialButton>();

        FSMState m_fsmState = new FSMState();

        CutIn.StaffCutIn m_staffCutIn;
        CutIn.StaffCutIn Staff
        {
            get
            {
                // Created on first access on this game object, with its come-up, message-end and
                // return events routed to the handlers below.
                if (m_staffCutIn == null)
                {
                    m_staffCutIn = CutIn.StaffCutIn.CreateCutIn(gameObject, false);
                    m_staffCutIn.OnEndComesUp += OnEndComesUpStaff;
                    m_staffCutIn.OnEndMessage += OnEndMessage;
                    m_staffCutIn.OnEndReturn += OnEndReturnStaff;
                }
                return m_staffCutIn;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            RegistryState();

            // Every button is disabled first so that only the current step's buttons end up
            // usable.
            SetButtonEnable(false);
            var tutorialButton = m_turorialButtonList.Find(button => button.TutorialStep == SaveVariable.Instance.TutorialStep);
            if (tutorialButton != null)
            {
                tutorialButton.ButtonList.ForEach(button => button.isEnabled = true);
            }

            //演出開始時に表示
            HideObject();

            // Field touch stays locked while this menu exists and is unlocked only in OnRelease.
            FieldManager.Instance.LockTouch();
        }

        void Start()
        {
            SetFirstState();
        }

        protected override void Update()
        {
            base.Update();

            // Runs the current tutorial state every frame, after the base menu update.
            m_fsmState.Update();
        }

        protected override void OnRelease()
        {
            base.OnRelease();

            FieldManager.Instance.UnlockTouch();
        }

        void RegistryState()
        {
            // Each state is registered with its per-frame method and the Begin and End methods
            // named after it.
            m_fsmState.Registry(State_GoFarm, State_GoFarm_Begin, State_GoFarm_End);
            m_fsmState.Registry(State_GoSelectAna, State_GoSelectAna_Begin, State_GoSelectAna_End);
        }

        void SetFirstState()
        {
            // Only GoFarm and HamSerch have a state; any other saved step asserts and sets no
            // state, so no Begin runs, the staff never appears and the menu stays hidden.
            switch (SaveVariable.Instance.TutorialStep)
            {
                //最初の数クリック
                case ETutorialStep.GoFarm:
                    m_fsmState.ChangeState(State_GoFarm);
                    break;

                //最初のRSS取得
                case ETutorialStep.HamSerch:
                    m_fsmState.ChangeState(State_GoSelectAna);
                    break;

                default:
                    VallaraDebug.Assert(false, "Invalid turorial step! step=" + SaveVariable.Instance.TutorialStep);
                    break;
            }
        }

        //戻る用ボタン
        public override void OnReturn()
        {
            //ダミーだよ
        }

        //動物を農場へ戻すボタン
        public override void OnMoveFarm()
        {
            base.OnMoveFarm();

            VallaraDebug.WarningLog(m_fsmState.IsCurrent(State_GoFarm), "Not GoFarm state!");
            // The step is written whatever the state check above reports, after the base class has
            // handled the move.
            SaveVariable.Instance.TutorialStep = ETutorialStep.GrowMandragora;   // Tutorial_Normへ移行するための暗黙の状態
        }
        //ハム探しをするためのボタン
        public override void OnShowAna()
        {
            VallaraDebug.WarningLog(m_fsmState.IsCurrent(State_GoSelectAna), "Not State_GoSelectAna state!");
            // The menu is passed as its enum name; FieldUIManager parses it back into EMenu.
            SendCommand(EStateCommand.SwitchMenu, FieldUIManager.EMenu.Tutorial_SelectAna.ToString());
        }

        void OnEndComesUpStaff(CutIn.StaffCutIn i_cutIn)
        {
            // The message key depends on the state that showed the staff: GoFarm for the first
            // state and ReturnField for the SelectAna state.
            if (m_fsmState.IsCurrent(State_GoFarm))
            {
                Staff.ShowMessageWindow(EMessageWindowType.SmallForStaff, StaffMessageTable.Instance.GetMessageList("GoFarm"));
            }
            else if(m_fsmState.IsCurrent(State_GoSelectAna))
            {
                Staff.ShowMessageWindow(EMessageWindowType.SmallForStaff, StaffMessageTable.Instance.GetMessageList("ReturnField"));
            }
        }

        void OnEndMessage(CutIn.StaffCutIn i_cutIn)
        {
            Staff.HideStaff();
        }

        void OnEndReturnStaff(CutIn.StaffCutIn i_cutIn)
        {
            // The menu, hidden since Awake, is shown only here, and the same step lookup as in
            // Awake puts a top-right hand icon on each enabled button.
            ShowObject();

            var tutorialButton = m_turorialButtonList.Find(button => button.TutorialStep == SaveVariable.Instance.TutorialStep);
            if (tutorialButton != null)
            {
                tutorialButton.ButtonList.ForEach(button =>
                    {
                        HandIcon.CreateHandIcon(button.gameObject, HandIcon.EPosition.TopRight);
                    });
            }

            // Destroyed once the whole appear, message and return sequence has finished.
            Destroy(m_staffCutIn);
        }

        #region　State
        void State_GoFarm_Begin()
        {
            Staff.ShowStaff();
            // Screen shake is switched off when the GoFarm step begins, and nothing in this class
            // turns it back on.
            GameShake.ShakeEnable = false;
        }

        void State_GoFarm()
        {
        }

        void State_GoFarm_End()
        {
        }

        void State_GoSelectAna_Begin()
        {
            Staff.ShowStaff();
        }

        void State_GoSelectAna()
        {
        }

        void State_GoSelectAna_End()
        {
        }
        #endregion
    }
}

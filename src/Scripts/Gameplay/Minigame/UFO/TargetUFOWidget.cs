/*
 * Shows one target's remaining count and hamster sprite, and animates hamster changes. Setting
 * HamsterID stores the ID as pending. It is applied at once on the first assignment; otherwise the
 * Switch state starts, which plays an alarm and runs a scale tween for m_switchTime. The pending
 * ID is applied when Switch ends and the state returns to Idle.
 */
using UnityEngine;
using Vallara;
using Sound;
using Hamster;

namespace Gameplay.Minigame.UFO
{

    /// <summary>
    /// ターゲットUFO
    /// </summary>
    internal class TargetUFOWidget : MonoBehaviour
    {
        private const int INVALID_ID = -1;

        [SerializeField]
        private UILabel m_countLabel;
        [SerializeField]
        private UISprite m_hamsterSprite;
        [SerializeField]
        private TweenScale m_switchTween;


        private int m_currentCount;
        private int m_reserveHamsterID;

        private FSMState m_fsmState = new FSMState();
        private Timer m_timer = new Timer();

        /// <summary>
        /// 現在の残数
        /// </summary>
        public int CurrentCount
        {
            get
            {
                return m_currentCount;
            }
            set
            {
                // Negative counts are clamped, so setting -3 stores and shows 0.
                value = Mathf.Max(0, value);
                m_currentCount = value;

                VallaraDebug.NullAssert(m_countLabel, "Not set m_countLabel!");
                m_countLabel.text = value.ToString();
            }
        }

        /// <summary>
        /// HamsterID
        /// </summary>
        public int HamsterID
        {
            get
            {
                return m_hamsterID;
            }
            set
            {
                // Only the latest pending ID is kept. Setting it again during a switch does not
                // restart the effect but changes what is shown when it ends.
                m_reserveHamsterID = value;

                // もし一回も設定されていないなら即切替し、それ以外ならスイッチ演出の状態へ
                if (m_hamsterID == INVALID_ID)
                {
                    ApplyHamsterID();
                }
                else
                {
                    if (!m_fsmState.IsCurrent(State_Switch))
                        m_fsmState.ChangeState(State_Switch);
                }
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public ETargetPos TargetPosition
        {
            get
            {
                return m_position;
            }
            private set
            {
                m_position = value;
            }
        }
        [SerializeField]
        private ETargetPos m_position = ETargetPos.Center;


        [SerializeField]
        private float m_switchTime = 1f;
        /// <summary>
        /// INVALID_ID marks that no hamster has been shown yet, which lets the first assignment
        /// skip the switch effect.
        /// </summary>
        private int m_hamsterID = INVALID_ID;

        #region UnityCallbacks

        private void Awake()
        {
            VallaraDebug.NullAssert(m_countLabel, "Not set m_countLabel!");
            VallaraDebug.NullAssert(m_hamsterSprite, "Not set m_hamsterSprite!");
            VallaraDebug.NullAssert(m_switchTween, "Not set m_switchTween!");

            // Reassigning the serialized value pushes it to the label at startup.
            CurrentCount = m_currentCount;

            RegistryState();
            m_fsmState.ChangeState(State_Idle);
        }

        private void Update()
        {

            m_fsmState.Update();
        }
        #endregion

        #region private method

        /// <summary>
        /// HamsterIDの反映
        /// </summary>
        private void ApplyHamsterID()
        {
            m_hamsterID = m_reserveHamsterID;

            // The ID must exist in HamsterTable; its default sprite is applied to m_hamsterSprite.
            var hamster = Singleton<HamsterTable>.Instance.GetInformationForID(m_hamsterID);
            VallaraDebug.NullAssert(hamster, "Not found hamsterInfo! id=" + m_hamsterID);
            hamster.ChangeDefaultSprite(m_hamsterSprite);
        }

        /// <summary>
        /// ステート登録
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
            m_fsmState.Registry(State_Switch, State_Switch_Begin, State_Switch_End);
        }

        #region Idle

        private void State_Idle_Begin()
        {
        }

        private void State_Idle()
        {
        }

        private void State_Idle_End()
        {
        }
        #endregion

        #region Switch

        private void State_Switch_Begin()
        {
            // SE
            SoundManger.Instance.PlayOnceSE(ESEType.UFO_Alarm);

            m_switchTween.ResetToBeginning();
            m_switchTween.PlayForward();
            // Switch lasts m_switchTime, as measured by m_timer, which State_Switch advances each
            // frame.
            m_timer.Set(m_switchTime);
        }

        private void State_Switch()
        {
            m_timer.Update();

            if (m_timer.IsOver())
            {
                m_fsmState.ChangeState(State_Idle);
            }
        }

        private void State_Switch_End()
        {
            // The tween may be cut short, so the scale is forced back to one before the new sprite
            // appears.
            m_switchTween.enabled = false;
            m_switchTween.transform.localScale = Vector3.one;
            ApplyHamsterID();
        }
        #endregion
        #endregion
    }
}

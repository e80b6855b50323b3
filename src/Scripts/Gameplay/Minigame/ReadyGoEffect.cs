/*
 * Sequences a Ready-then-Go intro with a small state machine. Ready is shown until
 * OnFinishReadyEffect is called; then, after m_delayGoTime, Ready is hidden and Go is shown, and
 * once OnFinishGoEffect is called m_onFinish is raised with this GameObject. States are registered
 * in Awake with begin and end handlers, and the machine is advanced from Update. The two public
 * finish methods are the only way out of the waiting states, so whatever plays the effects must
 * call them.
 */
using UnityEngine;

namespace Gameplay.Minigame
{
    class ReadyGoEffect : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_readyObj = null;
        [SerializeField]
        private GameObject m_goObj = null;

        [SerializeField]
        private float m_delayGoTime = 1.0f;

        public event System.Action<GameObject>  m_onFinish = (GameObject obj) => { };

        private Vallara.Timer m_timer = new Vallara.Timer();
        private Vallara.FSMState m_fsmState = new Vallara.FSMState();
        //--------------------------------------------
        private void Awake()
        {
            // Both objects start hidden; Ready is shown only when the first state begins in Start.
            m_readyObj.SetActive(false);
            m_goObj.SetActive(false);

            this.RegistryState();
        }

        private void Start()
        {
            // The first state is entered in Start, after RegistryState has registered it in Awake.
            m_fsmState.ChangeState(State_WaitReadyEffect);
        }

        private void Update()
        {
            m_fsmState.Update();
        }
        //--------------------------------------------
        public void OnFinishReadyEffect()
        {
            m_fsmState.ChangeState(State_DelayGo);
        }

        public void OnFinishGoEffect()
        {
            m_fsmState.ChangeState(State_Finish);
        }
        //--------------------------------------------
        private void RegistryState()
        {
            // Clears earlier registrations before registering the four states.
            m_fsmState.Reset();

            m_fsmState.Registry(State_WaitReadyEffect, State_WaitReadyEffect_Begin, State_WaitReadyEffect_End);
            m_fsmState.Registry(State_DelayGo, State_DelayGo_Begin, State_DelayGo_End);
            m_fsmState.Registry(State_WaitGoEffect, State_WaitGoEffect_Begin, State_WaitGoEffect_End);
            m_fsmState.Registry(State_Finish, State_Finish_Begin, State_Finish_End);
        }
        //--------------------------------------------
        private void State_WaitReadyEffect_Begin()
        {
            m_readyObj.SetActive(true);
        }

        private void State_WaitReadyEffect()
        {
        }

        private void State_WaitReadyEffect_End()
        {
        }
        //--------------------------------------------
        private void State_DelayGo_Begin()
        {
            // The timer is armed on entry and advanced in State_DelayGo each frame until IsOver
            // reports true.
            m_timer.Set(m_delayGoTime);
        }

        private void State_DelayGo()
        {
            m_timer.Update();

            if (m_timer.IsOver())
            {
                m_fsmState.ChangeState(State_WaitGoEffect);
            }
        }

        private void State_DelayGo_End()
        {
        }
        //--------------------------------------------
        private void State_WaitGoEffect_Begin()
        {
            m_readyObj.SetActive(false);
            m_goObj.SetActive(true);
        }

        private void State_WaitGoEffect()
        {
        }

        private void State_WaitGoEffect_End()
        {
        }
        //--------------------------------------------
        private void State_Finish_Begin()
        {
            // Raised once on entering Finish; because the event defaults to an empty handler, it
            // needs no null check.
            m_onFinish(this.gameObject);
        }

        private void State_Finish()
        {
        }

        private void State_Finish_End()
        {
        }
    }
}

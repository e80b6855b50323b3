/*
 * Runs a finite state machine whose states are Action delegates: the update delegate is both the
 * state and its dictionary key, with optional begin and end delegates. ChangeState only schedules
 * the next state. The switch happens at the start of the next Update, which runs the old state's
 * end action, then the new state's begin action, then the new state's update, all in the same
 * call. Lock blocks scheduling but not a switch that is already scheduled.
 */
using System;
using System.Collections.Generic;

namespace Vallara
{
    class FSMState
    {
        private class StateInfo
        {
            public Action UpdateAction;
            public Action BeginAction;
            public Action EndAction;

            public StateInfo(Action i_update, Action i_begin, Action i_end)
            {
                UpdateAction = i_update;
                BeginAction = i_begin;
                EndAction = i_end;
            }
        }

        Action m_currentState;

        Action m_nextState;
        Action m_prevState;

        bool m_lockFlag;
      
        /// <summary>
        /// Delegate keys compare by method and target, so separately created delegates for the same
        /// method on the same object find the same entry.
        /// </summary>
        Dictionary<Action, StateInfo> m_stateList = new Dictionary<Action, StateInfo>();

        public FSMState()
        {
        }

        public bool Lock
        {
            get
            {
                return m_lockFlag;
            }
            set
            {
                m_lockFlag = value;
            }
        }

        public void Registry(Action i_action)
        {
            Registry(i_action,null,null);
        }
        public void Registry(Action i_update, Action i_begin, Action i_end)
        {
            // Dictionary.Add throws if the same update delegate is registered twice.
            m_stateList.Add(i_update,new StateInfo(i_update,i_begin,i_end));
        }

        public void Reset()
        {
            // Clears registrations only; the current, next and previous states stay, and a later
            // switch re-registers a state with no begin or end action.
            m_stateList.Clear();
        }

        public void ChangeState(Action i_action)
        {
            VallaraDebug.NullAssert(i_action, "Not set i_action!");

            //ロック状態では遷移できない
            if (Lock)
            {
                return;
            }

            // Calling again before Update replaces the scheduled state, so only the last call
            // takes effect.
            m_nextState = i_action;
        }

        public void Update()
        {
            //切り替え予約状態ならば切り替えを行う
            if (m_nextState != null)
            {
                m_prevState = m_currentState;
                m_currentState = m_nextState;
                m_nextState = null;
                // The end action runs after the fields have shifted, so inside it IsCurrent
                // reports the new state and IsPrev reports the one that is ending.
                ExecuteEndAction(m_prevState);

                if (!m_stateList.ContainsKey(m_currentState))
                {
                    // A state that was never registered is added with no begin or end action, so
                    // the begin call below does nothing. Switching to the current state again
                    // reruns its end and begin actions.
                    Registry(m_currentState);
                }
                ExecuteBeginAction(m_currentState);
            }

            if (m_currentState != null)
            {
                // Runs on every Update call while a state is set; it stays null until the first
                // ChangeState is applied.
                m_currentState();
            }
        }

        public bool IsCurrent(Action i_action)
        {
            return i_action == m_currentState;
        }

        public bool IsNext(Action i_action)
        {
            return i_action == m_nextState;
        }

        public bool IsCurrentOrNext(Action i_action)
        {
            return (IsCurrent(i_action) || IsNext(i_action));
        }

        public bool IsPrev(Action i_action)
        {
            return i_action == m_prevState;
        }
       
        void ExecuteBeginAction(Action i_keyState)
        {
            if (i_keyState == null)
            {
                return;
            }

            if (!m_stateList.ContainsKey(i_keyState))
            {
                return;
            }

            StateInfo stateInfo = m_stateList[i_keyState];
            if (stateInfo.BeginAction == null)
            {
                return;
            }

            stateInfo.BeginAction();
        }
        void ExecuteEndAction(Action i_keyState)
        {
            if (i_keyState == null)
            {
                return;
            }

            if (!m_stateList.ContainsKey(i_keyState))
            {
                return;
            }

            StateInfo stateInfo = m_stateList[i_keyState];
            if (stateInfo.EndAction == null)
            {
                return;
            }

            stateInfo.EndAction();
        }
    }
}

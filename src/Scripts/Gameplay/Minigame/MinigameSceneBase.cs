/*
 * Base class for a minigame scene that ties together its pause state, an optional result UI and
 * screen recording. Assigning MinigameUI subscribes the scene to that UI's abort and end-game
 * events. A ready-abort pauses the game and the recording, a cancel resumes both, and end-game
 * runs EndGame. EndGame calls the overridable BeforeEnd hook and then executes the delegates
 * registered with SetOnFinished. Recording calls go through the RecordUI singleton and are skipped
 * unless MinigameStorage's RecordFlag is set, and the RecordUI button is turned off while the
 * scene lives and restored in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSystem;

namespace Gameplay.Minigame
{
    public class MinigameSceneBase : MonoBehaviour
    {
        private bool m_pause = false;
        public bool Pause
        {
            get { return m_pause; }
            // OnPause or OnResume runs only when the value actually changes; setting the same
            // value twice calls neither.
            set
            {
                var old = m_pause;
                m_pause = value;

                if (m_pause != old)
                {
                    if (value)
                    {
                        OnPause();
                    }
                    else
                    {
                        OnResume();
                    }
                }
            }
        }

        private MinigameUIBase m_ui = null;
        public MinigameUIBase MinigameUI
        {
            get { return m_ui; }
            // Only a non-null UI gets handlers; a null value just clears the reference.
            protected set
            {
                m_ui = value;
                if (m_ui != null)
                {
                    m_ui.m_onReadyAbort += OnReadyAbortFromUI;
                    m_ui.m_onCancelAbort += OnCancelAbortFromUI;
                    m_ui.m_onEndGame += OnEndGameFromUI;
                }
            }
        }

        [UnityEngine.Header("Minigame")]
        [UnityEngine.SerializeField]
        private List<EventDelegate> m_onFinishedEventList = new List<EventDelegate>();
        //--------------------------------------------
        protected virtual void Awake()
        {
            Vallara.SingletonMonoBehaviour<RecordUI>.Instance.UseButton = false;
        }

        protected virtual void Start()
        {
            // Runs the OnPause hook directly at startup, without going through the Pause property.
            OnPause();
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
            // Stops any recording before the RecordUI button is restored and the UI is hidden.
            StopRecord();
            Vallara.SingletonMonoBehaviour<RecordUI>.Instance.UseButton = true;
            Vallara.SingletonMonoBehaviour<RecordUI>.Instance.Hide();
        }
        //--------------------------------------------
        public virtual void Reset()
        {
        }

        public void EndGame()
        {
            // BeforeEnd runs before the finished delegates, so sound effects are already stopped
            // when they execute.
            this.BeforeEnd();

            EventDelegate.Execute(m_onFinishedEventList);
        }

        public void ShowResult(int i_score)
        {
            Vallara.VallaraDebug.WarningLog(MinigameUI != null, "Not set MinigameUI!");

            if (MinigameUI != null)
            {
                // StopRecord is handed to the UI as a callback, so recording stops when the UI
                // invokes it rather than here.
                MinigameUI.ShowResult(i_score, StopRecord);
            }
        }

        public void ShowResult(int i_score, int i_goal)
        {
            Vallara.VallaraDebug.WarningLog(MinigameUI != null, "Not set MinigameUI!");

            if (MinigameUI != null)
            {
                MinigameUI.ShowResult(i_score, i_goal, StopRecord);
            }
        }

        //--------------------------------------------
        public void SetOnFinished(EventDelegate.Callback i_event)
        {
            // EventDelegate.Set replaces the list's current contents with this one delegate
            // instead of appending it.
            EventDelegate.Set(m_onFinishedEventList, i_event);
        }

        public void SetOnFinished(EventDelegate i_event)
        {
            EventDelegate.Set(m_onFinishedEventList, i_event);
        }
        //--------------------------------------------
        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void BeforeEnd()
        {
            // Overrides should call base to keep this stop of all sound effects.
            Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.StopAllSE();
        }

        protected void StartRecord()
        {
            // With recording off, no recording is started.
            if (!Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag)
            {
                return;
            }

            Vallara.SingletonMonoBehaviour<RecordUI>.Instance.StartRecord();
        }

        protected void StopRecord()
        {
            if (Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag)
            {
                Vallara.SingletonMonoBehaviour<RecordUI>.Instance.StopRecord();
            }
        }

        private void OnReadyAbortFromUI()
        {
            // Pause is set first, so OnPause runs before the recording is paused.
            this.Pause = true;

            if (Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag)
            {
                Vallara.SingletonMonoBehaviour<RecordUI>.Instance.PauseRecord();
            }
        }

        private void OnCancelAbortFromUI()
        {
            this.Pause = false;

            if (Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag)
            {
                Vallara.SingletonMonoBehaviour<RecordUI>.Instance.ResumeRecord();
            }
        }

        private void OnEndGameFromUI()
        {
            this.EndGame();
        }
    }
}

/*
 * Base screen behaviour for minigames that switches its child colliders off and on around modal
 * windows and the ready countdown, and raises events when the player aborts, cancels an abort or
 * the game ends. DisableCollision records only colliders that were enabled, and EnableCollision
 * re-enables exactly that recorded set and then empties it. The abort path runs ReadyAbort, which
 * fires m_onReadyAbort, blocks input and opens a two-choice window. Choosing Yes leads to EndGame;
 * any other choice fires m_onCancelAbort and restores input, unless the countdown is still
 * playing. Closing a result window also ends the game. On Android the back key starts the abort
 * path, but only when no message window is open and the tutorial is complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using GameSystem;
using Gameplay.Window;
using UI;
using Vallara;

namespace Gameplay.Minigame
{
    public class MinigameUIBase : MonoBehaviour
    {
        private const string READY_RESOURCE = "Minigame/Common/Widget/ReadyGoEffect";

        /// <summary>
        /// Colliders this component turned off; it holds only the ones that were enabled at that
        /// moment, so colliders disabled by other code are never switched back on here.
        /// </summary>
        private List<Collider> m_disableColliderList = new List<Collider>();
        /// <summary>
        /// True from ShowReadyAnimation until the effect's finish callback; it blocks a second
        /// countdown and stops a cancelled abort from re-enabling input while the countdown still
        /// runs.
        /// </summary>
        private bool m_existReadyAnimation;

        /// <summary>
        /// Each event starts with an empty handler, so invoking it never needs a null check even
        /// with no subscribers.
        /// </summary>
        public event Action m_onReadyAbort = () => { };
        public event Action m_onEndGame = () => { };
        public event Action m_onCancelAbort = () => { };

        /// <summary>
        /// Write-only switch: true restores the recorded colliders, false disables every enabled
        /// collider under this object.
        /// </summary>
        public bool EnableUI { set { if (value) { EnableCollision(); } else { DisableCollision(); } } }
        
        public bool IsPlayReadyAnimation { get { return m_existReadyAnimation; } }

        //---------------------------------------------

        protected virtual void Awake() { }
        protected virtual void Start() { }

        /// <summary>
        /// The Escape key reports the Android back button, so other platforms return at once and
        /// never reach the abort path.
        /// </summary>
        protected virtual void Update()
        {
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.Escape) &&
                !MessageWindow.IsExistWindow &&
                SaveSystem.SaveVariable.Instance.TutorialStep == Tutorial.ETutorialStep.Complete)
            {
                OnAndroidReturn();
            }
        }

        /// <summary>
        /// Only restores input; the ready animation flag is left as it is.
        /// </summary>
        public virtual void Reset()
        {
            EnableCollision();
        }

        public void ReadyAbort()
        {
            m_onReadyAbort();
            // Input is blocked after listeners are told, and before the confirm window appears, so
            // the minigame can't be tapped behind it.
            DisableCollision();
            
            TwoSelectionsWindow.CreateWindow(EMessageWindowType.MinigameAbort, this.gameObject, OnCloseAbortWindow);
        }

        public void EndGame()
        {
            m_onEndGame();
        }

        public void ShowResult(int i_score, Action i_finishResult)
        {
            DisableCollision();
            MinigameResultWindow.CreateResult(this.gameObject, i_score, OnCloseResultWindow, i_finishResult);
        }

        public void ShowResult(int i_score, int i_goal, Action i_finishResult)
        {
            DisableCollision();
            MinigameResultWindow.CreateResult(this.gameObject, i_score, i_goal, OnCloseResultWindow, i_finishResult);
        }

        /// <summary>
        /// The early return keeps a second countdown effect from being spawned while one is alive.
        /// </summary>
        public void ShowReadyAnimation()
        {
            if (m_existReadyAnimation)
            {
                return;
            }
            
            DisableCollision();
            m_existReadyAnimation = true;

            GameObject resource = ResourceCache.Instance.LoadGameObject(READY_RESOURCE);
            VallaraDebug.NullAssert(resource);
            GameUtility.AttachParentGameObject(resource, this.gameObject);

            ReadyGoEffect effect = resource.GetComponent<ReadyGoEffect>();
            VallaraDebug.NullAssert(effect);
            // The effect calls back with its own GameObject, which OnFinishReadyAnimation destroys
            // before restoring input.
            effect.m_onFinish += OnFinishReadyAnimation;
        }
        
        protected virtual void OnAndroidReturn()
        {
            ReadyAbort();
        }

        protected void EnableCollision()
        {
            m_disableColliderList.ForEach(val =>
            {
                val.enabled = true;
            });

            m_disableColliderList.Clear();
        }

        /// <summary>
        /// Calling this twice in a row adds nothing the second time, because those colliders are
        /// already disabled and get skipped, so one EnableCollision still restores everything.
        /// </summary>
        protected void DisableCollision()
        {
            Collider[] colliders = this.GetComponentsInChildren<Collider>();
            foreach (var collider in colliders)
            {
                if (!collider.enabled)
                {
                    continue;
                }

                m_disableColliderList.Add(collider);
                collider.enabled = false;
            }
        }

        private void OnCloseAbortWindow(MessageWindow i_window, TwoSelectionsWindow.ESelect i_select)
        {
            // The window is destroyed before either branch runs, so it is gone even when EndGame
            // starts the result flow.
            Destroy(i_window.gameObject);

            if (i_select == TwoSelectionsWindow.ESelect.Yes)
            {
                EndGame();
                return;
            }

            // While the countdown runs, colliders stay off here and OnFinishReadyAnimation
            // restores them later.
            if (!m_existReadyAnimation)
            {
                EnableCollision();
            }
            CancelAbort();
        }

        private void CancelAbort()
        {
            m_onCancelAbort();
        }

        private void OnCloseResultWindow()
        {
            EndGame();
        }

        private void OnFinishReadyAnimation(GameObject i_obj)
        {
            Destroy(i_obj);
            
            EnableCollision();
            m_existReadyAnimation = false;
        }
    }
}

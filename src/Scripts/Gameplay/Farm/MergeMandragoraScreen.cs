/*
 * Shows a merged mandragora's idle sprite and runs its reveal effect. Once the opening scale tween
 * reports finished, the particle plays with a sound effect and the event trigger is switched on.
 * Update checks the particle every frame, and when it has stopped, the end tween shrinks the scale
 * object to zero and the trigger is switched off. When that tween finishes, the finish event
 * passes this screen to its subscribers.
 */
namespace Gameplay.Farm {
    using System;
    using UnityEngine;

    internal class MergeMandragoraScreen : MonoBehaviour {

        [SerializeField]
        private float m_endTweenTime = 0.5f;

        [SerializeField]
        private ParticleSystem m_particle;

        [SerializeField]
        private GameObject m_scaleObj;

        [SerializeField]
        private UISprite m_sprite;

        [SerializeField]
        private UIEventTrigger m_eventTrigger;

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check even when
        /// nothing has subscribed.
        /// </summary>
        public event Action<MergeMandragoraScreen> m_onFinishEffect =
            delegate(MergeMandragoraScreen obj) {
            };

        public int MandragoraID {
            // Write-only: it looks up the ID in the mandragora table and applies that entry's idle
            // sprite.
            set {
                Vallara.VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");

                var info = Vallara.Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(value);
                Vallara.VallaraDebug.NullAssert(info, "Not found mandragoraInfo! ID=" + value);

                info.ApplyIdleSprite(m_sprite);
            }
        }


        private void Awake() {
            Vallara.VallaraDebug.NullAssert(m_particle, "Not set m_particle!");

            // Kept hidden so that Update does not treat the particle, which has not played yet, as
            // already finished.
            m_particle.gameObject.SetActive(false);

            if (m_eventTrigger != null) {
                m_eventTrigger.enabled = false;
            }
        }


        private void Start() {
        }


        private void Update() {
            if(m_particle.gameObject.activeInHierarchy && !m_particle.isPlaying){
                this.OnStartEndTween();
            }
        }


        public void OnFinishBeginTweenScale() {
            m_particle.gameObject.SetActive(true);
            m_particle.Play();

            if (m_eventTrigger != null) {
                m_eventTrigger.enabled = true;
            }

            Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Minigame_ResultClear);
        }


        public void OnFinishEndTweenScale() {
            m_onFinishEffect(this);
        }


        public void OnStartEndTween() {
            // Hiding the particle also stops Update from calling this method again on later
            // frames.
            m_particle.gameObject.SetActive(false);

            var tween = TweenScale.Begin(m_scaleObj, m_endTweenTime, Vector3.zero);
            tween.SetOnFinished(OnFinishEndTweenScale);

            if (m_eventTrigger != null) {
                m_eventTrigger.enabled = false;
            }
        }
    }
}

/*
 * A help menu page with BGM and SE toggles. Each toggle flips its flag on the SoundManger
 * singleton, saves the sound settings through SaveManager and refreshes both labels. A label shows
 * m_onText or m_offText according to the current flag. Awake checks that both labels are set
 * before the first refresh.
 */
using GameSystem;
using SaveSystem;
using Sound;
using UnityEngine;
using Vallara;

namespace UI
{
    class HelpOptionMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            VallaraDebug.NullAssert( m_bgmLabel, "Not set m_bgmLabel!" );
            VallaraDebug.NullAssert( m_seLabel, "Not set m_seLabel!" );
            base.Awake();
            UpdateLabel();
        }
        #endregion
        #region Event Method
        public void OnSwitchBGM()
        {
            SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable = !SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable;
            // Saving after each flip keeps the stored setting in step with the value the labels
            // show.
            Singleton<SaveManager>.Instance.Save( ESaveType.SoundSystem );
            UpdateLabel();
        }

        public void OnSwitchSE()
        {
            SingletonMonoBehaviour<SoundManger>.Instance.SEEnable = !SingletonMonoBehaviour<SoundManger>.Instance.SEEnable;
            Singleton<SaveManager>.Instance.Save( ESaveType.SoundSystem );
            UpdateLabel();
        }
        #endregion
        #region private method
        private void UpdateLabel()
        {
            m_bgmLabel.text = SingletonMonoBehaviour<SoundManger>.Instance.BGMEnable ? m_onText : m_offText;
            m_seLabel.text = SingletonMonoBehaviour<SoundManger>.Instance.SEEnable ? m_onText : m_offText;
        }
        #endregion
        #region Serialize
        [SerializeField]
        private UILabel m_bgmLabel;
        [SerializeField]
        private UILabel m_seLabel;
        [SerializeField]
        private string m_onText = "ON";
        [SerializeField]
        private string m_offText = "OFF";
        #endregion
    }
}

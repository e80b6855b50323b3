/*
 * A screen that shows invasion progress as a percentage and lets the player pick a minigame.
 * Picking one stores its type in MinigameStorage, then switches to the minigame setting state.
 * Returning, including with the Android back button, switches to the field state.
 */
using GameSystem;
using GameSystem.Minigame;
using UnityEngine;
using Vallara;

namespace UI
{
    /// <summary>
    /// 侵略マップ: 地球侵略の進み具合を見て、ミニゲームを選ぶ
    /// </summary>
    class IncursionMapUIManager : UIBase
    {
        #region Serialize
        [SerializeField]
        private UILabel m_progressLabel;
        #endregion

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            VallaraDebug.NullAssert( m_progressLabel, "Not set m_progressLabel!" );

            // 侵略度 = ハムスターの数 / 地球を埋めるハムスターの数
            double rate = 100.0 * Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount / GameFixedValue.IncursionMaxCount;
            // The value is capped at 100 and the int cast truncates, so a rate of 99.9 shows "99%"
            // and 250 shows "100%".
            m_progressLabel.text = (int)System.Math.Min( rate, 100.0 ) + "%";
        }
        #endregion

        #region protected method
        protected override void OnAndroidReturn()
        {
            base.OnAndroidReturn();
            OnReturn();
        }
        #endregion

        #region Event Method
        public void OnReturn()
        {
            SendCommand( EStateCommand.SwitchState, EGameState.Field.ToString() );
        }

        public void OnSelectUFO()
        {
            SelectMinigame( EMinigameType.UFO );
        }

        public void OnSelectSpace()
        {
            SelectMinigame( EMinigameType.Space );
        }
        #endregion

        #region private method
        private void SelectMinigame( EMinigameType i_type )
        {
            // The type is stored before the state switch command is sent.
            Singleton<MinigameStorage>.Instance.CurrentMinigameType = i_type;
            SendCommand( EStateCommand.SwitchState, EGameState.SettingMinigame.ToString() );
        }
        #endregion
    }
}

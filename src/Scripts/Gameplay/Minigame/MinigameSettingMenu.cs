/*
 * Drives the menu shown before a minigame. It lets the player pick a bet and, for minigames that
 * allow it, a level, shows the resulting gain, and starts the game. The bet and level widgets
 * report changes through events that update m_betID and m_level and recompute the increase label,
 * and the stored bet and level are pushed into the widgets once on the first Update. The title,
 * cover and description for each minigame come from m_minigameInfoList, indexed by the current
 * minigame type in MinigameStorage. Starting checks the hamster count and the recording state,
 * writes the chosen bet and level back to storage, and shows a counter window whose close deducts
 * the bet and switches the game state.
 */
using UnityEngine;
using GameSystem;

namespace Gameplay.Minigame
{
    class MinigameSettingMenu : UI.UIBase
    {
        private const string BET_HINT_MESSAGE = "ミニゲームに失敗すると、\n賭けたハムスターは\n全て没収されます。";

        //--------------------------------------------
        [UnityEngine.SerializeField]
        private UISprite m_titleSprite = null;
        [UnityEngine.SerializeField]
        private UISprite m_coverSprite = null;
        [UnityEngine.SerializeField]
        private UILabel m_descriptionLabel = null;

        [UnityEngine.Header("Score")]
        [UnityEngine.SerializeField]
        private UILabel m_hiScoreLabel = null;
        [UnityEngine.SerializeField]
        private UILabel m_increaseLabel = null;
        [UnityEngine.SerializeField]
        private UISprite m_clearSprite = null;

        [UnityEngine.Header("Scroll")]
        [UnityEngine.SerializeField]
        private BetSelectUIWidget m_betWidget = null;
        [UnityEngine.SerializeField]
        private LevelSelectUIWidget m_levelWidget = null;

        [UnityEngine.Header("Record")]
        [UnityEngine.SerializeField]
        private GameObject m_recordObject = null;
        [UnityEngine.SerializeField]
        private UIButton m_recordButton = null;
        //--------------------------------------------
        private bool m_initialized = false;

        /// <summary>
        /// Kept in step with the bet widget by OnChangedBetID; stays 0 until the first change
        /// arrives.
        /// </summary>
        private int m_betID = 0;

        [System.Serializable]
        private class MinigameInformation
        {
            [UnityEngine.SerializeField]
            public string m_titleSprite = string.Empty;

            [UnityEngine.SerializeField]
            public bool m_canSelectLevel = true;

            [UnityEngine.Multiline]
            [UnityEngine.SerializeField]
            public string m_description = string.Empty;
        }

        [EnumListLabel(typeof(GameSystem.Minigame.EMinigameType))]
        [UnityEngine.Header("Minigame")]
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip ("0:UFO, 1:Space")]
        private MinigameInformation[] m_minigameInfoList =
            new MinigameInformation[System.Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)).Length];
        [UnityEngine.SerializeField]
        private string m_levelCoverName = string.Empty;
        [UnityEngine.SerializeField]
        private string m_notLevelCoverName = string.Empty;

        [UnityEngine.SerializeField]
        private string m_recordOnSpriteName = string.Empty;
        [UnityEngine.SerializeField]
        private string m_recordOffSpriteName = string.Empty;
        //--------------------------------------------

        private int HiScore
        {
            get
            {
                Vallara.VallaraDebug.NullAssert(m_hiScoreLabel, "Not set m_hiScoreLabel!");
                // The label text doubles as the storage; the getter parses it back, so it works
                // only while the label holds a plain integer.
                return int.Parse(m_hiScoreLabel.text);
            }

            set
            {
                Vallara.VallaraDebug.NullAssert(m_hiScoreLabel, "Not set m_hiScoreLabel!");
                m_hiScoreLabel.text = value.ToString();
            }
        }

        private int IncreaseCount
        {
            get
            {
                Vallara.VallaraDebug.NullAssert(m_increaseLabel, "Not set m_increaseLabel!");
                return int.Parse(m_increaseLabel.text);
            }

            set
            {
                Vallara.VallaraDebug.NullAssert(m_increaseLabel, "Not set m_increaseLabel!");
                m_increaseLabel.text = value.ToString();
            }
        }

        //--------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            Vallara.VallaraDebug.NullAssert(m_betWidget, "Not set BetUIWidget!");
            m_betWidget.m_onChangedBetID += OnChangedBetID;

            Vallara.VallaraDebug.NullAssert(m_levelWidget, "Not set LevelSelectUIWidget!");
            m_levelWidget.m_onChangedLevel += OnChangedLevel;

            // The labels are filled in Awake from storage; the selected bet and level are applied
            // later, in Update.
            HiScore = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentHiScore;
            IncreaseCount = 0;

            ApplyMinigameInfo();
        }

        private void Start()
        {
            ApplyRecordButton();
        }

        protected override void Update()
        {
            base.Update();

            if (!m_initialized)
            {
                m_initialized = true;

                // Deferred to the first Update so both widgets have created their items in their
                // own Awake before any ID or level is looked up. Each assignment starts centering,
                // and when centering finishes it raises OnChangedBetID or OnChangedLevel, which
                // sets m_betID and m_level.
                m_betWidget.SelectBetID = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentBetID;
                m_levelWidget.Level = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentLevel;
            }
        }

        protected override void OnAndroidReturn()
        {
            base.OnAndroidReturn();

            OnReturn();
        }
        //--------------------------------------------
        private void ComputeIncreaseCount()
        {
            MinigameInformation info = this.GetCurrentMinigameInfo();

            // Games with a selectable level show a count that depends on bet, level and type; the
            // others show a multiplier for the bet alone, written straight to the label as text
            // such as × 3.
            if (info.m_canSelectLevel)
            {
                GameSystem.Minigame.EMinigameType type = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentMinigameType;
                IncreaseCount = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.GetIncreaseCount(m_betID, m_level, type);
            }
            else
            {
                ulong rate = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.GetIncreaseRate(m_betID, Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentMinigameType);
                m_increaseLabel.text = "× " + rate.ToString();
            }
        }

        private void ApplyMinigameInfo()
        {
            MinigameInformation info = this.GetCurrentMinigameInfo();

            Vallara.VallaraDebug.NullAssert(m_titleSprite, "Not set m_titleSprite!");
            m_titleSprite.spriteName = info.m_titleSprite;

            Vallara.VallaraDebug.NullAssert(m_coverSprite, "Not set m_coverSprite!");
            m_coverSprite.spriteName = info.m_canSelectLevel ? m_levelCoverName : m_notLevelCoverName;

            Vallara.VallaraDebug.NullAssert(m_descriptionLabel, "Not set m_descriptionLabel!");
            m_descriptionLabel.text = info.m_description;

            // Exactly one of the description and the level picker is active, chosen by
            // m_canSelectLevel.
            m_descriptionLabel.gameObject.SetActive(!info.m_canSelectLevel);
            m_levelWidget.gameObject.SetActive(info.m_canSelectLevel);
        }

        private MinigameInformation GetCurrentMinigameInfo()
        {
            // Only the length is checked; the index below relies on the enum values running from 0
            // in array order.
            Vallara.VallaraDebug.Assert(m_minigameInfoList.Length == System.Enum.GetValues(typeof(GameSystem.Minigame.EMinigameType)).Length,
                                "Invalid Size! m_minigameInfoList");
            int index = (int)Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentMinigameType;
            return m_minigameInfoList[index];
        }

        private void ApplyRecordButton()
        {
            Vallara.VallaraDebug.NullAssert(m_recordObject, "Not set m_recordObject!");
            Vallara.VallaraDebug.NullAssert(m_recordButton, "Not set m_recordButton!");

            // On a device without recording support the control is hidden and RecordFlag is forced
            // off, so later checks of the flag skip recording.
            if (!this.CanRecord())
            {
                m_recordObject.SetActive(false);
                Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag = false;
                return;
            }

            m_recordObject.SetActive(true);
            // The button sprite shows the current flag; OnSwitchRecord calls this again after
            // toggling it.
            string spriteName = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag ? m_recordOnSpriteName : m_recordOffSpriteName;
            m_recordButton.normalSprite = spriteName;
        }

        private bool CanRecord()
        {
            return Vallara.Singleton<RecordSystem>.Instance.IsSupported();
        }
        //--------------------------------------------
        public void OnReturn()
        {
            SendCommand(EStateCommand.SwitchState, EGameState.IncursionMap.ToString());
        }

        public void OnHelpGame()
        {
            // Buttons stay disabled while the hint window is open; OnClosedHintWindow turns them
            // back on and destroys the window.
            this.DisableButtonCollision();

            Gameplay.Window.MinigameHintWindow.CreateHintWindow(this.gameObject, Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentMinigameType, OnClosedHintWindow);
        }

        public void OnHelpBet()
        {
            this.DisableButtonCollision();

            UI.MessageWindow window = UI.MessageWindow.CreateWindow(UI.EMessageWindowType.Small, this.gameObject);
            window.Message = BET_HINT_MESSAGE;
            window.OnClosedCallback += OnClosedHintWindow;
        }

        public void OnSwitchRecord()
        {
            // Toggles the stored flag, then refreshes the button so its sprite matches.
            Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag = !Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag;
            this.ApplyRecordButton();
        }

        public void OnStartMinigame()
        {
            // Each path below either opens a window whose close handler re-enables the buttons or
            // switches the game state.
            this.DisableButtonCollision();

            // Checks the cost of the selected m_betID against the current stock before anything is
            // stored.
            if (Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount < Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.GetBetHamsterCount(m_betID))
            {
                UI.MessageWindow window = UI.MessageWindow.CreateWindow(UI.EMessageWindowType.Small, this.gameObject);
                window.Message = "ハムスターの数が\n足りません。";
                window.OnClosedCallback += OnClosedHintWindow;
                return;
            }

            if (Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.RecordFlag)
            {
                // When DoRecord returns true, the cancel window is shown instead and the start
                // stops here; OnFinishedRecordWindow only re-enables the buttons.
                if (Vallara.SingletonMonoBehaviour<RecordUI>.Instance.DoRecord())
                {
                    Vallara.SingletonMonoBehaviour<RecordUI>.Instance.ShowCancelWindow(OnFinishedRecordWindow);
                    return;
                }
            }

            // The selection is saved to storage before the log event and the counter window.
            Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentBetID = m_betID;
            Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentLevel = m_level;

            Social.FlurryManager.ArgParam_Minigame args = new Social.FlurryManager.ArgParam_Minigame();
            args.ID = (int) (Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentMinigameType) ;
            args.Level = m_level;
            Vallara.Singleton<Social.FlurryManager>.Instance.SendLogEvent(Social.EFlurryID.StartMinigame, args);

            ulong hamsterCount = Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount;
            // Clamped at 0 because the values are ulong and a plain subtraction would wrap. With
            // 120 hamsters and a bet of 50 the window goes to 70, and with a bet of 150 it stops
            // at 0.
            ulong remainNum = (Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount < Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentBetHamsterCount) ? 0 : (Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount - Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentBetHamsterCount);

            Gameplay.Window.CounterWindow.CreateCountWindow(UI.EMessageWindowType.HamsterCounter, this.gameObject,
                hamsterCount, remainNum, OnClosedCountWindow);
        }

        private void OnChangedBetID(int i_id)
        {
            // Bet 0 is always accepted; a higher bet the player cannot pay for is rejected by
            // centering one step lower.
            if (0 < i_id &&
                Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount < Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.GetBetHamsterCount(i_id))
            {
                // This centering raises the event again, so the selection steps down one ID at a
                // time until it reaches an affordable bet or 0. For example, with only bets 0 and
                // 1 affordable, choosing 3 moves to 2, then to 1.
                m_betWidget.SelectBetID = i_id - 1;
                return;
            }

            m_betID = i_id;
            this.ComputeIncreaseCount();
        }

        /// <summary>
        /// Defaults to 1; OnChangedLevel only stores values of 1 or more.
        /// </summary>
        private int m_level = 1;
        private void OnChangedLevel(int i_level)
        {
            // A level of 0, e.g. every digit centered on 0, is pushed back to 1, and the change
            // event for that level then stores it.
            if (i_level <= 0)
            {
                m_levelWidget.Level = 1;
                return;
            }

            m_level = i_level;
            this.ComputeIncreaseCount();

            Vallara.VallaraDebug.NullAssert(m_clearSprite, "Not set m_clearSprite!");
            // The clear marker follows the newly selected level.
            bool isClear = Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.IsClearCurrentMinigame(i_level);
            m_clearSprite.gameObject.SetActive(isClear);
        }

        private void OnClosedHintWindow(UI.MessageWindow i_window)
        {
            this.EnableButtonCollision();
            GameObject.Destroy(i_window.gameObject);
        }

        private void OnFinishedRecordWindow()
        {
            this.EnableButtonCollision();
        }

        private void OnClosedCountWindow(UI.MessageWindow i_window)
        {
            // No EnableButtonCollision here, because the menu deducts the bet and switches to the
            // minigame state.
            GameObject.Destroy(i_window.gameObject);

            // Deducts the stored bet count and then marks the play in storage, both before the
            // state switch.
            FieldManager.Instance.SubHamster(Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.CurrentBetHamsterCount);

            Vallara.Singleton<GameSystem.Minigame.MinigameStorage>.Instance.ApplyPlayMinigame();
            SendCommand(EStateCommand.SwitchState, EGameState.MinigameMain.ToString());
        }
    }
}

/*
 * Tutorial version of the SelectAna menu. On wake it puts a hand icon on each button listed in the
 * inspector, at that entry's position. The return button does nothing, and the tweet button loads
 * a fixed text and then switches to the tutorial Ana menu.
 */
using UnityEngine;
using GameSystem;
using System.Collections.Generic;
using SaveSystem;
using Vallara;

namespace UI
{
    class FieldTutorialSelectAnaMenu : FieldSelectAnaMenu
    {
        [System.Serializable]
        class TutorialButton
        {
            [SerializeField]
            UIButton m_button;
            public UIButton Button
            {
                get { return m_button; }
            }

            [SerializeField]
            HandIcon.EPosition m_position;
            public HandIcon.EPosition Position
            {
                get { return m_position; }
            }
        }

        [SerializeField]
        List<TutorialButton> m_turorialButtonList = new List<TutorialButton>();

        protected override void Awake()
        {
            base.Awake();

            m_turorialButtonList.ForEach(info =>
                {
                    HandIcon.CreateHandIcon(info.Button.gameObject, info.Position);
                });
        }

        //戻るボタン
        public override void OnReturn()
        {
            //ダミーだよ
        }

        //ハム探しをするボタン
        public override void OnTweet()
        {
            // Only the first message of the TutorialHamText list is used, and it is set into the
            // character font table before the menu switch is sent.
            string text = StaffMessageTable.Instance.GetMessageList("TutorialHamText")[0];
            CharacterFontTable.Instance.SetText(text);

            SendCommand(EStateCommand.SwitchMenu, FieldUIManager.EMenu.Tutorial_Ana.ToString());
        }
    }
}

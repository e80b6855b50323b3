/*
 * Builds the prologue screen from a text asset in which each line becomes one label under a grid,
 * then sorts and lays out the grid. Awake checks that the grid is assigned and builds the text at
 * once. Ending the prologue advances the tutorial and clears hamster data only on the first play,
 * then switches to the Field game state, while the back button goes straight to Field.
 */
using Vallara;
using GameSystem;
using SaveSystem;
using Tutorial;
using UnityEngine;

namespace UI
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// プロローグ担当UIクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PrologueUIManager : UIBase
    {
        /// <summary>
        /// Column indices within a comma-separated line; the member count also sets the minimum
        /// number of columns a line needs.
        /// </summary>
        private enum EFormat
        {
            Text = 0,
        }
        private const string TEXT_ASSET = "ExternalData/OpeningText";

        //-------------------------------------------------------------------------
        // 非公開関数.
        //-------------------------------------------------------------------------

        /// <summary>
        /// 起動.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            VallaraDebug.NullAssert(m_textGrid, "Not set m_textGrid!");
            Setting();
        }

        /// <summary>
        /// アンドロイドのBackボタンを受け取る.
        /// </summary>
        protected override void OnAndroidReturn()
        {
            base.OnAndroidReturn();
            SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
        }

        /// <summary>
        /// 設定する.
        /// </summary>
        private void Setting()
        {
            TextAsset textAsset = Resources.Load(TEXT_ASSET) as TextAsset;
            VallaraDebug.NullAssert(textAsset, "Not found asset " + TEXT_ASSET);

            string[] textLines = textAsset.text.Split('\n');
            for (int i = 0, lineCount = textLines.Length; i < lineCount; ++i)
            {
                string textLine = textLines[i];
                string[] dataList = textLine.Split(',');
                // With only the Text column this needs one element, and Split always returns at
                // least one, so no line is skipped and a blank line gives an empty label.
                if (dataList.Length < System.Enum.GetValues(typeof(EFormat)).Length)
                {
                    continue;
                }

                string text = dataList[(int)EFormat.Text];
                // Both ASCII and full-width spaces become line breaks, so "ab cd" shows as two
                // lines; anything after the first comma is dropped.
                text = text.Replace(" ", "\n");
                text = text.Replace("　", "\n");

                CreateTextObject(text, i);
            }

            m_textGrid.sorting = UIGrid.Sorting.Alphabetic;
            m_textGrid.Reposition();
        }

        /// <summary>
        /// テキストを作成する.
        /// </summary>
        private void CreateTextObject(string i_text, int i_number)
        {
            GameObject textObject = Singleton<ResourceCache>.Instance.LoadGameObject(m_textResource);
            VallaraDebug.NullAssert(textObject, "Not created " + m_textResource);

            textObject.name = i_number.ToString("D2") + "_Text";
            UILabel label = textObject.GetComponent<UILabel>();
            label.text = i_text;

            GameUtility.AttachParentGameObject(ref textObject, m_textGrid.gameObject);
        }

        //-------------------------------------------------------------------------
        // Public.
        //-------------------------------------------------------------------------

        /// <summary>
        /// 終了ボタンを押したときの処理.
        /// </summary>
        public void OnEnd()
        {
            // 初回かどうか確認する.
            if (Singleton<SaveVariable>.Instance.TutorialStep == ETutorialStep.Prologue)
            {
                // ゲームを始めたのでチュートリアルのステップを進める.
                Singleton<SaveVariable>.Instance.TutorialStep = ETutorialStep.GoFarm;

                // ハムスターを初期化する.
                GameVariable.SpawnHamsterAIs.Clear();
                // The reset runs only while the step is still Prologue, so ending a later replay
                // keeps the saved hamsters.
                Singleton<SaveVariable>.Instance.HamsterCount = 0;
            }

            SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
        }

        //-------------------------------------------------------------------------
        // Mutable Field.
        //-------------------------------------------------------------------------

        [SerializeField]
        private UIGrid m_textGrid;
        [SerializeField]
        private string m_textResource = string.Empty;
    }
}

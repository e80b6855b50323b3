/*
 * Runs the farm tutorial on top of FarmMainMenu as a three-step state machine driven by a staff
 * cut-in. Each time the staff finishes coming up, the message set for the current EState is shown;
 * when the staff finishes leaving, the menu advances. Awake attaches hand icons, hides the menu
 * and subscribes to the cut-in events. Start asks the parent to disable mandragora touch, fix
 * growth to MANDRAGORA_ID and report cores. Planting the seed switches Seed to Core; the Core
 * messages force growth, then restore touch, and the staff's exit switches to GoField, whose exit
 * shows the menu at the top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace UI
{
    /// <summary>
    /// ファームのチュートリアル用。
    /// </summary>
    class FarmTutorialMenu : FarmMainMenu
    {
        /// <summary>
        /// チュートリアルスタップのステート。
        /// </summary>
        private enum EState
        {
            /// <summary>
            /// 種植えの説明中。
            /// </summary>
            Seed = 0,

            /// <summary>
            /// コアの説明中。
            /// </summary>
            Core,

            /// <summary>
            /// 畑の移動の説明中。
            /// </summary>
            GoField
        }


        /// <summary>
        /// Inspector entry pairing a button with the side its hand icon appears on.
        /// </summary>
        [Serializable]
        private class TutorialButton
        {
            [SerializeField]
            private UIButton m_button = null;
            /// <summary>
            /// ボタンを取得します。
            /// </summary>
            public UIButton Button
            {
                get { return m_button; }
            }


            [SerializeField]
            private HandIcon.EPosition m_position;
            /// <summary>
            /// 吹き出しの位置を取得します。
            /// </summary>
            public HandIcon.EPosition Position
            {
                get { return m_position; }
            }
        }


        /// <summary>
        /// Sent to the parent in Start as the FixGrowMode parameter.
        /// </summary>
        private const int MANDRAGORA_ID = 1;


        
        [SerializeField]
        private List<TutorialButton> m_turorialButtonList = new List<TutorialButton>();
        [SerializeField]
        private string m_seedTutorialResource = string.Empty;

        /// <summary>
        /// Starts at Seed, the enum's zero value, with no explicit assignment.
        /// </summary>
        private EState m_currentState;
        private CutIn.StaffCutIn m_staffCutIn;
        private GameObject m_seedTutorialObject;

        private Action OnPlantSeedFunc;
        private Action OnCoreMandragoraFunc;



        /// <summary>
        /// 起動時に呼ばれます。
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // The method groups are wrapped once here, so the same delegate objects are handed to
            // the parent through SendParameter.
            this.OnPlantSeedFunc = this.OnPlantSeed;
            this.OnCoreMandragoraFunc = this.OnCoreMandragora;

            //吹き出しの位置を動的に変更
            m_turorialButtonList.ForEach(
                delegate(TutorialButton info)
                {
                    // One hand icon is created per listed button, at that entry's position.
                    HandIcon.CreateHandIcon(info.Button.gameObject, info.Position);
                }
            );

            // The menu stays hidden until the staff leaves during the Seed step.
            this.HideObject();


            //CutInを動的に作成します。
            this.m_staffCutIn = CutIn.StaffCutIn.CreateCutIn(this.gameObject, true);
            this.m_staffCutIn.OnEndComesUp += OnEndComesUpStaff;
            this.m_staffCutIn.OnEndMessage += OnEndMessage;
            this.m_staffCutIn.OnEndReturn += OnEndReturnStaff;
        }


        /// <summary>
        /// 起動時に呼ばれます。
        /// </summary>
        private void Start()
        {
            // Start runs after Awake, so the delegates are already set when they are sent.
            this.CallParentFunc("DisableTouchMandragora");
            this.SendParameter("FixGrowMode", MANDRAGORA_ID);
            this.SendParameter("SetAllCoreCallback", this.OnCoreMandragoraFunc);
        }


        /// <summary>
        /// Androidの戻るボタンを押したときに呼ばれます。
        /// </summary>
        protected override void OnAndroidReturn()
        {
            //何もしない
        }


        /// <summary>
        /// ミニマンドラゴラを植えた時の演出用のメッセージ情報を作成します。
        /// </summary>
        /// <returns></returns>
        private MessageWindow.MessageInfo[] CreateCoreMessage()
        {
            //メッセージテーブルからメッセージを取得
            string[] plantMessageList = Vallara.Singleton<GameSystem.StaffMessageTable>.Instance.GetMessageList("PlantedSeed");

            //メッセージが取得できない or メッセージが足りない
            Vallara.VallaraDebug.Assert(plantMessageList.Length >= 2, "Invalid tutorial message!");


            //メッセージ表示時の通知設定
            MessageWindow.MessageInfo[] list = new MessageWindow.MessageInfo[]
            {
                new MessageWindow.MessageInfo(plantMessageList[0], OnStartGrowMessage),
                new MessageWindow.MessageInfo(plantMessageList[1], OnEndGrowMessage),
            };

            // Entry 0 fires OnStartGrowMessage and entry 1 fires OnEndGrowMessage. The mandragora
            // is force-grown as the first line shows, and touch returns with the second; any extra
            // table entries are ignored.
            return list;
        }


        /// <summary>
        /// チュートリアル用のゲームオブジェクトを動的に生成します。
        /// </summary>
        /// <returns></returns>
        private GameObject CreateTutorialObject()
        {
            //リソースを読み込み
            GameObject tutorialObj = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(m_seedTutorialResource);

            //子階層につなげる
            GameSystem.GameUtility.AttachParentGameObject(ref tutorialObj, this.gameObject);

            // The object is parented to this menu and destroyed again in OnPlantSeed.
            return tutorialObj;
        }



        /// <summary>
        /// フィールドに移動する際に呼ばれます
        /// </summary>
        public override void OnMoveField()
        {
            // After the base move, the save data records HamSerch as the tutorial step.
            base.OnMoveField();


            // Save: チュートリアルステップを保存
            Vallara.Singleton<SaveSystem.SaveVariable>.Instance.TutorialStep = Tutorial.ETutorialStep.HamSerch;
        }


        /// <summary>
        /// スタッフがカムイン終了時に呼ばれます。
        /// </summary>
        /// <param name="i_cutIn"></param>
        private void OnEndComesUpStaff(CutIn.StaffCutIn i_cutIn)
        {
            // The same arrival event shows a different message set per step: ComeFarm for Seed,
            // the core messages for Core, and Croped for GoField.
            switch (m_currentState)
            {
                case EState.Seed:
                    m_staffCutIn.ShowMessageWindow(EMessageWindowType.SmallForStaff,
                                                   Vallara.Singleton<GameSystem.StaffMessageTable>.Instance.GetMessageList("ComeFarm"));
                    break;

                case EState.Core:
                    m_staffCutIn.ShowMessageWindow(EMessageWindowType.SmallForStaff, CreateCoreMessage());
                    break;

                case EState.GoField:
                    m_staffCutIn.ShowMessageWindow(EMessageWindowType.SmallForStaff,
                                                   Vallara.Singleton<GameSystem.StaffMessageTable>.Instance.GetMessageList("Croped"));
                    break;
            }
        }


        /// <summary>
        /// スタッフのメッセージ終了時に呼ばれます。
        /// </summary>
        /// <param name="i_cutIn"></param>
        private void OnEndMessage(CutIn.StaffCutIn i_cutIn)
        {
            // Every message set ends by hiding the staff, whatever the state.
            m_staffCutIn.HideStaff();
        }


        /// <summary>
        /// スタッフがカムアウト終了時に呼ばれます。
        /// </summary>
        /// <param name="i_cutIn"></param>
        private void OnEndReturnStaff(CutIn.StaffCutIn i_cutIn)
        {
            switch (m_currentState)
            {
                case EState.Seed:
                    // The state stays Seed here; only the parent's plant callback moves it on.
                    m_seedTutorialObject = CreateTutorialObject();
                    this.SendParameter("SetPlantCallback", this.OnPlantSeedFunc);


                    //ファームメニューを有効に
                    this.ShowObject(EObjectPosition.Bottom);
                    break;


                case EState.Core:
                    // No menu is shown in this step; the tutorial waits for the parent's core
                    // callback to bring the staff back.
                    m_currentState = EState.GoField;
                    break;


                case EState.GoField:
                    //ファームメニューを有効に
                    this.ShowObject(EObjectPosition.Top);
                    break;
            }
        }


        /// <summary>
        /// 種を植えた時に呼ばれます。
        /// </summary>
        private void OnPlantSeed()
        {
            // The state changes before ShowStaff, so the staff's next arrival shows the core
            // messages.
            m_currentState = EState.Core;
            m_staffCutIn.ShowStaff();


            UnityEngine.Object.Destroy(m_seedTutorialObject);
            m_seedTutorialObject = null;
            this.HideObject();
        }


        /// <summary>
        /// ミニマンドラゴラをコアまで育てた時に呼ばれます。
        /// </summary>
        private void OnCoreMandragora()
        {
            // Used for both the first and later core reports; the message shown depends on the
            // state at the time.
            m_staffCutIn.ShowStaff();
        }


        /// <summary>
        /// メッセージ表示が開始する時に呼ばれます。
        /// </summary>
        private void OnStartGrowMessage()
        {
            // Tied to the first core message.
            this.CallParentFunc("ForceGrowMandragora");
        }


        /// <summary>
        /// メッセージ表示が終了した時に呼ばれます。
        /// </summary>
        private void OnEndGrowMessage()
        {
            // Tied to the second core message, undoing the disable sent in Start.
            this.CallParentFunc("EnableTouchMandragora");
        }
    }
}

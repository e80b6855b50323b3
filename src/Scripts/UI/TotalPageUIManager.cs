/*
 * Builds the statistics page. Start reads lifetime counters from the save data and adds the
 * seconds played since the current session began to the saved play time. It then creates one
 * labelled panel per statistic under a UIGrid. Panels are named with a running number so that the
 * grid's alphabetical sort keeps them in creation order. The navigation handlers and the Android
 * back key request a state switch through the parent UI.
 */
using GameSystem;
using System;
using UI;
using UnityEngine;

namespace UI
{

    /// <summary>
    /// 全統計ページUI管理クラス
    /// </summary>
    class TotalPageUIManager : UIBase
    {
        [SerializeField]
        private UIGrid m_scrollGrid;
        [SerializeField]
        private string m_panelMenuPath = string.Empty;


        protected override void Awake()
        {
            base.Awake();
            Vallara.VallaraDebug.NullAssert(m_scrollGrid, "Not set m_scrollGrid!");
        }

        void Start()
        {
            // 全統計を追加
            SaveSystem.SaveVariable sv = Vallara.Singleton<SaveSystem.SaveVariable>.Instance;
            ulong addCount = sv.AddHamsterCount;
            ulong bombCount = sv.BombHamsterCount;
            int killedCount = sv.PlayerKilledHamsterCount;
            int deadSearchCount = sv.DeadSearchHamsterCount;
            ulong minigameBetCount = sv.MinigameBetCount;

            ulong cropCount = sv.GetCropCount();

            // プレイ時間 セーブデータ分(記録済み)
            ulong playTime = sv.PlayTime;

            // このプレイでの時間経過を加算
            playTime += (ulong)(DateTime.Now - GameSystem.GameVariable.GameEnterDate).TotalSeconds;

            // The session part is truncated to whole seconds by the ulong cast. For example, 3725
            // seconds is 1 hour, 2 minutes and 5 seconds, shown as 1時間02分05秒. A zero hour or
            // minute part is left out, so 65 shows 01分05秒 and 3605 shows 1時間05秒, while seconds
            // always appear.
            ulong hour = playTime / (60u * 60u);
            ulong min = (playTime % (60u * 60u)) / 60u;
            ulong sec = playTime % 60u;

            // プレイ時間の文字列を生成
            string playTimeStr = string.Empty;
            playTimeStr += (hour > 0) ? (hour + "時間") : string.Empty;
            playTimeStr += (min > 0) ? ((min).ToString("D2") + "分") : string.Empty;
            playTimeStr +=  (sec).ToString("D2") + "秒";


            CreateMenuObject("増えたハムスターの総数", addCount.ToString() + "匹");
            CreateMenuObject("自爆したハムスターの総数", bombCount.ToString() + "匹");
            CreateMenuObject("指で押しつぶしたハムスターの総数", killedCount.ToString() + "匹");
            CreateMenuObject("占いで死んだハムスターの総数", deadSearchCount.ToString() + "匹");
            CreateMenuObject("賭け事に使われたハムスターの総数", minigameBetCount.ToString() + "匹");
            CreateMenuObject("全マンドラゴラの総収穫数", cropCount.ToString() + "匹");
            CreateMenuObject("総プレイ時間 ", playTimeStr);

            // 名前順に並び替え
            m_scrollGrid.sorting = UIGrid.Sorting.Alphabetic;

            // グリッドを再計算
            m_scrollGrid.Reposition();
        }

        /// <summary>
        /// メニューオブジェクトを生成
        /// </summary>
        void CreateMenuObject(string i_titleStr, string i_paramStr)
        {
            GameObject panelObj = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(m_panelMenuPath);
            // After attaching, childCount already includes the new panel, so on an empty grid the
            // seven panels are named 01_Parameter through 07_Parameter. The two-digit padding
            // keeps alphabetical order equal to creation order for up to 99 children.
            GameSystem.GameUtility.AttachParentGameObject(ref panelObj, m_scrollGrid.gameObject);

            // オブジェクトに名前をつける(番号_Parameter)
            panelObj.name = m_scrollGrid.gameObject.transform.childCount.ToString("D2") + "_Parameter";

            TotalPanelMenu ctrl = panelObj.GetComponent<TotalPanelMenu>();
            Vallara.VallaraDebug.NullAssert(ctrl, "Not found " + typeof(TotalPanelMenu));

            // The label setters do nothing when a label is unassigned, so a prefab missing one
            // just shows less text.
            ctrl.TitleText = i_titleStr;
            ctrl.ParamText = i_paramStr;
        }


        protected override void OnAndroidReturn()
        {
            // The Android back key leads to the same Field state as OnMoveField.
            SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
        }

        public void OnMoveField()
        {
            SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
        }

        public void OnMoveFarm()
        {
            SendCommand(EStateCommand.SwitchState, EGameState.Farm.ToString());
        }
    };
}

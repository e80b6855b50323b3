/*
 * Builds and drives a norm-and-reward menu. On Awake it spawns one list item per shown norm and
 * per completed norm from NormTable, and one reward card per RewardTable entry, with the cards
 * grouped four to a paging box. It then computes the spendable score, locks field touch and starts
 * in ShowNorm. Every mode change goes through SwitchMode, which has each SwitchMenuInfo toggle its
 * buttons and objects and records the mode that Update and OnReturn branch on. Selecting a card
 * creates a RewardBGManager instance and enters ShowReward, and unlocking spends the reward's
 * score from the label-backed CurrentScore. OnReturn deletes that instance and goes back to
 * RewardSelect, while the page buttons and the centering callback keep m_currentPage matched to
 * the centered box.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Gameplay;
using Gameplay.FieldUI;
using Vallara;
using GameSystem;
using Norm;
using Social;

namespace UI
{
    /// <summary>
    /// [FieldNormMenu]のLogic.
    /// </summary>
    class FieldNormMenu : FieldMenuBase
    {
        //--------------------------------------------------------------------
        /// <summary>
        /// UI上のModeを表します
        /// </summary>
        private enum EMode
        {
            /// <summary>
            /// ノルマ表示
            /// </summary>
            ShowNorm,

            /// <summary>
            /// 報酬選択
            /// </summary>
            RewardSelect,

            /// <summary>
            /// 報酬表示
            /// </summary>
            ShowReward,
            
            /// <summary>
            /// 完了ノルマを表示
            /// </summary>
            CompletedNorm,
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// 切替のLogic
        /// </summary>
        [System.Serializable]
        private class SwitchMenuInfo
        {
            //----------------------------------------------------------------
            [SerializeField]
            EMode	m_mode;
            /// <summary>
            /// Buttons that are disabled while this entry's mode is current and enabled in every
            /// other mode.
            /// </summary>
            [SerializeField]
            List<GameObject>	m_enableButtons	=new List<GameObject>();
            /// <summary>
            /// Objects that are active only while this entry's mode is current.
            /// </summary>
            [SerializeField]
            List<GameObject>	m_showObjects	=new List<GameObject>();
            /// <summary>
            /// Objects that are hidden while this entry's mode is current and active in every other
            /// mode.
            /// </summary>
            [SerializeField]
            List<GameObject>	m_hideObjects	=new List<GameObject>();
            
            //----------------------------------------------------------------
            /// <summary>
            /// モード切替
            /// </summary>
            public void SwitchMode( EMode i_mode )
            {
                // enableFlag is true only for the entry whose m_mode equals the requested mode,
                // and the three lists react to it in opposite directions.
                bool enableFlag =(m_mode ==i_mode);
                // Every object in m_enableButtons must carry a UIButton, because the GetComponent
                // result is used directly.
                m_enableButtons.ForEach(obj =>	obj.GetComponent<UIButton>().isEnabled =!enableFlag );
                m_showObjects.ForEach   (obj =>	obj.SetActive(enableFlag) );
                m_hideObjects.ForEach   (obj =>	obj.SetActive(!enableFlag) );
            }
        }
        
        //--------------------------------------------------------------------
        /// <summary>
        /// ノルマ表示部分の設定を保持
        /// </summary>
        [System.Serializable]
        private class NormItemInfo
        {
            //----------------------------------------------------------------
            [SerializeField]
            GameObject	m_showSpawnGrid		=null;  //表示生成先
            /// <summary>
            /// Parent for items of completed norms; items of norms not yet completed go under
            /// m_showSpawnGrid instead.
            /// </summary>
            [SerializeField]
            GameObject	m_completedSpawnGrid	=null;  //取得生成先
            
            /// <summary>
            /// Resource path given to ResourceCache.LoadGameObject for every item that is created.
            /// </summary>
            [SerializeField]
            string	m_resourcePath	=string.Empty;  //項目のリソース

            /// <summary>
            /// m_title, m_description and m_score hold child GameObject names, not texts;
            /// CreateItem finds its UILabels by matching these names.
            /// </summary>
            [SerializeField]
            string	m_title		=string.Empty;  //タイトル       
            [SerializeField]
            string	m_description	=string.Empty;  //説明文
            [SerializeField]
            string	m_score		=string.Empty;  //ポイント
            
            /// <summary>
            /// Name of the child UISprite whose spriteName is swapped between m_enableBG and
            /// m_disableBG.
            /// </summary>
            [SerializeField]
            string	m_background	=string.Empty;  //背景
            /// <summary>
            /// Sprite name set on the background for a norm that is not yet achieved (i_succeeded
            /// false).
            /// </summary>
            [SerializeField]
            string	m_enableBG	=string.Empty;  //ノルマ未達成
            /// <summary>
            /// Sprite name set on the background for an achieved norm (i_succeeded true).
            /// </summary>
            [SerializeField]
            string	m_disableBG	=string.Empty;  //ノルマ達成
            /// <summary>
            /// Name of the child sprite that is shown only on achieved norms.
            /// </summary>
            [SerializeField]
            string	m_clearMark	=string.Empty;  //済みマーク
            /// <summary>
            /// Name of the child GameObject that is shown only on items flagged as new.
            /// </summary>
            [SerializeField]
            string	m_newMark	=string.Empty;  //更新マーク
                    
            //----------------------------------------------------------------
            /// <summary>
            /// アイテムの生成
            /// </summary>
            public GameObject CreateItem( string i_title, string i_desc, int i_score, bool i_succeeded, bool i_new )
            {
                // Both grids are asserted even though one item uses only one of them, so both must
                // be set.
                VallaraDebug.NullAssert(m_showSpawnGrid,		"Not set m_spawn!" );
                VallaraDebug.NullAssert(m_completedSpawnGrid,	"Not set m_spawn!" );
                
                //項目のリソースを生成
                GameObject obj =Singleton<ResourceCache>.Instance.LoadGameObject( m_resourcePath );
                // The item is created fresh for each call, so each norm gets its own instance.
                VallaraDebug.NullAssert( obj, "Failed create item! resourece="+m_resourcePath );
                // i_succeeded picks the parent grid, which is what splits shown and completed
                // norms into separate containers.
                GameObject parent =i_succeeded ?m_completedSpawnGrid :m_showSpawnGrid;
                GameUtility.AttachParentGameObject( ref obj, parent );

                // Labels are gathered once, including those on children, and then found by
                // GameObject name; a name with no match leaves that text as it is in the resource.
                List<UILabel> labelList =new List<UILabel>(obj.GetComponentsInChildren<UILabel>());
               
                //タイトルの表示
                UILabel titleLabel =labelList.Find( label => label.gameObject.name ==m_title );
                if( titleLabel!=null ){
                    titleLabel.text =i_title;
                }

                //説明文の表示
                UILabel descLabel =labelList.Find( label => label.gameObject.name ==m_description );
                if( descLabel!=null ){
                    descLabel.text =i_desc;
                }

                //得点の表示
                UILabel scoreLabel =labelList.Find( label => label.gameObject.name ==m_score );
                if( scoreLabel!=null ){
                    // The point value gets a plus prefix; for example, 30 is shown as "+ 30".
                    scoreLabel.text ="+ "+i_score.ToString();
                }

                // Sprites are gathered the same way, and the lookups below match on the
                // component's name.
                List<UISprite> spriteList =new List<UISprite>(obj.GetComponentsInChildren<UISprite>());

                //背景の表示
                UISprite bgSprite    =spriteList.Find( sprite =>	sprite.name ==m_background );
                UISprite clearSprite =spriteList.Find( sprite =>	sprite.name ==m_clearMark );
              
                // The background and the clear mark change only when both are found; if either one
                // is missing, neither is touched.
                if( bgSprite !=null && clearSprite!=null ){
                    if( i_succeeded ){
                        //ノルマ達成
                        bgSprite.spriteName =m_disableBG;
                        clearSprite.gameObject.SetActive(true);
                    } else {
                        //ノルマ未達成
                        bgSprite.spriteName =m_enableBG;
                        clearSprite.gameObject.SetActive(false);
                    }
                }
                
                //新規項目を表示
                GameObject newObj =GameUtility.FindGameObjectFromNameInChildren( obj, m_newMark );
                // Unity's bool conversion of a GameObject is false when nothing was found, so
                // items without a new-mark child keep their default state.
                if( newObj ){
                    if( i_new ){
                        newObj.SetActive(true);
                    } else {
                        newObj.SetActive(false);
                    }
                }
                
                // The item is returned already parented to its grid, and callers rename it with an
                // index prefix.
                return obj;
            }
        }
        
        /// <summary>
        /// One entry per group of mode-dependent UI; SwitchMode passes every mode change to all of
        /// them.
        /// </summary>
        [SerializeField]
        List<SwitchMenuInfo>	m_menuItems	=new List<SwitchMenuInfo>();
        /// <summary>
        /// Shared template for both norm lists; CreateShowNormList and CreateCompletedNormList
        /// differ only in the flags they pass.
        /// </summary>
        [SerializeField]
        NormItemInfo			m_normItemInfo	=new NormItemInfo();
        
        /// <summary>
        /// 報酬表示のLogic
        /// </summary>
        [System.Serializable]
        private class ShowRewardItemInfo
        {
            //----------------------------------------------------------------
            [SerializeField]
            GameObject	m_lockMark	=null;  //ロックされているときのマーク
            [SerializeField]
            GameObject	m_unlockButton	=null;  //報酬取得ボタン
            [SerializeField]
            GameObject	m_saveButton	=null;  //報酬保存ボタン

            //----------------------------------------------------------------

            /// <summary>
            /// 適用処理
            /// </summary>
            public void Apply( bool i_unlocked, bool i_canUnlock )
            {
                VallaraDebug.NullAssert( m_lockMark,	"Not set m_lockMark!" );
                VallaraDebug.NullAssert( m_unlockButton,	"Not set m_unlockButton!" );
                VallaraDebug.NullAssert( m_saveButton,	"Not set m_saveButton!" );
                
                //ロックマークの適用
                m_lockMark.SetActive(!i_unlocked);
                // The unlock and save buttons are exclusive: a locked reward shows the lock mark
                // and the unlock button, while an unlocked one shows only the save button.
                m_unlockButton.SetActive(!i_unlocked);
                m_saveButton.SetActive(i_unlocked);
              
                //報酬取得ボタン有効状態にする
                if( !i_unlocked ){
                    VallaraDebug.Log(i_canUnlock);
                    // The unlock button is enabled only when the score covers the cost; for an
                    // unlocked reward the hidden button's enabled state is left unchanged.
                    m_unlockButton.GetComponent<UIButton>().isEnabled =i_canUnlock;
                }
            }
        }
        
        [SerializeField]
        ShowRewardItemInfo	m_showRewardItemInfo	=new ShowRewardItemInfo();
        
        /// <summary>
        /// Number of cards per paging box; for example, 10 cards make three boxes holding 4, 4 and
        /// 2.
        /// </summary>
        const int REWARD_SELECT_SIZE =4;
        
        /// <summary>
        /// Must carry the UILabel that CurrentScore reads and writes; Awake fetches it from here.
        /// </summary>
        [SerializeField]
        GameObject			m_scoreObject		=null;  //スコアを表示している箇所
        [SerializeField]
        FieldUIRewardCard	m_rewardCardPrefab	=null;  //報酬カード
        [SerializeField]
        FieldUIRewardCardBox	m_rewardCardBoxPrefab	=null;  //報酬カード格納箱
        /// <summary>
        /// Parent of every reward box; its onFinished callback updates m_currentPage after a page
        /// move settles.
        /// </summary>
        [SerializeField]
        UICenterOnChild		m_rewardCenterObj	=null;  //報酬ページの中央寄せ
        
        /// <summary>
        /// Only SwitchMode assigns this; Update and OnReturn branch on it.
        /// </summary>
        private EMode		m_currentMode		=EMode.ShowNorm; //現在のUI上のMode
        
        private UILabel		m_scoreLabel		=null;  //スコアを表示するラベル
        /// <summary>
        /// Index into m_rewardCardBoxList of the centered page, which the page buttons keep in
        /// 0..MaxRewardPage-1.
        /// </summary>
        private int		m_currentPage		=0;     //現在のページ
        /// <summary>
        /// Cards in reward ID order, so the card at index i has RewardID i.
        /// </summary>
        private List<FieldUIRewardCard>		m_rewardCardList	=new List<FieldUIRewardCard>();    //報酬カードのリスト
        private List<FieldUIRewardCardBox>	m_rewardCardBoxList	=new List<FieldUIRewardCardBox>(); //報酬カード格納Box
        
        //--------------------------------------------------------------------
        /// <summary>
        /// 報酬としてゲット可能なスコア
        /// </summary>
        private int CurrentScore
        {
            // The score exists only as label text: reading parses it back into an int, and with no
            // label reads return 0 and writes are dropped.
            get{
                return m_scoreLabel ?int.Parse(m_scoreLabel.text) :0;
            }
            set{
                if( m_scoreLabel !=null ){
                    m_scoreLabel.text =value.ToString();
                }
            }
        }
        
        /// <summary>
        /// 報酬ページの最大枚数
        /// </summary>
        private int MaxRewardPage
        {
            get{
                // One page per card box; for example, 10 rewards give three pages.
                return m_rewardCardBoxList.Count;
            }
        }
         
        //--------------------------------------------------------------------
        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
                  
            //UI中のボタンを設定する
            CollectUIButton();
         
            // m_scoreLabel must be set before CurrentScore is assigned below, otherwise the
            // computed score would be discarded.
            m_scoreLabel =m_scoreObject.GetComponent<UILabel>();
            // Registers the callback that syncs m_currentPage with whichever box UICenterOnChild
            // ends up centering.
            m_rewardCenterObj.onFinished =new SpringPanel.OnFinished(OnFinishChangeRewardPage);
        
            //ノルマリストの生成
            CreateShowNormList();
            CreateCompletedNormList();
            // Cards and boxes are built once here; later unlocks are shown through ApplyRewardPage
            // rather than by rebuilding them.
            CreateRewardList();
        
            //スコア計算
            CurrentScore =ComputeCurrentScore();
        
            // Field touch stays locked while this menu is open and is unlocked in OnRelease.
            FieldManager.Instance.LockTouch();
        
            // Starting through SwitchMode applies every SwitchMenuInfo, so the initial show and
            // hide state matches ShowNorm.
            SwitchMode( EMode.ShowNorm );
        }
        
        /// <summary>
        /// 更新
        /// </summary>
        protected override void Update()
        {
            base.Update();
            
            // In RewardSelect the grid of every box is reset on each frame, not only when the mode
            // is entered.
            switch( m_currentMode ){
            //報酬選択処理
            case EMode.RewardSelect:
                m_rewardCardBoxList.ForEach( (FieldUIRewardCardBox box) =>{
                    box.ResetGrid();
                });
                break;
            }
        }
        
         /// <summary>
        /// 終了処理
        /// </summary>
        protected override void OnRelease()
        {
            base.OnRelease();

            // Pairs with the LockTouch call in Awake.
            FieldManager.Instance.UnlockTouch();
        }
        
        //--------------------------------------------------------------------
        /// <summary>
        /// モード切替
        /// </summary>
        private void SwitchMode( EMode i_mode )
        {
            // Every entry receives the new mode, so each one turns on or off depending on whether
            // the mode is its own.
            m_menuItems.ForEach( (SwitchMenuInfo item) =>{
                item.SwitchMode( i_mode );
            });
           
            m_currentMode =i_mode;
            
            //特殊の対応をとるものの処理
            switch( i_mode ){
            //報酬選択
            case EMode.RewardSelect:
                // Entering RewardSelect resets every box grid immediately, the same step that
                // Update then repeats each frame.
                m_rewardCardBoxList.ForEach( (FieldUIRewardCardBox box) =>{
                    box.ResetGrid();
                });
                break;
            }
        }
        
        
        /// <summary>
        /// ノルマを表示する項目の生成
        /// </summary>
        private void CreateShowNormList()
        {
            // The index runs across all categories, so the items are numbered in one sequence:
            // 000_, 001_ and so on.
            int index =0;
            //完了していない情報を取得
            foreach( ENormCategory category in Enum.GetValues(typeof(ENormCategory)) ){
                List<NormInformation> showList =Singleton<NormTable>.Instance.GetShowNormList(category);
                foreach( var info in showList ){ 
                    // IsNewNorm is read before LookNewNorm below, so the new mark reflects the
                    // state from before this menu opened.
                    bool isNew =Singleton<NormTable>.Instance.IsNewNorm(info);

                    GameObject item =m_normItemInfo.CreateItem( info.Title, info.Description, info.Point,false, isNew );
                    // A zero-padded three-digit prefix makes the string order of the names follow
                    // creation order for up to 1000 items; for example, index 7 gives 007_.
                    item.name=index.ToString("D3")+"_"+item.name;
                    
                    //更新リストから外す
                    Singleton<NormTable>.Instance.LookNewNorm( info );
                    ++index;
                }
            }
        }
        
        /// <summary>
        /// 達成したノルマを表示する項目の生成
        /// </summary>
        private void CreateCompletedNormList()
        {
            // The numbering restarts at 000 because completed items go under their own grid.
            int index =0;
            //達成した情報を取得
            foreach( ENormCategory category in Enum.GetValues(typeof(ENormCategory)) ){
                List<NormInformation> completedList =Singleton<NormTable>.Instance.GetCompletedNormList(category);
                foreach( var info in completedList ){
                    // Completed items are never flagged as new and always use the achieved
                    // background.
                    GameObject item =m_normItemInfo.CreateItem( info.Title, info.Description, info.Point,true, false );
                    item.name=index.ToString("D3")+"_"+item.name;
                    ++index;
                }
            }
        }
        
        /// <summary>
        /// 報酬項目の生成
        /// </summary>
        private void CreateRewardList()
        {
            VallaraDebug.NullAssert( m_rewardCardPrefab,    "Not set m_rewardCardPrefab!" );
            VallaraDebug.NullAssert( m_rewardCardBoxPrefab, "Not set m_rewardCardBoxPrefab!" );
            VallaraDebug.NullAssert( m_rewardCenterObj,     "Not set m_rewardCenterObj!" );
            
            //カードリストの生成
            m_rewardCardList.Clear();
            // One card per reward ID from 0 to GetRewardListSize()-1; the ID is stored on the card
            // and comes back through m_onSelect to OnSelectReward.
            for( int id =0,max=Singleton<RewardTable>.Instance.GetRewardListSize(); id<max; ++id ){
               //リソース生成して取得する
                FieldUIRewardCard card =Instantiate(m_rewardCardPrefab) as FieldUIRewardCard;
                VallaraDebug.NullAssert( card, "Invalid m_rewardCardPrefab!" );
                card.RewardID =id;
                card.m_onSelect +=OnSelectReward;
                m_rewardCardList.Add( card );
            }
          
            //カードBoxの生成
            for( int boxIndex =0,boxNum =((m_rewardCardList.Count +REWARD_SELECT_SIZE -1)/REWARD_SELECT_SIZE); boxIndex <boxNum; ++boxIndex ){
                // The box count is the ceiling of cards divided by REWARD_SELECT_SIZE; with 10
                // cards, (10+4-1)/4 = 3.
                FieldUIRewardCardBox box =Instantiate( m_rewardCardBoxPrefab ) as FieldUIRewardCardBox;
                VallaraDebug.NullAssert( box, "Invalid m_rewardCardBoxPrefab!" );
                box.name ="RewardBox_" + boxIndex.ToString("D2");
                
                // The slot loop also stops at the end of the card list; for example, with 10
                // cards, box 2 gets only cards 8 and 9.
                for( int slot =0; slot <REWARD_SELECT_SIZE && boxIndex *REWARD_SELECT_SIZE +slot <m_rewardCardList.Count; ++slot ){
                    int cardIndex =boxIndex *REWARD_SELECT_SIZE +slot;
                    box.AddCard( m_rewardCardList[cardIndex].gameObject );
                }
                
                // Boxes are parented under the centering object so that UICenterOnChild can center
                // on each one.
                GameUtility.AttachParentGameObject( box.gameObject, m_rewardCenterObj.gameObject );
                
                //xの座標を整理して並べる
                Vector3 localPos =box.transform.localPosition;
                // Local x is set to the box index itself; for example, box 2 sits at local x = 2.
                localPos.x =boxIndex;
                box.transform.localPosition =localPos;
                // The list position equals the box index, which the page handlers use as the page
                // number.
                m_rewardCardBoxList.Add( box );                
            }
        }
        
        /// <summary>
        /// 現在のスコア計算
        /// </summary>
        private int ComputeCurrentScore()
        {
            //完了したノルマの獲得ポイント取得
            int totalScore =0;
            // Earned points are the sum of Point over the completed norms of every category.
            foreach( ENormCategory category in Enum.GetValues(typeof(ENormCategory))){
                foreach( var info in Singleton<NormTable>.Instance.GetCompletedNormList(category) ){
                    totalScore +=info.Point;
                }
            }
            
            //報酬の消費ポイント取得
            int usingScore =0;
            // Spent points are the Score of every unlocked reward whose information is not null.
            for( int id =0,max =Singleton<RewardTable>.Instance.GetRewardListSize(); id <max; ++id ){
                RewardInformation rewardInfo =Singleton<RewardTable>.Instance.GetInformation(id);
                bool isUnlocked =Singleton<RewardTable>.Instance.IsUnlockedReward(id);
                
                if( rewardInfo!=null && isUnlocked ){
                    usingScore +=rewardInfo.Score;
                }
            }
            
            // For example, completed norms worth 50 and 30, with one unlocked reward costing 40,
            // give 80 - 40 = 40.
            return totalScore -usingScore;
        }
        
        /// <summary>
        /// 報酬ページへの適用処理
        /// </summary>
        private void ApplyRewardPage()
        {
            //報酬カードへ適用
            m_rewardCardList.ForEach( (FieldUIRewardCard card) =>{
                // Each card refreshes its own unlock display, which picks up any reward unlocked
                // while in ShowReward.
                card.ApplyUnlock();
            });
        }
        
        /// <summary>
        /// 報酬表示メニューに切り替える設定
        /// </summary>
        private void ApplyShowRewardMenu()
        {
            //表示する報酬情報を取得
            VallaraDebug.NullAssert( RewardBGManager.Instance, "Not created RewardBGManager!" );
            // The displayed reward is identified through the RewardBGManager instance created in
            // OnSelectReward.
            int currentRewardID =RewardBGManager.Instance.RewardID;
            RewardInformation info =Singleton<RewardTable>.Instance.GetInformation(currentRewardID);
            bool unlocked =Singleton<RewardTable>.Instance.IsUnlockedReward(currentRewardID);
            // The comparison is inclusive: a cost of 40 with a score of 40 counts as unlockable.
            bool canUnlock =CurrentScore >=info.Score;
            
            //適用
            m_showRewardItemInfo.Apply( unlocked, canUnlock );
        }
        
        //--------------------------------------------------------------------
        /// <summary>
        /// 復帰
        /// </summary>
        public override void OnReturn()
        {
            // Going back from ShowReward deletes the reward background, refreshes the cards and
            // returns to RewardSelect; from any other mode it returns to the main menu.
            if( m_currentMode ==EMode.ShowReward ){
                RewardBGManager.DeleteInstance();
                ApplyRewardPage();
                SwitchMode( EMode.RewardSelect );
            } else {
                SendCommand( EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString() );
            }
        }
        
        /// <summary>
        /// ノルマ表示に切り替える
        /// </summary>
        public void OnSwitchNormMode()
        {
            // Handlers from here down are public entry points for the menu's buttons.
            SwitchMode( EMode.ShowNorm );
        }
        
        /// <summary>
        /// 達成したノルマ表示に切り替える
        /// </summary>
        public void OnSwitchCompletedNormMode()
        {
            SwitchMode( EMode.CompletedNorm );
        }
        
        
        
        /// <summary>
        /// 報酬対象表示に切り替える
        /// </summary>
        public void OnSwitchRewardMode()
        {
            SwitchMode( EMode.RewardSelect );
        }
        
        /// <summary>
        /// インカージョンマップ
        /// </summary>
        public void OnIncursionMenu()
        {
            SendCommand( EStateCommand.SwitchState, EGameState.IncursionMap.ToString() );
        }
        
        /// <summary>
        /// トータル表示メニューに切り替える
        /// </summary>
        public void OnMoveTotalPage()
        {
            SendCommand( EStateCommand.SwitchState, EGameState.Total.ToString() );
        }
        
        /// <summary>
        /// 項目の選択
        /// </summary>
        public void OnSelectReward( int i_id )
        {
            // The background instance must exist before ApplyShowRewardMenu runs, because that
            // method reads its RewardID.
            RewardBGManager.CreateInstance( i_id );
            SwitchMode(EMode.ShowReward);
            ApplyShowRewardMenu();
        }
        
        /// <summary>
        /// 次のページに行く
        /// </summary>
        public void OnNextRewardPage()
        {
            // Moves forward with wrap-around: from the last page it returns to page 0.
            ++m_currentPage;
            if( m_currentPage >=MaxRewardPage ){
                m_currentPage =0;
            }

            // CenterOn only starts the move; once it settles, OnFinishChangeRewardPage syncs
            // m_currentPage again.
            m_rewardCenterObj.CenterOn( m_rewardCardBoxList[m_currentPage].transform );
        }
        
        /// <summary>
        /// 前のページに戻る
        /// </summary>
        public void OnPrevRewardPage()
        {
            // Moves backward with wrap-around: from page 0 with three pages it goes to page 2.
            --m_currentPage;
            if( m_currentPage <0 ){
                m_currentPage =MaxRewardPage-1;
            }
            
            m_rewardCenterObj.CenterOn( m_rewardCardBoxList[m_currentPage].transform );
        }
        
        /// <summary>
        /// 報酬の獲得
        /// </summary>
        public void OnUnlockReward()
        {
            VallaraDebug.NullAssert( RewardBGManager.Instance, "Not created RewardBGManager!" );
            int currentRewardID =RewardBGManager.Instance.RewardID;
            // The unlock is recorded first, so the ApplyShowRewardMenu call below sees the reward
            // as unlocked and swaps the unlock button for the save button.
            Singleton<RewardTable>.Instance.UnlockReward( currentRewardID );
            RewardInformation rewardInfo = Singleton<RewardTable>.Instance.GetInformation(currentRewardID);
            // Only the label is reduced here; for example, a score of 100 with a cost of 40 leaves
            // 60.
            CurrentScore -=rewardInfo.Score;
            ApplyShowRewardMenu();
            
            // Logs an analytics event carrying the unlocked reward ID.
            Singleton<FlurryManager>.Instance.SendLogEvent( EFlurryID.RewardUnlocked, currentRewardID );
        }
        
        /// <summary>
        /// 報酬の保存
        /// </summary>
        public void OnSaveReward()
        {
            // The menu buttons are disabled while the screenshot runs and are enabled again by the
            // OnFinishSaveReward callback.
            RewardBGManager.Instance.Screenshot( OnFinishSaveReward );
            SetButtonEnable( false );
        }
        
        /// <summary>
        /// 報酬を保存を終える
        /// </summary>
        public void OnFinishSaveReward()
        {
            SetButtonEnable( true );
        }
        
        /// <summary>
        /// 報酬のページを変えるときに呼び出す関数
        /// </summary>
        private void OnFinishChangeRewardPage()
        {
            // Finds the box the centering object settled on; if none matches, m_currentPage keeps
            // its previous value.
            for( int index =0, boxNum=m_rewardCardBoxList.Count; index <boxNum; ++index ){
                if( m_rewardCardBoxList[index].gameObject==m_rewardCenterObj.centeredObject ){
                   m_currentPage =index;
                   return; 
                }
            }
        }
    }
}

/*
 * Menu with two groups of controls, Ana and Web, toggled through SwitchMenuInformation entries; it
 * starts with the Ana group shown. Four text buttons each store a TextTable.ETextType in
 * GameVariable.CurrentTextType and then switch to the Ana menu, while the web button switches to
 * the Web menu. Field touch is locked from Awake until OnRelease.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;
using Gameplay;
using GameSystem;

namespace UI
{
    /// <summary>
    /// [FieldSelectAnaMenu]のLogic.
    /// </summary>
    class FieldSelectAnaMenu : FieldMenuBase
    {
        //--------------------------------------------------------------------
        private enum EMode
        {
            Ana,
            Web,
        }
        
        [System.Serializable]
        private class SwitchMenuInformation : SwitchMenuInformationBase
        {
            //----------------------------------------------------------------
            [SerializeField]
            EMode m_mode;
            
            //----------------------------------------------------------------
            public void SwitchMode( EMode i_mode )
            {
                // The base SwitchMenu receives true only for the entry whose mode matches the
                // requested one.
                SwitchMenu(m_mode ==i_mode);
            }
        }
        
        [SerializeField]
        List<SwitchMenuInformation> m_switchMenuItems =new List<SwitchMenuInformation>();
        
        //--------------------------------------------------------------------
        protected override void Awake()
        {
            base.Awake();

            // Pairs with the UnlockTouch call in OnRelease.
            FieldManager.Instance.LockTouch();
            
            SwitchMode( EMode.Ana );
        }

        protected override void OnRelease()
        {
            base.OnRelease();

            FieldManager.Instance.UnlockTouch();
        }

        //--------------------------------------------------------------------
        /// <summary>
        /// モード切替
        /// </summary>
        private void SwitchMode( EMode i_mode )
        {
            // Unlike the norm menu, no current mode is stored; each entry only toggles itself.
            m_switchMenuItems.ForEach( (SwitchMenuInformation item) =>{
                item.SwitchMode( i_mode );
            });
        }
        
        /// <summary>
        /// ハム検索
        /// </summary>
        private void StartHamSearch( TextTable.ETextType i_type )
        {
            //検索するテキストの種類を設定
            GameVariable.CurrentTextType =i_type;
            // The text type is stored globally before the menu switch command is sent, so the
            // switch happens with the new type already set.
            SendCommand( EStateCommand.SwitchMenu, FieldUIManager.EMenu.Ana.ToString() );
        }
        
        //--------------------------------------------------------------------

        /// <summary>
        /// 復帰
        /// </summary>
        public override void OnReturn()
        {
            // Going back always returns to the main menu, whichever group is shown.
            SendCommand( EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString() );
        }
        
        /// <summary>
        /// Ana検索にして切り替える
        /// </summary>
        public void OnSwitchAnaMode()
        {
            SwitchMode( EMode.Ana );
        }
        
        /// <summary>
        /// Web検索にして切り替える
        /// </summary>
        public void OnSwitchWebMode()
        {
            SwitchMode( EMode.Web );
        }

        /// <summary>
        /// ラッキーアイテム
        /// </summary>
        public void OnLuckyItem()
        {
            StartHamSearch(TextTable.ETextType.LuckyItem);
        }
        
        /// <summary>
        /// 名言
        /// </summary>
        public void OnAdage()
        {
            StartHamSearch(TextTable.ETextType.Adage);
        }
        
        /// <summary>
        /// メニュー
        /// </summary>
        public void OnMenu()
        {
            StartHamSearch(TextTable.ETextType.Menu);
        }
        
        /// <summary>
        /// つぶやき
        /// </summary>
        public virtual void OnTweet()
        {
            // This is the only virtual handler, so a subclass can replace the tweet action.
            StartHamSearch(TextTable.ETextType.Tweet);
        }

        /// <summary>
        /// web検索
        /// </summary>
        public void OnWebSearch()
        {
            SendCommand( EStateCommand.SwitchMenu, FieldUIManager.EMenu.Web.ToString() );
        }
    }
}

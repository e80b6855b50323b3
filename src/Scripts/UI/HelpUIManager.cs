/*
 * Hosts one help menu at a time as its child UI and handles the SwitchMenu command. A switch
 * parses the menu name and deletes the current child UI. A one-shot callback creates the new menu
 * only once the base reports that all child UI is deleted. On Awake it creates the menu for
 * m_menuType, which starts as Main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSystem;
using Vallara;

namespace UI
{
    class HelpUIManager : UIBase
    {
        #region enum
        public enum EMenu
        {
            Main,
            Message,
            Option,
            HowToMain,
            TermSelect,
            Copyright,
            Credit,
            Title,
            Support,
            HowToSearch,
            HowToFarm,
            Term,
            PrivacyPolicy,
        }
        #endregion
        #region Serialize
        [Serializable]
        class MenuResourceInfo
        {
            #region property
            public EMenu MenuType { get { return m_menuType; } }
            public string Path { get { return m_path;} }
            #endregion
            #region field
            [SerializeField]
            private EMenu m_menuType;
            [SerializeField]
            private string m_path = string.Empty;
            #endregion
        }

        [SerializeField]
        private List<MenuResourceInfo> m_resourceList = new List<MenuResourceInfo>();
        #endregion
        #region private field
        /// <summary>
        /// Menu shown or about to be created; its default is Main, the enum's zero value.
        /// </summary>
        private EMenu m_menuType;

        private System.Action OnDeletedAllChildUICallback;
        #endregion

        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            
            RegistryCommand();
            
            CreateMenu();
        }
        #endregion
        #region public method
        /// <summary>
        /// Runs the pending callback once and clears it, so later deletions do not create another
        /// menu.
        /// </summary>
        protected override void OnDeletedAllChildUI()
        {
            if( OnDeletedAllChildUICallback != null )
            {
                OnDeletedAllChildUICallback();
                OnDeletedAllChildUICallback = null;
            }
        }

        private void RegistryCommand()
        {
            // MenuのSwitch処理追加
            m_commandActionList.Add( EStateCommand.SwitchMenu, OnSwitchMenu );
        }
        #endregion
        #region private method
        private void CreateMenu()
        {
            // 該当リソースの探索
            MenuResourceInfo info = m_resourceList.Find( ( MenuResourceInfo info_ ) => { return info_.MenuType == m_menuType; } );
            // Find gives the first entry for the menu type, or null when there is none.
            VallaraDebug.NullAssert( info, "Not found menu resource! menu=" + m_menuType );

            // UI生成
            m_childUI = CreateChildUI( info.Path );
        }
        #endregion
        #region Command Method
        private void OnSwitchMenu( string i_menu )
        {
            if( OnDeletedAllChildUICallback != null )
            {
                VallaraDebug.WarningLog( "Switching menu! next=" + m_menuType + ", come=" + i_menu );
            }

            // Enum.Parse throws for a name that is not an EMenu member, so "Option" parses but
            // "options" does not. A request that arrives while a creation is still pending only
            // warns; the latest type wins, because CreateMenu reads m_menuType when it runs.
            m_menuType = (EMenu)Enum.Parse( typeof( EMenu ), i_menu );
            OnDeletedAllChildUICallback = CreateMenu;
            DeleteChildUI();
        }
        #endregion
    }
}

/*
 * Owns the field screen's single child menu. On wake it makes sure a field manager exists and is
 * active, registers the SwitchMenu command, chooses the first menu from save and game state, and
 * builds it from the inspector resource list. A SwitchMenu command parses the menu name and
 * ignores a repeat of the current menu. Otherwise it deletes the child UI and waits to build the
 * next menu until the base class reports that every child has been deleted. On release the field
 * manager object is deactivated.
 */
using UnityEngine;
using GameSystem;
using System.Collections.Generic;
using System;
using Character;
using Vallara;
using SaveSystem;
using Tutorial;
using Norm;
using Mandragora;

namespace UI
{
    class FieldUIManager : UIBase
    {
        /// <summary>
        /// Concrete serializable subclass, so that the generic entry with its MenuType and Path can
        /// be edited in the inspector list.
        /// </summary>
        [Serializable]
        class MenuResourceInfo : MenuResourceInfoBase<EMenu> {}

        public enum EMenu
        {
            Main,               //牧場でのメインコマンド
            Norm,               //ノルマ
            SelectAna,          //ハムート社を選択
            Ana,                //日本版ハム探し
            Web,           　   //旧Web版
            Help,               //牧場でのヘルプ
            Tutorial_Main,       //牧場でのメインコマンド - 基本的に演出用
            Tutorial_SelectAna,  //ハムート社を選択 - 演出用
            Tutorial_Ana,        //日本版ハム探し - 演出用
            Event,
            Vanish,
            EatCutIn,            //フォースイートカットイン
            Tutorial_EatCutIn,   //フォースイートカットイン - 演出用
            NoahEvent,			 // ノア窓口
        }

        [SerializeField]
        string m_textFieldResourcePath = string.Empty;

        [SerializeField]
        List<MenuResourceInfo> m_menuResourceList = new List<MenuResourceInfo>();

        /// <summary>
        /// Pending action to run once all child UI is gone; only OnSwitchMenu sets it, and it is
        /// cleared after running, so it fires once per switch.
        /// </summary>
        System.Action OnDeletedAllChildUICallback;
        EMenu m_currentMenu;
        /// <summary>
        /// Menu waiting to be built; CreateMenu copies it into m_currentMenu once the child exists.
        /// </summary>
        EMenu m_nextMenu;

        protected override void Awake()
        {
            base.Awake();

            //Gameplay.FieldManager.Instanceを取得しないことには、FieldManagerが有効にならないので、パスから直接処理を行う
            if (Gameplay.FieldManager.Instance == null)
            {
                ResourceCache.Instance.LoadGameObject(m_textFieldResourcePath);
            }
            Gameplay.FieldManager.Instance.gameObject.SetActive(true);

            RegistryCommand();

            m_nextMenu = GetFirstMenuType();
            CreateMenu();
        }

        void Start()
        {
        }

        protected override void Update()
        {
        }

        protected override void OnRelease()
        {
            var fieldManager = Gameplay.FieldManager.Instance;
            if (fieldManager != null)
            {
                fieldManager.gameObject.SetActive(false);
            }
        }

        protected override void OnDeletedAllChildUI()
        {
            if (OnDeletedAllChildUICallback != null)
            {
                OnDeletedAllChildUICallback();
                OnDeletedAllChildUICallback = null;
            }
        }

        void RegistryCommand()
        {
            m_commandActionList.Add(EStateCommand.SwitchMenu, OnSwitchMenu);
        }

        EMenu GetFirstMenuType()
        {
            // Tutorial steps come first: GoFarm opens Tutorial_Main and HamSerch opens
            // Tutorial_EatCutIn. Any other step takes the first match of a raised Noah reward
            // point, a completed event, or a crop reserve count above zero, and falls back to
            // Main.
            switch (SaveVariable.Instance.TutorialStep)
            {
                case ETutorialStep.GoFarm:
                    return EMenu.Tutorial_Main;

                case ETutorialStep.HamSerch:
                    return EMenu.Tutorial_EatCutIn;

                default:
                    break;
            }

            if (GameSystem.Social.NoahManager.Instance.IsIncreasedNoahRewardPoint() == true)
            {
                return EMenu.NoahEvent;
            }
            else if (EventTable.Instance.FindCompleteEvent() != null)
            {
                return EMenu.Event;
            }
            else if (Mandragora.CropStorage.Instance.ComputeReserveAddCount() > 0)
            {
                return EMenu.EatCutIn;
            }
            else
            {
                return EMenu.Main;
            }
        }

        void CreateMenu()
        {
            // Find returns null when no entry has the type, and the assert reports that before
            // menu.Path is read.
            var menu = m_menuResourceList.Find(info => info.MenuType == m_nextMenu);
            VallaraDebug.NullAssert(menu, "Not found menu resource! menu=" + m_nextMenu);

            m_childUI = CreateChildUI(menu.Path);
            m_currentMenu = m_nextMenu;
        }

        void OnSwitchMenu(string i_menu)
        {
            // A callback that is still set means an earlier switch has not finished deleting; the
            // new request only logs and then replaces the pending target.
            if (OnDeletedAllChildUICallback != null)
            {
                VallaraDebug.WarningLog("Switching menu! next=" + m_nextMenu + ", come=" + i_menu);
            }

            // Enum.Parse throws on a name that is not in EMenu; the callers shown pass EMenu
            // values turned into strings with ToString.
            m_nextMenu = (EMenu)Enum.Parse(typeof(EMenu), i_menu);

            if (m_currentMenu == m_nextMenu)
            {
                VallaraDebug.WarningLog("Same menu! menu=" + m_currentMenu);
                return;
            }

            // Creation waits for OnDeletedAllChildUI, so the new menu is built only after the old
            // child UI has been removed.
            OnDeletedAllChildUICallback = CreateMenu;
            DeleteChildUI();
        }
    }
}

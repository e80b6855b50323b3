/*
 * Base for help menus: Android back runs the base handling and then OnReturn. The default OnReturn
 * switches to the main help menu, and subclasses override it to go elsewhere.
 */
using UnityEngine;
using GameSystem;

namespace UI
{
    class HelpMenuBase : UIBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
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
        public virtual void OnReturn()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.Main.ToString() );
        }
        #endregion
    }
}

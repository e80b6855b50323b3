/*
 * Help screen that opens the terms message window as soon as it is created. It returns to the term
 * selection menu when that window closes or when return is requested.
 */
using GameSystem;
using UnityEngine;
using Vallara;

namespace UI
{
    class HelpContractMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();

            MessageWindow window = MessageWindow.CreateWindow( EMessageWindowType.Terms, this.gameObject );
            window.Show();
            window.OnClosedCallback += OnClosedWindow;
        }
        #endregion
        #region Event Method
        public override void OnReturn()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.TermSelect.ToString() );
        }
		
        private void OnClosedWindow( MessageWindow i_window )
        {
            SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.TermSelect.ToString() );
        }
        #endregion
    }
}

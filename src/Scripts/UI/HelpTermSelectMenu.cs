/*
 * A help menu page offering the terms, shown by switching to the Term help menu, and the privacy
 * policy, shown as a message window.
 */
using GameSystem;
using UnityEngine;

namespace UI
{
    class HelpTermSelectMenu : HelpMenuBase
    {
        #region Event Method
        public void OnTerm()
        {
            SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.Term.ToString() );
        }

        public void OnPrivacyPolicy()
        {
            MessageWindow window = MessageWindow.CreateWindow( EMessageWindowType.PrivacyPolicy, this.gameObject );
            window.Show();
            window.OnClosedCallback += OnClosedWindow;
        }

        private void OnClosedWindow( MessageWindow i_window )
        {
            // Destroying the closed window means each OnPrivacyPolicy call creates a new one.
            Object.Destroy( i_window.gameObject );
        }
        #endregion
    }
}

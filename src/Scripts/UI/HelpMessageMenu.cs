/*
 * A help menu page that opens the update-information message window on Awake and leaves the menu
 * through OnReturn when that window closes.
 */
using GameSystem;
using UnityEngine;

namespace UI
{
    class HelpMessageMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
            MessageWindow window = MessageWindow.CreateWindow( EMessageWindowType.UpdateInformation, this.gameObject );
            window.Show();
            window.OnClosedCallback += OnClosedWindow;
        }
        #endregion
        #region Event Method
        private void OnClosedWindow( MessageWindow i_window )
        {
            OnReturn();
        }
        #endregion
    }
}

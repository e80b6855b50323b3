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
            MessageWindow.CreateWindow( EMessageWindowType.PrivacyPolicy, this.gameObject ).Show();
        }
        #endregion
    }
}

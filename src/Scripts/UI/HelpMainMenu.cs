/*
 * Handlers for the help main menu's buttons. Message, option, how-to, term select and support
 * switch menus within the help screen. Return, wipeout, credit, prologue and title instead send
 * SwitchState with the target game state's name, which leaves the help screen.
 */
using UnityEngine;
using GameSystem;
using UI;
using Vallara;

namespace UI
{
    class HelpMainMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
        }
        #endregion
        #region Event Method
        public override void OnReturn()
        {
            SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Field.ToString() );
        }

        public void OnMessageMenu(){
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.Message.ToString() );
        }

        public void OnWipeout()
        {
            // The flag is set before the switch is requested, so it is already set when the Field
            // state is entered.
            GameSystem.GameVariable.WipeoutFlag = true;
            SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Field.ToString() );
        }

        public void OnOptionMenu()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.Option.ToString() );
        }

        public void OnHowToMenu()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.HowToMain.ToString() );
        }

        public void OnTermSelectMenu()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.TermSelect.ToString() );
        }

        public void OnCreditMenu()
        {
            SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Credit.ToString() );
        }

        public void OnPrologue()
        {
            SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Prologue.ToString() );
        }

        public void OnTitleMenu()
        {
            SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Title.ToString() );
        }

        public void OnSupportMenu()
        {
			SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.Support.ToString() );
        }
        #endregion
    }
}

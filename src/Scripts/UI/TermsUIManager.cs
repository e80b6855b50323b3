/*
 * Opens the terms window when the screen wakes, records that the terms were shown once the window
 * opens, and on close moves to the prologue if the tutorial is still at that step, or to the field
 * otherwise.
 */
using UnityEngine;
using GameSystem;
using Vallara;
using UI;
using Tutorial;

using Save = SaveSystem.SaveVariable;

namespace UI
{
	internal class TermsUIManager : UIBase
	{
		protected override void Awake()
		{
			base.Awake();

			MessageWindow window = MessageWindow.CreateWindow(EMessageWindowType.Terms, gameObject);
			window.OnOpenedCallback += OnOpenedWindow;
			window.OnClosedCallback += OnClosedWindow;
		}

		private void GoNextState()
		{
			if( Singleton<Save>.Instance.TutorialStep == ETutorialStep.Prologue ) {
				SendCommand(EStateCommand.SwitchState, EGameState.Prologue.ToString());
			}else{
				SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
			}
		}

		private void OnOpenedWindow(MessageWindow i_window)
		{
			GameVariable.ShowedTerms = true;
		}

		private void OnClosedWindow(MessageWindow i_window)
		{
			GoNextState();
		}
	}
}

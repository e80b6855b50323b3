/*
 * Farm menu screen that turns button presses into commands for the state system: it sends state
 * switches through SendCommand and a "SetSeed" parameter through SendParameter. While the menu
 * exists it owns the record UI. That UI is shown on Awake only once the tutorial step is Complete,
 * and it is hidden again on destroy. The picture book button gets its new-mark icon at most once
 * per instance.
 */
using UnityEngine;
using GameSystem;
using UI;
using Mandragora;
using Vallara;
using Gameplay;

namespace UI
{
	/// <summary>
	/// 畑メインメニュー
	/// </summary>
	class FarmMainMenu : UIBase
	{
		#region PictureBook button new mark
		[SerializeField]
		private UIButton m_pictureBookButton;
		/// <summary>
		/// Set once the icon has been created, so a repeated call does not stack a second icon on
		/// the button.
		/// </summary>
		private bool m_showedNewMarkToPictureBookButton;
		[SerializeField]
		private Vector3 m_newMarkFarmPictureBookButton = Vector3.zero;
		#endregion

		#region Unity lifecycle	
		protected override void Awake()
		{
			base.Awake();

			if (Vallara.Singleton<SaveSystem.SaveVariable>.Instance.TutorialStep == Tutorial.ETutorialStep.Complete) {
				Vallara.SingletonMonoBehaviour<Gameplay.RecordUI>.Instance.Show();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Hidden in every case, even when Awake did not show it because the tutorial was
			// unfinished.
			Vallara.SingletonMonoBehaviour<Gameplay.RecordUI>.Instance.Hide();
		}
		#endregion

		protected override void OnAndroidReturn()
		{
			base.OnAndroidReturn();
			// The Android back key sends the same switch to Field as OnMoveField.
			SendCommand(GameSystem.EStateCommand.SwitchState, EGameState.Field.ToString());
		}

		#region Public API function
		#region game state transition
		public virtual void OnMoveField()
		{
			SendCommand(GameSystem.EStateCommand.SwitchState, EGameState.Field.ToString());
		}

		public void OnMovePictureBook()
		{
			SendCommand(GameSystem.EStateCommand.SwitchState, EGameState.PictureBook.ToString());
		}
		#endregion

		#region Seed mode
		public void OnSeed_HiSpeed( )
		{
			SendParameter( "SetSeed", ESeedType.HiSpeed );
		}

		public void OnSeed_Normal( )
		{
			SendParameter( "SetSeed", ESeedType.Normal );
		}
		
		public void OnSeed_Heavy( )
		{
			SendParameter( "SetSeed", ESeedType.Heavy );
		}
		
		public void OnSeed_Release()
		{
			// Sends null under the same "SetSeed" key in place of a seed type.
			SendParameter( "SetSeed", null );
		}
		#endregion

		#region PictureBook button new mark processing
		private void OnShowNewMarkToPictureBookButton()
		{
			if (m_showedNewMarkToPictureBookButton) return;

			VallaraDebug.NullAssert(m_pictureBookButton, "Not set m_pictureBookButton!");
			NewMarkIcon.CreateNewMarkIcon(m_pictureBookButton.gameObject, m_newMarkFarmPictureBookButton);
			m_showedNewMarkToPictureBookButton = true;
		}
		#endregion
		#endregion
	}
}

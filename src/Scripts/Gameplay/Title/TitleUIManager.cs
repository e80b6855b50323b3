/*
 * Runs the title screen as a state machine. On first entry it initializes game data while showing
 * a pressable loading animation. When initialization finishes it moves to an idle screen with a
 * start button and banner, or first shows a version-update message, or a failure message that
 * quits on close. Tapping start switches to the terms screen or the field, depending on whether
 * the terms have been shown.
 */
namespace Gameplay.Title
{
	using UnityEngine;

	using UI;
	using GameSystem;
	using Vallara;
	using Sound;
	using Gameplay.Window;
	using Save = SaveSystem.SaveVariable;
	using GameSystem.Social;
	using Norm;

	internal class TitleUIManager : UIBase
	{
		#region Constant
		/// <summary>
		/// Multiplier applied to the loading animation's frame rate while pressed; for example, 10
		/// fps becomes 30 and returns to 10 on release.
		/// </summary>
		private const int LOADING_OBJ_SPEEDUP = 3;
		private const string VERSION_TEXT = "Version ";
		private const string FAILUREGETGUID_MSG = "Noahパスとの通信でIDを\n作成するため\nIDを作成する初回起動時のみ\nネットに繋がった状況で\n起動してください。";
		#endregion

		#region SerializeField
		[SerializeField]
		private UILabel m_versionLabel;
		
		[SerializeField]
		private string m_loadingResource = string.Empty;
		
		[SerializeField]
		private string m_startResource = string.Empty;
		#endregion

		#region Member
		private GameObject m_loadingObject = null;
		private FSMState m_fsmState = new FSMState();
		#endregion
		
		#region MonoBehaviour
		protected override void Awake()
		{
			base.Awake();
			
			RegistryState();

			VallaraDebug.NullAssert(m_versionLabel, "Not set m_versionLabel!");
			// The label shows this prefix followed by the running game version.
			m_versionLabel.text = VERSION_TEXT + SingletonMonoBehaviour<GameDaemon>.Instance.GameVersion;
		}

		private void Start()
		{
			// When data is already initialized the Loading state is skipped, so its exit steps
			// (BGM start and event flag setup) do not run here.
			if (SingletonMonoBehaviour<GameDaemon>.Instance.GameDataInitialized)
			{
				m_fsmState.ChangeState(State_Idle);
			}
			else
			{
				m_fsmState.ChangeState(State_Loading);
			}
		}

		protected override void Update()
		{
			base.Update();

			m_fsmState.Update();
		}

		protected override void OnRelease()
		{
			base.OnRelease();
			
			// Closes the banner also when the UI is released outside the Idle state's exit.
			Singleton<NoahManager>.Instance.CloseBanner();
		}
		#endregion

		#region Private
		private GameObject CreateLoadingObject()
		{
			GameObject obj = Singleton<ResourceCache>.Instance.LoadGameObject(m_loadingResource);
			GameUtility.AttachParentGameObject(ref obj, gameObject);
			
			UIButtonMessage message = obj.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			// UIButtonMessage calls these handlers by name, so renaming OnPressLoadingSprite or
			// OnReleaseLoadingSprite breaks the press effect.
			message.functionName = "OnPressLoadingSprite";
			message.trigger = UIButtonMessage.Trigger.OnPress;

			UIButtonMessage message2 = obj.AddComponent<UIButtonMessage>();
			message2.target = gameObject;
			message2.functionName = "OnReleaseLoadingSprite";
			message2.trigger = UIButtonMessage.Trigger.OnRelease;

			return obj;
		}
		
		private GameObject CreateStartObject()
		{
			GameObject obj = Singleton<ResourceCache>.Instance.LoadGameObject(m_startResource);
			GameUtility.AttachParentGameObject(ref obj, gameObject);
			
			UIButtonMessage message = obj.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			// Called by name on click; the object is not kept, and the guard in OnStartGame stops
			// repeated clicks from re-entering StartGame.
			message.functionName = "OnStartGame";
			message.trigger = UIButtonMessage.Trigger.OnClick;

			return obj;
		}

		private void OnStartGame()
		{
			if (m_fsmState.IsCurrent(State_StartGame))
			{
				return;
			}

			m_fsmState.ChangeState(State_StartGame);
		}

		private void OnClosedVersionMessageWindow(MessageWindow i_window)
		{
			// Acts only while the version message state is current, so a late close event cannot
			// pull the screen back to Idle.
			if (m_fsmState.IsCurrent(State_VersionMessage))
			{
				m_fsmState.ChangeState(State_Idle);
			}
		}

		private void OnPressLoadingSprite(GameObject i_obj)
		{
			UISpriteAnimation animation = i_obj.GetComponentInChildren<UISpriteAnimation>();
			if (animation != null)
			{
				animation.framesPerSecond *= LOADING_OBJ_SPEEDUP;
			}
		}

		private void OnReleaseLoadingSprite(GameObject i_obj)
		{
			UISpriteAnimation animation = i_obj.GetComponentInChildren<UISpriteAnimation>();
			if (animation != null)
			{
				animation.framesPerSecond /= LOADING_OBJ_SPEEDUP;
			}
		}

		private void OnFinishedInitializeGame(GameDaemon.EInitializeState i_result)
		{
			if (i_result == GameDaemon.EInitializeState.Failure_GetGUID)
			{
				m_fsmState.ChangeState(State_FailureGetGUID);
				return;
			}
			else if (i_result != GameDaemon.EInitializeState.Success)
			{
				// Any other failing result only asserts, and the screen stays in Loading.
				VallaraDebug.Assert(false, "Not ");
				return;
			}

			// 初期化成功
			if ( SingletonMonoBehaviour<GameDaemon>.Instance.GameVersion != Singleton<Save>.Instance.SaveVersionString )
			{
				// A saved version string that differs from the running version means the game has
				// changed since it was last saved, so the update message is shown before Idle.
				m_fsmState.ChangeState(State_VersionMessage);
			}
			else
			{
				m_fsmState.ChangeState(State_Idle);
			}
		}

		private void OnClosedFailureGetGUIDMessageWindow(MessageWindow i_window)
		{
			// The ID cannot be created without a connection, so closing this message ends the
			// application.
			Application.Quit();
		}

		#region State
		private void RegistryState()
		{
			m_fsmState.Reset();
			
			m_fsmState.Registry(State_Loading, State_Loading_Begin, State_Loading_End);
			m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
			m_fsmState.Registry(State_StartGame, State_StartGame_Begin, State_StartGame_End);
			m_fsmState.Registry(State_VersionMessage, State_VersionMessage_Begin, State_VersionMessage_End);
			m_fsmState.Registry(State_FailureGetGUID, State_FailureGetGUID_Begin, State_FailureGetGUID_End);
		}
		
		private void State_Loading_Begin()
		{
			// The callback drives the next state change, and the loading animation stays up until
			// then.
			SingletonMonoBehaviour<GameDaemon>.Instance.InitializeGame(OnFinishedInitializeGame);
			
			m_loadingObject = CreateLoadingObject();
		}
		
		private void State_Loading()
		{
		}

		private void State_Loading_End()
		{
			Destroy(m_loadingObject);
			m_loadingObject = null;

			SingletonMonoBehaviour<SoundManger>.Instance.PlayBGM(GameVariable.CurrentBGM, true);

			// イベントフラグ初期化
			Singleton<EventTable>.Instance.SetFlagAlreadyShowedFlashEvent();
		}

		private void State_Idle_Begin()
		{
			CreateStartObject();
			Singleton<NoahManager>.Instance.ShowBanner();
		}
		
		private void State_Idle()
		{
		}
		
		private void State_Idle_End()
		{
			Singleton<NoahManager>.Instance.CloseBanner();
		}

		private void State_VersionMessage_Begin()
		{
			MessageWindow window = MessageWindow.CreateWindow(EMessageWindowType.UpdateVersion, gameObject);
			window.Show();

			window.OnClosedCallback += OnClosedVersionMessageWindow;

			// The new version is saved as soon as the message opens, so the message appears once
			// per version change.
			Singleton<Save>.Instance.SaveVersionString = SingletonMonoBehaviour<GameDaemon>.Instance.GameVersion;

			GameVariable.IsUpdateVersion = true;
			
		}

		private void State_VersionMessage()
		{
		}

		private void State_VersionMessage_End()
		{
		}

		private void State_FailureGetGUID_Begin()
		{
			MessageWindow window = MessageWindow.CreateWindow(EMessageWindowType.Small, gameObject);
			window.Message = FAILUREGETGUID_MSG;
			window.Show();

			window.OnClosedCallback += OnClosedFailureGetGUIDMessageWindow;
		}

		private void State_FailureGetGUID()
		{
		}

		private void State_FailureGetGUID_End()
		{
		}

		private void State_StartGame_Begin()
		{
			// Players who have already seen the terms go straight to the field.
			if( GameVariable.ShowedTerms ) {
			SendCommand(EStateCommand.SwitchState, EGameState.Field.ToString());
			}else{
			SendCommand(EStateCommand.SwitchState, EGameState.Terms.ToString());
			}
		}

		private void State_StartGame()
		{
		}

		private void State_StartGame_End()
		{
		}
		#endregion
		#endregion
	}
}

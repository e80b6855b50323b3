/*
 * Drives the on-screen recording button through a small state machine with None, Recording and
 * TimeOver states, swapping the mode sprite on each state change and running a limit timer whose
 * progress fills a slider. Button taps and the cancel prompt open a record message window, and its
 * selection returns through OnFinishedWindow to start, upload or stop the recording in
 * RecordSystem. States are registered in Awake, before Start switches to None, and any state other
 * than None counts as recording.
 */
namespace Gameplay
{
    using UnityEngine;
    using System;	
	using Norm;
    using Gameplay.Window;
	using UI;


	public class RecordUI : Vallara.SingletonMonoBehaviour<RecordUI>
	{
        #region Enum
		public enum EPosition : int
		{
			Right = 0,
			Left = 1
		};
		#endregion

		#region Property
		public bool UseButton
		{
			get {
				// Reports false when no collider is assigned, so a missing collider reads as a
				// disabled button.
				return (m_btnCollider == null) ? false : m_btnCollider.enabled;
			}
			set {
				if (m_btnCollider != null)
				{
					m_btnCollider.enabled = value;
				}
			}
		}

		private EPosition Position {
			set{
				// Right puts the object at +m_defaultPosX and Left at its negative; with the
				// default 256 that is x = 256 or x = -256, and y and z are reset to 0.
				float x = (value == EPosition.Right) ? m_defaultPosX : -m_defaultPosX;
				m_mainObject.transform.localPosition = Vector3.right * x;
			}
		}
		#endregion

        #region SerializeField
        [SerializeField]
        private GameObject m_mainObject = null;

		[SerializeField]
		private UISprite m_modeSprite = null;

		[Header("Record")]
		[SerializeField]
		private Vallara.Timer m_limitTimer = new Vallara.Timer();

		[SerializeField]
		private UISlider m_limitSlider = null;

        [SerializeField]
		[EnumListLabel(typeof(ERecordState))]
		private string[] m_spriteList = new string[System.Enum.GetValues(typeof(ERecordState)).Length];

		[SerializeField]
        private float m_defaultPosX = 256.0f;

		[SerializeField]
		private Collider m_btnCollider;
		#endregion

		#region Member
		private Vallara.FSMState m_fsmState = new Vallara.FSMState();

		private Action m_onCancel = null;
        #endregion

		#region Public
		protected override void Awake()
		{
			base.Awake();
			Vallara.VallaraDebug.NullAssert(m_modeSprite);

			RegistryState();
		}

		private void Start()
		{
			m_limitSlider.gameObject.SetActive(false);
			// Hide also moves the object back to the right side, so the button starts hidden and
			// right-aligned.
			Hide();
			m_fsmState.ChangeState(State_None);
		}

		private void Update()
		{
			m_fsmState.Update();
		}

		public void Reset()
		{
			m_fsmState.ChangeState(State_None);
			UseButton = true;
		}

		public void Show(EPosition i_pos)
		{
			// The side is applied even when Show below leaves the object inactive.
			Position = i_pos;
			Show();
		}

		public void Show()
        {
            // Without platform support the object keeps its current active state, which after
            // Start is hidden.
            if( Vallara.Singleton<RecordSystem>.Instance.IsSupported()) {
                m_mainObject.SetActive(true);
            }
		}

		public void Hide()
		{
			m_mainObject.SetActive(false);
			Position = EPosition.Right;
		}

		public void StartRecord()
		{
			// Ignored while a session is already in Recording or TimeOver.
			if (DoRecord())
			{
				return;
			}

			Vallara.Singleton<RecordSystem>.Instance.Start();
			m_fsmState.ChangeState(State_Recording);
		}

        public void StopRecord() {
			if( !DoRecord() ) {
				return;
			}

            Vallara.Singleton<RecordSystem>.Instance.Stop();
			m_fsmState.ChangeState(State_None);
		}

        public void PauseRecord() {
			if( !DoRecord() ) {
				return;
			}

            Vallara.Singleton<RecordSystem>.Instance.Pause();
		}

        public void ResumeRecord() {
			if( !DoRecord() ) {
				return;
			}

            Vallara.Singleton<RecordSystem>.Instance.Resume();
		}
		
		public void UploadRecord()
		{
			// Uploads with a fixed caption and a score of 0.
			UploadRecord("ハムゴラの日常", 0);
		}
		
		public void UploadRecord(string i_message, int i_score)
		{
			Vallara.Singleton<RecordSystem>.Instance.Upload(i_message, i_score);
			// The upload ends the session from either Recording or TimeOver.
			m_fsmState.ChangeState(State_None);
		}
		
		public void ShowRecordMovie()
		{
			Vallara.Singleton<RecordSystem>.Instance.ShowEveryplay();
		}

		public bool DoRecord()
		{
			// TimeOver also counts as recording, so Stop, Pause and Resume still act after the
			// limit runs out.
			return !m_fsmState.IsCurrent(State_None);
		}

		public void ShowCancelWindow(Action i_callback)
		{
			if (DoRecord())
			{
				RecordMessageWindow.CreateRecordWindow(EMessageWindowType.Record_Cancel, OnFinishedWindow);
				// The callback is held until the window reports a selection, and OnFinishedWindow
				// runs it afterwards whatever was chosen.
				m_onCancel = i_callback;
			}
			else if (i_callback != null)
			{
				// When not recording there is no prompt, and the callback runs immediately.
				i_callback();
			}
		}

		public void OnClickUI()
		{
			// In None the window offers Record_Start; in Recording or TimeOver it offers
			// Record_Finish.
			EMessageWindowType type = GetWindowType();
			RecordMessageWindow.CreateRecordWindow(type, OnFinishedWindow);
		}
		#endregion

		#region Private
		private void SetSprite(ERecordState i_state)
		{
			string name = m_spriteList[(int)i_state];
			m_modeSprite.enabled = !string.IsNullOrEmpty(name);
			m_modeSprite.spriteName = name;
		}

		private EMessageWindowType GetWindowType()
		{
			if (m_fsmState.IsCurrent(State_None))
			{
				return EMessageWindowType.Record_Start;
			}

			return EMessageWindowType.Record_Finish;
		}

		private void OnFinishedWindow(RecordMessageWindow.ESelect i_select)
		{
			switch (i_select)
			{
			case RecordMessageWindow.ESelect.Start:
				StartRecord();
				break;

			case RecordMessageWindow.ESelect.Upload:
				UploadRecord();
				break;

			case RecordMessageWindow.ESelect.Cancel:
				StopRecord();
				break;
			}

			// Runs any callback stored by ShowCancelWindow after the selection has been handled,
			// then clears it so it fires only once; selections outside the three cases above still
			// reach this step.
			if (m_onCancel != null)
			{
				m_onCancel();
				m_onCancel =null;
			}
		}

		#region State
		private void RegistryState()
		{
			m_fsmState.Reset();

			m_fsmState.Registry(State_None, State_None_Begin, State_None_End);
			m_fsmState.Registry(State_Recording, State_Recording_Begin, State_Recording_End);
			m_fsmState.Registry(State_TimeOver, State_TimeOver_Begin, State_TimeOver_End);

		}

		private void State_None_Begin()
		{
			SetSprite(ERecordState.None);
		}

		private void State_None()
		{
		}

		private void State_None_End()
		{
		}

		private void State_Recording_Begin()
		{
			SetSprite(ERecordState.Recording);
			// Restarts the limit timer and shows the slider at its starting fill, so each
			// recording gets the full time limit.
			m_limitTimer.Active = true;
			m_limitTimer.Reset();
			m_limitSlider.gameObject.SetActive(true);
			m_limitSlider.value = m_limitTimer.TimePercent;

			Vallara.Singleton<RecordSystem>.Instance.Start();
		}

		private void State_Recording()
		{
			m_limitTimer.Update();
			m_limitSlider.value = m_limitTimer.TimePercent;

			// Once the limit is reached the state moves to TimeOver, where the timer stops
			// updating and the button offers Record_Finish.
			if (m_limitTimer.IsOver())
			{
				m_fsmState.ChangeState(State_TimeOver);
			}
		}

		private void State_Recording_End()
		{
			// Runs on every exit from Recording, including the move to TimeOver, stopping the
			// record system and hiding the slider.
			Vallara.Singleton<RecordSystem>.Instance.Stop();
			m_limitSlider.gameObject.SetActive(false);
		}

		private void State_TimeOver_Begin()
		{
			SetSprite(ERecordState.TimeOver);
		}

		private void State_TimeOver()
		{
		}

		private void State_TimeOver_End()
		{
		}
		#endregion
		#endregion 
	}
}

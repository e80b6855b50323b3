/*
 * Shows a staff character that slides from its prefab position to m_idlePosition, can carry a
 * paged message window while idle, and slides back on request. A state machine moves through Hide,
 * ComesUp, Idle and Return. Tween finishes set m_finishedTween, which ComesUp and Return poll to
 * advance. Calls to ShowStaff and HideStaff made before Start only set m_autoStart, which Start
 * uses to choose the first state. Events report arrival, departure and the closing of a message
 * window.
 */
using System;
using Vallara;
using UI;
using UnityEngine;

namespace CutIn
{
	/// <summary>
	/// スタッフが話しかける演出
	/// </summary>
	internal class StaffCutIn : CutInAction
	{
		public enum EMessage
		{
			/// <summary>
			/// 通信エラーが起きた
			/// </summary>
			ConnectionError,

			/// <summary>
			/// 現在未実装
			/// </summary>
			UnfinishedItem

		}

		/// <summary>リソースパス</summary>
		private const string RESOURCE_PATH = "CutIn/StaffCutIn";


		/// <summary>スタッフオブジェクト</summary>
		[SerializeField] private GameObject m_staffObject;
		/// <summary>当たり判定オブジェクト</summary>
		[SerializeField] private GameObject m_touchCollision;
		/// <summary>位置</summary>
		[SerializeField] private Vector3 m_idlePosition = Vector3.zero;
		/// <summary>移動時間</summary>
		[SerializeField] private float m_moveTime = 0.5f;
		/// <summary>自動再生</summary>
		[SerializeField] private bool m_autoStart = false;

		/// <summary>メッセージウィンドウ</summary>
		private UI.MessageWindow m_messageWindow;
		/// <summary>ステート</summary>
		private FSMState m_fsmState = new FSMState();
		/// <summary>追加処理が終わったかどうか</summary>
		private bool m_finishedTween;
		/// <summary>スタートのポジション</summary>
		private Vector3 m_startPosition = Vector3.zero;
		/// <summary>スタートしたかどうか</summary>
		private bool m_started;

		/// <summary>
		/// 登場し終えたときの処理
		/// </summary>
		public event Action<StaffCutIn> OnEndComesUp = cutIn => { };

		/// <summary>
		/// 去った時の処理
		/// </summary>
		public event Action<StaffCutIn> OnEndReturn = cutIn => { };

		/// <summary>
		/// メッセージが終わったとき(ボタンを右側きったとき)
		/// </summary>
		public event Action<StaffCutIn> OnEndMessage = cutIn => { };

		#region プロパティ
		private bool EnableTouchCollision
		{
			// Reads false and ignores writes when the touch object or its collider is missing.
			get { return m_touchCollision != null && m_touchCollision.collider != null ? m_touchCollision.collider.enabled : false; }
			set { if (m_touchCollision != null && m_touchCollision.collider != null) { m_touchCollision.collider.enabled = value; } }
		}
		#endregion

		#region Unityイベント

		private void Awake()
		{
			VallaraDebug.NullAssert(m_staffObject, "Not found m_staffObject!");

			// Captured before any tween moves the staff, so Return can slide back to where the
			// prefab placed it.
			m_startPosition = m_staffObject.transform.localPosition;
			// Touches stay off until Idle begins.
			EnableTouchCollision = false;
			RegistryState();
		}

		private void Start()
		{
			// m_autoStart may come from the prefab, from CreateCutIn, or from a ShowStaff or
			// HideStaff call made before this ran.
			if (m_autoStart)
			{
				m_fsmState.ChangeState(State_ComesUp);
			}
			else
			{
				m_fsmState.ChangeState(State_Hide);
			}
			// From here on, ShowStaff and HideStaff change state directly.
			m_started = true;
		}

		private void Update()
		{
			m_fsmState.Update();
		}
		#endregion

		#region publicメソッド
		/// <summary>
		/// 演出作成
		/// </summary>
		/// <param name="i_parent">生み出す親オブジェクト</param>
		/// <param name="i_autoStart">自動スタートフラグ</param>
		/// <returns></returns>
		public static StaffCutIn CreateCutIn(GameObject i_parent, bool i_autoStart)
		{
			var cutIn = CreateCutIn(i_parent, RESOURCE_PATH) as StaffCutIn;
			VallaraDebug.NullAssert(cutIn, "Not found component " + typeof(StaffCutIn));
			// Set after creation. Start reads it later, so it takes effect only if Start has not
			// yet run.
			cutIn.m_autoStart = i_autoStart;
			return cutIn;
		}

		/// <summary>
		/// メッセージウィンドウの表示
		/// </summary>
		/// <param name="i_message">メッセージ</param>
		public UI.MessageWindow ShowMessageWindow(EMessageWindowType i_type, string i_message)
		{
			// Every overload ends in the array form, which does the state and duplicate checks.
			return ShowMessageWindow(i_type, new UI.MessageWindow.MessageInfo(i_message));
		}

		/// <summary>
		/// 複数のメッセージウィンドウを表示
		/// </summary>
		/// <param name="i_type"></param>
		/// <param name="i_messages"></param>
		/// <returns></returns>
		public UI.MessageWindow ShowMessageWindow(EMessageWindowType i_type, string[] i_messages)
		{
			var messageInfoList = new System.Collections.Generic.List<UI.MessageWindow.MessageInfo>();
			foreach (var message in i_messages)
			{
				messageInfoList.Add(new UI.MessageWindow.MessageInfo(message));
			}

			return ShowMessageWindow(i_type, messageInfoList.ToArray());
		}

		/// <summary>
		/// メッセージウィンドウの表示(メッセージ情報とかもある場合)
		/// </summary>
		/// <param name="i_type">ウィンドウのタイプ</param>
		/// <param name="i_messageInfo">メッセージ情報</param>
		/// <returns>ウィンドウオブジェクト</returns>
		public UI.MessageWindow ShowMessageWindow(EMessageWindowType i_type, UI.MessageWindow.MessageInfo i_messageInfo)
		{
			var list = new System.Collections.Generic.List<UI.MessageWindow.MessageInfo>();
			list.Add(i_messageInfo);
			return ShowMessageWindow(i_type, list.ToArray());
		}

		/// <summary>
		/// 複数のメッセージウィンドウを出す時に使うやつ
		/// </summary>
		/// <param name="i_type">ウィンドウの種類</param>
		/// <param name="i_messageList">メッセージリスト</param>
		/// <returns>作成したメッセージウィンドウ</returns>
		public UI.MessageWindow ShowMessageWindow(EMessageWindowType i_type, UI.MessageWindow.MessageInfo[] i_messageList)
		{
			// Windows open only while Idle, so a call during ComesUp returns null. Callers can
			// wait for OnEndComesUp.
			if (!m_fsmState.IsCurrent(State_Idle))
			{
				VallaraDebug.WarningLog("Not state Idle!");
				return null;
			}

			// Only one window at a time: a second call returns the open window and drops the new
			// messages.
			if (m_messageWindow != null)
			{
				VallaraDebug.WarningLog("Already show message!");
				return m_messageWindow;
			}

			// Created under the staff object, so the window moves with the staff.
			m_messageWindow = MessageWindow.CreateWindow(i_type, m_staffObject);
			m_messageWindow.Show();
			// When the window closes, OnFinishMessage clears m_messageWindow so the next call can
			// open a new one.
			m_messageWindow.OnClosedCallback += OnFinishMessage;

			foreach (var messageInfo in i_messageList)
			{
				m_messageWindow.AddMessage(messageInfo);
			}

			return m_messageWindow;
		}

		/// <summary>
		/// スタッフの演出を開始
		/// </summary>
		public void ShowStaff()
		{
			// Before Start, the request is stored for Start to apply.
			if (!m_started)
			{
				m_autoStart = true;
				return;
			}

			m_fsmState.ChangeState(State_ComesUp);
		}

		/// <summary>
		/// スタッフを消す
		/// </summary>
		public void HideStaff()
		{
			if (!m_started)
			{
				m_autoStart = false;
				return;
			}

			// An already running slide is replaced by the return slide toward m_startPosition.
			m_fsmState.ChangeState(State_Return);
		}
		#endregion

		/// <summary>
		/// ステートを登録
		/// </summary>
		private void RegistryState()
		{
			m_fsmState.Reset();
			m_fsmState.Registry(State_Hide);
			m_fsmState.Registry(State_ComesUp, State_ComesUp_Begin, State_ComesUp_End);
			m_fsmState.Registry(State_Idle, State_Idle_Begin, State_Idle_End);
			m_fsmState.Registry(State_Return, State_Return_Begin, State_Return_End);
		}

		/// <summary>
		/// 処理終了時の処理
		/// </summary>
		private void OnFinishedTween()
		{
			m_finishedTween = true;
		}

		/// <summary>
		/// メッセージ終了時の処理
		/// </summary>
		/// <param name="i_window"></param>
		private void OnFinishMessage(UI.MessageWindow i_window)
		{
			m_messageWindow = null;
			OnEndMessage(this);
		}

		private void OnTouch()
		{
			// Advances the open window by one page. Does nothing when no window is open.
			if (m_messageWindow != null)
			{
				m_messageWindow.NextPage();
			}
		}

		#region ステート

		private void State_Hide()
		{

		}

		private void State_ComesUp_Begin()
		{
			var tween = TweenPosition.Begin(m_staffObject, m_moveTime, m_idlePosition);
			// Clears finish callbacks left from an earlier slide on the reused tween, so only
			// OnFinishedTween fires.
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnFinishedTween));
			m_finishedTween = false;

		}

		private void State_ComesUp()
		{
			if (m_finishedTween)
			{
				m_fsmState.ChangeState(State_Idle);
			}
		}

		private void State_ComesUp_End()
		{
			// Raised as ComesUp is left, normally on reaching Idle.
			OnEndComesUp(this);
		}


		private void State_Idle_Begin()
		{
			// The touch collider is live only during Idle.
			EnableTouchCollision = true;
		}

		private void State_Idle()
		{
		}

		private void State_Idle_End()
		{
			EnableTouchCollision = false;
		}

		private void State_Return_Begin()
		{
			if (m_messageWindow != null)
			{
				// An open window is hidden before the staff slides away.
				m_messageWindow.Hide();
			}
			var tween = TweenPosition.Begin(m_staffObject, m_moveTime, m_startPosition);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnFinishedTween));
			m_finishedTween = false;

		}

		private void State_Return()
		{
			if (m_finishedTween)
			{
				// Return goes back to Hide instead of destroying the object, so ShowStaff can
				// bring the same staff back.
				m_fsmState.ChangeState(State_Hide);
			}
		}

		private void State_Return_End()
		{
			OnEndReturn(this);
		}
		#endregion
	}
}

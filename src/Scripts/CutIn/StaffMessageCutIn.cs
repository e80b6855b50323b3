/*
 * Shows a staff character that slides to m_talkPosition, opens the message window found under this
 * object with one fixed message chosen by MessageType, then slides back and destroys itself.
 * States run ComesUp, WaitMessage, Message, Return. m_finishedTween is set both by position tweens
 * and by the window's opened callback, and each Begin that waits on it clears it. The message ends
 * when the window reports its end or when m_messageTimer runs out, whichever comes first.
 */
using Vallara;
using UI;
using UnityEngine;

namespace CutIn
{
	/// <summary>
	/// スタッフがメッセージと表示してくる演出
	/// </summary>
	internal class StaffMessageCutIn : CutInAction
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
		private const string RESOURCE_PATH = "CutIn/StaffMessageCutIn";
		/// <summary>メッセージリスト</summary>
		private readonly string[] MESSAGE_LIST =
		{
			"通信エラーのようです。\n通信状況をご確認ください。",
			"この項目は現在工事中です。\n\n申し訳ないのですが、\n工事終了まで\nお待ちください。"
		};

		/// <summary>スタッフオブジェクト</summary>
		[SerializeField] private GameObject m_staffObject;
		/// <summary>話しかける位置</summary>
		[SerializeField] private Vector3 m_talkPosition = Vector3.zero;
		/// <summary>移動時間</summary>
		[SerializeField] private float m_moveTime = 0.5f;
		/// <summary>メッセージ時間</summary>
		[SerializeField] private float m_messageTime = 5;

		/// <summary>メッセージウィンドウ</summary>
		private MessageWindow m_messageWindow;
		/// <summary>ステート</summary>
		private FSMState m_fsmState = new FSMState();
		/// <summary>追加処理が終わったかどうか</summary>
		private bool m_finishedTween;
		/// <summary>メッセージ時間タイマー</summary>
		private Timer m_messageTimer = new Timer();
		/// <summary>メッセージが終わったかどうか</summary>
		private bool m_finishMessage;

		/// <summary>スタートのポジション</summary>
		private Vector3 m_startPosition = Vector3.zero;

		#region プロパティ
		/// <summary>
		/// メッセージのタイプ
		/// </summary>
		public EMessage MessageType { get; set; }

		/// <summary>
		/// 表示するメッセージ
		/// </summary>
		public string Message
		{
			get
			{
				// The enum value is the list index: ConnectionError (0) gives the first entry and
				// UnfinishedItem (1) the second. Any value past the list gives the fallback text.
				var idx = (int)MessageType;
				if (idx < MESSAGE_LIST.Length)
				{
					return MESSAGE_LIST[idx];
				}
				return "Error!";
			}
		}

		#endregion

		#region Unityイベント

		private void Awake()
		{
			VallaraDebug.NullAssert(m_staffObject, "Not found m_staffObject!");

			m_startPosition = m_staffObject.transform.localPosition;
			// The window is part of this prefab rather than created, so its callbacks are hooked
			// once here.
			m_messageWindow = GameSystem.GameUtility.FindComponent<MessageWindow>(gameObject);
			VallaraDebug.NullAssert(m_messageWindow, "Not found MessageWindow!");
			m_messageWindow.OnEndMessageCallback += OnFinishMessage;
			// Window opening reuses the tween flag, which WaitMessage polls.
			m_messageWindow.OnOpenedCallback += OnFinishedTween;
			// The timer leads to the same end flag as the window, so the message ends after
			// m_messageTime even without input.
			m_messageTimer.OnOver += OnFinishMessage;

			RegistryState();
		}

		private void Start()
		{
			m_fsmState.ChangeState(State_ComesUp);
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
		/// <param name="i_type">メッセージ</param>
		/// <returns></returns>
		public static StaffMessageCutIn CreateCutIn(GameObject i_parent, EMessage i_type)
		{
			var cutIn = CreateCutIn(i_parent, RESOURCE_PATH) as StaffMessageCutIn;
			VallaraDebug.NullAssert(cutIn, "Not found StaffMessageCutIn!");
			// Read by Message in WaitMessage_Begin, which runs after Start, so setting it here is
			// in time.
			cutIn.MessageType = i_type;
			return cutIn;
		}
		#endregion

		/// <summary>
		/// ステートを登録
		/// </summary>
		private void RegistryState()
		{
			m_fsmState.Reset();
			m_fsmState.Registry(State_ComesUp, State_ComesUp_Begin, State_ComesUp_End);
			m_fsmState.Registry(State_WaitMessage, State_WaitMessage_Begin, State_WaitMessage_End);
			m_fsmState.Registry(State_Message, State_Message_Begin, State_Message_End);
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
		/// 処理終了時の処理(メッセージウィンドウから)
		/// </summary>
		/// <param name="i_window"></param>
		private void OnFinishedTween(MessageWindow i_window)
		{
			// Adapts the window's callback signature to the shared tween flag.
			OnFinishedTween();
		}
		
		/// <summary>
		/// メッセージ終了時の処理
		/// </summary>
		private void OnFinishMessage()
		{
			// Adapts the timer's parameterless OnOver to the window form.
			OnFinishMessage(null);
		}

		/// <summary>
		/// メッセージ終了時の処理(メッセージウィンドウから)
		/// </summary>
		/// <param name="i_window"></param>
		private void OnFinishMessage(MessageWindow i_window)
		{
			m_finishMessage = true;
		}

		#region ステート
		private void State_ComesUp_Begin()
		{
			var tween = TweenPosition.Begin(m_staffObject, m_moveTime, m_talkPosition);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnFinishedTween));
			m_finishedTween = false;

		}

		private void State_ComesUp()
		{
			if (m_finishedTween)
			{
				m_fsmState.ChangeState(State_WaitMessage);
			}
		}

		private void State_ComesUp_End()
		{

		}

		private void State_WaitMessage_Begin()
		{
			// The text is set before Show. The flag is then cleared to wait for the window's
			// opened callback.
			m_messageWindow.Message = Message;
			m_messageWindow.Show();
			m_finishedTween = false;
		}

		private void State_WaitMessage()
		{
			if (m_finishedTween)
			{
				m_fsmState.ChangeState(State_Message);
			}
		}

		private void State_WaitMessage_End()
		{

		}

		private void State_Message_Begin()
		{
			// The staff object must carry a collider, which is enabled only during Message.
			m_staffObject.collider.enabled = true;
			m_messageTimer.Set(m_messageTime);
			m_finishMessage = false;
		}

		private void State_Message()
		{
			// The timer advances only here, so it counts only while the message is up.
			m_messageTimer.Update();
			if (m_finishMessage)
			{
				m_fsmState.ChangeState(State_Return);
			}
		}

		private void State_Message_End()
		{
			m_staffObject.collider.enabled = false;
		}

		private void State_Return_Begin()
		{
			// The window is hidden as the staff starts back.
			m_messageWindow.Hide();
			var tween = TweenPosition.Begin(m_staffObject, m_moveTime, m_startPosition);
			tween.onFinished.Clear();
			tween.onFinished.Add(new EventDelegate(OnFinishedTween));
			m_finishedTween = false;

		}

		private void State_Return()
		{
			if (m_finishedTween)
			{
				// The cut-in removes itself once the return slide finishes, without raising any
				// event.
				Destroy(gameObject);
			}
		}

		private void State_Return_End()
		{

		}
		#endregion
	}
}

/*
 * Shows queued messages one at a time in a panel that slides between a hidden and a shown
 * position. A four-state machine, driven each Update, cycles through Hide, Opening, Show and
 * Closing. Hide takes the next queued message into the label. Opening and Closing wait for a
 * position tween to finish, and Show holds the panel for a timed interval. Messages added at any
 * time wait in the queue until the machine returns to Hide.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;

namespace UI
{

// -------------------------------------------------------------------------
/// <summary>
/// メッセージ管理クラス.
/// </summary>
// -------------------------------------------------------------------------
    internal class NormMessageManager : SingletonMonoBehaviour<NormMessageManager>
    {
        public enum EMessageType
        {
            Complete,
        }

    // プライベートメンバ関数
    // =============================================

        /// <summary>
        /// 起動.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // The show timer is configured once here and only reset each time Show is entered.
            m_showTimer.Set(m_showTime);

            VallaraDebug.NullAssert(m_messageObject, "Not set m_messageObject!");
            m_messageObject.transform.localPosition = m_hidePosition;

            VallaraDebug.NullAssert(m_labelObject, "Not set m_labelObject!");
            // States are registered in Awake, so they exist before Start enters Hide.
            RegistryState();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Start()
        {
            m_fsmState.ChangeState(State_Hide);
        }

        /// <summary>
        /// 更新.
        /// </summary>
        private void Update()
        {
            m_fsmState.Update();
        }

        /// <summary>
        /// メッセージを追加する. 
        /// </summary>
        public void AddMessage(string i_message, EMessageType i_type)
        {
            // Only queues the message; it appears when Hide next finds the queue non-empty, one
            // message per show cycle.
            m_messageQueue.Enqueue(new MessageInfo(i_message, i_type));
        }

        /// <summary>
        /// ステートを登録する
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();

            // Each state is registered with its per-frame, begin and end handler, in that argument
            // order.
            m_fsmState.Registry(State_Hide, State_Hide_Begin, State_Hide_End);
            m_fsmState.Registry(State_Opening, State_Opening_Begin, State_Opening_End);
            m_fsmState.Registry(State_Show, State_Show_Begin, State_Show_End);
            m_fsmState.Registry(State_Closing, State_Closing_Begin, State_Closing_End);
        }

        /// <summary>
        /// トゥイーン移動する
        /// </summary>
        private void SetTweenPosition(Vector3 i_position)
        {
            // The same m_openTime is used for sliding in and sliding out.
            UITweener tween = TweenPosition.Begin(m_messageObject, m_openTime, i_position);
            tween.onFinished.Add(new EventDelegate(OnFinishedTween));
            // Set to true here and cleared by OnFinishedTween; Opening and Closing poll it to know
            // when the slide has finished.
            m_tweenFlag = true;
        }

        /// <summary>
        /// トゥイーンが終了した.
        /// </summary>
        private void OnFinishedTween()
        {
            m_tweenFlag = false;
        }

        /// <summary>
        /// 非表示ステート開始.
        /// </summary>
        private void State_Hide_Begin()
        {
            // The hidden position is set directly, not tweened, whenever Hide is entered,
            // including the first entry from Start.
            m_messageObject.transform.localPosition = m_hidePosition;
            m_messageObject.SetActive(false);
        }

        /// <summary>
        /// 非表示ステート実行.
        /// </summary>
        private void State_Hide()
        {
            // メッセージを持っていれば表示ステートへ移る
            if (0 < m_messageQueue.Count)
            {
                // Only one message is taken each time Hide runs with a non-empty queue; the rest
                // wait for later cycles.
                m_labelObject.text = m_messageQueue.Dequeue().Message;
                m_fsmState.ChangeState(State_Opening);
            }
        }

        /// <summary>
        /// 非表示ステート終了
        /// </summary>
        private void State_Hide_End()
        {}

        /// <summary>
        /// 出現ステート開始.
        /// </summary>
        private void State_Opening_Begin()
        {
            m_messageObject.SetActive(true);
            SetTweenPosition(m_showPosition);
        }

        /// <summary>
        /// 出現ステート実行.
        /// </summary>
        private void State_Opening()
        {
            // モーションが終了したら表示ステートへ
            if (m_tweenFlag == false)
            {
                m_fsmState.ChangeState(State_Show);
            }
        }

        /// <summary>
        /// 出現ステート終了.
        /// </summary>
        private void State_Opening_End()
        {}

        /// <summary>
        /// 表示ステート開始.
        /// </summary>
        private void State_Show_Begin()
        {
            // Sets the exact show position on entry, regardless of where the tween stopped.
            m_messageObject.transform.localPosition = m_showPosition;
            m_messageObject.SetActive(true);
            // Restarts the m_showTime countdown configured in Awake, so each message gets the full
            // interval.
            m_showTimer.Reset();
        }

        /// <summary>
        /// 表示ステートの実行.
        /// </summary>
        private void State_Show()
        {
            // 表示終了したら移動ステートへ
            m_showTimer.Update();
            if (m_showTimer.IsOver() == true)
            {
                m_fsmState.ChangeState(State_Closing);
            }
        }

        /// <summary>
        /// 表示ステートの終了.
        /// </summary>
        private void State_Show_End()
        {}

        /// <summary>
        /// 消滅ステート開始.
        /// </summary>
        private void State_Closing_Begin()
        {
            m_messageObject.SetActive(true);
            SetTweenPosition(m_hidePosition);
        }

        /// <summary>
        /// 消滅ステート実行.
        /// </summary>
        private void State_Closing()
        {
            if (m_tweenFlag == false)
            {
                // Back to Hide, which takes any message queued during this cycle on its next
                // update.
                m_fsmState.ChangeState(State_Hide);
            }
        }

        /// <summary>
        /// 消滅ステート終了.
        /// </summary>
        private void State_Closing_End()
        {}

        // プライベートメンバ変数
        // =============================================
        private class MessageInfo
        {
            public MessageInfo(string i_msg, EMessageType i_type)
            {
                Message = i_msg;
                Type = i_type;
            }

            public string Message { get; private set; }
            public EMessageType Type { get; private set; }
        }

        [SerializeField]
        private GameObject m_messageObject;
        [SerializeField]
        private UILabel m_labelObject;
        [SerializeField]
        private Vector3 m_hidePosition = Vector3.zero;
        [SerializeField]
        private Vector3 m_showPosition = Vector3.zero;
        [SerializeField]
        private float m_openTime = 1.0f;
        [SerializeField]
        private float m_showTime = 3.0f;

        private bool m_tweenFlag = false;
        private Queue<MessageInfo> m_messageQueue = new Queue<MessageInfo>();

        private FSMState m_fsmState = new FSMState();
        private Timer m_showTimer = new Timer();
    }
}

/*
 * Walks a decorative mandragora across a rectangular area, from just outside one edge to beyond
 * the opposite edge. Initialize stores the area, candidate IDs and finish callback, then enters
 * Move. Move's begin handler randomises direction, speed, animation rate and mandragora, then
 * starts a position tween. When the tween completes, the callback receives this object, and the
 * Pause property freezes and resumes that tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mandragora;
using Vallara;

namespace Gameplay.Minigame.UFO
{
    /// <summary>
    /// 画面端にいるオブジェクトの更新クラス
    /// </summary>
    internal class WalkObject : MonoBehaviour
    {
        /// <summary>
        /// One random rate picks both the walk speed, from 30 to 200, and the animation rate, from
        /// 5 to 15 frames per second, so faster walkers also animate faster.
        /// </summary>
        private const float MIN_SPEED = 30f;
        private const float MAX_SPEED = 200f;
        private const int MIN_ANIME_SPEED = 5;
        private const int MAX_ANIME_SPEED = 15;

        private enum EDirection
        {
            Top,
            Bottom,
            Left,
            Right,
        }

        [SerializeField]
        private UISprite m_sprite;
        [SerializeField]
        private UISpriteAnimation m_animation;

        /// <summary>
        /// Margin added beyond each side of the area so that walks start and end out of view.
        /// </summary>
        private readonly Vector2 SPACE_SIZE = new Vector2(200, 200);

        private Vector2 m_posCenter = Vector2.zero;
        private Vector2 m_moveSize = Vector2.zero;
        private Vector3 m_startPosition = Vector3.zero;
        private Vector3 m_endPosition = Vector3.zero;
        private float m_moveSpeed = MAX_SPEED / 2;
        private EDirection m_direction;
        private int m_mandragoraID;

        private List<int> m_mandragoraIDList = new List<int>();
        public List<int> MandragoraIDList
        {
            get
            {
                return m_mandragoraIDList;
            }
            private set
            {
                m_mandragoraIDList = value;
            }
        }
        /// <summary>
        /// Replaced by Initialize and invoked when each walk's tween completes.
        /// </summary>
        private event Action<WalkObject> m_onFinish = (obj) => { };

        private bool m_pause;
        public bool Pause
        {
            get
            {
                return m_pause;
            }
            set
            {
                m_pause = value;

                // Only the tween is paused; the FSM keeps updating, but Move's update handler is
                // empty.
                var tween = GetComponent<TweenPosition>();
                if (tween != null)
                    tween.enabled = !value;
            }
        }

        private FSMState m_fsmState = new FSMState();

        #region UnityCallbacks

        private void Awake()
        {
            VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");
            VallaraDebug.NullAssert(m_animation, "Not set m_sprite!");

            // Hidden until ResetParameter begins the first walk.
            m_sprite.enabled = false;
            m_animation.enabled = false;

            RegistryState();
        }

        private void Start()
        {
        }

        private void Update()
        {
            m_fsmState.Update();
        }
        #endregion

        #region public methods

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="i_center">中心</param>
        /// <param name="i_size">大きさ</param>
        /// <param name="i_idList">出現させるマンドラゴラIDのリスト</param>
        /// <param name="i_callback"></param>
        public void Initialize(Vector2 i_center, Vector2 i_size, List<int> i_idList, Action<WalkObject> i_callback)
        {
            m_posCenter = i_center;
            m_moveSize = i_size;
            MandragoraIDList = i_idList;

            m_onFinish = i_callback;

            m_fsmState.ChangeState(State_Move);
        }
        #endregion

        #region private methods

        /// <summary>
        /// パラメータのリセット
        /// </summary>
        private void ResetParameter()
        {
            m_sprite.enabled = true;
            m_animation.enabled = true;

            // 方向決め
            m_direction = (EDirection)UnityEngine.Random.Range(0, Enum.GetValues(typeof(EDirection)).Length);

            InitializePosition();

            // 方向に応じて傾ける
            if (m_direction == EDirection.Right)
            {
                var ls = transform.localScale;
                ls.x = -ls.x;
                transform.localScale = ls;
            }

            // 移動速度生成
            float randRate = UnityEngine.Random.Range(0f, 1f);
            // With randRate 0.5, the speed is 115 and the animation rate is 10.
            m_moveSpeed = randRate * (MAX_SPEED - MIN_SPEED) + MIN_SPEED;

            // マンドラゴラを指定する
            m_mandragoraID = MandragoraIDList.Count > 0 ? MandragoraIDList[UnityEngine.Random.Range(0, MandragoraIDList.Count)] : MandragoraTable.DEFAULT_MANDRAGORA_ID;
            var mandragora = Singleton<MandragoraTable>.Instance.GetInfo(m_mandragoraID);
            VallaraDebug.NullAssert(mandragora, "Not found MandragoraInfo! id=" + m_mandragoraID);

            // 見た目を初期化する
            VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");
            mandragora.ApplyIdleSprite(m_sprite);

            VallaraDebug.NullAssert(m_animation, "Not set m_sprite!");
            m_animation.namePrefix = mandragora.MoveSprite;
            m_animation.loop = true;
            m_animation.framesPerSecond = (int)(randRate * (MAX_ANIME_SPEED - MIN_ANIME_SPEED) + MIN_ANIME_SPEED);
        }

        /// <summary>
        /// 位置初期化
        /// </summary>
        private void InitializePosition()
        {
            // Example: an area of 1000 by 600 walked Top. The x offset is random within ±500, and
            // the start y is the centre minus 500, which is 300 of half height plus the 200
            // margin. The end y is 1000 above that, 600 plus twice the margin. Top starts below
            // and moves up, Bottom the reverse; Right starts on the left and moves right, Left the
            // reverse.
            Vector2 halfSize = m_moveSize * 0.5f;
            Vector2 halfMoveSize = halfSize + SPACE_SIZE;
            Vector2 moveSize = m_moveSize + SPACE_SIZE + SPACE_SIZE;

            m_startPosition = m_posCenter;
            if (m_direction == EDirection.Top
                || m_direction == EDirection.Bottom)
            {// 上下パターン
                m_startPosition.x += UnityEngine.Random.Range(-halfSize.x, halfSize.x);
                m_startPosition.y += m_direction == EDirection.Top ? -halfMoveSize.y : halfMoveSize.y;

                m_endPosition = m_startPosition;
                m_endPosition.y += m_direction == EDirection.Top ? moveSize.y : -moveSize.y;
            }
            else
            {// 左右パターン
                m_startPosition.y += UnityEngine.Random.Range(-halfSize.y, halfSize.y);
                m_startPosition.x += m_direction == EDirection.Right ? -halfMoveSize.x : halfMoveSize.x;

                m_endPosition = m_startPosition;
                m_endPosition.x += m_direction == EDirection.Right ? moveSize.x : -moveSize.x;
            }
        }

        /// <summary>
        /// 移動終了コールバック
        /// </summary>
        private void OnFinishMove()
        {
            m_onFinish(this);
        }

        #region FSM

        /// <summary>
        /// ステート登録
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Move, State_Move_Begin, State_Move_End);
        }

        private void State_Move_Begin()
        {
            ResetParameter();

            transform.localPosition = m_startPosition;

            // Duration uses the area size rather than the full path with margins. In the example
            // above, 600 units at speed 120 gives 5 seconds for a 1000-unit walk.
            float distance = m_direction == EDirection.Top || m_direction == EDirection.Bottom ? m_moveSize.y : m_moveSize.x;
            var tween = TweenPosition.Begin(gameObject, distance / m_moveSpeed, m_endPosition);
            tween.SetOnFinished(OnFinishMove);
            // A walk started while paused is created stopped, matching the Pause setter.
            tween.enabled = !Pause;
        }

        private void State_Move()
        {
        }

        private void State_Move_End()
        {
        }
        #endregion
        #endregion
    }
}

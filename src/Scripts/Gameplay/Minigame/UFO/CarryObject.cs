/*
 * Moves one carried item along a chain of UFOWaypoint points and lets the player grab and fling
 * it. A waypoint sets NextWaypoint and calls StartMove here, which starts a position tween; the
 * tween's finish callback makes the target current and asks it to continue, or raises
 * m_onFinishedMove when the chain ends. Touch, Drag and Letgo switch the FSM between Move and
 * Drag, and StartMove chooses Move or Throw. Drag turns the gesture angle into a way type reported
 * through m_onDragMove. StopMove and RestartMove freeze and resume both the tween and the
 * per-frame FSM update.
 */
using UnityEngine;
using Vallara;
using Sound;
using Hamster;
using GameSystem;

namespace Gameplay.Minigame.UFO
{
    /// <summary>
    /// 運ばれるオブジェクト
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    internal class CarryObject : MonoBehaviour
    {
        /// <summary>
        /// Degrees of spin per frame for each unit of ThrowSpeed; a ThrowSpeed of 400 turns the
        /// item 20 degrees every frame.
        /// </summary>
        private const float ROLL_SPEED = 0.05f;
        /// <summary>
        /// Drag angles from -BACK_ANGLE to FRONT_ANGLE degrees, measured from screen right, count
        /// as a ForkRight gesture.
        /// </summary>
        private const float BACK_ANGLE = 30f;
        private const float FRONT_ANGLE = 60f;

        /// <summary>
        /// Negative sentinel IDs that ChangeSprite maps to the seed and bomb sprites instead of
        /// looking them up in HamsterTable.
        /// </summary>
        public const int SEED_ID = -1;
        public const int BOMB_ID = -2;

        [SerializeField]
        private UISprite m_sprite;
        [SerializeField]
        private string m_seedSpriteName = "enemy_00";
        [SerializeField]
        private string m_bombSpriteName = "bomb_00";

        private int m_hamsterID;

        public event System.Action<CarryObject> m_onFinishedMove = obj => { };

        private BoxCollider2D m_collider;
        /// <summary>
        /// Mirrors the WayPos of the waypoint last assigned to CurrentWaypoint.
        /// </summary>
        private ETargetPos m_direction = ETargetPos.Center;
        private float m_speed;
        private float m_throwSpeed;
        private float m_dragThreshold = 20f;
        private UFOWaypoint m_currentWaypoint;
        private UFOWaypoint m_nextWaypoint;
        /// <summary>
        /// m_prevPosition is where the item was when grabbed, and Letgo restores it.
        /// m_prevDragPosition is recorded only in State_Drag_Begin, so every drag vector is
        /// measured from where the drag started.
        /// </summary>
        private Vector3 m_prevPosition = Vector3.zero;
        private Vector3 m_prevDragPosition = Vector3.zero;
        private int m_prevDepth;
        /// <summary>
        /// Fires on each Drag call that passes the threshold, carrying the way type chosen from the
        /// angle.
        /// </summary>
        public event System.Action<CarryObject, UFOWaypoint.EWayType> m_onDragMove = (obj, pos) => { };
        public event System.Action<CarryObject> m_onLetgo = obj => { };

        /// <summary>
        /// While true, Update skips the FSM, so the Throw spin stops too.
        /// </summary>
        private bool m_pause;
        private FSMState m_fsmState = new FSMState();

        /// <summary>
        ///  待機位置
        /// </summary>
        public ETargetPos Direction
        {
            get
            {
                return m_direction;
            }
            private set
            {
                m_direction = value;
            }
        }

        /// <summary>
        /// ハムスターID
        /// </summary>
        public int HamsterID
        {
            get
            {
                return m_hamsterID;
            }
            set
            {
                m_hamsterID = value;
                ChangeSprite();
            }
        }

        /// <summary>
        //// 位置
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return transform.localPosition;
            }
            set
            {
                transform.localPosition = value;
            }
        }

        /// <summary>
        /// 移動速度
        /// </summary>
        public float Speed
        {
            get
            {
                return m_speed;
            }
            set
            {
                m_speed = value;
            }
        }

        /// <summary>
        /// 盗塁速度
        /// </summary>
        public float ThrowSpeed
        {
            get
            {
                return m_throwSpeed;
            }
            set
            {
                m_throwSpeed = value;
            }
        }

        /// <summary>
        /// 現在のウェイポイント
        /// </summary>
        public UFOWaypoint CurrentWaypoint
        {
            get
            {
                return m_currentWaypoint;
            }
            set
            {
                // The value must not be null because WayPos is read from it. Arriving at any
                // waypoint other than Start or None switches the collider off, so IsTouch and Drag
                // then ignore the item; this setter never switches it back on.
                VallaraDebug.NullAssert(value, "Not set CurrentWaypoint!");

                m_currentWaypoint = value;
                m_direction = value.WayPos;

                if (value.IsDisableCollision())
                    m_collider.enabled = false;
            }
        }

        /// <summary>
        /// 次のウェイポイント
        /// </summary>
        public UFOWaypoint NextWaypoint
        {
            get
            {
                return m_nextWaypoint;
            }
            set
            {
                m_nextWaypoint = value;
            }
        }

        /// <summary>
        /// ドラッグで反応するきい値
        /// </summary>
        public float DragThreshold
        {
            get
            {
                return m_dragThreshold;
            }
            set
            {
                m_dragThreshold = value;
            }
        }

        #region MonoBehaviour callbacks

        private void Awake()
        {
            VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");

            m_collider = GetComponent<BoxCollider2D>();

            // States must be registered before Start asks the FSM to enter Move.
            RegistryState();
        }

        private void Start()
        {
            m_fsmState.ChangeState(State_Move);
        }

        private void Update()
        {
            if (m_pause)
                return;

            m_fsmState.Update();
        }

        #endregion

        #region public methods

        /// <summary>
        /// 移動スタート
        /// </summary>
        /// <param name="i_time">かかる時間</param>
        /// <param name="i_nextPos">終了地点位置</param>
        public void StartMove(float i_time, Vector3 i_nextPos, bool i_throw)
        {
            // TweenPosition.Begin reuses or adds the tween on this object. Clearing onFinished
            // first leaves exactly one arrival callback per move.
            var tween = TweenPosition.Begin(gameObject, i_time, i_nextPos);
            tween.onFinished.Clear();
            tween.onFinished.Add(new EventDelegate(OnFinishedMoveOfWaypoint));
            // Throw's begin handler disables the collider and plays the fly sound; Move's handlers
            // are empty.
            if (i_throw)
                m_fsmState.ChangeState(State_Throw);
            else
                m_fsmState.ChangeState(State_Move);
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopMove()
        {
            m_pause = true;
            var tween = GetComponent<TweenPosition>();
            if (tween != null)
                tween.enabled = false;
        }

        /// <summary>
        /// 再始動
        /// </summary>
        public void RestartMove()
        {
            m_pause = false;
            // A throw keeps its tween's remaining path and timing, so re-enabling the tween is
            // enough.
            if (m_fsmState.IsCurrentOrNext(State_Throw))
            {
                // 投げている途中ならそのまま再開
                GetComponent<TweenPosition>().enabled = true;
                return;
            }
            // Otherwise the move is rebuilt from the current position so the item keeps moving at
            // Speed. For example, 300 units at Speed 150 gives a 2 second tween, and a Speed of 0
            // or less gives 0. NextWaypoint must be set.
            var diff = NextWaypoint.PointPosition - Position;
            var time = Speed > 0 ? diff.magnitude / Speed : 0;
            StartMove(time, NextWaypoint.PointPosition, false);
        }

        /// <summary>
        /// 当たっているかを取得
        /// </summary>
        public bool IsTouch(Vector2 i_touchPos)
        {
            if (!m_collider.enabled)
                return false;
            // Only an item in Move can be grabbed; dragged or thrown items never report a hit.
            if (!m_fsmState.IsCurrent(State_Move))
                return false;

            // The box uses the same local space as Position. Position (100,50), center (0,0) and
            // size (40,60) accept x from 80 to 120 and y from 20 to 80, edges included.
            Vector2 pos = Position;
            Vector2 half = m_collider.size / 2f;
            Vector2 right = pos + m_collider.center + half;
            Vector2 left = pos + m_collider.center - half;

            if (i_touchPos.x <= right.x && i_touchPos.y <= right.y &&
                i_touchPos.x >= left.x && i_touchPos.y >= left.y)
                return true;
            return false;
        }

        /// <summary>
        /// 触れる
        /// </summary>
        /// <param name="i_touchPos"></param>
        public void Touch(Vector3 i_touchPos)
        {
            if (m_fsmState.IsCurrent(State_Move))
            {
                // Saves the pre-grab spot for Letgo and snaps the item to the finger. It halts the
                // waypoint tween so it does not pull the item back, and Drag_Begin then records
                // this point as the drag origin.
                m_prevPosition = Position;
                Position = i_touchPos;

                var tween = GetComponent<TweenPosition>();
                VallaraDebug.NullAssert(tween, "Not found TweenPosition!");
                tween.enabled = false;
                m_fsmState.ChangeState(State_Drag);
            }
        }

        /// <summary>
        /// ドラッグ
        /// </summary>
        /// <param name="i_touchPos"></param>
        public void Drag(Vector2 i_touchPos)
        {
            if (!m_fsmState.IsCurrent(State_Drag))
                return;

            if (!m_collider.enabled)
                return;

            // The item follows the finger even while the gesture is still under the threshold.
            Position = i_touchPos;

            Vector2 backward = m_prevDragPosition;
            Vector2 dragVec = i_touchPos - backward;
            // Compares squared lengths; with the default threshold of 20, a drag 15 units from the
            // origin only moves the item.
            if (dragVec.sqrMagnitude < DragThreshold * DragThreshold)
                return;

            dragVec.Normalize();

            // Acos of the dot with screen right gives 0 to 180 degrees, and the cross product's z
            // equals the drag's y, so downward drags turn negative. Straight up is 90, straight
            // down is -90 and straight left is 180.
            float dot = Vector3.Dot(Vector3.right, dragVec);
            Vector3 cross = Vector3.Cross(Vector3.right, dragVec);

            float angle = Mathf.Acos(dot) * 180 / Mathf.PI;
            angle = cross.z < 0 ? -angle : angle;

            // The bands are: -30 to 60 is ForkRight; 150 and above, or -120 and below, is
            // ForkLeft; 60 to 150 is ForkCenter, where straight up lands; -120 to -90 is
            // TrashLeft, where straight down lands; the remaining -90 to -30 is TrashRight.
            if (angle >= -BACK_ANGLE && angle <= FRONT_ANGLE)
            {// 前進
                m_onDragMove(this, UFOWaypoint.EWayType.ForkRight);
            }
            else if (angle >= 150 || angle <= -120)
            {// 左折
                m_onDragMove(this, UFOWaypoint.EWayType.ForkLeft);
            }
            else if (angle >= 0)
            {// 中央
                m_onDragMove(this, UFOWaypoint.EWayType.ForkCenter);
            }
            else if (angle <= -90)
            {// ゴミ箱左
                m_onDragMove(this, UFOWaypoint.EWayType.TrashLeft);
            }
            else
            {// ゴミ箱右
                m_onDragMove(this, UFOWaypoint.EWayType.TrashRight);
            }
        }

        /// <summary>
        /// 離す
        /// </summary>
        public void Letgo()
        {
            if (m_fsmState.IsCurrent(State_Drag))
            {
                // The item goes back to where it was grabbed and resumes toward NextWaypoint at
                // Speed. Leaving Drag runs State_Drag_End, which restores the depth and raises
                // m_onLetgo.
                Position = m_prevPosition;
                RestartMove();
                m_fsmState.ChangeState(State_Move);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// スプライト変更
        /// </summary>
        private void ChangeSprite()
        {
            // The seed sprite is resized to its pixel size, and the bomb keeps the widget's size.
            // Any other ID must exist in HamsterTable.
            if (m_hamsterID == SEED_ID)
            {
                m_sprite.spriteName = m_seedSpriteName;
                m_sprite.MakePixelPerfect();
                return;
            }
            if (m_hamsterID == BOMB_ID)
            {
                m_sprite.spriteName = m_bombSpriteName;
                return;
            }

            var hamster = Singleton<HamsterTable>.Instance.GetInformationForID(m_hamsterID);
            VallaraDebug.NullAssert(hamster, string.Empty);

            hamster.ChangeDefaultSprite(m_sprite);
        }

        /// <summary>
        /// ウェイポイントの移動が終わった
        /// </summary>
        private void OnFinishedMoveOfWaypoint()
        {
            // The target becomes current, which updates Direction and may disable the collider.
            // IsExistNext checks only the serialized link. If the waypoint's StartMove then finds
            // no target, the item stays where it is.
            CurrentWaypoint = NextWaypoint;
            NextWaypoint = null;
            if (CurrentWaypoint.IsExistNext())
                CurrentWaypoint.StartMove(this);
            else
                m_onFinishedMove(this);
        }

        #region FSM

        /// <summary>
        /// ステート登録
        /// </summary>
        private void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Move, State_Move_Begin, State_Move_End);
            m_fsmState.Registry(State_Drag, State_Drag_Begin, State_Drag_End);
            m_fsmState.Registry(State_Throw, State_Throw_Begin, State_Throw_End);
        }

        #region Move

        private void State_Move_Begin()
        {
        }

        private void State_Move()
        {
        }

        private void State_Move_End()
        {
        }
        #endregion

        #region Drag

        /// <summary>
        /// Position is already the touch point set by Touch, so the origin is where the finger
        /// landed.
        /// </summary>
        private void State_Drag_Begin()
        {
            // 座標保存
            m_prevDragPosition = Position;

            // 表示順
            m_prevDepth = m_sprite.depth;
            // Drawing one level higher puts the grabbed item above its neighbours.
            m_sprite.depth++;
        }

        private void State_Drag()
        {
        }

        private void State_Drag_End()
        {
            m_sprite.depth = m_prevDepth;
            m_onLetgo(this);
        }

        #endregion

        #region Throw
        private void State_Throw_Begin()
        {

            m_collider.enabled = false;

            //SE
            SoundManger.Instance.PlayOnceSE(ESEType.UFO_Fly);
        }

        private void State_Throw()
        {

            // 回転
            transform.Rotate(0, 0, ThrowSpeed * ROLL_SPEED);
        }

        private void State_Throw_End()
        {
            // The spin is undone so the item lands upright.
            transform.localRotation = Quaternion.identity;

            //SE
            SoundManger.Instance.PlayOnceSE(ESEType.UFO_Landing);
        }
        #endregion
        #endregion
        #endregion
    }
}

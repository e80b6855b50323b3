/*
 * Provides the movement behaviours a SpacePhysicalObject drives each frame. The owner creates one,
 * calls Initialize with itself, then calls Update every frame while its CanMove allows. MoveAI
 * reads and writes position through the owner and pushes each direction change back to it, so the
 * owner's facing flag follows the motion. Subclasses override the protected hooks to move
 * straight, weave along a sine wave, turn at random right angles, or home in on whatever attracted
 * the object. The start and release of attraction arrive through OnAttraction and OnDeviate, and
 * collision bounces arrive through Reflection.
 */
#region using

using UnityEngine;

using Vallara;
using GameSystem;

#endregion

namespace Gameplay.Minigame.Space {
    //============================================================
    // SpaceMoveAI

    //! 移動を管理するAIのクラス.
    //! 移動方向を決めるクラス.
    //! 出来る事.
    //! ・物体を移動させる.
    //! ・引力、反発力を取得する( 可能なら方向だけ ).

    /// <summary>
    /// 移動AI基底クラス
    /// </summary>
    [System.Serializable]
    public class MoveAI {
        #region field

        /// <summary>
        /// Owner object; it is null until Initialize, so Position, DeltaSpeed and the Direction
        /// setter throw if they are used before that.
        /// </summary>
        SpacePhysicalObject     m_myObject;     // 自身.
        Vector3                 m_direction = Vector3.up;    // 向いてる方向.

        #endregion

        #region Props
        public Vector3 Position {
            get { return m_myObject.Position; }
            protected set { m_myObject.Position = value; }
        }

        /// <summary>
        /// Distance to travel this frame: the owner's speed times Time.deltaTime. For example,
        /// speed 200 at 0.02 s gives 4 units.
        /// </summary>
        public float DeltaSpeed {
            get { return m_myObject.DeltaSpeed; }
        }

        /// <summary>
        /// Setting updates the local vector and forwards it to the owner, which keeps only a
        /// left/right facing flag from it; the getter reads the local copy.
        /// </summary>
        public Vector3 Direction {
            get { return m_direction; }
            protected set {
                m_direction         = value;
                m_myObject.Direction    = value;
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// 移動情報を更新する.
        /// </summary>
        public void Update() {
            // The owner calls this only while it holds no attraction or repulsion, so subclass
            // motion pauses while those forces act.
            this.UpdateInternal();
        }

        /// <summary>
        /// The owner is stored before InitializeInternal runs, because subclass hooks set
        /// Direction, and that writes through to the owner.
        /// </summary>
        public void Initialize( SpacePhysicalObject i_myObj ) {
            VallaraDebug.NullAssert( i_myObj );
            this.m_myObject   = i_myObj;
            this.InitializeInternal();
        }

        /// <summary>
        /// 反射を行う.
        /// </summary>
        public void Reflection( Vector3 i_normal ) {
            // Reflects the current heading about i_normal and assigns it through Direction, so the
            // owner's facing is refreshed too.
            this.Direction = GameUtility.ReflectionVector( this.Direction, i_normal );
        }

        #endregion

        #region Notice method

        /// <summary>
        /// Raised by the owner's Attraction, with the power already combined with any repulsion.
        /// </summary>
        public void OnAttraction( SpaceObject i_obj, float i_power ) {
            this.OnAttractionInternal( i_obj, i_power );
        }

        /// <summary>
        /// Raised by the owner when its attraction is cleared with a null source.
        /// </summary>
        public void OnDeviate() {
            this.OnDeviateInternal();
        }

        #endregion

        #region Virtual method

        /// <summary>
        /// The default hooks do nothing, so a plain MoveAI never moves its owner.
        /// </summary>
        protected virtual void UpdateInternal() {}
        protected virtual void InitializeInternal() {}
        protected virtual void OnAttractionInternal( SpaceObject i_obj, float i_power ) {
        }
        protected virtual void OnDeviateInternal() {
        }
        #endregion
    }

    /// <summary>
    /// 直線移動.
    /// </summary>
    [System.Serializable]
    public class StraightMoveAI : MoveAI {
        #region Overload Protected

        /// <summary>
        /// Advances along Direction by DeltaSpeed each frame; the heading itself never changes
        /// here.
        /// </summary>
        protected override void UpdateInternal() {
            this.Position   = this.Position + ( Direction * DeltaSpeed );
        }

        protected override void InitializeInternal() {
            base.InitializeInternal();
            // The start heading is a random direction in the XY plane; MeanderingMoveAI and
            // AttractionHomingMoveAI inherit this.
            this.Direction = GameUtility.GetRandomDirectionXY();
        }
        #endregion
    }

    /// <summary>
    /// 蛇行移動.
    /// </summary>
    [System.Serializable]
    public class MeanderingMoveAI : StraightMoveAI {
        #region Public

        /// <summary>
        /// A quarter turn about the Z axis, used to get the axis perpendicular to the heading for
        /// the sideways swing.
        /// </summary>
        readonly Quaternion SWING_ROT = Quaternion.AngleAxis( 90f, Vector3.forward );

        #endregion

        #region SerializeField

        //! Meandering.
        [SerializeField, Header( "Meandering" ), Range( 0f, 200f )]
        private float           m_swingRange    = 50f;  // 垂直移動の移動距離.
        /// <summary>
        /// Seconds per full swing; 0 switches the swing off and leaves only forward motion.
        /// </summary>
        [SerializeField, Range( 0f, 10f )]
        private float           m_swingCycleTime    = 1f;   // 垂直移動の周期時間.

        #endregion

        #region Private

        private const               float PI2 = 6.28318548f;
        /// <summary>
        /// Current sine phase in radians, advanced each frame and wrapped by 2π.
        /// </summary>
        private float           m_sinRot;   // sin用カウント.

        #endregion

        #region Overload Protected

        protected override void UpdateInternal() {
            // 前進する.
            this.Position = this.Position + ( Direction * DeltaSpeed );

            // Sin波用の制御.
            if( m_swingCycleTime <= 0f ) {
                // Returning before the divisions below keeps a zero cycle time from dividing by
                // zero.
                return;
            }
            // The phase grows by 2π per cycle time. With a 1 s cycle and 0.02 s frames it gains
            // about 0.126 rad per frame.
            m_sinRot += PI2 * Time.deltaTime / m_swingCycleTime;
            if( m_sinRot > PI2 ) {
                // Subtracting 2π keeps the phase small without changing its sine.
                m_sinRot -= PI2;
            }

            // 垂直移動.
            Vector3 vSwingDir = SWING_ROT * Direction;
            // The sideways step is range × deltaTime / cycle × sin(phase). With range 50, cycle 1
            // and dt 0.02 it peaks at 1 unit per frame when sin is 1. The heading is unchanged, so
            // the path weaves around the straight line.
            this.Position = this.Position + ( vSwingDir * m_swingRange * Time.deltaTime / m_swingCycleTime * Mathf.Sin( m_sinRot ) );
        }
        #endregion
    }

    /// <summary>
    /// 直角移動.
    /// </summary>
    [System.Serializable]
    public class RightAngleMoveAI : MoveAI {
        #region SerializeField

        //! RightAngle.
        [SerializeField, Header( "RightAngle" ), Range( 0f, 30f )]
        private float           m_dirMinTime = 1f;  // 向きが変わる間隔.
        [SerializeField, Range( 0f, 30f )]
        private float           m_dirMaxTime    = 10f;  // 向きが変わる間隔.

        #endregion

        #region Private

        /// <summary>
        /// Counts down to the next 90° turn; InitializeInternal sets its interval from the min/max
        /// fields.
        /// </summary>
        private Vallara.Timer       m_dirTimer                  = new Vallara.Timer();

        #endregion

        #region Overload Protected

        protected override void UpdateInternal() {
            // 向きを変える時間になったら.
            m_dirTimer.Update();
            // The timer is reset before turning, so the next interval is counted from this frame.
            if( m_dirTimer.IsOver() ) {
                m_dirTimer.Reset();
                this.Direction = GetRightAngleDirection( Direction );
            }

            this.Position   = this.Position + ( Direction * DeltaSpeed );
        }

        protected override void InitializeInternal() {
            base.InitializeInternal();

            m_dirTimer.SetRandomMode( m_dirMinTime, m_dirMaxTime );
            // Starts on one of the four axes. Each turn is ±90°, so the heading stays
            // axis-aligned.
            this.Direction = this.GetRandomDirection();
        }
        #endregion

        private Vector3 GetRandomDirection() {
            // The integer overload of Random.Range excludes the upper bound, so ranNum is 0 to 3.
            int ranNum = UnityEngine.Random.Range( 0, 4 );
            switch( ranNum ) {
            case 0:   return Vector3.up;
            case 1:   return Vector3.right;
            case 2:   return Vector3.down;
            case 3:   return Vector3.left;
            }
            return Vector3.up;
        }

        private Vector3 GetRightAngleDirection( Vector3 i_baseDir ) {
            // Picks a left or right turn with equal odds, because Random.Range(0, 2) returns 0 or
            // 1.
            float angle = UnityEngine.Random.Range( 0, 2 ) == 0 ? 90f : -90f;
            return Quaternion.Euler( 0, 0, angle ) * i_baseDir;
        }
    }

    /// <summary>
    /// 引力ホーミング移動
    /// </summary>
    [System.Serializable]
    public class AttractionHomingMoveAI : StraightMoveAI {
        #region SerializeField
        //! Meandering.
        [SerializeField, Header( "Meandering" ), Range( 0f, 360f )]
        private float           m_angleSpeed = 90f; // 回転速度.

        #endregion

        #region Private

        /// <summary>
        /// Set on attraction and not cleared on release, so homing keeps aiming at the same object
        /// afterwards while it is non-null.
        /// </summary>
        private SpaceObject     m_target;   // 引力に吸われた時のムービングプレイヤー.

        #endregion

        #region Overload Protected

        /// <summary>
        /// Turns toward the target first, then moves along the updated heading.
        /// </summary>
        protected override void UpdateInternal() {
            this.UpdateHomingDirection();

            this.Position = this.Position + ( Direction * DeltaSpeed );
        }
        #endregion

        #region Overload Protected

        /// <summary>
        /// The power is ignored; only the target matters for homing.
        /// </summary>
        protected override void OnAttractionInternal( SpaceObject i_obj, float i_power ) {
            // 目標のオブジェクトを設定.
            m_target = i_obj;
        }

        protected override void OnDeviateInternal() {
            // 目標のオブジェクトはもういない為、崩壊時に最終方向だけ情報にとっておく.
            if( m_target == null ) {
                return;
            }

            // 最終方向をセットしておく.
            Vector3         goalDirection   = m_target.Position - Position;
            // Skips the update when the object sits exactly on the target, because a zero vector
            // has no direction.
            if( goalDirection.sqrMagnitude > 0f ) {
                goalDirection.Normalize();
                Direction = goalDirection;
            }
        }

        #endregion

        #region Private

        private void UpdateHomingDirection() {
            if( m_target == null ) {
                return;
            }

            //! ゴールの方向を求めて正規化する.
            Vector3     goalDirection   = m_target.Position - Position;
            if( goalDirection.sqrMagnitude <= 0f ) {
                return;
            }
            goalDirection.Normalize();

            // もし向きが同じなら何もしない.
            if( goalDirection == Direction ) {
                return;
            }
            
            //! 回転角を算出する.
            float   radian  = Mathf.Acos( Vector3.Dot( goalDirection, Direction ) );
            // Rounding can push the dot product slightly past ±1, where Acos returns NaN. In that
            // case the frame is skipped instead of rotating by NaN.
            if( float.IsNaN( radian ) ) {
                return;
            }

            //! 1フレームに回転できる角度を算出する.
            float   rotMax  = m_angleSpeed * Time.deltaTime;
            //! 回転角と、1フレームに回転できる角度を比較して、小さい方の値を採用する.
            float   ang     = Mathf.Min( rotMax, radian * Mathf.Rad2Deg );
            //! 左が正なのでセット.
            if( Vector3.Cross( goalDirection, Direction ).z > 0f ) {
                // The turn is capped at m_angleSpeed × deltaTime degrees: at 90°/s and 0.02 s that
                // is 1.8°, so a fixed target 90° away is faced after about 50 frames. A positive
                // cross Z means the goal lies clockwise of the heading, so the angle is negated to
                // turn clockwise.
                ang = -ang;
            }

            //! 回転する.
            Direction   = Quaternion.Euler( 0, 0, ang ) * Direction;
        }

        #endregion
    }
    
}

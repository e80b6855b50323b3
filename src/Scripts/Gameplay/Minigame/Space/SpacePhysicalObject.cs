/*
 * Base class for moving objects in the space minigame. Another SpaceObject can pull such an object
 * toward it or push it away; otherwise it moves by a MoveAI chosen from EMoveType. Attraction and
 * repulsion exclude each other: setting one clears the other, and while either is held the AI is
 * not updated. ApplyAttraction and ApplyRepulsion perform the forced movement for the stored
 * state, and repulsion decays by friction until it ends. When forces from several sources overlap,
 * they are merged by comparing the new direction with the stored push direction. Destruction is
 * reported through m_onDestroy.
 */
#region using

using UnityEngine;

using Vallara;
using GameSystem;

#endregion

namespace Gameplay.Minigame.Space {
    //============================================================
    // SpacePhysicalObject

    /// <summary>
    /// 物理オブジェクトクラス。
    /// </summary>
    public class SpacePhysicalObject : SpaceObject {
        #region Nested

        /// <summary>
        /// Attraction state: the source to move toward and the combined power passed in.
        /// </summary>
        protected class AttractionInformation {
            #region Public

            public SpaceObject m_toObject;  // 引力の対象.
            public float m_power;   // 引力の強さ.

            public AttractionInformation() {}

            public AttractionInformation( SpaceObject i_toObj, float i_power ) {
                m_toObject  = i_toObj;
                m_power     = i_power;
            }

            #endregion
        }

        /// <summary>
        /// Repulsion state: a unit push direction, and a power that ApplyRepulsion reduces by
        /// friction each frame.
        /// </summary>
        protected class RepulsionInformation {
            #region Public

            public Vector3 m_direction = Vector3.right; // 反力の向き.
            public float m_power = 1f;                  // 反力の強さ.

            public RepulsionInformation() {}

            public RepulsionInformation( Vector3 i_dir, float i_power ) {
                m_direction = i_dir;
                m_power     = i_power;
            }

            #endregion
        }

        /// <summary>
        /// 移動情報.
        /// </summary>
        public enum EMoveType {
            /// <summary>
            /// None makes CreateMoveAI return null, so the object has no self-driven movement.
            /// </summary>
            None,           // なし.
            Straight,       // 直線移動.
            Meandering,     // 蛇行移動.
            RightAngle,     // 直角移動.
            AttractionHoming,   // 引力ホーミング移動.
        }

        #endregion

        #region SerializeField

        /// <summary>
        /// Speed in units per second; DeltaSpeed turns it into a per-frame distance.
        /// </summary>
        [Header( "Physical" )]
        [SerializeField, Range( 0f, 1000f )]
        private  float            m_speed;  // 移動速度.
        /// <summary>
        /// This field holds only the serialized value; the AI is built from it when Awake assigns
        /// it through MoveType.
        /// </summary>
        [SerializeField]
        private EMoveType         m_moveType;   // 移動情報.

        //! 引力.
        [SerializeField, Range( 0f, 20f )]
        private float            m_attractionWait = 1f;    // 引力待機時間.
        //! 反力.
        [SerializeField, Range( 0f, 20f )]
        private float            m_repulsionWait = 1f;     // 反力待機時間.
        //! 反力.
        [SerializeField, Range( 0f, 1000f )]
        private float            m_repulsionfriction;      // 反力の摩擦.

        #endregion

        #region Public

        //! ディスパッチ = 呼び出し先を指定して、自分を破棄して欲しい時にデリゲートを使用する。
        public event System.Action<SpacePhysicalObject> m_onDestroy = delegate( SpacePhysicalObject obj ) {};

        #endregion

        #region private

        //! 向き.
        private EObjectDirection    m_direction = EObjectDirection.Left;    // 向いてる向き.

        //! 引力.
        private AttractionInformation   m_attractionInfo;   // 引力情報.
        //! 反力.
        private RepulsionInformation    m_repulsionInfo;    // 反力情報.

        /// <summary>
        /// Current movement behaviour; it is replaced whenever MoveType is set.
        /// </summary>
        private MoveAI                  m_moveAI;

        #endregion

        #region virtual public

        /// <summary>
        /// Virtual so subclasses can change the speed; DeltaSpeed, and through it ApplyAttraction
        /// and the AI, read the override.
        /// </summary>
        public virtual float Speed {
            get { return m_speed; }
            protected set { m_speed = value; }
        }

        /// <summary>
        /// Per-frame distance. For example, Speed 300 at deltaTime 0.016 gives 4.8 units.
        /// </summary>
        public float DeltaSpeed {
            get { return this.Speed * Time.deltaTime; }
        }

        #endregion

        #region Properties

        private AttractionInformation AttractionInfo {
            get { return m_attractionInfo; }
            set { m_attractionInfo = value; }
        }

        private RepulsionInformation RepulsionInfo {
            get { return m_repulsionInfo; }
            set { m_repulsionInfo = value; }
        }

        /// <summary>
        /// Each assignment discards the old AI and builds a fresh, initialized one, so its phase,
        /// timer or target starts over.
        /// </summary>
        public EMoveType MoveType {
            get { return m_moveType; }
            protected set {
                m_moveType = value;
                m_moveAI = this.CreateMoveAI( value );
                if( m_moveAI != null ) {
                    m_moveAI.Initialize( this );
                }
            }
        }

        /// <summary>
        /// Set-only, and keeps just the horizontal facing. An x of 0 or less, including straight up
        /// or down, counts as Left.
        /// </summary>
        public Vector3 Direction {
            set {
                this.DirectionFlag = value.x <= 0f ? EObjectDirection.Left : EObjectDirection.Right;
            }
        }

        public virtual EObjectDirection DirectionFlag {
            get { return m_direction; }
            set { m_direction = value; }
        }

        #endregion

        #region UnityMethod

        /// <summary>
        /// Re-assigning the serialized move type runs the setter, and that is what creates the AI.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this.MoveType   = m_moveType;
        }

        protected override void Start() {
            base.Start();
        }

        protected override void UpdateInternal() {
            base.UpdateInternal();
            
            // Self-driven movement runs only when no force state is held and the move type is not
            // None.
            if( this.CanMove() && m_moveAI != null ) {
                m_moveAI.Update();
            }
        }

        /// <summary>
        /// Listeners are told after the base teardown. The empty default delegate means raising the
        /// event with no subscribers does not throw.
        /// </summary>
        protected override void OnDestroy() {
            base.OnDestroy();

            // 破棄のデリゲート呼び出し.
            m_onDestroy( this );
        }

        #endregion

        #region Public
        
        /// <summary>
        /// SpaceUFOPower checks this before applying attraction or repulsion; SpacePlayer returns
        /// false.
        /// </summary>
        public virtual bool CanApplyForce() { return true; }

        /// <summary>
        /// 別のオブジェクトに吸着する(引力を受ける.
        /// NULLだと引力状態を解除する.
        /// </summary>
        public void Attraction( SpaceObject i_obj, float i_power = 1f ) {
            // A null source releases the attraction and notifies the AI; any repulsion is left as
            // it is.
            if( i_obj == null ) {
                this.AttractionInfo = null;
                if( m_moveAI != null ) {
                    m_moveAI.OnDeviate();
                }
                return;
            }

            // 反射中.
            if( RepulsionInfo != null ) {
                //! 反発してる発生源と吸着対象の向きを調べる.
                Vector3 toDirection = i_obj.Position - this.Position;
                // Unit vector from this object toward the new source, compared with the push
                // direction below.
                toDirection.Normalize();
                // 吸着対象の方向と反力の方向を類似度を調べる.
                float   dot = Vector3.Dot( toDirection, RepulsionInfo.m_direction );
                // 反力は吸着対象の位置と正方向 -> 反力から遠かったので反力を加える.
                if( dot > 0f ) {
                    // If the pull points the same way as the current push, part of that push
                    // carries over. For example, power 1 with repulsion power 4 and dot 0.5 gives
                    // 3.
                    i_power += RepulsionInfo.m_power * dot;
                }
            }

            // The new attraction replaces any previous one and cancels repulsion, so the two
            // states never coexist.
            this.AttractionInfo = new AttractionInformation( i_obj, i_power );
            this.RepulsionInfo = null;
            
            this.AttractionInternal();

            if( m_moveAI != null ) {
                // The AI receives the combined power, after the AttractionInternal hook has run.
                m_moveAI.OnAttraction( i_obj, i_power );
            }
        }

        public void Repulsion( SpaceObject i_obj, float i_power = 1f ) {
            // A null source only ends the repulsion; unlike attraction, the AI is not notified.
            if( i_obj == null ) {
                RepulsionInfo = null;
                return;
            }

            // The push direction points away from the source. If both positions coincide,
            // Normalize leaves a zero vector and the push moves nothing.
            Vector3 direction = this.Position - i_obj.Position;
            direction.Normalize();

            // 反力を受けている.
            if( RepulsionInfo != null ) {
                float dot = Vector3.Dot( direction, RepulsionInfo.m_direction );
                // 反射する方向が逆.
                if( dot <= 0f ) {
                    // For an opposing or perpendicular push, the stronger of the old and new power
                    // wins. For example, new 3 against old 5 keeps 5.
                    i_power = i_power > RepulsionInfo.m_power ? i_power : RepulsionInfo.m_power;
                }
                // 反射する方向が一緒 -> 慣性的に力を加える.
                else {
                    // For a similar direction, the old power is added, scaled by how well the
                    // directions align. For example, new 3, old 5 and dot 0.5 give 5.5.
                    i_power += RepulsionInfo.m_power * dot;
                }
            }
            
            // Replaces the stored push with the latest source's direction and cancels attraction.
            this.RepulsionInfo = new RepulsionInformation( direction, i_power );
            this.AttractionInfo = null;
            this.RepulsionInternal();
        }

        /// <summary>
        /// Bounces both the stored push direction and the AI heading off a surface with the given
        /// normal. The AI heading is reflected even when no push is active.
        /// </summary>
        public virtual void ReflectionPower( Vector3 i_normal ) {
            if( this.ExistRepulsion() ) {
                RepulsionInfo.m_direction = GameUtility.ReflectionVector( RepulsionInfo.m_direction, i_normal );

                // 衝突の判定を強制的に更新する.
                this.ObjCollision.enabled = false;
                this.ObjCollision.enabled = true;
            }

            if( m_moveAI != null ) {
                m_moveAI.Reflection( i_normal );
            }
        }

        #endregion

        #region virtual protected

        /// <summary>
        /// 移動が出来るかどうかをチェックする。
        /// </summary>
        protected virtual bool CanMove() {
            // Virtual so subclasses may add conditions; by default, any held force suspends the
            // AI.
            return !ExistAttraction() && !ExistRepulsion();
        }

        /// <summary>
        /// 物体に吸着する直前に呼び出される。
        /// ※継承可能な関数。
        /// </summary>
        protected virtual void AttractionInternal() {}
        /// <summary>
        /// 物体に反発する直前に呼び出される。
        /// </summary>
        protected virtual void RepulsionInternal() {}

        #endregion

        #region Protected

        /// <summary>
        /// 吸着しているかどうか。
        /// </summary>
        protected bool ExistAttraction() {
            return AttractionInfo != null;
        }
        /// <summary>
        /// 反射しているかどうか。
        /// </summary>
        protected bool ExistRepulsion() {
            return RepulsionInfo != null;
        }

        /// <summary>
        /// 吸着力が働いている時に、オブジェクトを移動させる。
        /// </summary>
        protected void ApplyAttraction() {
            // 引力を与えられていない。もしくは To Object が存在しない。
            if( !this.ExistAttraction() ) {
                // With no attraction held, there is no forced movement this frame.
                return;
            }

            // たどり着く位置の方向を取得.
            Vector3 toObjDirection  = AttractionInfo.m_toObject.Position - this.Position;
            // Recomputed on each call from the target's current position, so a moving target is
            // followed.
            toObjDirection.Normalize();

            // ※ベクトルの相反確認しなくていい理由.
            // -> 反射している時は吸着を行わないから.

            // 移動する.
            this.Position = this.Position + ( toObjDirection * this.DeltaSpeed * m_attractionWait );
            // 向きを決定.
            this.Direction      = toObjDirection;
        }

        /// <summary>
        /// Moves along the stored push by power × m_repulsionWait × deltaTime, then reduces the
        /// power by m_repulsionfriction per second.
        /// </summary>
        protected void ApplyRepulsion() {
            // 逆引力を与えられていない。もしくは To Object が存在しない。
            if( !this.ExistRepulsion() ) {
                return;
            }

            // 移動する.
            this.Position = this.Position + ( RepulsionInfo.m_direction * RepulsionInfo.m_power * m_repulsionWait * Time.deltaTime );
            // 強さを計算する.
            RepulsionInfo.m_power -= m_repulsionfriction * Time.deltaTime;
            // 反射が終わったら逆引力の可変データを消しておく.
            if( RepulsionInfo.m_power <= 0f ) {
                // Clearing the state ends repulsion and lets the AI resume. For example, power 100
                // with friction 50 lasts 2 seconds. With zero friction the push continues until
                // Repulsion(null) or Attraction clears it.
                RepulsionInfo = null;
            }
        }

        #endregion

        #region private
        
        /// <summary>
        /// Returns a new instance on each call; None or any unlisted value yields null.
        /// </summary>
        private MoveAI CreateMoveAI( EMoveType i_type ) {
            switch( i_type ) {
            case EMoveType.Straight:            return new StraightMoveAI();
            case EMoveType.Meandering:          return new MeanderingMoveAI();
            case EMoveType.RightAngle:          return new RightAngleMoveAI();
            case EMoveType.AttractionHoming:    return new AttractionHomingMoveAI();
            }
            return null;
        }

        #endregion
    }
}

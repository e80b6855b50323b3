/*
 * Force field around the UFO that pulls or pushes SpacePhysicalObjects entering its collider,
 * depending on PowerType. The type drives a state machine whose states only switch the collider,
 * so None turns the field off. On a hit, the strength is interpolated between a min and a max by
 * how close the object is to the centre. On exit, attraction is released, but repulsion runs its
 * course.
 */
#region using

using UnityEngine;
using Vallara;

#endregion

namespace Gameplay.Minigame.Space {
    //============================================================
    // SpaceUFOPower

    /// <summary>
    /// UFO引力情報.
    /// </summary>
    public class SpaceUFOPower : SpaceObject {
        #region Nested
        
        /// <summary>
        /// 引力の種類.
        /// </summary>
        public enum EPowerType {
            /// <summary>
            /// Attraction is the first member, so an unassigned m_powerType starts as Attraction.
            /// </summary>
            Attraction,     // 引力.
            Repulsion,      // 斥力.
            None,           // 無し.
        }

        //! 引力の情報.
        [System.Serializable]
        private class PowerInfo {
            /// <summary>
            /// Strength range for one force type; Awake clamps the min so it never exceeds the max.
            /// </summary>
            [SerializeField, Range( 0f, 1000f )]
            public float    m_min;
            [SerializeField, Range( 0f, 1000f )]
            public float    m_max;

            public void ClampMin() {
                if( m_min > m_max ) {
                    m_min = m_max;
                }
            }
        }
        #endregion

        //! 引力情報.
        [SerializeField, Header( "Power" )]
        private PowerInfo       m_attractionPower   = new PowerInfo();
        [SerializeField]
        private PowerInfo       m_repulsionPower    = new PowerInfo();

        //! 状態.
        private EPowerType      m_powerType;
        /// <summary>
        /// Its state mirrors PowerType, and its handlers only enable or disable the collider.
        /// </summary>
        private FSMState        m_fsmState = new FSMState();

        #region Props

        /// <summary>
        /// Stores the type and changes state only when it differs, so repeated assignments don't
        /// rerun the begin handlers.
        /// </summary>
        public EPowerType PowerType {
            get { return m_powerType; }
            set {
                m_powerType = value;
                switch( value ) {
                case EPowerType.Attraction: if( !m_fsmState.IsCurrent( State_Attraction ) )  { m_fsmState.ChangeState( State_Attraction ); }    break;
                case EPowerType.Repulsion:  if( !m_fsmState.IsCurrent( State_Repulsion ) )   { m_fsmState.ChangeState( State_Repulsion ); }     break;
                case EPowerType.None:       if( !m_fsmState.IsCurrent( State_None ) )        { m_fsmState.ChangeState( State_None ); }          break;
                }
            }
        }

        #endregion

        #region UnityMethod

        /// <summary>
        /// Clamping happens before any ComputePower call, which relies on min &lt;= max.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            m_attractionPower.ClampMin();
            m_repulsionPower.ClampMin();

            // 状態.
            RegistryState();
        }

        protected override void Start() {
            base.Start();
            
            // Applies the stored type and enters its state for the first time. m_powerType isn't
            // serialized, so this is Attraction unless it was set earlier.
            this.PowerType = m_powerType;
        }

        protected override void UpdateInternal() {
            base.UpdateInternal();
            m_fsmState.Update();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
        }

        #endregion

        #region Protected
        
        protected override void HitObject( SpaceObject i_obj ) {
            base.HitObject( i_obj );

            SpacePhysicalObject      physObj = i_obj as SpacePhysicalObject;
            // Objects that refuse forces, such as SpacePlayer, are skipped.
            if( physObj != null && physObj.CanApplyForce() ) {
                this.ExecutePower( physObj );
            }
        }

        protected override void ReleaseObject( SpaceObject i_obj ) {
            base.ReleaseObject( i_obj );
            
            SpacePhysicalObject      physObj = i_obj as SpacePhysicalObject;
            if( physObj != null && physObj.CanApplyForce() ) {
                // The same filter is applied on exit, so only objects that received a force are
                // released.
                this.DeviatePower( physObj );
            }
        }

        protected override void OnPause( bool i_pause ) {
            base.OnPause( i_pause );
        }
        #endregion

        #region Private

        private void ExecutePower( SpacePhysicalObject i_obj ) {
            VallaraDebug.NullAssert( i_obj );
            float   power = this.ComputePower( i_obj );

            switch( this.PowerType ) {
            // None falls through with no force applied.
            case EPowerType.Attraction:  i_obj.Attraction( this, power ); break;    // 引力.
            case EPowerType.Repulsion:   i_obj.Repulsion( this, power );  break;    // 斥力.
            }
        }

        private void DeviatePower( SpacePhysicalObject i_obj ) {
            VallaraDebug.NullAssert( i_obj );

            switch( this.PowerType ) {
            case EPowerType.Attraction: i_obj.Attraction( null ); break;    // 引力.
            // Repulsion is left to decay on its own in SpacePhysicalObject.
            case EPowerType.Repulsion:  /* 斥力だと強制解除は不自然なのでしない. */ break;
            }
        }

        /// <summary>
        /// Returns 0 when there is no object or the type is None.
        /// </summary>
        private float ComputePower( SpaceObject i_toObj ) {
            if( i_toObj == null || PowerType == EPowerType.None ) {
                return 0f;
            }
            
            PowerInfo   info = PowerType == EPowerType.Attraction ? m_attractionPower : m_repulsionPower;
            // 距離を求めて割合決定.

            float       deltaPower = info.m_max - info.m_min;
            // 差がなかったら最大値を返す.
            if( deltaPower <= 0f ) {
                // Equal min and max give a flat strength with no distance lookup.
                return info.m_max;
            }

            // 距離計算.
            CircleCollider2D    cir = this.ObjCollision as CircleCollider2D;
            VallaraDebug.NullAssert( cir );
            Vector2             toObj = i_toObj.Position - Position;
            float               sqrDistance = toObj.sqrMagnitude;
            float               sqrRadius   = cir.radius * cir.radius;
            float               ratio = sqrRadius > 0f ? sqrDistance / sqrRadius : 0f;
            // Uses squared distance over squared radius, so strength falls off quadratically. For
            // example, min 10, max 50, radius 2 and distance 1 give a ratio of 1 − 0.25 = 0.75 and
            // a power of 40. At or beyond the radius the result is the min, and a zero radius
            // yields the max.
            ratio = 1f - Mathf.Clamp01( ratio );
            // 距離が近いほどfacterが大きくなる.

            //! 最小と最大がすでに計算されている前提
            return deltaPower * ratio + info.m_min;
        }
        
        #endregion
        
        #region State
        private void RegistryState() {
            m_fsmState.Reset();
            m_fsmState.Registry( State_None, State_None_Begin, State_None_End );
            m_fsmState.Registry( State_Attraction, State_Attraction_Begin, State_Attraction_End );
            m_fsmState.Registry( State_Repulsion, State_Repulsion_Begin, State_Repulsion_End );
        }

        /// <summary>
        /// None disables the collider, so nothing is hit or released.
        /// </summary>
        private void State_None_Begin() {
            // 無効な状態.
            this.ObjCollision.enabled   = false;
        }
        private void State_None() {
        }
        /// <summary>
        /// The collider is re-enabled on leaving None, and each force state's begin handler enables
        /// it too.
        /// </summary>
        private void State_None_End() {
            this.ObjCollision.enabled   = true;
        }

        private void State_Attraction_Begin() {
            // 有効な状態.
            this.ObjCollision.enabled   = true;
        }
        private void State_Attraction() {
        }
        /// <summary>
        /// Each force state disables the collider on exit, and the next state's begin handler
        /// re-enables it when needed.
        /// </summary>
        private void State_Attraction_End() {
            this.ObjCollision.enabled   = false;
        }

        private void State_Repulsion_Begin() {
            // 有効な状態.
            this.ObjCollision.enabled   = true;
        }
        private void State_Repulsion() {
        }
        private void State_Repulsion_End() {
            this.ObjCollision.enabled   = false;
        }
        #endregion
    }
    
}

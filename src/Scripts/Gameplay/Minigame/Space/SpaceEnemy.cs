/*
 * Enemy physical object driven by an FSMState. It stays in Action by default and switches to
 * Attraction or Repulsion while such a force exists. On player contact it enters Hit, which
 * disables its collider, reports m_power through m_onHit, and on the next update passes to
 * Deactive, which destroys the object. States are registered in Awake and Action is entered in
 * Start. The machine then advances in UpdateInternal, which the base skips while paused.
 * SetParameter copies speed and move type from an EnemyParameter and takes its look from
 * MandragoraTable.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Vallara;
using Mandragora;

namespace Gameplay.Minigame.Space
{
    public class SpaceEnemy : SpacePhysicalObject
    {
        #region event

        /// <summary>
        /// Raised once per player hit, carrying m_power (0 to 1) as the damage amount.
        /// </summary>
        public event Action<float> m_onHit = power => { };

        #endregion

        #region unity editor

        [SerializeField]
        private UISprite m_sprite;

        [SerializeField]
        private UISpriteAnimation m_animation;

        [HeaderAttribute("Enemy")]
        [SerializeField]
        [Range(0f, 1f)]
        private float m_power = 0.2f;

        #endregion

        #region inspector interface

        /// <summary>
        /// Keeps the sprite's x scale positive for Left and negative for Right, flipping it only
        /// when the sign is wrong, so setting the same direction again changes nothing. For
        /// example, Left with scale.x = -1 becomes 1.
        /// </summary>
        public override EObjectDirection DirectionFlag
        {
            set
            {
                base.DirectionFlag = value;

                // Before Awake has found the sprite, only the base direction is stored.
                if (m_sprite == null)
                {
                    return;
                }

                Vector3 scale = m_sprite.transform.localScale;

                // スプライトは右向き、実際の前方は左
                if ((value == EObjectDirection.Left && scale.x < 0f)
                || (value == EObjectDirection.Right && scale.x > 0f))
                {
                    scale.x = -scale.x;
                    m_sprite.transform.localScale = scale;
                }
            }
        }
        
        #endregion

        Vallara.FSMState m_fsmState = new Vallara.FSMState();

        #region UnityEngine.Object

        protected override void Awake()
        {
            base.Awake();

            if (m_sprite == null)
            {
                m_sprite = GetComponentInChildren<UISprite>();
            }
            VallaraDebug.NullAssert(m_sprite, "Not found m_sprite!");

            if (m_animation == null)
            {
                m_animation = GetComponentInChildren<UISpriteAnimation>();
            }
            VallaraDebug.NullAssert(m_animation, "Not found m_animation!");

            // Assigning the property to itself reruns the setter, so the sprite orientation
            // matches the serialized direction once m_sprite is resolved.
            DirectionFlag = DirectionFlag;

            // States must be registered before Start calls ChangeState(State_Action).
            RegistryState();
        }

        protected override void Start()
        {
            base.Start();
            m_fsmState.ChangeState(State_Action);
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();

            m_fsmState.Update();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        
        #endregion
        
        #region inspector interface

        public void SetParameter(EnemyParameter i_param)
        {
            VallaraDebug.NullAssert(i_param);
            Speed = i_param.m_speed;
            MoveType = i_param.m_moveType;

            MandragoraTable table = MandragoraTable.Instance;
            // check id
            int id = table.IsCroped(i_param.m_id) ? i_param.m_id : MandragoraTable.DEFAULT_MANDRAGORA_ID; // 収穫していないマンドラゴラならデフォルトのマンドラゴラ
            // load
            MandragoraInformation info = table.GetInfo(id);
            // When no entry exists, the animation is disabled and the prefab sprite and name stay
            // as they are, but speed and move type are already applied.
            if (info == null)
            {
                VallaraDebug.WarningLog("Not found Mandragora! id=" + i_param.m_id);
                m_animation.enabled = false;

                return;
            }

            // The resolved id, not the requested one, is prefixed to the name; for example "Enemy"
            // becomes "3_Enemy".
            this.gameObject.name = id + "_" + this.gameObject.name;
            info.ApplyIdleSprite(m_sprite);
            info.ApplyMoveAnimation(m_animation);
        }

        #endregion

        #region internal methods

        protected override void HitObject(SpaceObject i_obj)
        {
            base.HitObject(i_obj);

            if (i_obj.ObjType == EObjectType.Player)
            {
                HitPlayer();
            }
        }

        protected override void OnPause(bool i_pause)
        {
            base.OnPause(i_pause);
        }

        /// <summary>
        /// Switches only when not already in the state, so repeated force notifications don't
        /// restart it.
        /// </summary>
        protected override void AttractionInternal()
        {
            if (!m_fsmState.IsCurrent(State_Attraction))
            {
                m_fsmState.ChangeState(State_Attraction);
            }
        }

        protected override void RepulsionInternal()
        {
            if (!m_fsmState.IsCurrent(State_Repulsion))
            {
                m_fsmState.ChangeState(State_Repulsion);
            }
        }

        /// プレイヤーに当たった
        void HitPlayer()
        {
            if (!m_fsmState.IsCurrent(State_Hit))
            {
                m_fsmState.ChangeState(State_Hit);
            }
        }

        #endregion

        #region state

        void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Action, State_Action_Begin,      State_Action_End);
            m_fsmState.Registry(State_Attraction, State_Attraction_Begin,  State_Attraction_End);
            m_fsmState.Registry(State_Repulsion, State_Repulsion_Begin,   State_Repulsion_End);
            m_fsmState.Registry(State_Hit, State_Hit_Begin,         State_Hit_End);
            m_fsmState.Registry(State_Deactive, State_Deactive_Begin,    State_Deactive_End);
        }

        void State_Action_Begin()
        {
            ObjCollision.enabled = true;
        }

        void State_Action()
        {
        }

        void State_Action_End()
        {
        }

        void State_Attraction_Begin()
        {
        }

        /// <summary>
        /// Runs every unpaused frame, applying the force until none remains and then falling back
        /// to Action.
        /// </summary>
        void State_Attraction()
        {
            if (!ExistAttraction())
            {
                m_fsmState.ChangeState(State_Action);
                return;
            }

            ApplyAttraction();
        }

        void State_Attraction_End()
        {
        }

        void State_Repulsion_Begin()
        {
        }

        void State_Repulsion()
        {
            if (!ExistRepulsion())
            {
                m_fsmState.ChangeState(State_Action);
                return;
            }

            ApplyRepulsion();
        }

        void State_Repulsion_End()
        {
        }

        /// <summary>
        /// Turning the collider off first prevents further contacts, so m_onHit fires once for each
        /// enemy.
        /// </summary>
        void State_Hit_Begin()
        {
            ObjCollision.enabled = false;
            m_onHit(m_power);
        }

        /// <summary>
        /// Hit lasts a single update before passing to Deactive.
        /// </summary>
        void State_Hit()
        {
            m_fsmState.ChangeState(State_Deactive);
        }

        void State_Hit_End()
        {
        }

        /// <summary>
        /// The object is destroyed as soon as it enters Deactive, so the empty update and end
        /// handlers have nothing to do.
        /// </summary>
        void State_Deactive_Begin()
        {
            Destroy(this.gameObject);
        }

        void State_Deactive()
        {

        }

        void State_Deactive_End()
        {

        }

        #endregion
    }
}

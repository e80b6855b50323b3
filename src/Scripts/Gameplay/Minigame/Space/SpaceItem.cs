/*
 * Collectible physical object whose FSMState mirrors the enemy's. It moves between Action,
 * Attraction and Repulsion as forces come and go. Player contact or a direct Take() moves it to
 * GetEffect, which disables its collider and calls the TakeInternal hook that subclasses use to
 * report what was collected. On the next update it enters Deactive, which destroys it. States are
 * registered in Awake, Action is entered in Start, and the machine advances only through the
 * unpaused UpdateInternal.
 */
using UnityEngine;
using System;
using Vallara;

namespace Gameplay.Minigame.Space
{
    public class SpaceItem : SpacePhysicalObject
    {
        FSMState m_fsmState = new FSMState();

        #region UnityEngine.Object

        protected override void Awake()
        {
            base.Awake();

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
        
        #region external methods

        /// <summary>
        /// Calls made while already in GetEffect are ignored, so subclass rewards from TakeInternal
        /// are granted only once per collection.
        /// </summary>
        public void Take()
        {
            if (!m_fsmState.IsCurrent(State_GetEffect))
            {
                m_fsmState.ChangeState(State_GetEffect);
            }
        }

        #endregion

        #region internal methods

        protected override void HitObject(SpaceObject i_obj)
        {
            base.HitObject(i_obj);

            if (i_obj.ObjType == EObjectType.Player)
            {
                Take();
            }
        }

        protected override void OnPause(bool i_pause)
        {
            base.OnPause(i_pause);
        }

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

        /// <summary>
        /// Subclass hook, run once on entering GetEffect with collision already off.
        /// </summary>
        protected virtual void TakeInternal() {}

        #endregion

        #region state

        void RegistryState()
        {
            m_fsmState.Reset();
            m_fsmState.Registry(State_Action,       State_Action_Begin,     State_Action_End);
            m_fsmState.Registry(State_Attraction,   State_Attraction_Begin, State_Attraction_End);
            m_fsmState.Registry(State_Repulsion,    State_Repulsion_Begin,  State_Repulsion_End);
            m_fsmState.Registry(State_GetEffect,    State_GetEffect_Begin,  State_GetEffect_End);
            m_fsmState.Registry(State_Deactive,     State_Deactive_Begin,   State_Deactive_End);            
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
        /// Checked every unpaused frame; the item leaves Attraction as soon as no attraction
        /// remains.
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
        /// Disabling the collider before TakeInternal stops a second player contact from
        /// re-triggering collection.
        /// </summary>
        void State_GetEffect_Begin()
        {
            ObjCollision.enabled = false;
            TakeInternal();
        }

        /// <summary>
        /// GetEffect lasts a single update before Deactive destroys the item.
        /// </summary>
        void State_GetEffect()
        {
            m_fsmState.ChangeState(State_Deactive);
        }

        void State_GetEffect_End()
        {
        }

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

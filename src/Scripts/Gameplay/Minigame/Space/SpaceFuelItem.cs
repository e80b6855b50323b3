/*
 * Collectible that, when taken, runs the base take handling and then sends its m_fuel amount (0 to
 * 1) to m_onTakeFuel listeners.
 */
using UnityEngine;
using System;
using Vallara;

namespace Gameplay.Minigame.Space
{
    public class SpaceFuelItem : SpaceItem
    {
        #region event

        public event Action<float> m_onTakeFuel = fuel => { };

        #endregion

        #region unity inspector

        [HeaderAttribute("Fuel")]
        [SerializeField]
        [Range(0f, 1f)]
        private float m_fuel = 0.5f;
        
        #endregion
        #region internal methods

        protected override void TakeInternal()
        {
            base.TakeInternal();
            m_onTakeFuel(m_fuel);
        }

        #endregion
    }
}

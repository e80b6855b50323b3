/*
 * Holds one seed level's sprite name, charge time, animation speed and blossom timing. When
 * GameFixedValue.HighSpeedMode is on, the blossom getters return shorter, fixed values.
 */
using UnityEngine;
using System;

namespace Mandragora
{
    internal class SeedLevelInformation
    {
        private float m_blossomTime;
        private float m_blossomTimeRange;


        public SeedLevelInformation(string i_sprite, float i_blossomTime, float i_blossomTimeRange, float i_chargeTime, int i_animSpeed)
        {
            Sprite = i_sprite;
            BlossomTime = i_blossomTime;
            m_blossomTimeRange = i_blossomTimeRange;
            ChargeTime = i_chargeTime;
            AnimationSpeed = i_animSpeed;
        }


        public string Sprite{ get; private set; }

        public float ChargeTime{ get; private set; }

        public int AnimationSpeed{ get; private set; }


        public float BlossomTime
        {
            get {
                if (GameSystem.GameFixedValue.HighSpeedMode) {
                    // In high speed mode the time is capped at 10: a stored 45 gives 10, and a
                    // stored 6 gives 6.
                    return Mathf.Min(m_blossomTime, 10);
                }

                return m_blossomTime;
            }

            private set { m_blossomTime = value; }
        }


        public float BlossomTimeRange
        {
            get {
                if (GameSystem.GameFixedValue.HighSpeedMode) {
                    return 0;
                }

                // Each read rolls a new random offset in the range plus or minus the stored range,
                // so two reads usually differ. A range of zero or less gives 0.
                return (m_blossomTimeRange > 0) ? UnityEngine.Random.Range(-m_blossomTimeRange, m_blossomTimeRange) : 0.0f;

            }
        }
    }
}

/*
 * Serializable enemy definitions, each with an inclusive level range, are kept in a
 * ScriptableObject asset, and the asset returns those whose range contains a requested level.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Vallara;

namespace Gameplay.Minigame.Space
{
    [Serializable]
    public class EnemyParameter
    {
        [SerializeField]
        public int m_id;

        [SerializeField][Range(0, 1000)]
        public float m_speed;

        [SerializeField][Range(FixedValue.MIN_LEVEL, FixedValue.MAX_LEVEL)]
        public int m_minLevel = 1;

        [SerializeField][Range(FixedValue.MIN_LEVEL, FixedValue.MAX_LEVEL)]
        public int m_maxLevel = 1;

        [SerializeField]
        public SpacePhysicalObject.EMoveType m_moveType = SpacePhysicalObject.EMoveType.Straight;
    }

    public class EnemyLevelParameter : ScriptableObject
    {
        [SerializeField]
        private List<EnemyParameter> m_enemyList = new List<EnemyParameter>();

        #region external methods

        public List<EnemyParameter> GetEnemyList(int i_level)
        {
            // The test !(i_level > max) equals i_level <= max. For example, level 3 matches an
            // entry with range 1–3 but not one with 4–6. FindAll returns a new list, which is
            // empty when nothing matches.
            return m_enemyList.FindAll(info => info.m_minLevel <= i_level && !(i_level > info.m_maxLevel));
        }

        #endregion
    }
}

/*
 * Holds one serialized sprite animation entry, a sprite name and a time value, filled through
 * Unity field serialization and exposed only through read-only properties.
 */
using System;
using UnityEngine;

namespace NGUICustom
{
    /// <summary>
    /// スプライトアニメーション情報
    /// </summary>
    [Serializable]
    internal class SpriteAnimationInformation
    {
        [SerializeField]
        private string m_sprite = string.Empty;
        /// <summary>
        /// Defaults to 1 until serialized data sets another value.
        /// </summary>
        [SerializeField]
        private float m_time = 1f;

        /// <summary>
        /// スプライト
        /// </summary>
        public string Sprite
        {
            get
            {
                return m_sprite;
            }
        }

        /// <summary>
        /// 経過時間
        /// </summary>
        public float Time
        {
            get
            {
                return m_time;
            }
        }
    }
}

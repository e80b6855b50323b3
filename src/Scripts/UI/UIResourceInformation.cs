using System;
using UnityEngine;

namespace UI
{

    /// <summary>
    /// メニューのリソース情報基底クラス(シリアライズ)
    /// </summary>
    [Serializable]
    public class MenuResourceInfoBase<TMenuEnum>
    {
        /// <summary>
        /// メニューの種類
        /// </summary>
        [SerializeField]
        private TMenuEnum m_menuType;

        /// <summary>
        /// リソースパス
        /// </summary>
        [SerializeField]
        private string    m_path = string.Empty;


        /// <summary>
        /// タイプ
        /// </summary>
        public TMenuEnum  MenuType
        {
            get { return m_menuType; }
            // The menu type can be changed in code, but Path comes only from serialized data and
            // defaults to an empty string.
            set { m_menuType = value; }
        }

        /// <summary>
        /// リソースパス
        /// </summary>
        public string Path
        {
            get { return m_path; }
        }
    };
}

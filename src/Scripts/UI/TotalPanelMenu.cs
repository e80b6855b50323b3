/*
 * Holds the title and value labels of one statistics row and exposes their text. It returns an
 * empty string and ignores writes when a label is unassigned. Start removes this component, so the
 * text has to be written in the frame the row is created, as TotalPageUIManager does right after
 * loading it. The labels keep the text after the component is gone.
 */
using UnityEngine;
using UI;

namespace UI
{
    /// <summary>
    /// 全統計ページのメニュー制御
    /// </summary>
    class TotalPanelMenu : MonoBehaviour 
    {
        /// <summary>
        /// タイトル用テキストボックス
        /// </summary>
        [SerializeField]
        private UILabel m_titleLabel;
        /// <summary>
        /// パラメータ用テキストボックス
        /// </summary>
        [SerializeField]
        private UILabel m_paramLabel;

        /// <summary>
        /// タイトルの文字列設定/取得
        /// </summary>
        public string TitleText
        {
            get
            {
                return (m_titleLabel != null) ? m_titleLabel.text : string.Empty;
            }
            set
            {
                if (m_titleLabel != null)
                {
                    m_titleLabel.text = value;
                }
            }
        }

        /// <summary>
        /// パラメータの文字列設定/取得
        /// </summary>
        public string ParamText
        {
            get
            {
                return (m_paramLabel != null) ? m_paramLabel.text : string.Empty;
            }
            set
            {
                if (m_paramLabel != null)
                {
                    m_paramLabel.text = value;
                }
            }
        }

        ///---------------------------------------------------------
        /// <summary>
        /// 開始前処理
        /// </summary>
        void Start()
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
    }
}

/*
 * Paged how-to viewer: each inspector entry pairs a sprite name with a caption. Next and previous
 * move a page index that UpdatePage displays, hiding the previous button on the first page and the
 * next button on the last. Android back steps one page back and leaves the menu only from the
 * first page; return goes to the HowToMain menu.
 */
using System.Collections.Generic;
using GameSystem;
using UnityEngine;
using System;
using UI;
using Vallara;

namespace UI
{
    class HelpHowToPlayMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            // Serialized references are checked before the base Awake, and the first page is shown
            // at once.
            VallaraDebug.NullAssert( m_cutline, "Not set m_cutline!" );
            VallaraDebug.NullAssert( m_captureSprite, "Not set m_cutline!" );
            VallaraDebug.NullAssert( m_nextButton, "Not set m_cutline!" );
            VallaraDebug.NullAssert( m_prevButton, "Not set m_cutline!" );

            base.Awake();

            UpdatePage();
        }
        #endregion
        #region Event Method
        public override void OnReturn()
        {
            SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.HowToMain.ToString() );
        }

        public void OnNext()
        {
            // Clamping keeps the index in the list; with three pages, Next on page 2 computes
            // Clamp(3, 0, 2) and stays on 2. With an empty list the upper bound is -1, the result
            // is -1, and UpdatePage rejects it with a warning.
            m_currentPage = Mathf.Clamp( m_currentPage + 1, 0, m_pageInfoList.Count - 1 );
            UpdatePage();
        }

        public void OnPrev()
        {
            m_currentPage = Mathf.Clamp( m_currentPage - 1, 0, m_pageInfoList.Count - 1 );
            UpdatePage();
        }
        #endregion
        #region protected method
        protected override void OnAndroidReturn()
        {
            // On the first page the base handling runs, which ends in this class's OnReturn.
            if( m_currentPage == 0 )
            {
                base.OnAndroidReturn();
            }else
            {
                OnPrev();
            }
        }
        #endregion

        #region private method
        /// <summary>
        /// An index outside the list only warns and leaves the shown page and buttons unchanged.
        /// </summary>
        private void UpdatePage()
        {
            // 範囲外判定
            if( m_currentPage < 0
                || m_currentPage >= m_pageInfoList.Count )
            {
                VallaraDebug.WarningLog( "Invalid Page! page=" + m_currentPage );
                return;
            }

            // 前ボタン判定
            if( m_currentPage > 0 )
            {
                m_prevButton.gameObject.SetActive( true );
            }else
            {
                m_prevButton.gameObject.SetActive( false );
            }

            // 次ボタン判定
            if( m_currentPage < ( m_pageInfoList.Count - 1 ) )
            {
                m_nextButton.gameObject.SetActive( true );
            }else
            {
                m_nextButton.gameObject.SetActive( false );
            }

            m_cutline.text  = m_pageInfoList[ m_currentPage ].Cutline;
            m_captureSprite.spriteName = m_pageInfoList[ m_currentPage ].Sprite;
        }
        #endregion

        #region Serialize
        [Serializable]
        class PageInfo
        {
            public string Sprite { get { return m_sprite; } }
            public string Cutline { get { return m_cutline; } }
            [SerializeField]
            private string m_sprite = string.Empty;
            [SerializeField]
            private string m_cutline = string.Empty;
        }

        [SerializeField]
        private UILabel         m_cutline;
        [SerializeField]
        private UISprite        m_captureSprite;
        [SerializeField]
        private UIButton        m_nextButton;
        [SerializeField]
        private UIButton        m_prevButton;
        [SerializeField]
        private List<PageInfo>  m_pageInfoList = new List<PageInfo>();
        #endregion

        #region private Field
        private int m_currentPage = 0;
        #endregion
    }
}

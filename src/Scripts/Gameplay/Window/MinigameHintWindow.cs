/**
    @file       「MinigameHintWindow.cs」
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using GameSystem.Minigame;
using GameSystem;
using Vallara;
using System;

namespace Gameplay.Window
{ 
    /*==========================================================================================*/
    /*    クラス                                                                                */
    /*==========================================================================================*/
    public class MinigameHintWindow : MessageWindow
    {
        /// <summary>
        /// One hint page: m_atlas is the resource path that SetSprite loads through ResourceCache,
        /// and m_sprite is the sprite name looked up inside that atlas.
        /// </summary>
        [System.Serializable]
        private class PageInformation
        {
            [SerializeField]
            public string m_atlas = string.Empty;
            [SerializeField]
            public string m_sprite = string.Empty;
        }

        /// <summary>
        /// Wraps the page list so that each minigame type gets its own serializable entry in
        /// m_pageInfoList.
        /// </summary>
        [System.Serializable]
        private class PageInformationList
        {
            public List<PageInformation> m_list = new List<PageInformation>();
        }

		[SerializeField]
        [Header("MinigameHint")]
		private UISprite m_spriteBG = null;

		[SerializeField]
		private UIButton m_nextButton = null;

		[SerializeField]
		private UIButton m_prevButton = null;

		/// <summary>
		/// Indexed by the integer value of EMinigameType, so the entries must follow the enum's
		/// order. Each entry must hold at least one page for every type that a hint window is
		/// opened with.
		/// </summary>
		[SerializeField]
		[EnumListLabel(typeof(EMinigameType))]
		private PageInformationList[] m_pageInfoList = new PageInformationList[GameUtility.GetEnumSize<EMinigameType>()];

        private List<PageInformation> CurrentPageInfoList
        {
            get
            {
                // The minigame type is cast straight to an array index. The assert covers only the
                // upper end of the array.
                var index = (int)m_minigameType;
                VallaraDebug.Assert(index < m_pageInfoList.Length, "Not set list! value = " + m_minigameType);
                return m_pageInfoList[index].m_list;
            }
        }

        private EMinigameType m_minigameType;

        /// <summary>
        /// Zero-based index into CurrentPageInfoList. NextPageInternal and PrevPageInternal keep it
        /// within 0 to Count-1.
        /// </summary>
        private int m_currentPage = 0;

        public EMinigameType MinigameType
        {
            get
            {
                return m_minigameType;
            }
            set
            {
                // Changing the type always restarts at the first page. The first page is then
                // drawn and the arrow buttons are refreshed, so the window never shows a page from
                // the previous type.
                m_minigameType = value;
				m_currentPage = 0;
                var pageInfoList = CurrentPageInfoList;
                VallaraDebug.Assert(pageInfoList.Count > 0, "Not set pageList! type = " + value);
                // Index 0 is read right after the assert, so the list for this type must not be
                // empty.
                var page = pageInfoList[m_currentPage];
                SetSprite(page);
                ApplyScrollButton();
            }
        }

        /*------------------------------------------------------------------------------------------*/
        /*  ヒントウィンドウ生成                                                                    */
        /*------------------------------------------------------------------------------------------*/
        /**
         *  @param[in]  i_parent            子にするGameObject
         *  @param[in]  i_minigameType      ミニゲームタイプ
         *  @param[in]  i_finishCallback    終了時に呼ばれる関数のデリゲータ
         */
        public static void CreateHintWindow( GameObject i_parent, EMinigameType i_minigameType, Action<MessageWindow> i_finishCallback )
        {
            // The window comes from the shared factory, using the MinigameHint resource path.
            var window = MessageWindow.CreateWindow<MinigameHintWindow>( EMessageWindowType.MinigameHint, i_parent );
            // The caller's callback runs when the base class finishes closing the window, after
            // the Closing state ends.
            window.OnClosedCallback += i_finishCallback;
            // Assigning the type is what fills in the first page sprite and the button visibility
            // on the new window.
            window.MinigameType = i_minigameType;
        }
        
        //======================================================================
        // override
        //======================================================================
        /*------------------------------------------------------------------------------------------*/
        /*  タッチ時の処理                                                                          */
        /*------------------------------------------------------------------------------------------*/
        public override void OnTouch()
        {
            int count = CurrentPageInfoList.Count;
			// Touch advances while a later page exists and closes the window on the last page. For
			// example, with 3 pages, indices 0 and 1 go forward, and index 2 hides the window.
			// Both calls act only while the base window is in its Show state.
			bool isExistsPage = (count > 0) && (m_currentPage < (count - 1));
            if (isExistsPage)
            {
                NextPage();
            }
            else
            {
                Hide();
            }
        }

		/// <summary>
		/// Replaces the base message paging: it moves through sprite pages instead of text
		/// messages. It never fires OnEndMessageCallback or closes the window by itself.
		/// </summary>
		protected override void NextPageInternal()
		{
			var pageInfoList = CurrentPageInfoList;

			// ページ範囲外だったら終わる
			if (m_currentPage + 1 >= pageInfoList.Count)
			{
				return;
			}

			// The index only moves after the bounds check passes, so it can never point past the
			// last page.
			m_currentPage++;
			var page = pageInfoList[m_currentPage];
			SetSprite(page);
			ApplyScrollButton();
		}

		protected override void PrevPageInternal()
		{
			var pageInfoList = CurrentPageInfoList;

            // ページ範囲外だったら終わる
            if (m_currentPage - 1 < 0)
            {
                return;
            }

            // The index is decremented only when it is above 0, so it cannot go negative.
            m_currentPage--;
            var page = pageInfoList[m_currentPage];
            SetSprite(page);
            ApplyScrollButton();
        }

        //======================================================================
        // private
        //======================================================================
        private void SetSprite(PageInformation i_info )
        {
            VallaraDebug.NullAssert(i_info);
            // The atlas resource is expected to be a GameObject carrying a UIAtlas component. Any
            // other resource type fails the cast and trips the null assert.
            var resource = Singleton<ResourceCache>.Instance.LoadResource(i_info.m_atlas);
            var atlasObject = resource as GameObject;
            VallaraDebug.NullAssert(atlasObject, "Not found atlas! path=" + i_info.m_atlas);
            VallaraDebug.NullAssert(m_spriteBG, "Not set m_spriteBG!");
            // The atlas is assigned before spriteName, so that the name refers to a sprite in the
            // new atlas.
            m_spriteBG.atlas = atlasObject.GetComponent<UIAtlas>();
            m_spriteBG.spriteName = i_info.m_sprite;
        }

		private void ApplyScrollButton()
		{
            // 最終ページ以外で、ページが一つ以上あったら
            int pageCount = CurrentPageInfoList.Count;
			// Example: with 3 pages at index 1, both arrows are shown. At index 2 only the
			// previous arrow stays visible, and at index 0 only the next arrow is visible.
			bool isNext = (pageCount > 0) && (m_currentPage < (pageCount - 1));

            // 最初のページ以外
			bool isPrev = m_currentPage > 0;

            VallaraDebug.NullAssert(m_nextButton, "Not set m_nextButton!");
            VallaraDebug.NullAssert(m_prevButton, "Not set m_prevButton!");
            m_nextButton.gameObject.SetActive(isNext);
            m_prevButton.gameObject.SetActive(isPrev);
        }
    }
}

/*
 * Web menu that fetches one article per search from the configured RSS sites. It shows the article
 * text and the site banner, and once enough text is displayed it shows a button that jumps to the
 * article. A search resets the text, buttons, timer and hamster AIs, then starts a coroutine that
 * downloads the feed, lets the link history choose an entry, records it and counts the search. The
 * end of the coroutine, a timeout in Update and release all go through StopLoadRSS. StopLoadRSS
 * stops the coroutine, settles hamster movement, restores the auto-order button and clears the
 * loading flag.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSystem;
using Social;
using Vallara;
using Character;
using CutIn;

namespace UI
{
    class FieldWebMenu : FieldHamTextMenuBase
    {
        /// <summary>
        /// Created with LOAD_WEB_TIME (five seconds) as its limit, and advanced in Update only
        /// while m_loadingRSSFlag is set.
        /// </summary>
        Timer m_loadingRSSTimer = new Timer(LOAD_WEB_TIME);

        // バナーの倍率を計算する際に等倍サイズから小さくしたいとき用
        const float BANNER_SIZE_PERCENT = 0.8f;

        // ハム探し取得の最大時間
        const float LOAD_WEB_TIME = 5.0f;

        // ハムスター移動時間
        const float DEFAULT_MOVE_TIME = 2.0f;

        #region インスペクタ上で設定する項目
        [SerializeField]
        GameObject m_webJumpButton;                 // サイトJUMPボタン自体

        [SerializeField]
        GameObject m_siteBannerObject;              // バナースプライトの名前で設置する場所

        [SerializeField]
        UISprite m_siteBannerBG;                    // バナー画像のエリア

        #endregion
        UISprite m_siteBannerSprite;                // バナー画像（エリアの自動サイズ変更などに使用する)

        string m_siteBannerName;
        /// <summary>
        /// Set at the start of the coroutine and cleared in StopLoadRSS; it gates both the timeout
        /// check and any new load.
        /// </summary>
        bool m_loadingRSSFlag = false;

        protected override void Awake()
        {
            base.Awake();
            CollectUIButton();

            VallaraDebug.NullAssert(m_siteBannerObject, "Not set m_siteBannerObject!");
            m_siteBannerSprite = GameUtility.FindComponent<UISprite>(m_siteBannerObject);
            VallaraDebug.NullAssert(m_siteBannerSprite, "Not found UISprite!");

            VallaraDebug.NullAssert(m_siteBannerBG, "Not set m_siteBannerBG!");
            VallaraDebug.NullAssert(m_webJumpButton, "Not set m_webJumpButton!");

            // 「GO TO この記事」ボタンは記事が読み込まれるまで非表示。
            m_webJumpButton.SetActive(false);
            HideAutoOrderButton();

            LoadRSSText();
        }

        protected override void Update()
        {
            base.Update();
            UpdateWebJumpButton();

            // タイムアウト時間を超えたらタイムアウトと判定：ネットワーク不調とする
            if (m_loadingRSSFlag)
            {
                // On expiry a connection error is shown and the load is stopped the same way as
                // when it completes, then the timer restarts from zero.
                m_loadingRSSTimer.Update();
                if (m_loadingRSSTimer.IsOver())
                {
                    VallaraDebug.WarningLog("Time over for load rss!");
                    ShowWarningMessage(StaffMessageCutIn.EMessage.ConnectionError);
                    StopLoadRSS();
                    m_loadingRSSTimer.Reset();
                }
            }
        }

        protected override void OnRelease()
        {
            StopLoadRSS();
        }

        protected override void OnAndroidReturn()
        {
            base.OnAndroidReturn();
            SendCommand(EStateCommand.SwitchMenu, FieldUIManager.EMenu.SelectAna.ToString());
        }

        // 記事が読み込めると、GO TO この記事 を表示する
        void UpdateWebJumpButton()
        {
            // The button turns on only while it is hidden, the article URL is not empty, and the
            // displayed text's completion rate is above GameFixedValue.ShowWebButtonPercent.
            if (!m_webJumpButton.activeInHierarchy &&
                !string.IsNullOrEmpty(GameVariable.WebURL) &&
                CharacterFontTable.Instance.CompletionRate() > GameFixedValue.ShowWebButtonPercent)
                m_webJumpButton.SetActive(true);
        }

        void UpdateBanner(string i_banner)
        {
            // バナーの画像を変更する
            m_siteBannerSprite.spriteName = i_banner;
            // Resizing the sprite to its image size first makes the width and height ratios below
            // use the real banner size.
            m_siteBannerSprite.MakePixelPerfect();

            // エリアをバナー画像のサイズに合わせる
            // （バナー画像はバナー画像エリアの中に収まっている必要がある）
            float rateOfWidthInBG = (float)m_siteBannerBG.width / (float)m_siteBannerSprite.width;
            float rateOfHeightInBG = (float)m_siteBannerBG.height / (float)m_siteBannerSprite.height;

            // 小さいほうの値を取る
            float targetRate = Mathf.Min(rateOfWidthInBG, rateOfHeightInBG) * BANNER_SIZE_PERCENT;

            // 作用するとサイズが変わる
            Vector3 newScale = m_siteBannerObject.transform.localScale;
            // Only x and y take the new rate, while z keeps its current scale.
            newScale = new Vector3(targetRate, targetRate, newScale.z);
            m_siteBannerObject.transform.localScale = newScale;

            // Kept so that OnWebJump can send it with its log event.
            m_siteBannerName = i_banner;
        }

        void LoadRSSText()
        {
            //ローディング中だったらやらない
            if (m_loadingRSSFlag == true) return;

            //ネットワーク未接続だったら、ローディングメッセージを表示して終了
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ShowWarningMessage(StaffMessageCutIn.EMessage.ConnectionError);
                return;
            }

            CharacterFontTable.Instance.ResetText();
            HideAutoOrderButton();
            m_webJumpButton.SetActive(false);
            m_siteBannerName = string.Empty;
            m_loadingRSSTimer.Reset();

            // Each spawned hamster AI's ResetSpace gets the full load time; StopLoadRSS later
            // gives it only what remains of DEFAULT_MOVE_TIME.
            GameVariable.SpawnHamsterAIs.ForEach(ai => { ai.ResetSpace(LOAD_WEB_TIME); });

            // サイトを読み込むコルーチンを呼び出す
            StartCoroutine("LoadRSSWordCoroutine");
            Social.FlurryManager.Instance.SendLogEvent(Social.EFlurryID.HamSearch);
        }

        void StopLoadRSS()
        {
            StopCoroutine("LoadRSSWordCoroutine");
            RegulateHamsterCount();

            // Example: if the load ends after 0.5 s the hamsters get ResetSpace(1.5); at 2 s or
            // later they are stopped instead.
            if (m_loadingRSSTimer.TimeElapsed >= DEFAULT_MOVE_TIME)
            {
                GameVariable.SpawnHamsterAIs.ForEach(ai => { ai.StopMove(); });
            }
            else
            {
                float moveTime = DEFAULT_MOVE_TIME - m_loadingRSSTimer.TimeElapsed;
                GameVariable.SpawnHamsterAIs.ForEach(ai => { ai.ResetSpace(moveTime); });
            }

            ShowAutoOrderButton();
            // The flag is cleared last, so a new search is accepted only after the stop has
            // finished.
            m_loadingRSSFlag = false;
        }

        public void OnWebJump()
        {
            FlurryManager.Instance.SendLogEvent(EFlurryID.HamSearchLink, m_siteBannerName);
            Application.OpenURL(GameVariable.WebURL);
        }

        public void OnWebSearch()
        {
            LoadRSSText();
        }

        System.Collections.IEnumerator LoadRSSWordCoroutine()
        {
            VallaraDebug.Log("Start LoadRSSWordCoroutine");

            // WebsiteListが空ではないか判定
            WebsiteInfo[] websiteList = GameFixedValue.WebsiteList;
            VallaraDebug.NullAssert(websiteList, "Not found WebsiteList!");
            VallaraDebug.Assert(websiteList.Length > 0, "Empty WebsiteList!");

            // ローディングの有効フラグをオンにする
            m_loadingRSSFlag = true;

            // 記事を取得するホームページ情報
            WebsiteInfo currentWebsite = WebLinkHistory.Instance.FindValidWebsite(websiteList);

            VallaraDebug.Log("Site : " + currentWebsite.Name);
            //  コンストラクタにrssのファイルパスを渡す
            using (WWW wwwURL = new WWW(currentWebsite.Rss))
            {
                // After the download the feed text is parsed into links, and the link history
                // picks the entry to show for this site.
                yield return wwwURL;
                WebLinkText[] webLinks = RSSReader.GetWebLink(wwwURL.text);
                WebLinkText currentContent = WebLinkHistory.Instance.FindValidContent(webLinks, currentWebsite.MainURL);

                // The URL is cleared first, so when no article is found UpdateWebJumpButton, which
                // needs a non-empty URL, keeps the jump button hidden.
                GameVariable.WebURL = string.Empty;
                if (/* 取得可能な新規記事あり */ currentContent != null)
                {
                    GameVariable.WebURL = currentContent.Url;
                    CharacterFontTable.Instance.SetText(currentContent.Text);
                    WebLinkHistory.Instance.Enqueue(currentWebsite.MainURL, currentContent);
                    UpdateBanner(currentWebsite.Banner);
                }
            }
            VallaraDebug.Log("End LoadRSSWordCoroutine time=" + m_loadingRSSTimer.TimeElapsed);

            // The count stops rising once it reaches 99999999; it rises whether or not an article
            // was found, and the norm is updated on each increase.
            if (SaveSystem.SaveVariable.Instance.HamSearchCountList[TextTable.ETextType.WebSearch] < 99999999)
            {
                SaveSystem.SaveVariable.Instance.HamSearchCountList[TextTable.ETextType.WebSearch]++;
                Norm.NormTable.Instance.UpdateNorm_HamSearch();
            }

            // A finished load uses the same stop path as a timeout, which also clears the loading
            // flag.
            StopLoadRSS();
        }
    }
}

/*
 * Remembers recently chosen sites and pages so that later picks favour ones not shown lately.
 * Enqueue records a site URL and a page URL, and each queue keeps only its last three entries.
 * FindValidWebsite and FindValidContent filter their candidates against these queues and pick one
 * at random. When every candidate is in the history, that history is cleared and the full
 * candidate set is used, so a pick is still made.
 */
using System;
using Vallara;
using System.Collections.Generic;

namespace GameSystem
{
    class WebLinkHistory : Singleton<WebLinkHistory>
    {
        const int SITE_HISTORY_MAX = 3;
        const int CONTENT_HISTORY_MAX = 3;

        /// <summary>
        /// Last site URLs in insertion order; duplicates are kept, so one site may fill several
        /// slots.
        /// </summary>
        Queue<string> m_siteHistory = new Queue<string>();
        /// <summary>
        /// For each site URL, the last page URLs chosen from that site; a site's queue is created
        /// on its first Enqueue.
        /// </summary>
        Dictionary<string, Queue<string>> m_contentHistory = new Dictionary<string, Queue<string>>();

        private WebLinkHistory()
        {
        }

        public void Enqueue(string i_siteURL, WebLinkText i_info)
        {
            VallaraDebug.NullAssert(i_info, "Not set i_info!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_siteURL), "Invalid SiteURL i_info!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_info.Url), "Invalid url i_info!");

            m_siteHistory.Enqueue(i_siteURL);
            // The oldest entry drops once a queue passes three: a, b, c followed by d leaves b, c,
            // d.
            if (m_siteHistory.Count > SITE_HISTORY_MAX)
            {
                m_siteHistory.Dequeue();
            }

            if (!m_contentHistory.ContainsKey(i_siteURL))
            {
                m_contentHistory.Add(i_siteURL, new Queue<string>());
            }

            string url = i_info.Url;
            m_contentHistory[i_siteURL].Enqueue(url);
            if (m_contentHistory[i_siteURL].Count > CONTENT_HISTORY_MAX)
            {
                m_contentHistory[i_siteURL].Dequeue();
            }
        }

        public WebsiteInfo FindValidWebsite(WebsiteInfo[] i_websiteList)
        {
            VallaraDebug.NullAssert(i_websiteList, "Not set i_websiteList!");
            VallaraDebug.Assert(i_websiteList.Length > 0, "Not size i_websiteList!");

            List<WebsiteInfo> validList = new List<WebsiteInfo>();
            validList.AddRange(i_websiteList);
            // A site is excluded when its MainURL equals any entry in the site history.
            validList.RemoveAll((WebsiteInfo website) =>
            {
                return IsWebsiteInHistory(website.MainURL);
            });
            
            // Every site was recent, so the full list is restored and the site history emptied for
            // the next rounds.
            if(validList.Count==0){
                validList.AddRange(i_websiteList);
                m_siteHistory.Clear();
            }

            int select = UnityEngine.Random.Range(0, validList.Count);
            return validList[select];
        }

        public WebLinkText FindValidContent(WebLinkText[] i_webLinkList,string i_siteURL)
        {
            VallaraDebug.NullAssert(i_webLinkList, "Not set i_websiteList!");

            // An empty feed gives null rather than an exception, so callers must handle null.
            if (i_webLinkList.Length == 0)
            {
                return null;
            }

            List<WebLinkText> validList = new List<WebLinkText>();
            validList.AddRange(i_webLinkList);
            // This first pass drops links whose text CharacterFontTable.CanUseText rejects and
            // links whose URL does not begin with the site URL.
            validList.RemoveAll((WebLinkText webLink) =>
            {

                string str = webLink.Text;
                if (!Singleton<CharacterFontTable>.Instance.CanUseText(str))
                {
                    VallaraDebug.WarningLog("DisableWard : " + str);
                    return true;
                }

                string link = webLink.Url;
                if (!link.StartsWith(i_siteURL))
                {
                    return true;
                }
                return false;
            });

            if (validList.Count == 0)
            {
                return null;
            }


            // The usable set is saved before history filtering, so it can be restored when every
            // usable link is recent.
            WebLinkText[] usableLinks = validList.ToArray();
            validList.RemoveAll((WebLinkText webLink) =>
            {
                return IsContentInHistory(i_siteURL, webLink.Url);
            });

            if (validList.Count == 0)
            {
                validList.AddRange(usableLinks);
                // This queue always exists here: the list can only become empty if some link
                // matched the history, and that requires the site to have an entry.
                m_contentHistory[i_siteURL].Clear();
            }

            int select = UnityEngine.Random.Range(0, validList.Count);
            return validList[select];
        }

        private bool IsWebsiteInHistory(string i_url)
        {
            foreach (string url in m_siteHistory)
            {
                if (i_url == url)
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsContentInHistory(string i_siteURL, string i_contentURL)
        {
            if(!m_contentHistory.ContainsKey(i_siteURL)){
                return false;
            }
            foreach (string url in m_contentHistory[i_siteURL])
            {
                if (i_contentURL == url)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

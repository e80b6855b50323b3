/*
 * Reads two inputs for web links. GetWebLink turns an RSS XML string into title and link pairs,
 * and LoadAssetFile turns a comma-separated site list asset into WebsiteInfo records. Both return
 * an empty array, not null, when nothing qualifies. WebLinkText and WebsiteInfo are read-only
 * holders set once by their constructors.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;
using Vallara;
using UnityEngine;

namespace GameSystem
{
    static class RSSReader
    {
        /// <summary>
        /// Column order of a site list line: name, main URL, RSS URL, banner.
        /// </summary>
        enum EWebsiteAsset
        {
            SiteName = 0,

            MainURL,

            RSS,

            Banner,
        }

        public static WebLinkText[] GetWebLink(string i_xmlData)
        {
            List<WebLinkText> webLink = new List<WebLinkText>();
            using (XmlReader reader = XmlReader.Create(new StringReader(i_xmlData)))
            {
                // Moves to the first channel element; the loop below then gathers items until that
                // channel's end tag.
                reader.ReadToFollowing("channel");
                while (reader.Read())
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName == "channel"))
                    {
                        break;
                    }
                    if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == "item"))
                    {
                        // The subtree reader is limited to this item, so the title and link
                        // searches cannot run into the next item. The reader only moves forward
                        // and link is searched after title, so an item whose link comes before its
                        // title yields an empty url and is skipped.
                        XmlReader rdr = reader.ReadSubtree();
                        rdr.ReadToFollowing("title");
                        string text = rdr.ReadString();
                        rdr.ReadToFollowing("link");
                        string url = rdr.ReadString();
                            // Items missing either a title or a link are left out.
                            if ((!string.IsNullOrEmpty(text)) && (!string.IsNullOrEmpty(url)))
                        {
                            WebLinkText linkText = new WebLinkText(text, url);
                            webLink.Add(linkText);
                        }
                    }
                }
                // When the channel held no items, reading continues past the channel's end for
                // item elements elsewhere in the document, as in feeds that place items after the
                // channel element.
                if (webLink.Count == 0)
                {
                    while (reader.Read())
                    {
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.LocalName == "item"))
                        {
                            XmlReader rdr = reader.ReadSubtree();
                            rdr.ReadToFollowing("title");
                            string text = rdr.ReadString();
                            rdr.ReadToFollowing("link");
                            string url = rdr.ReadString();
                            if ((!string.IsNullOrEmpty(text)) && (!string.IsNullOrEmpty(url)))
                            {
                                WebLinkText linkText = new WebLinkText(text, url);
                                webLink.Add(linkText);
                            }
                        }
                    }
                }
            }

            return webLink.ToArray();
        }

        public static WebsiteInfo[] LoadAssetFile(TextAsset i_asset)
        {
            VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");

            List<WebsiteInfo> infoList = new List<WebsiteInfo>();

            string str = i_asset.text;

            // One site per '\n'-separated line.
            string[] strArray = str.Split('\n');

            foreach (string item in strArray)
            {
                //アセットを分割
                string[] assetArray = item.Split(',');

                // Lines with fewer than four comma-separated fields, such as a blank line, are
                // skipped; extra fields are ignored.
                if (assetArray.Length < Enum.GetValues(typeof(EWebsiteAsset)).Length)
                {
                    continue;
                }

                //アセットを取得
                string name = assetArray[(int)EWebsiteAsset.SiteName];
                string url = assetArray[(int)EWebsiteAsset.MainURL];
                string rss = assetArray[(int)EWebsiteAsset.RSS];
                string banner = assetArray[(int)EWebsiteAsset.Banner];

                WebsiteInfo info = new WebsiteInfo(name, url, rss, banner);
                infoList.Add(info);
            }

            return infoList.ToArray();
        }
    }
    /// <summary>
    /// Title and URL of one feed item, fixed at construction.
    /// </summary>
    public class WebLinkText
    {
        public string Text { get; private set; }
        public string Url { get; private set; }

        public WebLinkText(string i_text,string i_url){
            Text = i_text;
            Url = i_url;
        }
    }
    /// <summary>
    /// One site list entry, fixed at construction.
    /// </summary>
    class WebsiteInfo
    {
        public string Name { get; private set; }
        public string MainURL { get; private set; }
        public string Rss { get; private set; }
        public string Banner { get; private set; }

        public WebsiteInfo(string i_name, string i_url, string i_rss, string i_banner)
        {
            Name = i_name;
            MainURL = i_url;
            Rss = i_rss;
            Banner = i_banner;
        }
    }
}

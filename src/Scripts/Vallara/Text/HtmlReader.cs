/*
 * Extracts text from HTML by plain substring search rather than by parsing. Each helper finds an
 * exact opening marker, then the next closing marker after it, and returns the text between them.
 * Attributes must match character for character. Nested tags of the same kind are not balanced, so
 * the first closing tag ends a match. Missing input or a missing marker gives null.
 */
using System;
using System.Collections.Generic;

namespace Vallara
{
    static class HtmlReader
    {
        public static string GetDivClass(string i_str, string i_id)
        {
            if (string.IsNullOrEmpty(i_id))
            {
                return null;
            }
            // For example, i_id "title" matches only <div class="title"> exactly, and the first
            // </div> after it ends the text, even if it closes an inner div.
            string header = "<div class=\"" + i_id + "\">";
            return FindTag(i_str, header, "</div>");
        }

        public static string[] GetList(string i_str)
        {
            return FindTagArray(i_str, "<li>", "</li>");
        }

        /// <summary>
        /// First takes the href value up to the first "\"&gt;" after &lt;a href=", then searches
        /// again for the full opening tag with that href and returns the link text up to
        /// &lt;/a&gt;. For example, &lt;a href="x.html"&gt;Top&lt;/a&gt; sets o_link to "x.html"
        /// and returns "Top". When no link is found, o_link stays empty.
        /// </summary>
        public static string GetLink(string i_str,out string o_link)
        {
            o_link = string.Empty;
            string link = FindTag(i_str, "<a href=\"", "\">");
            if (link == null)
            {
                return null;
            }
            o_link = link;
            return FindTag(i_str, "<a href=\"" + link + "\">","</a>");
        }

        private static string FindTag(string i_str, string i_startTag, string i_endTag)
        {
            //入力文字があるか
            if (string.IsNullOrEmpty(i_str) || string.IsNullOrEmpty(i_startTag) || string.IsNullOrEmpty(i_endTag))
            {
                return null;
            }

            //タグの開始位置を検索
            int startPos = i_str.IndexOf(i_startTag);
            if (startPos < 0)
            {
                return null;
            }

            //タグの文字列部分へ移動
            startPos += i_startTag.Length;

            //タグの終端を検索
            int endPos = i_str.IndexOf(i_endTag, startPos);
            if (endPos < 0)
            {
                return null;
            }

            //取得したタグの文字列を返す
            return i_str.Substring(startPos, endPos - startPos);
        }

        private static string[] FindTagArray(string i_str, string i_startTag, string i_endTag)
        {
            //入力文字があるか
            if (string.IsNullOrEmpty(i_str) || string.IsNullOrEmpty(i_startTag) || string.IsNullOrEmpty(i_endTag))
            {
                return null;
            }

            // Empty input gives null, but input with no matches gives an empty array.
            List<string> tagList = new List<string>();

            int index = 0;
            int length = i_str.Length;
            // Scanning resumes after each closing tag, so matches never overlap; an unclosed last
            // tag ends the loop and keeps the earlier matches.
            while (index < length)
            {
                //タグの開始位置を検索
                int startPos = i_str.IndexOf(i_startTag,index);
                if (startPos < 0)
                {
                    break;
                }

                //タグの文字列部分へ移動
                startPos += i_startTag.Length;

                //タグの終端を検索
                int endPos = i_str.IndexOf(i_endTag, startPos);
                if (endPos < 0)
                {
                    break;
                }

                tagList.Add(i_str.Substring(startPos, endPos - startPos));
                // For example, in "<li>a</li><li>b</li>" the first match is "a" (start 4, end 5),
                // index moves to 10, and the next pass yields "b".
                index = endPos + i_endTag.Length;
            }

            //取得したタグの文字列を返す
            return tagList.ToArray();
        }
    }
}

using System.Collections.Generic;
using System;
using UnityEngine;
using Vallara;

namespace GameSystem
{
    class MenuHamTextInformation:DateHamTextInformation
    {
        enum EFormat
        {
            First = 0,

            Conjunction,

            SecondList,
        }

        List<string> m_firstTextList = new List<string>();
        List<string> m_conjunctionTextList = new List<string>();
        List<DataTextInfo> m_secondTextList = new List<DataTextInfo>();

        public override void Load(TextAsset i_asset)
        {
            VallaraDebug.NullAssert(i_asset, "Not set i_asset!");
            VallaraDebug.Assert(!string.IsNullOrEmpty(i_asset.text), "Invalid i_asset!");

            //改行コード異常対応
            string str = i_asset.text;

            // CRLF is folded before a lone CR so that a Windows line ending becomes a single '\n'.
            // In the other order it would become two '\n', and the empty line between them would
            // take the joining-text slot.
            str = str.Replace("\r\n", "\n");
            str = str.Replace("\r", "\n");

            //テキストをパース
            string[] textList = str.Split('\n');
            int index = 0;
            foreach (string item in textList )
            {
                // The first two lines are plain text lists; only lines from index 2 on carry odds.
                if (index == 0)
                {
                    //先頭テキストを各行に分割
                    SetTextList(m_firstTextList, item);
                }
                else if (index == 1)
                {
                    //接続テキストを各行に分割
                    SetTextList(m_conjunctionTextList, item);
                }
                else
                {
                    //データテキストを設定
                    SetDataTextList(m_secondTextList, item);
                }
                ++index;
            }

            //合計オッズを計算
            ComputeSumOdds(m_secondTextList);
        }

        public override string GetText()
        {
            string returnStr = string.Empty;

            // With an int upper bound, Random.Range excludes that bound, so each index runs from 0
            // to Count - 1.
            returnStr += m_firstTextList[UnityEngine.Random.Range(0, m_firstTextList.Count)];
            returnStr += " ";
            returnStr += m_conjunctionTextList[UnityEngine.Random.Range(0, m_conjunctionTextList.Count)];
            returnStr += " ";
            returnStr += GetRandomDateText(m_secondTextList);
            return returnStr;
        }
        /// <summary>
        /// Adds each non-empty '|'-separated item of one line. It keeps only items whose first
        /// value from GameUtility.ConvertStringToUnicode is not below a space, which drops items
        /// that start with a control character.
        /// </summary>
        private void SetTextList(List<string> io_List, string i_str)
        {
            string[] strArray = i_str.Split('|');
            foreach (string item in strArray)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }

                //先頭が制御文字の場合は除外
                if (GameUtility.ConvertStringToUnicode(item)[0] >= ' ')
                {
                    io_List.Add(item);
                }
            }
        }
    }
}

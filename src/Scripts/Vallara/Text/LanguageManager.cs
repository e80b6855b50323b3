/*
 * Holds the current language and looks up localized strings by identifier, and tells a chosen
 * GameObject hierarchy when the language changes. All state lives in one lazily created instance
 * reached through static properties. GetString indexes each entry's per-language array by the
 * enum's integer value. Because that array's length is the number of ELanguage values, those
 * values must run from zero without gaps.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSystem;
using System;

namespace Vallara
{
    class LanguageManager : Singleton<LanguageManager>
    {
        private LanguageManager()
        {
        }

        public static ELanguage CurrentLanguage
        {
            get
            {
                return Singleton<LanguageManager>.Instance.m_currentLanguage;
            }
            set
            {
                // Stores the value before broadcasting, so receivers that read CurrentLanguage see
                // the new one. The broadcast happens even when the value is unchanged, and it
                // calls OnChangeLanguage on the object and its children.
                Singleton<LanguageManager>.Instance.m_currentLanguage = value;
                if (Singleton<LanguageManager>.Instance.m_changeReportObject != null)
                {
                    Singleton<LanguageManager>.Instance.m_changeReportObject.BroadcastMessage("OnChangeLanguage", value);
                }
            }
        }

        public static GameObject ChangeReportObject
        {
            get
            {
                return Singleton<LanguageManager>.Instance.m_changeReportObject;
            }
            set
            {
                Singleton<LanguageManager>.Instance.m_changeReportObject = value;
            }
        }

        
        /// <summary>
        /// ローカライズ文字データ
        /// </summary>
        private class LocalizeText
        {
            /// <summary>
            /// One slot for each ELanguage value; slots start null, so an id with no text for the
            /// current language returns null rather than the placeholder.
            /// </summary>
            private string[] m_texts = new string[Enum.GetValues(typeof(ELanguage)).Length];
            public string[] Texts
            {
                get
                {
                    return m_texts;
                }
            }

        }
        /// <summary>
        /// 文字列を取得
        /// </summary>
        /// <param name="i_id">文字列識別子</param>
        /// <returns>取得した文字列</returns>
        public string GetString(string i_id)
        {
            //指定識別子が存在するか
            if (m_localizeTextList.ContainsKey(i_id))
            {
                //現在の言語に応じて文字列を取得
                int langIndex = (int)CurrentLanguage;

                //取得文字列を返す
                return m_localizeTextList[i_id].Texts[langIndex];
            }

            //無い場合は警告文をだす
            VallaraDebug.WarningLog("Not found String! id=" + i_id);

            // Returned for unknown ids, after a warning that VallaraDebug's log level may hide.
            return "---------------------------";
        }

        /// <summary>
        /// 現在の言語
        /// </summary>
        ELanguage m_currentLanguage;
        /// <summary>
        /// 変更レポート用オブジェクト
        /// </summary>
        GameObject m_changeReportObject;

        Dictionary<string, LocalizeText> m_localizeTextList = new Dictionary<string, LocalizeText>();
    }
}

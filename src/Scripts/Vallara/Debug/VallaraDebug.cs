/*
 * Routes log calls to Unity's console, filtered by a level held in a lazily created single
 * instance, and pauses the editor on asserts and exceptions. Creating that instance, on the first
 * read or write of LogLevel, registers HandleLog as Unity's log callback. Assert throws an
 * exception whose text begins with an "<ASSERTSTOP>" marker. HandleLog pauses through Debug.Break
 * on any logged exception, or on an error that starts with that marker. SystemLog and the assert
 * methods ignore the level and never touch the instance themselves.
 */
using System;
using UnityEngine;

namespace Vallara
{
    class VallaraDebug : Singleton<VallaraDebug>
    {
        /// <summary>
        /// Levels are ordered, and each log method returns early when the level is below its own,
        /// so a higher value lets more through; for example, Warning passes warnings and errors but
        /// not plain logs.
        /// </summary>
        public enum ELogLevel
        {
            None=0,

            Error,

            Warning,

            All
        }

        /// <summary>
        /// Starts at All, so every message is shown until the level is lowered.
        /// </summary>
        ELogLevel m_logLevel = ELogLevel.All;

        /// <summary>
        /// Reached through Singleton's Activator call, which allows non-public constructors, so the
        /// callback is registered once when the single instance is built.
        /// </summary>
        VallaraDebug()
        {
            Application.RegisterLogCallback(HandleLog);
        }

        /// <summary>
        /// ログ出力レベル
        /// </summary>
        public static ELogLevel LogLevel
        {
            get
            {
                return Singleton<VallaraDebug>.Instance.m_logLevel;
            }
            set
            {
                Singleton<VallaraDebug>.Instance.m_logLevel = value;
            }
        }

        /// <summary>
        /// 通常のログ出力
        /// </summary>
        static public void Log(object i_str)
        {
            if (LogLevel < ELogLevel.All)
            {
                return;
            }

            UnityEngine.Debug.Log(i_str);
        }

        /// <summary>
        /// ログの警告出力
        /// </summary>
        static public void WarningLog(object i_str)
        {
            if (LogLevel < ELogLevel.Warning)
            {
                return;
            }

            UnityEngine.Debug.LogWarning(i_str);
        }
        /// <summary>
        /// ログの警告出力
        /// </summary>
        static public void WarningLog(bool i_flag, object i_str)
        {
            // The flag is a condition expected to hold: the warning is written only when i_flag is
            // false.
            if (i_flag)
            {
                return;
            }

            if (LogLevel < ELogLevel.Warning)
            {
                return;
            }

            UnityEngine.Debug.LogWarning(i_str);
        }
        /// <summary>
        /// ログのエラー出力
        /// </summary>
        static public void ErrorLog(object i_str)
        {
            if (LogLevel < ELogLevel.Error)
            {
                return;
            }

            UnityEngine.Debug.LogError(i_str);
        }
        /// <summary>
        /// システムの出力
        /// </summary>
        static public void SystemLog(object i_str)
        {
            UnityEngine.Debug.Log(i_str);
        }


        /// <summary>
        /// アサートチェック
        /// </summary>
        static public void Assert(bool i_flag)
        {
            // Passes an empty message, so the thrown text is just the marker and its separator.
            Assert(i_flag,string.Empty);
        }
        /// <summary>
        /// アサートチェック
        /// </summary>
        static public void Assert(bool i_flag, object i_str)
        {
            if (i_flag)
            {
                return;
            }
            // Pauses the editor first, then throws; the marker at the start of the message is what
            // IsStringAssertStop looks for.
            UnityEngine.Debug.Break();
            throw new Exception("<ASSERTSTOP> : " + i_str);

        }

        /// <summary>
        /// NULLチェック
        /// </summary>
        static public void NullAssert(object i_obj)
        {
            NullAssert(i_obj," null assert!");
        }

        /// <summary>
        /// NULLチェック
        /// </summary>
        static public void NullAssert(object i_obj, object i_str)
        {
            Assert(i_obj != null, i_str);
        }


        /// <summary>
        /// ログ発生時にコール
        /// </summary>
        void HandleLog(string i_logString, string i_stackTrace, LogType i_type)
        {
            //二重コンパイルエラー対策
            if (i_type == LogType.Error)
            {
                // Matches the whole message exactly; any other wording is not caught by this
                // check.
                if (i_logString == "The compiler this script was imported with is not available anymore.")
                {
                    Debug.Break();
                }
            }



            // Messages that don't qualify return here without pausing.
            if (!IsStringAssertStop(i_logString, i_type))
            {
                return;
            }

            Debug.Break();
        }

        /// <summary>
        /// アサートで止めるかどうか
        /// </summary>
        bool IsStringAssertStop(string i_logString, LogType i_type)
        {
            // Any logged exception pauses, whether or not it came from Assert; warnings and plain
            // logs never do.
            if (i_type == LogType.Exception)
            {
                return true;
            }

            if (i_type != LogType.Error)
            {
                return false;
            }

            // An error pauses only when it starts with the same marker Assert uses; for example,
            // ErrorLog("<ASSERTSTOP> x") would also pause.
            if (i_logString.StartsWith("<ASSERTSTOP>"))
            {
                return true;
            }
            return false;
        }

    }
}

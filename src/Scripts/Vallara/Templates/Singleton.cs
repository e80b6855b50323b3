/*
 * Gives each subclass one lazily created instance, built on first access to Instance through
 * reflection, so a private constructor still works.
 */
using System;

namespace Vallara
{
    /// <summary>
    /// シングルトンクラス　(MonoBehaviourの継承を想定しない非同期クラス)
    /// </summary>
    /// <typeparam name="TMyClass">マイクラス</typeparam>
    public class Singleton<TMyClass> where TMyClass : class
    {
        /// <summary>
        /// シングルトン化する型
        /// </summary>
        static TMyClass s_instance = null;

        /// <summary>
        /// 外部生成抑止用コンストラクタ
        /// </summary>
        protected Singleton()
        {
        }
        /// <summary>
        /// サブクラスのデフォルトコンストラクタが自動構築されないように陽にデフォルトコンストラクタを作る。
        /// </summary>
        static Singleton()
        {
        }

        /// <summary>
        /// シングルトンインスタンス
        /// </summary>
        public static TMyClass Instance
        {
            get
            {
                // The static field exists once per closed generic type, so each TMyClass has its
                // own instance; passing true lets private constructors such as VallaraDebug's run.
                if (s_instance == null)
                {
                    s_instance = Activator.CreateInstance(typeof(TMyClass), true) as TMyClass;
                }
                
                return s_instance;
            }
        }
    }
}

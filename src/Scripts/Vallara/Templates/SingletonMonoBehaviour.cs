/*
 * Gives a MonoBehaviour subclass a single instance that is found in the loaded scene rather than
 * created. Instance searches with FindObjectOfType when the cached reference is null, and that
 * includes after Unity has destroyed the cached object. Awake removes any component of the type
 * that is not the one found.
 */
using UnityEngine;


namespace Vallara
{
    /// <summary>
    /// シングルトンクラス　MonoBehaviour継承派生クラスを継承
    /// </summary>
    public class SingletonMonoBehaviour <TMyClass> : MonoBehaviour
        where TMyClass : MonoBehaviour
    {
        /// <summary>
        /// シングルトン化する型
        /// </summary>
        static TMyClass s_instance = null;
        /// <summary>
        /// サブクラスのデフォルトコンストラクタが自動構築されないように陽にデフォルトコンストラクタを作る
        /// </summary>
        static SingletonMonoBehaviour()
        {
        }
        /// <summary>
        /// シングルトンインスタンス取得
        /// </summary>
        public static TMyClass Instance
        {
            get
            {
                // If no active object of the type exists, Instance returns null and the search
                // runs again on the next access.
                if (null == s_instance)
                {
                    // シーン上に存在しているのかを探す
                    s_instance = (TMyClass)FindObjectOfType(typeof(TMyClass));
                }
                return s_instance;
            }

            private set
            {
                s_instance = value;
            }
        }
        /// <summary>
        /// 初期化
        /// </summary>
        protected virtual void Awake()
        {
            // When Awake runs before any search, Instance finds some object of the type, which may
            // be this one. A second copy sees a different instance and destroys only its
            // component, not its GameObject.
            if (this != Instance)
            {
                // このインスタンスが先程探した物と異なった場合自身を破棄
                Destroy(this);
                return;
            }

        }
    }
}

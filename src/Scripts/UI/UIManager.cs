/*
 * Singleton that instantiates UI prefabs from ResourceCache under m_mainPanel. When both a UIBase
 * and a parent object exist, it links the new UI to that parent so its commands flow there.
 */
using Gameplay;
using GameSystem;
using SaveSystem;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// ゲーム内でのUI管理クラス
    /// </summary>
    class UIManager : Vallara.SingletonMonoBehaviour<UIManager>
    {

        /// <summary>
        /// UIの親となるパネル
        /// </summary>
        [SerializeField]
        private UIPanel m_mainPanel;


        protected override void Awake()
        {
            base.Awake();

            Vallara.VallaraDebug.NullAssert(m_mainPanel, "not set m_mainPanel!");
        }

        void Update()
        {
        }


        /// <summary>
        /// 指定したリソースのUIを生成する
        /// </summary>
        /// <param name="i_resourcePath">UIのリソースパス</param>
        /// <param name="i_parentObject">親のゲームオブジェクト(番号指定したものも含む)</param>
        public UIBase CreateUI(string i_resourcePath, GameObject i_parentObject)
        {
            // UIを生成
            GameObject obj = CreateUIImpl(i_resourcePath);

            // スクリプト情報を返す
            UIBase script = obj.GetComponent<UIBase>();
            // A prefab without a UIBase yields null. With no parent object, Initialize is skipped,
            // so the UI's m_parentObject stays null and its SendCommand, SendParameter and
            // CallParentFunc send nothing.
            if (script != null && i_parentObject != null)
            {
                // 親オブジェクトを指定する
                script.Initialize(i_parentObject);
            }

            return script;
        }

        /// <summary>
        /// ゲームオブジェクトを生成
        /// </summary>
        GameObject CreateUIImpl(string i_resourcePath)
        {
            Vallara.VallaraDebug.Assert(string.IsNullOrEmpty(i_resourcePath) == false, "Not set i_resourcePath!");

            // ゲームオブジェクトを生成
            GameObject obj = Vallara.Singleton<ResourceCache>.Instance.LoadGameObject(i_resourcePath);
            // Every UI created here sits under the main panel's object whatever i_parentObject is.
            // i_parentObject only decides where messages go.
            GameUtility.AttachParentGameObject(ref obj, m_mainPanel.gameObject);

            return obj;
        }
    };
}

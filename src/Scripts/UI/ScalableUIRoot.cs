/*
 * Keeps a UIRoot's manual height sized so that a design area of m_manualWidth by m_manualHeight
 * fits the screen. Each frame, Update compares the screen's shape with the design shape and raises
 * manualHeight when the screen is relatively taller. It also keeps minimumHeight and maximumHeight
 * out of the way. The ratio property reports screen pixels per UI unit, based on the height in
 * use.
 */
using UnityEngine;

namespace UI
{

    /// <summary>
    /// 拡大可能なUI
    /// </summary>
    class ScalableUIRoot : MonoBehaviour
    {
        /// <summary>
        /// 比較用UIルート
        /// </summary>
        private UIRoot m_uiRoot;

        /// <summary>
        /// 手動で設定する幅
        /// </summary>
        [SerializeField]
        private int m_manualWidth = 480;

        /// <summary>
        /// 手動で設定する高さ
        /// </summary>
        [SerializeField]
        private int m_manualHeight = 720;


        /// <summary>
        /// 拡大率
        /// </summary>
        public float ratio
        {
            get
            {
                if (m_uiRoot == null) return 1F;
                // For example, a 1440-pixel-tall screen with manualHeight 720 gives 2.
                return (float)Screen.height / (float)m_uiRoot.manualHeight;
            }
        }


        /// <summary>
        /// 初期化前処理
        /// </summary>
        void Awake()
        {
            m_uiRoot = GetComponent<UIRoot>();

            Vallara.VallaraDebug.NullAssert(m_uiRoot, "Not found UIRoot!");
        }

        ///---------------------------------------------------------
        /// <summary>
        /// 更新前処理
        /// </summary>
        void Update()
        {
            if (m_uiRoot && m_manualWidth > 0 && m_manualHeight > 0)
            {
                int desiredHeight = m_manualHeight;
                // 理想の比率
                float targetAspect = (float)(Screen.height * m_manualWidth) / (float)(Screen.width * m_manualHeight);

                // A targetAspect above 1 means the screen is taller for its width than the design.
                // A 480 by 1440 screen gives 1440*480 / (480*720) = 2, so the height becomes 1440
                // and the 480 design width still fits. Screens as wide as the design or wider keep
                // 720.
                if (targetAspect > 1f)
                {
                    // 理想の比率倍UIを大きくする
                    desiredHeight = (int)(desiredHeight * targetAspect);
                }

                // The height is written only when it differs, so a screen that does not change
                // causes no repeated assignment.
                if (m_uiRoot.manualHeight != desiredHeight)
                {
                    m_uiRoot.manualHeight = desiredHeight;
                }

                if (m_uiRoot.minimumHeight > 1)
                {
                    m_uiRoot.minimumHeight = 1;
                }

                if (m_uiRoot.maximumHeight < int.MaxValue)
                {
                    m_uiRoot.maximumHeight = int.MaxValue;
                }
            }
        }
    }
}

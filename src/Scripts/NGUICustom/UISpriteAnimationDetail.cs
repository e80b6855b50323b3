/*
 * Plays a frame-by-frame animation on the attached UISprite by swapping its spriteName, using a
 * list of entries that each hold a sprite name and a display time. Update adds up frame time and
 * steps at most one frame per call. At the end it either wraps to the first frame when looping, or
 * stops and raises OnFinishAnimation; OnNextFrame fires on each ordinary step. SetList and Reset
 * restart from the first frame, and Stop only halts stepping.
 */
using UnityEngine;
using System.Collections.Generic;

namespace NGUICustom
{
// -------------------------------------------------------------------------
/// <summary>
/// アタッチされているUISpriteのanimeから再生する.
/// 遅延するかも
/// </summary>
// -------------------------------------------------------------------------
    [RequireComponent(typeof(UISprite))]
    internal class UISpriteAnimationDetail : MonoBehaviour
    {
        // 公開メンバ関数
        // =============================================
        /// <summary>
        /// ループ
        /// </summary>
        public bool Loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        /// <summary>
        /// アニメーションの時間を取得する.
        /// </summary>
        public float AnimeTime
        {
            // Time of the current frame, or 0 when the index is past the end of the list, as with
            // an empty list.
            get { return (m_animeList.Count > m_index) ? m_animeList[m_index].Time : 0.0f; }
        }

        public int AnimeIndex
        {
            get { return m_index; }
        }

        /// <summary>
        /// アニメーションのサイズを取得する
        /// </summary>
        public int AnimeSize
        {
            get { return m_animeList.Count; }
        }

        /// <summary>
        /// 一枚目の画像を設定する 
        /// </summary>
        private void Awake()
        {
            // 一枚目の画像を設定する
            m_sprite = GetComponent<UISprite>();
            Vallara.VallaraDebug.NullAssert(m_sprite, "Not set m_sprite!");
            // Shows the first frame at load unless the component starts inactive.
            if (m_active == true)
            {
                Reset();
            }
        }

        /// <summary>
        /// 更新する.
        /// </summary>
        private void Update()
        {
            // ループのみの場合変化しない処理は省く
            if (m_active == true && 1 < m_animeList.Count && Application.isPlaying == true && 0.0f < AnimeTime)
            {
                // Reached only while active, with more than one frame, in play mode and with a
                // positive frame time.
                m_deltaTime += Time.deltaTime;

                if (AnimeTime < m_deltaTime)
                {
                    // The overshoot carries over: a 0.1 s frame with 0.13 s accumulated moves on
                    // with 0.03 s already counted toward the next frame.
                    m_deltaTime = (0.0f < AnimeTime) ? m_deltaTime - AnimeTime : 0.0f;
                    
                    // 次のフレームへ
                    if (++m_index >= m_animeList.Count)
                    {
                        m_index = 0;
                        // Past the last frame the index returns to 0. Without Loop the animation
                        // deactivates, keeps showing the last sprite and reports completion
                        // instead of drawing frame 0.
                        m_active = Loop;
                    }

                    if(m_active == true)
                    {
                        m_sprite.spriteName = m_animeList[m_index].Sprite;
                        if (m_useMakePixelPerfect == true)
                        {
                            m_sprite.MakePixelPerfect();
                        }
                        OnNextFrame();
                    }
                    else
                    {
                        OnFinishAnimation();
                    }
                }
            }
        }

        /// <summary>
        /// リセットをかけなおす
        /// </summary>
        public void Reset()
        {
            m_active = true;
            // Elapsed time is not cleared, so leftover time counts toward the first frame.
            m_index = 0;
            if (m_animeList.Count > 0)
            {
                m_sprite.spriteName = m_animeList[m_index].Sprite;
                if (m_useMakePixelPerfect == true)
                {
                    m_sprite.MakePixelPerfect();
                }
            }
        }

        /// <summary>
        /// アニメーションデータを設定する
        /// </summary>
        public void SetList(List<SpriteAnimationInformation> i_list, bool i_loop)
        {
            // 値のセット
            m_animeList = i_list;
            // The list is stored by reference, so later changes to the caller's list change the
            // animation.
            Loop = i_loop;
            Reset();
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Index and elapsed time are kept; Update will not step again until Reset or SetList
            // reactivates it.
            m_active = false;
        }

        // プライベートメンバ変数
        // =============================================
        [SerializeField]
        private List<SpriteAnimationInformation> m_animeList = new List<SpriteAnimationInformation>();

        [SerializeField]
        private bool m_loop = true;
        [SerializeField]
        private bool m_useMakePixelPerfect = true;

        private UISprite m_sprite = null;
        private float m_deltaTime = 0.0f;
        private int m_index = 0;
        private bool m_active = true;

        public event System.Action OnNextFrame = () => { };
        public event System.Action OnFinishAnimation = () => { };

    }
}

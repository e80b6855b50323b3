/*
 * A per-frame countdown. The owner calls Update every frame, which adds Time.deltaTime to the
 * elapsed time and raises OnOver on the frame the elapsed time reaches the duration. Set and Reset
 * restart the count; after SetRandomMode, each Reset draws a new duration. While Active is false,
 * the timer neither counts nor reports itself as over.
 */
using System;
using UnityEngine;

namespace Vallara
{
    /// <summary>
    /// 経過時間を計るタイマー (Update毎に Time.deltaTime を加算する)
    /// </summary>
    [Serializable]
    class Timer
    {
        /// <summary>
        /// 計測する時間 (インスペクタからも設定)
        /// </summary>
        [SerializeField]
        float m_timeDuration;

        float m_timeElapsed;

        bool m_active = true;

        bool m_randomMode;
        float m_randomMin;
        float m_randomMax;

        /// <summary>
        /// The duration stays at its serialized value, or 0; at 0, IsOver is already true, so
        /// Update returns at once and OnOver never fires.
        /// </summary>
        public Timer()
        {
        }

        public Timer(float i_duration)
        {
            Set(i_duration);
        }

        /// <summary>
        /// 時間切れになった時に呼ばれる
        /// </summary>
        public event Action OnOver = () => { };

        /// <summary>
        /// 更新するかどうか
        /// </summary>
        public bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        public float TimeDuration
        {
            get { return m_timeDuration; }
            set { m_timeDuration = value; }
        }

        public float TimeElapsed
        {
            get { return m_timeElapsed; }
        }

        public float TimeLeft
        {
            get { return Mathf.Max(0f, m_timeDuration - m_timeElapsed); }
            // Moves the elapsed time instead: with a duration of 10, TimeLeft = 3 sets elapsed to
            // 7; a value above the duration makes elapsed negative.
            set { m_timeElapsed = m_timeDuration - value; }
        }

        /// <summary>
        /// 経過の割合 (0～1)
        /// </summary>
        public float TimePercent
        {
            // A zero or negative duration counts as finished, so this gives 1 without dividing.
            get { return (m_timeDuration > 0f) ? Mathf.Clamp01(m_timeElapsed / m_timeDuration) : 1f; }
        }

        /// <summary>
        /// 時間を設定して計測をやり直す
        /// </summary>
        public void Set(float i_duration)
        {
            m_randomMode = false;
            m_timeDuration = i_duration;
            m_timeElapsed = 0f;
        }

        /// <summary>
        /// リセット毎に min～max の間で時間を決めなおす
        /// </summary>
        public void SetRandomMode(float i_min, float i_max)
        {
            m_randomMode = true;
            m_randomMin = i_min;
            m_randomMax = i_max;
            Reset();
        }

        /// <summary>
        /// 計測をやり直す
        /// </summary>
        public void Reset()
        {
            if (m_randomMode)
            {
                // The float overload of Random.Range can return either bound.
                m_timeDuration = UnityEngine.Random.Range(m_randomMin, m_randomMax);
            }
            m_timeElapsed = 0f;
        }

        public void Update()
        {
            // Once over, the timer stops adding time, so OnOver fires only once until Set or Reset
            // clears the elapsed time.
            if (!m_active || IsOver())
            {
                return;
            }

            m_timeElapsed += Time.deltaTime;
            if (IsOver())
            {
                OnOver();
            }
        }

        /// <summary>
        /// 止めているタイマーは時間切れにならない
        /// </summary>
        public bool IsOver()
        {
            // Pausing keeps the elapsed time; making the timer active again brings back the over
            // state it had.
            return m_active && m_timeElapsed >= m_timeDuration;
        }
    }
}

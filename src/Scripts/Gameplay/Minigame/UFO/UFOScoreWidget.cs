/*
 * Keeps a current and a maximum count, shows each on its own label, and keeps the progress slider
 * at current divided by max, clamped to the range 0 to 1.
 */
using UnityEngine;
using System.Linq;
using Vallara;

namespace Gameplay.Minigame.UFO
{
	class UFOScoreWidget : MonoBehaviour
	{
		[SerializeField]
		UISlider m_progressSlider;	// 進捗
		[SerializeField]
		UILabel m_maxLabel;			// Max確認
		[SerializeField]
		UILabel m_currentLabel;  	// 現在値確認


		int m_currentCount;	// 現在数
		int m_maxCount = 10;	// 最大数


		//------------------- プロパティ -------------------

		public int MaxCount
		{
			get { return m_maxCount; }
			set
			{
				// Negative goals are stored as 0.
				value = Mathf.Max(0, value);

				m_maxCount = value;
				
				VallaraDebug.NullAssert(m_maxLabel, "Not set m_maxLabel!");
				m_maxLabel.text = value.ToString();

				// A max of 0 shows a full bar. Current 5 with max 10 gives 0.5, and current 15
				// with max 10 is clamped to 1.
				ScorePercent = (value > 0) ? ((float)CurrentCount / (float)value) : 1.0f;
			}
		}


		public int CurrentCount
		{
			get { return m_currentCount; }
			set
			{
				// A count pushed below 0 by penalties is stored and shown as 0.
				value = Mathf.Max(0, value);

				m_currentCount = value;

				
				VallaraDebug.NullAssert(m_currentLabel, "Not set m_currentLabel!");
				m_currentLabel.text = value.ToString();

				ScorePercent = (MaxCount > 0) ? ((float)value / (float)MaxCount) : 1.0f;
			}
		}


		public float ScorePercent
		{
			get
			{
				VallaraDebug.NullAssert(m_progressSlider, "Not set m_progressSlider!");
				return m_progressSlider.value;
			}
			private set
			{
				m_progressSlider.value = Mathf.Clamp01(value);
			}
		}


		// カウンタ初期化
		void Awake()
		{
			VallaraDebug.NullAssert(m_progressSlider, "Not set m_progressSlider!");
			VallaraDebug.NullAssert(m_maxLabel, "Not set m_maxLabel!");
			VallaraDebug.NullAssert(m_currentLabel, "Not set m_currentLabel!");
			
			// Reassigning the fields through their setters pushes the initial values to the labels
			// and the slider.
			MaxCount     = m_maxCount;
			CurrentCount = m_currentCount;
		}
	}

}//namespace

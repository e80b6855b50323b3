/*
 * Shows the UFO minigame's level, level color, remaining time and score. Each property writes
 * straight through to a label or to the score widget, so the manager never handles the labels
 * itself, and the Level and Time getters parse back whatever text was last displayed.
 */
using UnityEngine;
using Vallara;
using GameSystem.Minigame;

namespace Gameplay.Minigame.UFO
{
public class UFOMinigameUI : MinigameUIBase
{
	[SerializeField, HeaderAttribute("UI")]
	UILabel m_levelLabel;	// レベル表示用
	[SerializeField]
	UILabel m_timeLabel;	// 時間表示用
	[SerializeField]
	UFOScoreWidget m_score;	// スコア用


	public int Level
	{
		get
		{
			VallaraDebug.NullAssert(m_levelLabel, "Not set m_levelLabel!");
			// int.Parse throws if the label does not hold a whole number, so this is safe to read
			// only after Level has been set.
			return int.Parse(m_levelLabel.text);
		}
		set
		{
			VallaraDebug.NullAssert(m_levelLabel, "Not set m_levelLabel!");
			m_levelLabel.text = value.ToString();
		}
	}

	public Color LevelColor
	{
		get
		{
			VallaraDebug.NullAssert(m_levelLabel, "Not set m_levelLabel!");
			return m_levelLabel.color;
		}
		
		set
		{
			VallaraDebug.NullAssert(m_levelLabel, "Not set m_levelLabel!");
			m_levelLabel.color = value;
		}
	}
	
	
	public float Time
	{
		get
		{
			VallaraDebug.NullAssert(m_timeLabel, "Not set m_timeLabel!");
			return float.Parse(m_timeLabel.text);
		}
		set
		{
			VallaraDebug.NullAssert(m_timeLabel, "Not set m_timeLabel!");
			// The manager passes whole seconds, so the label shows an integer.
			m_timeLabel.text = value.ToString();
		}
	}
	
	
	public int CurrentScore
	{
		get
		{
			VallaraDebug.NullAssert(m_score, "Not set m_score!");
			return m_score.CurrentCount;
		}
		set
		{
			VallaraDebug.NullAssert(m_score, "Not set m_score!");
			// The score widget clamps negative values to 0 and updates its slider.
			m_score.CurrentCount = value;
		}
	}
	
	public int GoalScore
	{
		get
		{
			VallaraDebug.NullAssert(m_score, "Not set m_score!");
			return m_score.MaxCount;
		}
		set
		{
			VallaraDebug.NullAssert(m_score, "Not set m_score!");
			m_score.MaxCount = value;
		}
	}



	protected override void Awake()
	{
		base.Awake();
		
		// UI取得
		VallaraDebug.NullAssert(m_levelLabel, "Not found m_levelLabel");
		VallaraDebug.NullAssert(m_timeLabel, "Not found m_timeLabel");
		// Checks the inspector wiring early, before any property is used.
		VallaraDebug.NullAssert(m_score, "Not found m_score");
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}

}//namespace

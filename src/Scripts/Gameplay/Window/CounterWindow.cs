/*
 * A message window that counts from a start value to an end value over m_countTime seconds, then
 * hides itself. CreateCountWindow sets the range and the timer and shows the start value. Each
 * UpdateWindowState shows the value in proportion to the timer's progress. A touch sets the time
 * left to zero, so the next update reaches the end value.
 */
using System;
using UnityEngine;
using Vallara;
using UI;

namespace Gameplay.Window
{
	/// <summary>
	/// ハムスターの数を開始値から終了値まで数えて閉じるウィンドウ
	/// </summary>
	class CounterWindow : MessageWindow
	{
		private const string SUFFIX_NUMBER_TEXT = " ひき";

		[SerializeField]
		[Header("Counter")]
		private float m_countTime = 1.5f;

		private ulong m_beforeCount;
		private ulong m_afterCount;

		private Timer m_countTimer = new Timer();

		/// <summary>
		/// カウントウィンドウ生成
		/// </summary>
		public static void CreateCountWindow(EMessageWindowType i_type, GameObject i_parent, ulong i_before, ulong i_after, Action<MessageWindow> i_finishCallback)
		{
			CounterWindow window = MessageWindow.CreateWindow<CounterWindow>(i_type, i_parent);
			window.m_beforeCount = i_before;
			window.m_afterCount = i_after;
			window.m_countTimer.Set(window.m_countTime);
			window.ApplyCount(i_before);
			window.OnClosedCallback += i_finishCallback;
		}

		/// <summary>
		/// タッチしたら最後まで数える
		/// </summary>
		public override void OnTouch()
		{
			m_countTimer.TimeLeft = 0f;
		}

		/// <summary>
		/// 表示中はカウントを進め、数え終わったら閉じる
		/// </summary>
		protected override void UpdateWindowState()
		{
			m_countTimer.Update();

			// The difference is taken as a double so a falling count works: from 1,000 to 400 it
			// is -600, where ulong subtraction would wrap to a huge value.
			double count = m_beforeCount + ((double)m_afterCount - m_beforeCount) * m_countTimer.TimePercent;
			ApplyCount((ulong)Math.Round(count));

			if (m_countTimer.IsOver())
			{
				Hide();
			}
		}

		private void ApplyCount(ulong i_count)
		{
			// "#,0" adds group separators, so 12345 shows as "12,345 ひき" under a culture that uses
			// commas.
			Message = i_count.ToString("#,0") + SUFFIX_NUMBER_TEXT;
		}
	}
}

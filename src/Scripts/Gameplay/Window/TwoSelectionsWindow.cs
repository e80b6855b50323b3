/*
 * Yes/no window. CreateWindow opens it under the given parent and chains the caller's callback
 * onto the window's close event. The Yes and No handlers store the choice and hide the window, and
 * a touch on the window counts as No. When closing completes, the callback receives the window and
 * the stored choice.
 */
using System;
using UnityEngine;
using Vallara;
using UI;

namespace Gameplay.Window
{
	/// <summary>
	/// はい、いいえが選択ウィンドウ
	/// </summary>
	class TwoSelectionsWindow : MessageWindow
	{
		/// <summary>
		/// 選択リザルト
		/// </summary>
		public enum ESelect
		{
			/// <summary>はい</summary>
			Yes,
			/// <summary>いいえ</summary>
			No
		}

		/// <summary>
		/// Holds the default Yes, the first enum member, until a handler sets the choice.
		/// </summary>
		private ESelect m_select;


		private event Action<MessageWindow, ESelect> m_onCloseWindow = (MessageWindow window, ESelect select) => { };


		public static void CreateWindow(EMessageWindowType i_type, GameObject i_parent, Action<MessageWindow, ESelect> i_finishCallback)
		{
			// ウィンドウを生成
			TwoSelectionsWindow window = MessageWindow.CreateWindow<TwoSelectionsWindow>(i_type, i_parent);

			// 終了時に呼ばれるイベントを登録
			window.OnClosedCallback += window.OnCloseWindow;

			// 使用者サイドが選択ウィンドウ終了時に呼ばれるイベントを登録
			window.m_onCloseWindow += i_finishCallback;
		}

		/// <summary>
		/// ウィンドウをタッチした
		/// </summary>
		public override void OnTouch()
		{
			OnSelecNo();
		}

		/// <summary>
		/// はいを選択した
		/// </summary>
		public void OnSelectYes()
		{
			m_select = ESelect.Yes;
			Hide();
		}

		/// <summary>
		/// いいえを選択した
		/// </summary>
		public void OnSelecNo()
		{
			m_select = ESelect.No;
			Hide();
		}

		/// <summary>
		/// ウィンドウを閉じる時のイベント
		/// </summary>
		/// <param name="i_window">対象ウィンドウ</param>
		private void OnCloseWindow(MessageWindow i_window)
		{
			// The choice is read only when closing has finished, so the last handler that ran
			// before Hide decides the result.
			m_onCloseWindow.Invoke(i_window, m_select );
		}
	}
}

/*
 * Record prompt window that tells its caller which button was pressed. CreateRecordWindow pushes a
 * new front panel on the main UI and opens the window there. Each button stores its choice and
 * hides the window. When closing completes, OnFinish passes the choice to the caller and pops the
 * panel that was pushed at creation.
 */
using System;
using UnityEngine;
using Vallara;
using UI;

namespace Gameplay.Window
{
	/// <summary>
	/// 録画ウィンドウ
	/// </summary>
	public class RecordMessageWindow : MessageWindow
	{
		/// <summary>選択状態</summary>
		public enum ESelect
		{
			None,			// 閉じた
			Start,			// ゲーム開始
			Upload,			// 動画アップロード
			Cancel			// ゲームキャンセル
		}

		/// <summary>
		/// Holds the default None, the value the caller receives if the window closes before any
		/// button handler sets it.
		/// </summary>
		private ESelect m_selected;


		private event Action<ESelect> m_onFinish = (ESelect selected) => { };


		/// <summary>
		/// 生成直後の初期化処理
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// ウィンドウ終了時に呼ばれるイベントを登録
			OnClosedCallback += OnFinish;
		}
		
		/// <summary>
		/// 録画ウィンドウ生成
		/// </summary>
		public static void CreateRecordWindow(EMessageWindowType i_type, Action<ESelect> i_finishCallback)
		{
			//  表示中のUIの最前列にする
			UIFieldManager uiField = UIFieldManager.GetMainUI();
			// The pushed panel is popped again in OnFinish once the window has closed.
			uiField.PushPanel();
			
			// ウィンドウ生成
			RecordMessageWindow record = MessageWindow.CreateWindow<RecordMessageWindow>(i_type, uiField.FrontPanel.gameObject);
			
			// 生成したウィンドウにイベント登録
			record.m_onFinish += i_finishCallback;
		}

		public void OnClose()
		{
			m_selected = ESelect.None;
			Hide();
		}


		public void OnStart()
		{
			m_selected = ESelect.Start;
			Hide();
		}

		public void OnUpload()
		{
			m_selected = ESelect.Upload;
			Hide();
		}

		public void OnCancel()
		{
			m_selected = ESelect.Cancel;
			Hide();
		}
		
		/// <summary>
		/// ウィンドウ終了時に呼ばれるイベント
		/// </summary>
		private void OnFinish(MessageWindow i_window)
		{
			// The caller's callback runs before the panel is popped.
			m_onFinish.Invoke(m_selected);
			UIFieldManager.GetMainUI().PopPanel();
		}
	}
}

/*
 * Runs the main field menu. It shows RecordUI once the tutorial is complete and hides it when
 * destroyed. Each frame it polls the saved hamster count and passes it to the count text box only
 * when it has changed. When the game resumes with WipeoutFlag set, it hides objects, locks touch
 * and opens a bomb confirmation window. The close handler either switches to the Vanish menu or
 * shows the objects again, and in both cases unlocks touch. The other buttons only send state or
 * menu commands.
 */
using UnityEngine;
using Character;
using Gameplay;

//------------------------------------------
// フィールドメニュー
//------------------------------------------
namespace UI
{
	internal class FieldMainMenu : FieldMenuBase
	{
		[SerializeField]
		private	HamCountTextBox	m_hamCountTextBox;
		
		/// <summary>
		/// Last count passed to the text box; comparing against it avoids writing the label every
		/// frame.
		/// </summary>
		private ulong m_prevHamsterCount;

		private const string BOMB_MESSAGE = "自爆ボタンを押すと\n全ハムスターが\n吹き飛びます。\nそれでもよろしいですか？";

		private enum ECountLabel
		{
			Count,
			Text,
		}

		// -------------------------------------------------------------------
		// 初期化
		protected override void Awake()
		{
			// The base Awake hides the Noah button when offers are off, before this menu's own
			// setup.
			base.Awake();

			// チュートリアルが完了していたら、戦績ボタンを表示する
			if( Vallara.Singleton< SaveSystem.SaveVariable >.Instance.TutorialStep == Tutorial.ETutorialStep.Complete )
			{
				Vallara.SingletonMonoBehaviour< RecordUI >.Instance.Show();
			}

			// ハム取得数のテキストボックス
			if(m_hamCountTextBox == null)
				m_hamCountTextBox = GetComponentInChildren<HamCountTextBox>();

			// The text box may come from the inspector or the child search above; if neither finds
			// one, the count updates are skipped.
			if(m_hamCountTextBox != null)
				m_hamCountTextBox.ResetSwitchTimer();
			

			// Snapshots the child UIButtons now; buttons created later are not in the base class's
			// list.
			CollectUIButton();

			// ハム取得数
			m_prevHamsterCount = Vallara.Singleton< SaveSystem.SaveVariable >.Instance.HamsterCount;
			UpdateCountLabel( m_prevHamsterCount );

			// 再開時のみの処理
			if( GameSystem.GameVariable.WipeoutFlag )
			{
				// Cleared right away, so the confirmation appears once for each time the flag is
				// set.
				GameSystem.GameVariable.WipeoutFlag = false;

				// オブジェクトを押せないようにする
				HideObject();

				// 一時的に未選択状態にして、長押しを防ぐ
				FieldManager.Instance.LockTouch();

				// 爆破確認メッセージ表示
				MessageWindow window = MessageWindow.CreateWindow( EMessageWindowType.Bomb, gameObject );
				window.Message = BOMB_MESSAGE;
				window.Show();
				// On close, Yes with at least one spawned hamster switches to the Vanish menu and
				// leaves objects hidden; any other outcome calls ShowObject. Both paths call
				// UnlockTouch, pairing with LockTouch above.
				window.OnClosedCallback += OnClosedBombWindow;
			}
		}

		// -------------------------------------------------------------------
		// フレーム更新
		protected override void Update()
		{
			base.Update();

			// ハムスター数の変更があれば更新する
			ulong count = Vallara.Singleton< SaveSystem.SaveVariable >.Instance.HamsterCount;
			// Polls every frame; a count changed anywhere reaches the label on the next Update.
			if( m_prevHamsterCount != count )
			{
				m_prevHamsterCount = count;
				UpdateCountLabel( count );
			}
		}

		// -------------------------------------------------------------------
		// 破棄
		protected override void OnDestroy()
		{
			// RecordUI is hidden here even if Awake did not show it because the tutorial was
			// incomplete.
			base.OnDestroy();

			// 戦績ウィンドウ破棄
			Vallara.SingletonMonoBehaviour< RecordUI >.Instance.Hide();
		}


		// -----------------------------------------
		// カウントを更新する
		private void UpdateCountLabel( ulong i_count )
		{
			if( m_hamCountTextBox != null )
				m_hamCountTextBox.Count = i_count;
		}

		//-------------------------------------------------------------------
		// ボタン

		// Androidの戻るボタン
		public override void OnReturn()
		{
			// Called by the base class's OnAndroidReturn, so the back button leads to the Title
			// state.
			SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Title.ToString() );
		}


		// -------------------------------------
		// ノルマボタン押下
		public void OnShowNorm()
		{
			// ノルマ画面
			SendCommand( GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Norm.ToString() );
		}

		// -------------------------------------
		// 穴ボタン押下
		public virtual void OnShowAna()
		{
			// 穴ボタンメニュー切り替え
			SendCommand( GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.SelectAna.ToString() );
		}

		// -------------------------------------
		// 農場へ移動ボタン押下
		public virtual void OnMoveFarm()
		{
			// 農場へ
			SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Farm.ToString() );
		}

		// -------------------------------------
		// ヘルプボタン押下
		public void OnShowHelp()
		{
			// ヘルプボタン
			SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Help.ToString() );
		}

		// -------------------------------------
		// 爆破確認ウィンドウクローズ
		private void OnClosedBombWindow( MessageWindow i_window )
		{
			// 「はい」だったらハム自爆
			if( i_window.Answer == MessageWindow.EAnswer.Yes &&
				GameSystem.GameVariable.SpawnHamsterAIs.Count > 0 )
			{
				// ハム削除状態へ
				SendCommand( GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Vanish.ToString() );
			}
			else
			{
				// オブジェクトを表示
				ShowObject();
			}

			// ロック解除
			FieldManager.Instance.UnlockTouch();
		}
	}
}

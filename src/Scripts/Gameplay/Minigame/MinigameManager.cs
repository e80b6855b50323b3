/*
 * Loads the minigame for the current type, parents it into the field that suits that type, and
 * routes its finish event back to this manager. When the minigame finishes, the manager tears the
 * object down and switches the game state to minigame settings. Awake runs CreateManager with the
 * type from MinigameStorage, or in test mode with the inspector test type, which it also writes
 * into the storage first. In test mode this component also pumps GameInput every frame, and a
 * finish only resets a Space scene instead of leaving the state. m_minigameScene carries the
 * loaded scene component from creation to finish.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;
using UI;
using GameSystem;
using GameSystem.Minigame;
using SaveSystem;
using Social;
using Sound;

namespace Gameplay.Minigame
{
	/// <summary>
	/// ミニゲームマネージャー
	/// </summary>
	class MinigameManager : UIBase
	{
		/// <summary>
		/// ミニゲームシーンの情報
		/// </summary>
		[System.Serializable]
		class MinigameSceneInfo
		{
			/// <summary>ミニゲーム種別</summary>
			[SerializeField]
			private EMinigameType m_type;

			/// <summary>リソースパス</summary>
			[SerializeField]
			private string m_resourcePath = string.Empty;


			/// <summary>ミニゲーム種別</summary>
			public EMinigameType Type
			{
				get { return m_type; }
			}

			/// <summary>リソースパス</summary>
			public string ResourcePath
			{
				get { return m_resourcePath; }
			}
		}

		/// <summary>
		/// When set, Awake uses m_testType instead of the stored type, Update drives GameInput
		/// itself, and finishing does not switch game state.
		/// </summary>
		[SerializeField]
		[HeaderAttribute("Test")]
		private bool m_testMode = false;

		[SerializeField]
		private EMinigameType m_testType;

		/// <summary>
		/// Scene component of the loaded object, set at the end of CreateManager; OnFinishMinigame
		/// destroys its object for UFO, and test mode resets it for Space.
		/// </summary>
		private MinigameSceneBase m_minigameScene = null;

		
		/// <summary>
		/// Inspector table from minigame type to resource path; CreateManager takes the first entry
		/// whose type matches, so a later entry with the same type is never used.
		/// </summary>
		[SerializeField]
		[HeaderAttribute("Parameter")]
		private List<MinigameSceneInfo> m_sceneList = new List<MinigameSceneInfo>();

		/// <summary>
		///	生成直後の初期化処理
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			if (m_testMode)
			{
				// テスト時は管理を切り替え
				Singleton<MinigameStorage>.Instance.CurrentMinigameType = m_testType;
				CreateManager(m_testType);
				// Return so the stored-type path below does not load a second minigame object.
				return;
			}

			// ミニゲーム管理生成
			CreateManager(Singleton<MinigameStorage>.Instance.CurrentMinigameType);
		}

		/// <summary>
		/// 生成後の初期化処理
		/// </summary>
		private void Start()
		{
		}

		/// <summary>
		/// 更新処理
		/// </summary>
		protected override void Update()
		{
			base.Update();

			if (m_testMode)
			{
				// テスト時はここでインプットを呼ぶ
				GameInput.Update();
			}
		}

		/// <summary>
		/// ミニゲーム終了
		/// </summary>
		public void OnFinishMinigame()
		{
			if (m_testMode)
			{
				// テストモードの動作
				OnFinishMinigame_TestMode(m_testType);
				return;
			}

			// ミニゲームシーン破壊（リソースから展開したもの）
			EMinigameType type = Singleton<MinigameStorage>.Instance.CurrentMinigameType;
			// Teardown mirrors AttachManager: a UFO object sits under the main UI field and is
			// destroyed directly, while a Space object lives in its own 2D field, which is cleared
			// as a whole.
			switch (type)
			{
			case EMinigameType.UFO:
				// リソースから展開したオブジェクトを破棄
				if (m_minigameScene != null)
				{
					Destroy(m_minigameScene.gameObject);
				}
				break;
			case EMinigameType.Space:
				// 2D空間管理を削除
				Game2DFieldManager.ClearField(Game2DFieldManager.MINIGAME_FIELD_NAME);
				break;
			default:
				VallaraDebug.Assert(false, "Invalid minigame! type=" + type);
				break;
			}

			// ミニゲームへの設定
			SendCommand(EStateCommand.SwitchState, EGameState.SettingMinigame.ToString());
		}

		/// <summary>
		/// ミニゲーム管理生成
		/// </summary>
		/// <param name="i_type">種別</param>
		private void CreateManager(EMinigameType i_type)
		{
			// 情報取得
			MinigameSceneInfo info = m_sceneList.Find((MinigameSceneInfo element) => { return (element.Type == i_type); });
			// Find gives null when m_sceneList has no entry for this type; the assert reports that
			// case before ResourcePath is read.
			VallaraDebug.NullAssert(info, "Not found minigame! type=" + i_type);

			// ミニゲームマネージャ読み込み
			GameObject managerObj = Singleton<ResourceCache>.Instance.LoadGameObject(info.ResourcePath);
			VallaraDebug.NullAssert(managerObj);

			// ミニゲーム管理取得
			MinigameSceneBase manager = managerObj.GetComponent<MinigameSceneBase>();
			VallaraDebug.NullAssert(manager);

			// 終了時のイベント設定
			manager.SetOnFinished(OnFinishMinigame);

			// 管理を設定
			AttachManager(i_type, managerObj);

			// The component is kept so the finish handlers can destroy or reset the scene later.
			m_minigameScene = manager;
		}

		/// <summary>
		/// ミニゲーム管理を設定
		/// </summary>
		/// <param name="i_type">種別</param>
		/// <param name="i_managerObj">管理オブジェクト</param>
		private void AttachManager(EMinigameType i_type, GameObject i_managerObj)
		{
			VallaraDebug.NullAssert(i_managerObj);

			// 種別ごとに適した空間に設定する
			switch (i_type)
			{
			case EMinigameType.UFO:
				// UIのフィールドに設定
				UIFieldManager uiField = RootFieldManagerGeneric<UIFieldManager>.FindField(UIFieldManager.MAINUI_FIELD_NAME);
				VallaraDebug.NullAssert(uiField);
				uiField.AttachObject(i_managerObj);
				break;
			case EMinigameType.Space:
				// 2D空間に設定
				Game2DFieldManager miniGameField = RootFieldManagerGeneric<Game2DFieldManager>.FindField(Game2DFieldManager.MINIGAME_FIELD_NAME);
				// An existing field with the minigame name is reused; otherwise one is created
				// centered on the minigame layer, and OnFinishMinigame clears it again.
				if (miniGameField == null)
				{
					miniGameField = Game2DFieldManager.CreateField(Game2DFieldManager.MINIGAME_FIELD_NAME, Game2DFieldManager.MINIGAME_LAYER, 0.0f, RootFieldManager.EPosition.Center);
				}
				miniGameField.AttachObject(i_managerObj);
				break;
			default:
				VallaraDebug.Assert(false, "Invalid minigame! type=" + i_type);
				break;
			}
		}

		/// <summary>
		/// ミニゲーム終了時のイベント（テストモード）
		/// </summary>
		private void OnFinishMinigame_TestMode(EMinigameType i_type)
		{
			switch (i_type)
			{
			case EMinigameType.UFO:
				break;
			case EMinigameType.Space:
				if ( m_minigameScene != null )
				{
					// A Space minigame is reset in place so it can be replayed without reloading;
					// a UFO finish does nothing in test mode.
					m_minigameScene.Reset();
				}
				break;
			default:
				break;
			}
		}
	}
}

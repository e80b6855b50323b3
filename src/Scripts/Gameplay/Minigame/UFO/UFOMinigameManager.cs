/*
 * Runs the UFO minigame as a three-state machine (ready, game, result) that Update drives every
 * frame. During the game a spawn timer creates carry objects, which the waypoint manager moves
 * along the belt and the player can drag onto another line. When an object finishes its route, the
 * target widget at its end waypoint gains or loses count, and the sum over all widgets becomes the
 * score shown in the UI. Level data loaded in Awake sets speeds, odds, penalties and time, and the
 * level-data properties assert it is present, so they need Awake to have run first. Optional
 * special entries add timers for seed bursts, target switching, route switching and walking
 * objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Mandragora;
using Hamster;
using Vallara;
using GameSystem.Minigame;
using GameSystem;
using Gameplay.Effect;
using Sound;

//-----------------------------------------------------------------------------
namespace Gameplay.Minigame.UFO
{
	/// <summary>
	/// UFOのミニゲームの管理
	/// </summary>
	public class UFOMinigameManager: MinigameSceneBase
	{
		//============================== Const Value ==============================

		const float THROW_POWER = 3.0f;

		//============================== Inspector ==============================

		[HeaderAttribute("UI")]
		[SerializeField] UFOMinigameUI m_uiManager;

		[HeaderAttribute("Game")]
		[SerializeField] UFOWaypointManager m_waypointManager;
		/// <summary>
		/// Cloned once per spawn in CreateCarryObject.
		/// </summary>
		[SerializeField] CarryObject m_carryObjPrefab;

		[HeaderAttribute("LineSeed")]
		[SerializeField] float m_lineSeedDistance = 40.0f;
		/// <summary>
		/// Number of objects spawned in each seed burst.
		/// </summary>
		[SerializeField] int m_lineSeedCount = 10;

		[HeaderAttribute("Bomb")]
		[SerializeField] ParticleController m_bombEffectPrefab;

		[SerializeField, HeaderAttribute("Route")]
		UFORouteWidget m_routeWidget;

		[SerializeField, HeaderAttribute("WalkObj")]
		WalkObject m_walkObjPrefab;
		
		[SerializeField]
		GameObject m_walkObjField;
		[SerializeField]
		Vector2 m_walkObjFieldSize = Vector2.zero;

		//============================== Member ==============================

		List<TargetUFOWidget> m_targetWidgetList = new List<TargetUFOWidget>();
		/// <summary>
		/// Live carry objects: added on spawn, removed when their route finishes, and searched for
		/// touches and pause handling.
		/// </summary>
		List<CarryObject> m_carryObjectList = new List<CarryObject>();
		
		/// <summary>
		/// Shuffled hamster table. Its first entries go to the target widgets, and later entries
		/// supply off-target picks in GetRandomHamsterID.
		/// </summary>
		List<Hamster.HamsterInformation> m_randomHamTable;

		FSMState m_fsmState = new FSMState();

		/// <summary>
		/// Interval between spawns, either fixed or random depending on ResetCarryTimer.
		/// </summary>
		Timer m_carryTimer = new Timer();
		/// <summary> 残り時間 </summary>
		float m_gameRemainingTime;

		/// <summary>
		/// Object currently held under the finger, or null when nothing is held.
		/// </summary>
		CarryObject m_currentTouchObj;
		UFOMinigameLevelData   m_levelData;

		/// <summary>
		/// Spawn interval used during a seed burst; Awake overwrites it when the level has
		/// LineSeed.
		/// </summary>
		float m_lineSeedTime = 0.1f;

		List<WalkObject> m_walkList = new List<WalkObject>();


		bool m_existBombEffect;

		/// <summary> 毎回タマゴが確定で出現する支援 </summary>
		Timer m_lineSeedTimer;
		/// <summary>
		/// Spawns left in the current seed burst; 0 means no burst is running.
		/// </summary>
		int m_lineSeedShotCount;

		/// <summary>
		/// These timers stay null when the level lacks the matching special entry, and State_Game
		/// skips null timers.
		/// </summary>
		Timer m_switchTargetTimer;
		Timer m_switchRouteTimer;
		Timer m_walkObjTimer;

		readonly List<int> MANDRAGORA_ID_LIST = Singleton<MandragoraTable>.Instance.FindCropedMandragoraList();

		//============================== Defined ==============================

		/// <summary>
		/// 現在のスコア
		/// </summary>
		int Score
		{
			// The score is not stored here; it is read back from the UI's current count.
			get { return TotalCount; }
		}

		/// <summary>
		/// クリアに必要なスコア
		/// </summary>
		int GoalScore
		{
			get { return CurrentUI.GoalScore; }
			set { CurrentUI.GoalScore = value; }
		}

		/// <summary>
		/// 現在のカウント
		/// </summary>
		int TotalCount
		{
			get { return CurrentUI.CurrentScore; }
			set { CurrentUI.CurrentScore = value; }
		}

		/// <summary>
		/// 移動速度
		/// </summary>
		float Speed
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");

				var min = m_levelData.MoveMin;
				var max = m_levelData.MoveMax;

				// If min >= max the speed is fixed at min (for example 2 and 2 give 2); otherwise
				// a random float between them is used for each object.
				return (min >= max) ? min : UnityEngine.Random.Range(min, max);
			}
		}

		/// <summary>
		/// 投げた時点の速度
		/// </summary>
		float ThrowSpeed
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");

				// Thrown objects use three times the level's top speed, for example a MoveMax of 2
				// gives 6.
				return m_levelData.MoveMax * THROW_POWER;
			}
		}

		/// <summary>
		/// 種が出る確率
		/// </summary>
		float SeedOdds
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");
				return m_levelData.SeedOdds;
			}
		}

		/// <summary>
		/// 登場するキャラの数
		/// </summary>
		int RandomTypeCount
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");
				
				return m_levelData.HamTypeCount;
			}
		}

		/// <summary>
		/// 種をゲットしてしまった時のマイナス値
		/// </summary>
		int DeductionSeed
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");
				return m_levelData.DownPointSeed;
			}
		}

		/// <summary>
		/// 間違ったキャラゲットでのマイナス値
		/// </summary>
		int DeductionDiffering
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");
				return m_levelData.DownPointDifferent;
			}
		}

		/// <summary>
		/// 現在のレベル
		/// </summary>
		int GameLevel
		{
			get { return Singleton<MinigameStorage>.Instance.CurrentLevel; }
		}
		
		/// <summary>
		/// 現在のレベルの色
		/// </summary>
		Color GameLevelColor
		{
			get { return Singleton<MinigameStorage>.Instance.CurrentLevelColor; }
		}

		/// <summary>
		/// ゲームの制限時間
		/// </summary>
		float GameMaxTime
		{
			get
			{
				VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");

				return m_levelData.GameTime;
			}
		}

		/// <summary>
		/// 残り時間
		/// </summary>
		float GameRemainingTime
		{
			get { return m_gameRemainingTime; }
			set
			{
				// Clamped so the countdown never goes below zero.
				value = Mathf.Max(0.0f, value);
				m_gameRemainingTime = value;
				
				// The displayed seconds are rounded up: 2.3 shows 3 and 2.0 shows 2, so the
				// display reaches 0 only once the time is fully used.
				int time = (int)value;
				if (value - time > 0)
				{
					time++;
				}

				CurrentUI.Time = time;
			}
		}

		/// <summary>
		/// 運ぶ時のルート
		/// </summary>
		UFOWaypoint.EWayType CarryRoute
		{
			get
			{
				VallaraDebug.NullAssert(m_routeWidget, "Not set m_routeWidget!");
				return m_routeWidget.Route;
			}
		}

		/// <summary>
		/// 現在のUI機能
		/// </summary>
		UFOMinigameUI CurrentUI
		{
			get { return m_uiManager; }
			set
			{
				m_uiManager = value;
				// Also set on the base class so shared minigame logic uses the same UI.
				MinigameUI = value;
			}
		}

		//============================== Function ==============================

		//-----------------------------------------------------------------------------
		#region Unity method

		protected override void Awake()
		{
			base.Awake();
			// States are registered before Start calls ChangeState.
			RegistryState();

			//UI
			if (CurrentUI == null)
			{
				// Fallback for when the UI is not wired in the inspector.
				CurrentUI = GetComponentInChildren<UFOMinigameUI>();
			}
			VallaraDebug.NullAssert(CurrentUI, "Not set CurrentUI!");


			//レベル
			m_levelData = Singleton<MinigameStorage>.Instance.GetCurrentMinigameData<UFOMinigameLevelData>();
			VallaraDebug.NullAssert(m_levelData, "Not found LevelData!");


			// Widgets must be collected before SwitchTarget, which gives each one a hamster ID.
			m_targetWidgetList.AddRange(GetComponentsInChildren<TargetUFOWidget>());
			SwitchTarget();

			//タイム
			GameRemainingTime = GameMaxTime;

			//UI初期化
			CurrentUI.Level      = GameLevel;
			CurrentUI.LevelColor = GameLevelColor;
			GoalScore            = m_levelData.GoalScore;

			ResetCarryTimer();


			//支援
			if(m_levelData.Special.IsExistType(EUFOSpecialDataType.LineSeed))
			{
				// The LineSeed parameter is the wait before each seed burst begins.
				m_lineSeedTimer = new Timer(m_levelData.Special.GetParam<float>(EUFOSpecialDataType.LineSeed));

				m_lineSeedTime = (m_lineSeedDistance / m_levelData.MoveMax);
			}

			if(m_levelData.Special.IsExistType(EUFOSpecialDataType.SwitchTarget))
			{
				m_switchTargetTimer = new Timer(m_levelData.Special.GetParam<float>(EUFOSpecialDataType.SwitchTarget));
			}

			if(m_levelData.Special.IsExistType(EUFOSpecialDataType.SwitchRoute))
			{
				m_switchRouteTimer = new Timer(m_levelData.Special.GetParam<float>(EUFOSpecialDataType.SwitchRoute));
			}

			if(m_levelData.Special.IsExistType(EUFOSpecialDataType.WalkMandragora))
			{
				m_walkObjTimer = new Timer(m_levelData.Special.GetParam<float>(EUFOSpecialDataType.WalkMandragora));
			}
		}

		protected override void Start()
		{
			base.Start();

			SingletonMonoBehaviour<SoundManger>.Instance.BGMPitch = m_levelData.BGMPitch;

			// At forks, the waypoint manager calls back here to choose the branch.
			m_waypointManager.SetFuncWaypointForForkBranch(OnGetForkWaypoint);
			m_fsmState.ChangeState(State_Ready);
		}

		protected override void Update()
		{
			base.Update();
			m_fsmState.Update();
		}

		protected override void OnPause()
		{
			base.OnPause();

			m_carryObjectList.ForEach(obj => obj.StopMove());
			m_walkList.ForEach(obj => obj.Pause = true);
		}

		protected override void OnResume()
		{
			base.OnResume();

			m_carryObjectList.ForEach(obj => obj.RestartMove());
			m_walkList.ForEach(obj => obj.Pause = false);
		}

		#endregion

		//-----------------------------------------------------------------------------
		#region Original method

		/// <summary>
		/// 保持しているオブジェクト作成用タイマー
		/// </summary>
		void ResetCarryTimer()
		{
			// An equal or inverted range gives a fixed interval instead of a random one.
			if (m_levelData.SetTimeMin >= m_levelData.SetTimeMax)
			{
				m_carryTimer.Set(m_levelData.SetTimeMin);
			}
			else
			{
				m_carryTimer.SetRandomMode(m_levelData.SetTimeMin, m_levelData.SetTimeMax);
			}
		}

		/// <summary>
		/// タッチ処理
		/// </summary>
		void UpdateTouch()
		{
			// Lifting the finger releases the held object and ends touch handling for this frame.
			bool existTouch = GameInput.TouchCountPoint > 0;
			if(existTouch == false && m_currentTouchObj != null)
			{
				m_currentTouchObj.Letgo();
				m_currentTouchObj = null;
				return;
			}
			
			// The screen point is turned into world space through the UI camera and then into the
			// object folder's local space, which is the space that IsTouch and Drag receive.
			Vector3 touchPos = GameInput.TouchPoints[0].m_position;
			touchPos = UICamera.currentCamera.ScreenToWorldPoint(touchPos);
			touchPos = m_waypointManager.ObjFolder.transform.InverseTransformPoint(touchPos);

			// While an object is held, the touch drags it and does not pick another.
			if(m_currentTouchObj != null)
			{
				m_currentTouchObj.Drag(touchPos);
				return;
			}

			// Picks the first listed object whose IsTouch accepts the point.
			CarryObject touchObj = m_carryObjectList.Find(obj => obj.IsTouch(touchPos));
			if(touchObj != null)
			{
				m_currentTouchObj = touchObj;
				touchObj.Touch(touchPos);
			}
		}

		/// <summary>
		/// 移動しているオブジェクト作成
		/// </summary>
		void CreateCarryObject()
		{
			VallaraDebug.NullAssert(m_carryObjPrefab, "Not set m_carryObjPrefab!");

			var obj = Instantiate(m_carryObjPrefab) as CarryObject;
			VallaraDebug.NullAssert(obj, "Not created CarryObject!");

			//Parameter
			obj.HamsterID  = GetRandomHamsterID();
			obj.Speed      = Speed;
			obj.ThrowSpeed = ThrowSpeed;

			//EventCallback
			obj.m_onFinishedMove += OnFinishedMoveCarryObj;
			obj.m_onDragMove += OnChangeLine;
			obj.m_onLetgo += OnLetgoOfCarryObj;
			m_carryObjectList.Add(obj);

			VallaraDebug.NullAssert(m_waypointManager, "Not created m_waypointManager!");
			// Every new object enters at the Start waypoint.
			m_waypointManager.StartMove(obj, UFOWaypoint.EWayType.Start);
		}

		/// <summary>
		/// ハムスターのIDをランダムで渡す
		/// </summary>
		int GetRandomHamsterID()
		{
			// The burst timer stays over until the last burst spawn, so every object spawned in a
			// burst is a seed.
			if(m_lineSeedTimer != null && m_lineSeedTimer.IsOver())
			{
				return CarryObject.SEED_ID;
			}
			
			// 種が出る確率かい？
			if(SeedOdds > 0.0f && UnityEngine.Random.Range(0.0f, 1.0f) <= SeedOdds)
			{
				if(m_levelData.Special.IsExistType(EUFOSpecialDataType.BombItem))
				{
					float random = UnityEngine.Random.Range(0.0f, 1.0f);
					if(random <= m_levelData.Special.GetParam<float>(EUFOSpecialDataType.BombItem))
					{
						return CarryObject.BOMB_ID;
					}
				}
				return CarryObject.SEED_ID;
			}

			// 運ぶためのハムスターを決める。
			int range  = (m_targetWidgetList.Count < RandomTypeCount) ? m_targetWidgetList.Count + 1 : m_targetWidgetList.Count;
			int index  = UnityEngine.Random.Range(0, range);

			if(index >= m_targetWidgetList.Count)
			{
				return m_randomHamTable[UnityEngine.Random.Range(m_targetWidgetList.Count, RandomTypeCount)].ID;
			}
			else
			{
				return m_targetWidgetList[index].HamsterID;
			}
		}
		
		/// <summary>
		/// 移動したらハムスターごとの値を下げる
		/// </summary>
		/// <param name="i_obj">Waypointオブジェクト</param>
		void UpdateTotalCount(CarryObject i_obj)
		{
			UpdateTargetCount(i_obj);

			// 全体のカウント
			int totalCount = 0;
			// The total is rebuilt from every widget instead of being adjusted, so penalties and
			// resets on any widget show up at once.
			m_targetWidgetList.ForEach(target => totalCount += target.CurrentCount);
			TotalCount = totalCount;
		}

		void UpdateTargetCount(CarryObject i_obj)
		{
			VallaraDebug.NullAssert(i_obj, "Not set i_obj!");

			// The target is the widget at the waypoint where the object stopped; with no match the
			// counts stay as they are.
			var target = m_targetWidgetList.Find(val => val.TargetPosition == i_obj.CurrentWaypoint.WayPos);
			if(target == null)
			{
				return;
			}

			//タマゴはマイナス判定
			if(i_obj.HamsterID == CarryObject.SEED_ID)
			{
				// Seeds subtract the seed penalty, bombs start the bomb effect (which later zeroes
				// all counts), wrong hamsters subtract the mismatch penalty, and only a match adds
				// 1.
				target.CurrentCount -= DeductionSeed;
				return;
			}
			else if(i_obj.HamsterID == CarryObject.BOMB_ID)
			{
				CreateBombEffect();
				return;
			}

			//間違ったキャラクタ
			if(i_obj.HamsterID != target.HamsterID)
			{
				target.CurrentCount -= DeductionDiffering;
				return;
			}

			//正解
			target.CurrentCount++;
		}

		/// <summary>
		/// 移動後のSE再生
		/// </summary>
		void PlaySEOfFinishedMove(CarryObject i_obj)
		{
			VallaraDebug.NullAssert(i_obj, "Not set i_obj!");

			// Uses the same lookup as UpdateTargetCount, so sound plays only where a target
			// exists; bombs get the ride sound here.
			TargetUFOWidget target = m_targetWidgetList.Find(val => val.TargetPosition == i_obj.CurrentWaypoint.WayPos);
			if(target == null)
			{
				return;
			}
			if(i_obj.HamsterID == CarryObject.SEED_ID)
			{
				SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.UFO_Miss);
			}
			else
			{
				SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.UFO_Ride);
			}
		}

		void CreateBombEffect()
		{
			// Only one bomb effect runs at a time, so a bomb that arrives while one is playing
			// does nothing.
			if(m_existBombEffect)
			{
				return;
			}

			m_existBombEffect = true;

			var bomb = Instantiate(m_bombEffectPrefab) as ParticleController;
			GameUtility.AttachParentGameObject(bomb.gameObject, gameObject);

			//Callback
			bomb.m_onFinished += OnFinishedBombEffect;

            SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.Meteor);
		}

		void SwitchTarget()
		{
			var hamTable = Singleton<HamsterTable>.Instance.GetHamsterTable();
			VallaraDebug.NullAssert(m_targetWidgetList.Count <= hamTable.Count,
			                    "absence hamster! hamsterTable=" + hamTable.Count + ", widget=" + m_targetWidgetList.Count);
			
			// Widget i takes the i-th shuffled entry. Objects already moving keep their IDs, so
			// they may no longer match any target.
			m_randomHamTable = GameUtility.ShuffleList(hamTable);	// シャッフル

			// ランダムにハムスターをセット。
			for(int i = 0, max = m_targetWidgetList.Count; i < max; i++)
			{
				var widget = m_targetWidgetList[i];
				widget.HamsterID = m_randomHamTable[i].ID;
			}
		}

		void SwitchRoute()
		{
			m_routeWidget.ChangeRoute();
		}

		void CreateWalkObject()
		{
			VallaraDebug.NullAssert(m_walkObjPrefab, "Not set m_walkObjPrefab!");

			var walkObj = Instantiate(m_walkObjPrefab) as WalkObject;
			VallaraDebug.NullAssert(walkObj, "Not set m_walkObjPrefab!");

			GameUtility.AttachParentGameObject(walkObj.gameObject, m_walkObjField);
			// Each walking object moves inside the rectangle from the origin to the field size,
			// uses the cropped mandragora IDs, and reports back through OnFinishWalkObj.
			walkObj.Initialize(Vector2.zero, m_walkObjFieldSize, MANDRAGORA_ID_LIST, OnFinishWalkObj);

			m_walkList.Add(walkObj);
		}

		#endregion

		//-----------------------------------------------------------------------------
		#region Callback

		/// <summary>
		/// 移動終了通知
		/// </summary>
		void OnFinishedMoveCarryObj(CarryObject i_obj)
		{
			VallaraDebug.NullAssert(i_obj, "Not set i_obj!");
			
			// Scoring runs before the object is removed and destroyed, because it reads the
			// object's current waypoint.
			UpdateTotalCount(i_obj);
			PlaySEOfFinishedMove(i_obj);

			//オブジェクト破棄
			m_carryObjectList.Remove(i_obj);
			Destroy(i_obj.gameObject);
		}

		/// <summary>
		/// ドラッグしている間の通知
		/// </summary>
		void OnChangeLine(CarryObject i_obj, UFOWaypoint.EWayType i_wayType)
		{
			// Dragging onto another line hands the object to the waypoint manager's throw
			// movement.
			m_waypointManager.ThrowMove(i_obj, i_wayType);
		}

		/// <summary>
		/// 指を離した通知
		/// </summary>
		void OnLetgoOfCarryObj(CarryObject i_obj)
		{
			// Clears the held reference only when the released object is the one being held.
			if(m_currentTouchObj == i_obj)
			{
				m_currentTouchObj = null;
			}
		}

		void OnFinishedBombEffect(GameObject i_obj)
		{
			m_existBombEffect = false;

			// The reset applies only during the game, so a bomb effect that ends after time runs
			// out leaves the result score unchanged.
			if(m_fsmState.IsCurrent(State_Game))
			{
				m_targetWidgetList.ForEach(target => target.CurrentCount = 0);
				TotalCount = 0;

				SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.UFO_Miss);
			}
		}

		UFOWaypoint OnGetForkWaypoint()
		{
			// Fork branches follow the route widget's current route, which SwitchRoute can change.
			return m_waypointManager.FindWaypoint(CarryRoute);
		}

		void OnFinishWalkObj(WalkObject i_obj)
		{
			m_walkList.Remove(i_obj);
			Destroy(i_obj.gameObject);
		}

		#endregion

		//-----------------------------------------------------------------------------
		#region State

		void RegistryState()
		{
			m_fsmState.Reset();

			m_fsmState.Registry(State_Ready, State_Ready_Begin, State_Ready_End);
			m_fsmState.Registry(State_Game, State_Game_Begin, State_Game_End);
			m_fsmState.Registry(State_Result, State_Result_Begin, State_Result_End);
		}

		void State_Ready_Begin()
		{
            SingletonMonoBehaviour<SoundManger>.Instance.PlayLoopSE(ESEType.UFO_Belt);
			
            // Stays paused while the ready animation plays, so State_Game would do nothing even if
            // entered early.
            Pause                = true;
			CurrentUI.EnableUI   = false;
			StartRecord();
			CurrentUI.ShowReadyAnimation();
		}

		void State_Ready()
		{
			if(!CurrentUI.IsPlayReadyAnimation)
			{
				m_fsmState.ChangeState(State_Game);
			}
		}

		void State_Ready_End()
		{
			Pause                = false;
			CurrentUI.EnableUI   = true;
		}

		void State_Game_Begin()
		{

			// Restarts the spawn timer so the first spawn counts from the start of the game.
			m_carryTimer.Reset();
		}

		void State_Game()
		{
			// Covers the menu pause as well as the ready and result pauses.
			if(Pause)
			{
				return;
			}

			// ゲーム状態残り時間
			GameRemainingTime -= Time.deltaTime;
			if(GameRemainingTime <= 0.0f)
			{
				m_fsmState.ChangeState(State_Result);
				return;
			}

			// The burst timer ticks only between bursts. When it expires, the spawn interval
			// shortens to m_lineSeedTime and the burst count is loaded.
			if(m_lineSeedTimer != null && m_lineSeedShotCount == 0)
			{
				m_lineSeedTimer.Update();
				if(m_lineSeedTimer.IsOver())
				{
					m_carryTimer.Set(m_lineSeedTime);
					m_lineSeedShotCount = m_lineSeedCount;
				}
			}
			
			m_carryTimer.Update();
			if(m_carryTimer.IsOver())
			{
				m_carryTimer.Reset();

				CreateCarryObject();
				
				// After the last burst spawn, the burst timer restarts and the normal spawn
				// interval comes back. With a count of 10, ten seeds are spawned m_lineSeedTime
				// apart.
				if(m_lineSeedShotCount > 0)
				{
					m_lineSeedShotCount--;
					if(m_lineSeedShotCount == 0)
					{
						m_lineSeedTimer.Reset();
						ResetCarryTimer();
					}
				}
			}

			if(m_switchTargetTimer != null)
			{
				m_switchTargetTimer.Update();
				if(m_switchTargetTimer.IsOver())
				{
					m_switchTargetTimer.Reset();
					SwitchTarget();
				}
			}

			if(m_switchRouteTimer != null)
			{
				m_switchRouteTimer.Update();
				if(m_switchRouteTimer.IsOver())
				{
					m_switchRouteTimer.Reset();
					SwitchRoute();
				}
			}

			if(m_walkObjTimer != null)
			{
				m_walkObjTimer.Update();
				if(m_walkObjTimer.IsOver())
				{
					m_walkObjTimer.Reset();
					CreateWalkObject();
				}
			}

			//入力処理
			UpdateTouch();
		}

		void State_Game_End()
		{
            SingletonMonoBehaviour<SoundManger>.Instance.StopSE(ESEType.UFO_Belt);
            SingletonMonoBehaviour<SoundManger>.Instance.PlayOnceSE(ESEType.UFO_Minigame_Finish);
		}

		void State_Result_Begin()
		{
			// 評価計算。
			Pause = true;
			ShowResult(Score, GoalScore);
		}

		void State_Result()
		{
		}

		void State_Result_End()
		{
		}

		#endregion

    }
}

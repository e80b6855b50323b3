/*
 * Runs the mandragora field. It builds a height-by-width grid of spawn points sized by
 * GrowPointManager, then restores saved plants into it. A three-state FSM drives the field: Core
 * handles touching and harvesting, Plant lets the player pick a row to seed, and Merge plays a
 * timed merge sequence. Awake builds the grid, the timers and the state registrations, and Start
 * then relies on them when it enters Core. Each Update plays chorus sounds for groups of
 * harvestable plants, starts a merge if a plant has reported full growth and the manager allows
 * one, and then ticks the current state. Touch targets swap between the row colliders and the
 * plants' own colliders depending on the mode.
 */
using UnityEngine;
using System;
using System.Xml.Schema;
using System.Collections.Generic;
using Vallara;


namespace UI
{
	/// <summary>
	/// マンドラゴラ畑.
	/// </summary>
	class MandragoraFarm : MonoBehaviour
	{
		#region Serialize
		/// <summary>
		/// Resource path loaded through ResourceCache for every plant created.
		/// </summary>
		[SerializeField]
		private string m_mandragoraResourcePath = string.Empty;		
		[SerializeField]
		private UISprite m_fieldBG;
		[SerializeField]
		private UIGrid m_plantGrid;
		[SerializeField]
		private UIGrid m_lineCollisionGrid;
		[SerializeField]
		private GameObject m_lineCollisionPrefab;
		[SerializeField]
		private GameObject m_lineEffectPrefab;
		/// <summary>
		/// Maps each seed type to the prefab that follows the cursor while planting;
		/// CreateCursorSeed asserts that a matching entry exists.
		/// </summary>
		[SerializeField]
		private List<SeedResourceInformation> m_seedResourceInfoList = new List<SeedResourceInformation>();
		/// <summary>
		/// Sprite whose alpha rises to m_mergeFadeAlpha while a merge gets ready and falls back
		/// afterwards; merging plants are drawn one depth above it.
		/// </summary>
		[SerializeField]
		private UISprite m_mergeFadeSprite;
		/// <summary>
		/// Wait before the merging plants are converted, measured by m_mergeReadyTimer from the
		/// start of the merge.
		/// </summary>
		[SerializeField]
		private float m_mergeReadyTime = 2.5f;
		[SerializeField]
		private Gameplay.Farm.MergeMandragoraScreen m_mergeEffectPrefab;
		[SerializeField]
		private float m_mergeFadeTime = 0.5f;		
		[SerializeField]
		private float m_mergeFadeAlpha = 0.7f;

		[Serializable]
		private class SeedResourceInformation
		{
			[SerializeField]
			private Mandragora.ESeedType m_seed = Mandragora.ESeedType.Normal;
			[SerializeField]
			private string m_resourcePath = string.Empty;
			public Mandragora.ESeedType Seed { get { return m_seed; } }
			public string ResourcePath { get { return m_resourcePath; } }
		}
		#endregion

		#region Private member variable
		/// <summary>
		/// Number of harvestable plants that share one chorus timer.
		/// </summary>
		private const int CHORUS_GROUP_COUNT = 6;
		private List<LineInformation> m_plantLineList = new List<LineInformation>();
		/// <summary>
		/// Spawn points indexed [height, width]; a point that already has a child object holds a
		/// plant.
		/// </summary>
		private GameObject[,] m_plantPointList;
		/// <summary>
		/// Row hovered in Plant mode; ChangeCoreMode plants along it.
		/// </summary>
		private LineInformation m_currentTouchLine;
		private GameObject m_lineEffect;
		private Mandragora.ESeedType m_currentSeed = Mandragora.ESeedType.Normal;
		private GameObject m_cursorSeed;
		private Character.MandragoraAI m_currentTouchMandragora;
		private FSMState m_fsmState = new FSMState();
		private List<Timer> m_chorusTimerList = new List<Timer>();
		private DateTime m_pauseDateTime = DateTime.Now;
		/// <summary>
		/// Raised by any plant's full-growth callback and consumed by Update, which then checks
		/// whether a merge can start.
		/// </summary>
		private bool m_existFinishGrowUpMandragora = false;
		private EMergePhase m_mergePhase;
		private Mandragora.MergeInformation m_mergeInformation;
		private Timer m_mergeFadeTimer = new Timer();
		private Timer m_mergeReadyTimer = new Timer();
		/// <summary>
		/// Set by OnFinishMergeEffect; the MergeEffect phase waits on it.
		/// </summary>
		private bool m_finishedMergeEffect = false;
		/// <summary>
		/// While false, the plants' touch colliders stay off whatever the mode (see
		/// SetEnableColliderOfLine).
		/// </summary>
		private bool m_enableTouchMandragora = true;
		/// <summary>
		/// Once FixGrowMode sets this, every plant created afterwards takes
		/// m_growFixModeMandragoraID instead of the passed ID; nothing shown clears it again.
		/// </summary>
		private bool m_growFixMode = false;
		private int m_growFixModeMandragoraID = 1;

		/// <summary>
		/// Both events start with empty handlers, so they can be invoked without a null check.
		/// </summary>
		public event Action<int> OnCoreMandragora = (int id) => { };
		public event Action OnAllCoreMandragora = () => { };
		#endregion

		#region Private property
		/// <summary>
		/// 現在のマンドラゴラリスト.
		/// </summary>
		private List<Character.MandragoraAI> CurrentMandragoraAIList
		{
			get
			{
				// Builds a fresh list on every read by searching the grid's hierarchy; the list is
				// empty when no grid is set.
				var ret = new List<Character.MandragoraAI>();
				if (m_plantGrid != null) {
					ret.AddRange(m_plantGrid.GetComponentsInChildren<Character.MandragoraAI>());
				}		
				return ret;
			}
		}

		/// <summary>
		/// 畑の縦幅の大きさ.
		/// </summary>
		private int PlantHeightSize
		{
			get { return Vallara.Singleton<Mandragora.GrowPointManager>.Instance.HeightSize; }
		}

		/// <summary>
		/// 畑の横幅の大きさ.
		/// </summary>
		private int PlantWidthSize
		{
			get { return Vallara.Singleton<Mandragora.GrowPointManager>.Instance.WidthSize; }
		}

		/// <summary>
		/// 畑の大きさ.
		/// </summary>
		private int PlantSize
		{
			get { return PlantHeightSize * PlantWidthSize; }
		}
		#endregion


		#region Unity lifecycle functions
		private void Awake()
		{
			VallaraDebug.NullAssert(m_fieldBG, "Not set m_fieldBG!");
			// Publishes the background's size for other code to read through GameFixedValue.
			GameSystem.GameFixedValue.GrowFieldSize = new Vector2(m_fieldBG.width, m_fieldBG.height);

			// The points must exist before saved plants are loaded into them. Row colliders start
			// off, so touches in Core reach the plants.
			CreatePlantPoint();
			LoadPlantPoint();
			SetEnableColliderOfLine(false);

			// 合唱SEの管理に使うタイマーを生成.
			for (int i = 0, max = (PlantSize / CHORUS_GROUP_COUNT) + 1; i < max; ++i) {
				var timer = new Timer();
				// Each timer gets a randomized interval between 0.5 and 2.0, so the groups do not
				// sing in lockstep.
				timer.SetRandomMode(0.5f, 2.0f);
				this.m_chorusTimerList.Add(timer);
			}

			// マージ用のタイマーをセット.
			this.m_mergeFadeTimer.Set(this.m_mergeFadeTime);
			this.m_mergeReadyTimer.Set(this.m_mergeReadyTime);

			// Registration comes last, after the timers and grid exist, and Start then switches to
			// Core.
			RegistryState();
		}

		private void Start()
		{
			// Entering Core runs State_Core_Begin, which clears any remembered touch.
			m_fsmState.ChangeState(State_Core);
		}

		private void Update()
		{
			UpdateChorus();

			// 追加でチェック.
			{
				// Checked only outside Merge, so a growth event during a merge waits until the
				// merge ends. Outside Merge the flag is cleared even when no merge is possible, so
				// a later full growth must raise it again.
				if (!this.IsMerging() && this.m_existFinishGrowUpMandragora) {
					this.m_existFinishGrowUpMandragora = false;
					if (Vallara.Singleton<Mandragora.GrowPointManager>.Instance.CanMerge()) {
						m_fsmState.ChangeState(State_Merge);
					}
				}
			}

			// Runs after the merge check, so a state entered just above is ticked in the same
			// frame.
			m_fsmState.Update();
		}

		private void OnApplicationPause(bool i_pauseStatus)
		{
			if (i_pauseStatus) {
				// ポーズする(アプリがバックグラウンドで動く)時, ポーズした時間を記録.
				m_pauseDateTime = System.DateTime.Now;
				VallaraDebug.Log("Pause Time : " + m_pauseDateTime.ToString());
			}
			else {
				// ポーズから再開する時、育つ時間を補正する.
				float elapsedTime = (float)(System.DateTime.Now - m_pauseDateTime).TotalSeconds;
				VallaraDebug.Log ("Pause elapsedTime : " + elapsedTime);			
				foreach (var mandragoraAI in this.CurrentMandragoraAIList) {
					mandragoraAI.TimeProgress(elapsedTime);
				}
			}
		}
		#endregion


		#region Public use function
		/// <summary>
		/// 種植えモードへ切り替える.
		/// </summary>
		public void ChangePlantMode(Mandragora.ESeedType i_seed)
		{
			// マージ中は動けないようにしておく.
			if (this.m_fsmState.IsCurrent(State_Merge)) return;

			// The seed is stored before the switch because State_Plant_Begin reads it to build the
			// cursor.
			m_currentSeed = i_seed;
			m_fsmState.ChangeState(State_Plant);
		}

		/// <summary>
		/// コアモード（収穫）に切り替える.
		/// </summary>
		/// <returns>種植えしたか（モード切替のボタンを生成するかどうか）.</returns>
		public bool ChangeCoreMode()
		{
			// マージ中は動けないようにしておく.
			if (this.m_fsmState.IsCurrent(State_Merge)) return false;

			// Planting must happen before the state change, because State_Plant_End clears
			// m_currentTouchLine. If no row is hovered, or this is called from Core, the line is
			// null and the result is false.
			bool result = PlantSeed(m_currentTouchLine);

			m_fsmState.ChangeState(State_Core);

			return result;
		}

		/// <summary>
		/// マンドラゴラのクリック処理を許可する(マンドラ生成時に呼ぶ).
		/// </summary>
		public void EnableTouchMandragora()
		{
			// With the flag now true, passing false turns the row colliders off and the plant
			// colliders back on; in Plant mode the rows stay on and the plants stay off.
			m_enableTouchMandragora = true;

			// 種植えモードの間は切る.
			if (m_fsmState.IsCurrent(State_Plant)) {
				SetEnableColliderOfLine(true);
			}
			else 
			{
				SetEnableColliderOfLine(false);
			}
		}

		/// <summary>
		/// マンドラゴラのクリック処理を禁止する(マンドラ生成時に呼ぶ).
		/// </summary>
		public void DisableTouchMandragora()
		{
			// Passing true turns the row colliders on and, with the flag false, forces every plant
			// collider off in any mode.
			m_enableTouchMandragora = false;
			SetEnableColliderOfLine(true);
		}

		public void FixGrowMode( int i_mandragoraID )
		{
			m_growFixMode = true;
			m_growFixModeMandragoraID = i_mandragoraID;
		}

		/// <summary>
		/// 全てのマンドラゴラを強制的に成長させる.
		/// </summary>
		public void ForceGrowMandragora()
		{
			// Affects only the plants present under the grid at the time of the call.
			foreach (var mandragoraAI in this.CurrentMandragoraAIList) {
				mandragoraAI.ForceGrow();
			}
		}
		#endregion

		#region Private use function
		/// <summary>
		/// 植える為の座標（マンドラゴラ生成される位置）を生成.
		/// </summary>
		private void CreatePlantPoint()
		{
			// The grid is sized once from the manager; a later change of size is not reflected
			// here.
			m_plantPointList = new GameObject[PlantHeightSize, PlantWidthSize];
			VallaraDebug.NullAssert(m_plantGrid, "Not set m_plantGrid!");
			for (int h = 0; h < PlantHeightSize; ++h) {
				for (int w = 0; w < PlantWidthSize; ++w) {
					var posObj = new GameObject();
					GameSystem.GameUtility.AttachParentGameObject(ref posObj, m_plantGrid.gameObject);
					// Zero-padded names such as Point_H01W03 make the alphabetic sort match
					// row-major order, and maxPerLine wraps each row at the width. This holds for
					// up to 100 per axis.
					posObj.name = "Point_H" + h.ToString("D2") + "W" + w.ToString("D2");
					m_plantPointList[h, w] = posObj;
				}
			}

			m_plantGrid.arrangement = UIGrid.Arrangement.Horizontal;
			m_plantGrid.maxPerLine = PlantWidthSize;
			m_plantGrid.sorting = UIGrid.Sorting.Alphabetic;
			m_plantGrid.Reposition();

			// マンドラゴラを選択する線を生成.
			m_plantLineList.Clear();
			VallaraDebug.NullAssert(m_lineCollisionGrid, "Not set m_lineCollisionGrid!");
			for (int i = 0; i < PlantHeightSize; ++i) {
				// One touchable line per row, matching the row's index.
				var obj = (GameObject)GameObject.Instantiate(m_lineCollisionPrefab);
				GameSystem.GameUtility.AttachParentGameObject(ref obj, m_lineCollisionGrid.gameObject);
				// The _00 style suffix keeps the alphabetic order the same as the row index.
				obj.name += "_" + i.ToString("D2");
				m_plantLineList.Add(new LineInformation(obj, i));
			}
			m_lineCollisionGrid.sorting = UIGrid.Sorting.Alphabetic;
			m_lineCollisionGrid.Reposition();

			// 選択線のエフェクトアウトライン生成.
			m_lineEffect = (GameObject)GameObject.Instantiate(m_lineEffectPrefab);
			GameSystem.GameUtility.AttachParentGameObject(ref m_lineEffect, m_lineCollisionGrid.gameObject);
			this.m_lineEffect.SetActive(false);
		}

		/// <summary>
		/// 生成した座標（マンドラゴラ生成位置）にセーブされてるデータを基にマンドラゴラ生成.
		/// </summary>
		private void LoadPlantPoint()
		{
			// A single "now" is used for all cells, so their elapsed times are consistent.
			var now = DateTime.Now;
			for (int h = 0; h < PlantHeightSize; ++h) {
				for (int w = 0; w < PlantWidthSize; ++w) {
					var parentObj = this.m_plantPointList[h, w];
					var pointInfo = Vallara.Singleton<Mandragora.GrowPointManager>.Instance.GetGrowPointInformation(h, w);
					// A null entry means the cell is empty.
					if (pointInfo != null) {
						var id = pointInfo.MandragoraID;
						var seed = pointInfo.SeedType;
						var seedLevel = pointInfo.SeedLevel;
						// Age since planting in seconds; for example, a plant saved an hour ago
						// gets 3600, which is passed as its initial elapsed grow time.
						var elapsedTime = (float)(now - pointInfo.PlantedDate).TotalSeconds;
						CreateMandragora(parentObj, id, h, w, seed, seedLevel, elapsedTime);
					}
				}
			}
		}

		/// <summary>
		/// 種を植える.
		/// </summary>
		private bool PlantSeed(LineInformation i_line)
		{
			// No row is selected, so nothing is planted and no event is logged.
			if (i_line == null) return false;

			// One timestamp is shared by every plant in the row.
			var dateTime = System.DateTime.Now;

			// マンドラゴラ生成.
			var height = i_line.LineIndex;
			VallaraDebug.Assert(height < PlantHeightSize, "Invalid height index! index=" + height);
			bool result = false;
			for (int w = 0; w < PlantWidthSize; ++w) {
				var parentObj = this.m_plantPointList[height, w];
				// A cell counts as free only if it has no child and the manager holds no record
				// for it, so a partly filled row only gets its gaps planted.
				bool canPlant = (parentObj.transform.childCount <= 0) && !Vallara.Singleton<Mandragora.GrowPointManager>.Instance.IsExistGrowPoint(height, w);
				if (!canPlant) continue;

				// A fresh plant uses ID 0, seed level 0 and zero elapsed time.
				CreateMandragora(parentObj, 0, height, w, m_currentSeed, 0, 0.0f);
				Vallara.Singleton<Mandragora.GrowPointManager>.Instance.SetNewGrowPointInformation(height, w, dateTime, m_currentSeed);
				result = true;
			}

			// Norms are reported only if at least one cell was planted.
			if (result) {
				CompletePlantNorm(m_currentSeed);
			}
			// The log event is sent even when the row was already full.
			Vallara.Singleton<Social.FlurryManager>.Instance.SendLogEvent( Social.EFlurryID.MandoragoraSeed, m_currentSeed );

			return result;
		}

		/// <summary>
		/// 指定の座標にマンドラゴラ生成.
		/// </summary>
		private void CreateMandragora(GameObject i_parentObj, int i_id, int i_plantHeightIdx, int i_plantWidthIdx, Mandragora.ESeedType i_seed, int i_seedLevel, float i_elapsedTime)
		{
			var obj = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(this.m_mandragoraResourcePath);
			VallaraDebug.NullAssert(obj, "Not Created GameObject! name=" + m_mandragoraResourcePath);
			GameSystem.GameUtility.AttachParentGameObject(ref obj, i_parentObj);

			var mandragoraAI = obj.GetComponent<Character.MandragoraAI>();
			VallaraDebug.NullAssert(mandragoraAI, "Not found component MandragoraAI!");
			mandragoraAI.InitID = this.m_growFixMode ? this.m_growFixModeMandragoraID : i_id;	// 育てたマンドラゴラのIDを渡す.
			mandragoraAI.InitPointHeightIndex = i_plantHeightIdx;	// マンドラゴラが生えている座標を渡す.
			mandragoraAI.InitPointWidthIndex = i_plantWidthIdx;		// マンドラゴラが生えている座標を渡す.
			mandragoraAI.InitSeedType = i_seed;	// 生成時に使われた種の種類を渡す.
			mandragoraAI.InitSeedLevel = i_seedLevel;	// 生成されたタネのレベルを渡す.
			mandragoraAI.InitElapsedGrowTime = i_elapsedTime;	// 生成されてからの経過した時間を渡す.
			mandragoraAI.InitGrowFixMode = this.m_growFixMode;	// 育つポイント固定を渡す.
			mandragoraAI.OnFinishedGrowUp += OnFinishedGrowUpMandragora;	// 育ち切ったマンドラゴラのイベント登録.
			// Plants in the left half face right. With a width of 6, columns 0–2 face Right and
			// 3–5 face Left; with a width of 5, 5/2 is 2, so only columns 0–1 face Right.
			mandragoraAI.Direction = ( i_plantWidthIdx < PlantWidthSize / 2 ) ? Character.MandragoraAI.EDir.Right : Character.MandragoraAI.EDir.Left;	// 右向きか左向きか設定.
		}

		/// <summary>
		/// マンドラゴラを選択する線のコライダーを有効/無効にする.
		/// </summary>
		private void SetEnableColliderOfLine(bool i_enable)
		{
			foreach (var line in m_plantLineList)
			{
				if (line.LineCollider != null) {
					line.LineCollider.enabled = i_enable;
				}
			}

			foreach (var mandragoraAI in this.CurrentMandragoraAIList) {
				// Plant colliders are the opposite of the row colliders, but only while touch is
				// allowed; otherwise they are off.
				mandragoraAI.TouchCollision = this.m_enableTouchMandragora ? !i_enable : false;
			}
		}

		/// <summary>
		/// カーソルに追従する種を生成.
		/// </summary>
		private GameObject CreateCursorSeed(Mandragora.ESeedType i_type)
		{
			// Find returns null when no entry matches, which the assert below reports.
			var seedInfo = m_seedResourceInfoList.Find((info) =>
			                                       {
				return (info.Seed == i_type);
			});
			VallaraDebug.NullAssert(seedInfo, "Not found resource! type=" + i_type);

			var obj = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(seedInfo.ResourcePath);
			// The cursor is parented to the farm so UpdateCursorPosition can work in the farm's
			// local space.
			GameSystem.GameUtility.AttachParentGameObject(ref obj, this.gameObject);
			return obj;
		}

		/// <summary>
		/// 生成したカーソルに追従する種の座標更新.
		/// </summary>
		private void UpdateCursorPosition()
		{
			// Skipped when there is no cursor seed or no touch point.
			if (m_cursorSeed == null || GameSystem.GameInput.TouchCountPoint == 0) return;

			var touchPos = (Vector3)GameSystem.GameInput.TouchPoints[0].m_position;
			// Converts the screen touch to world space through the main camera, then into this
			// object's local space. The seed's z value is kept so its depth does not change.
			var pos = Camera.main.ScreenToWorldPoint(touchPos);
			pos = this.transform.InverseTransformPoint(pos);
			pos.z = m_cursorSeed.transform.localPosition.z;
			m_cursorSeed.transform.localPosition = pos;
		}

		/// <summary>
		/// 合唱SEの更新処理.
		/// </summary>
		private void UpdateChorus()
		{
			// 収穫できる状態のマンドラゴラの個数取得.
			int existMandragoraCount = 0;
			foreach (var mandragoraAI in this.CurrentMandragoraAIList) {
				if (mandragoraAI.CanCore()) {
					++existMandragoraCount;
				}
			}

			// 現在収穫できるマンドラゴラのグループ総数.
			int canCoreMandragoraGroupCount = existMandragoraCount / CHORUS_GROUP_COUNT;
			if (existMandragoraCount % CHORUS_GROUP_COUNT > 0) ++canCoreMandragoraGroupCount;

			// 各グループのタイマーが一定時間経過したら合唱SEを鳴らす.
			for (int i = 0; i < canCoreMandragoraGroupCount && i < m_chorusTimerList.Count; ++i) {
				m_chorusTimerList[i].Update();

				if (m_chorusTimerList[i].IsOver()) {
					Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.MandragoraChorus);
					// Reset after playing, so the group sings again after its next interval.
					m_chorusTimerList[i].Reset();
				}
			}
		}

		/// <summary>
		/// 育成中のマンドラゴラ（育つ途中・収穫できる状態）の個数.
		/// </summary>
		private int FindGrowingMandragoraCount()
		{
			var growingCount = 0;
			foreach (var mandragoraAI in this.CurrentMandragoraAIList)
			{
				// Counts plants that are harvestable or sprouting; a plant in neither state is not
				// counted.
				if (mandragoraAI.CanCore() || mandragoraAI.IsSprout()) {
					growingCount += 1;
				}
			}
			return growingCount;
		}

		/// <summary>
		/// ノルマ達成通知の伝達.
		/// </summary>
		private void CompletePlantNorm(Mandragora.ESeedType i_seed)
		{
			// Tutorial_00 is completed on every successful planting, before the norm for the seed
			// type.
			Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm("Tutorial_00");
			
			switch (i_seed) {
			case Mandragora.ESeedType.HiSpeed:
				Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_00");
				break;
			case Mandragora.ESeedType.Normal:
				Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_01");
				break;
			case Mandragora.ESeedType.Heavy:
				Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm("PlantSeed_02");
				break;
			default: break;
			}
		}

		/// <summary>
		/// マージ中かどうかの判定.
		/// </summary>
		private bool IsMerging()
		{
			return this.m_fsmState.IsCurrent(State_Merge);
		}

		/// <summary>
		/// マンドラゴラAIの取得.
		/// </summary>
		/// <param name="i_height">Height.</param>
		/// <param name="i_width">Width.</param>
		private Character.MandragoraAI GetMandragoraAIFromPoint(int i_height, int i_width)
		{
			VallaraDebug.Assert((0 <= i_height) && (i_height < PlantHeightSize), "over point HeightSize! height=" + i_height + ", max=" + PlantHeightSize);
			VallaraDebug.Assert((0 <= i_width ) && (i_width  < PlantWidthSize),  "over point WidthSize! width="   + i_width  + ", max=" + PlantWidthSize);
			// Searches the point's children; the result is null when the cell holds no plant.
			return m_plantPointList[i_height, i_width].GetComponentInChildren<Character.MandragoraAI>();
		}
		#endregion

		#region Callback functions
		/// <summary>
		/// マンドラゴラが育ち切る通知.
		/// </summary>
		private void OnFinishedGrowUpMandragora(int i_mandragoraID)
		{
			// The ID is ignored; Update only needs to know that some plant finished growing.
			this.m_existFinishGrowUpMandragora = true;
		}

		/// <summary>
		/// マージ演出終了時の通知.
		/// </summary>
		private void OnFinishMergeEffect(Gameplay.Farm.MergeMandragoraScreen i_merge)
		{
			this.m_finishedMergeEffect = true;

			// The merge screen is destroyed here, once its effect reports that it has finished.
			Destroy(i_merge.gameObject);
		}
		#endregion

		#region state
		/// <summary>
		/// 状態遷移関数をFSMへ登録.
		/// </summary>
		private void RegistryState()
		{
			// Reset clears any earlier registrations before the three states are added.
			m_fsmState.Reset();
			m_fsmState.Registry(State_Core, State_Core_Begin, State_Core_End);	// 通常
			m_fsmState.Registry(State_Plant, State_Plant_Begin, State_Plant_End);	// 種植え
			m_fsmState.Registry(State_Merge, State_Merge_Begin, State_Merge_End);	// マージ実施中
		}

		#region core
		/// <summary>
		/// [コア]開始処理.
		/// </summary>
		private void State_Core_Begin()
		{
			m_currentTouchMandragora = null;
		}

		/// <summary>
		/// [コア]タッチ処理等.
		/// </summary>
		private void State_Core()
		{
			// タッチしていない場合はタッチ解除へ.
			if (!GameSystem.GameInput.IsScreenTouch()) {
				// Lifting the finger releases whichever plant was held.
				if (m_currentTouchMandragora != null) {
					m_currentTouchMandragora.ReleaseMandragora();
					m_currentTouchMandragora = null;
				}
				return;
			}

			// マンドラゴラタッチ判定.
			var touchObj = UICamera.hoveredObject;

			// タッチ中のオブジェクトが以前と変わった場合はタッチ解除へ.
			if (m_currentTouchMandragora != null && m_currentTouchMandragora.gameObject != touchObj) {
				m_currentTouchMandragora.ReleaseMandragora();
				m_currentTouchMandragora = null;
			}

			// タッチしているオブジェクトがマンドラゴラの場合は、タッチ処理.
			var mandragora = (touchObj != null) ? touchObj.GetComponent<Character.MandragoraAI>() : null;
			if (mandragora != null) {
				// The touched plant stays current, so the next frame can detect a release or a
				// change of target.
				bool result = mandragora.TouchMandragora();
				m_currentTouchMandragora = mandragora;

				// マンドラゴラ取得できたら通知.
				if (result) 
				{
					OnCoreMandragora(mandragora.MandragoraID);
					
					// After a successful touch, if no plant is sprouting or harvestable any more,
					// OnAllCoreMandragora fires.
					if (FindGrowingMandragoraCount() == 0)
					{
						OnAllCoreMandragora();
					}
				}
			}
		}

		/// <summary>
		/// [コア]終了処理.
		/// </summary>
		private void State_Core_End()
		{
			// Leaving Core, for example to Plant or Merge, must not leave a plant held.
			if (m_currentTouchMandragora != null) {
				m_currentTouchMandragora.ReleaseMandragora();
				m_currentTouchMandragora = null;
			}
		}
		#endregion

		#region plant
		/// <summary>
		/// [種植え]開始処理.
		/// </summary>
		private void State_Plant_Begin()
		{
			// Rows become touchable and plants do not, so hovering picks a row.
			SetEnableColliderOfLine(true);
			m_currentTouchLine = null;
			m_cursorSeed = CreateCursorSeed(m_currentSeed);
		}

		/// <summary>
		/// [種植え]タッチ処理等.
		///   ・線判定.
		///   ・種の座標更新.
		/// </summary>
		private void State_Plant()
		{
			// 生成した種の座標更新.
			UpdateCursorPosition();

			// 線判定.
			var touchObj = UICamera.hoveredObject;
			// If the same row is still hovered, the effect is already in place. The cursor has
			// been updated before this check either way.
			if (touchObj != null && 
			    m_currentTouchLine != null && 
			    touchObj == m_currentTouchLine.LineObject) return;

			// Any hovered object that is not a row, or no object at all, clears the selection.
			m_currentTouchLine = m_plantLineList.Find((line) =>
			{
				return (line.LineObject == touchObj);
			});

			// タッチしている線がある場合は、エフェクトを表示.
			if (m_currentTouchLine != null) {
				this.m_lineEffect.SetActive(true);
				// The outline moves to the hovered row's position.
				this.m_lineEffect.transform.localPosition = touchObj.transform.localPosition;
			}
			else {
				this.m_lineEffect.SetActive(false);
			}
		}

		/// <summary>
		/// [種植え]終了処理.
		/// </summary>
		private void State_Plant_End()
		{
			// Runs after ChangeCoreMode has already planted along this row.
			m_currentTouchLine = null;
			SetEnableColliderOfLine(false);
			this.m_lineEffect.SetActive(false);
			// The cursor seed exists only during Plant, created on entry and destroyed here.
			Destroy(m_cursorSeed);
		}
		#endregion

		#region merge
		/// <summary>
		/// [マージ]開始処理.
		/// </summary>
		private void State_Merge_Begin()
		{
			// Each merge starts at ReadyMerge, including one chained from a previous merge.
			this.m_mergePhase = EMergePhase.ReadyMerge;
			
			// マージ結果取得.
			this.m_mergeInformation = Vallara.Singleton<Mandragora.GrowPointManager>.Instance.MergeMandragora();

			// タイマーリセット.
			this.m_mergeFadeTimer.Reset();
			// Both timers start over for this merge.
			this.m_mergeReadyTimer.Reset();

			// マージ演出の為、パワーエフェクトをつける.
			foreach (var pointInfo in this.m_mergeInformation.PointInfoList) {
				var mandragoraAI = this.GetMandragoraAIFromPoint(pointInfo.HeightIndex, pointInfo.WidthIndex);
				VallaraDebug.NullAssert(mandragoraAI, "Not found MandragoraAI! height=" + pointInfo.HeightIndex + ", width=" + pointInfo.WidthIndex);
				// Lifts each merging plant above the fade sprite so it stays visible while the
				// screen dims.
				mandragoraAI.SetSpriteDepth(this.m_mergeFadeSprite.depth + 1);
				mandragoraAI.CreatePowerEffect();
			}
			
			// SE.
			Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.StopAllSE();
			// Other sound effects are stopped first so the merge sound plays alone.
			Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Merge_Sync);
		}
		
		/// <summary>
		/// [マージ]処理.
		/// </summary>
		private void State_Merge()
		{
			// With no merge result there is nothing to play, so the farm returns to Core.
			if (this.m_mergeInformation == null) {
				m_fsmState.ChangeState(State_Core);
				return;
			}

			switch (this.m_mergePhase) {
			case EMergePhase.ReadyMerge:
				// マージ実施準備.
				if (this.State_Merge_Ready()) {	// 準備出来たら次の処理へ.
					this.m_mergePhase = EMergePhase.MergeEffect;
					// The merge screen's finish callback later sets m_finishedMergeEffect and
					// destroys the screen.
					var merge = GameObject.Instantiate(this.m_mergeEffectPrefab) as Gameplay.Farm.MergeMandragoraScreen;
					VallaraDebug.NullAssert(merge, "Not set MergeMandragoraScreen!");
					GameSystem.GameUtility.AttachParentGameObject(merge.gameObject, this.gameObject);

					// 演出はマージ後のマンドラゴラで表示させる為、マンドラゴラID取得.
					var pointInfo = this.m_mergeInformation.PointInfoList.Find((info) =>
					{
						// The effect shows the first cell whose after-merge ID is nonzero.
						return (info.AfterMandragoraID != 0);
					});
					VallaraDebug.NullAssert(pointInfo, "Not set m_mergeInformation");
					
					merge.m_onFinishEffect += OnFinishMergeEffect;
					merge.MandragoraID = pointInfo.AfterMandragoraID;
					// Cleared after subscribing, so only this screen's callback can end the
					// MergeEffect phase.
					this.m_finishedMergeEffect = false;
				}
				break;
			case EMergePhase.MergeEffect:
				// マージ演出.
				if (this.State_Merge_Effect()) {
					this.m_mergePhase = EMergePhase.AfterMerge;
					// The fade timer is reused to fade the overlay back out.
					this.m_mergeFadeTimer.Reset();
				}
				break;
			case EMergePhase.AfterMerge:
				// マージ後.
				if (this.State_Merge_After()) {
					// マージ出来るならまたマージ状態になる、出来なければコアモードへ移行.
					if (Vallara.Singleton<Mandragora.GrowPointManager>.Instance.CanMerge()) {
						m_fsmState.ChangeState(State_Merge);
					}
					else {
						m_fsmState.ChangeState(State_Core);
					}
				}
				
				break;
			}
		}
		
		/// <summary>
		/// [マージ]終了処理.
		/// </summary>
		private void State_Merge_End()
		{
			// Any exit from Merge clears the result and hides the overlay.
			this.m_mergeInformation = null;
			this.m_mergeFadeSprite.alpha = 0.0f;
		}

		/// <summary>
		/// マージの準備.
		/// </summary>
		private bool State_Merge_Ready()
		{
			// フェードを開始する.
			if (!this.m_mergeFadeTimer.IsOver()) {
				this.m_mergeFadeTimer.Update();
				// For example, a TimePercent of 0.5 with a fade alpha of 0.7 gives 0.35.
				var alpha = this.m_mergeFadeTimer.TimePercent * this.m_mergeFadeAlpha;
				this.m_mergeFadeSprite.alpha = alpha;
			}

			// 準備時間経過するまで待機.
			this.m_mergeReadyTimer.Update();
			if (!this.m_mergeReadyTimer.IsOver()) {
				return false;
			}

			// マージ対象を次成長へ変化させ、パワーエフェクトを消す.
			foreach (var pointInfo in this.m_mergeInformation.PointInfoList) {
				var mandragoraAI = this.GetMandragoraAIFromPoint(pointInfo.HeightIndex, pointInfo.WidthIndex);
				VallaraDebug.NullAssert(mandragoraAI, "Not found MandragoraAI! height=" + pointInfo.HeightIndex + ", width=" + pointInfo.WidthIndex);
				// Each merging plant turns into its after-merge ID and drops its raised depth and
				// power effect.
				mandragoraAI.ConvertMandragora(pointInfo.AfterMandragoraID);
				mandragoraAI.ResetSpriteDepth();
				mandragoraAI.ClearPowerEffect();
			}
			
			// 演出へ.
			return true;
		}
		
		/// <summary>
		/// マージの演出.
		/// </summary>
		private bool State_Merge_Effect()
		{
			return this.m_finishedMergeEffect;
		}
		
		/// <summary>
		/// マージ後の処理.
		/// </summary>
		private bool State_Merge_After()
		{
			// フェードを戻す.
			this.m_mergeFadeTimer.Update();
			// Mirrors the fade-in; for example, a TimePercent of 0.25 gives 0.75 × 0.7 = 0.525.
			var alpha = (1.0f - this.m_mergeFadeTimer.TimePercent) * this.m_mergeFadeAlpha;
			this.m_mergeFadeSprite.alpha = alpha;

			return this.m_mergeFadeTimer.IsOver();
		}
		#endregion
		#endregion

		/// <summary>
		/// ラインの情報.
		/// </summary>
		private class LineInformation
		{
			/// <summary>
			/// The line object.
			/// </summary>
			public GameObject LineObject { get; private set; }
			/// <summary>
			/// The index of the line.
			/// </summary>
			public int LineIndex { get; private set; }	
			/// <summary>
			/// The collider.
			/// </summary>
			public Collider LineCollider { get; private set; }

			public LineInformation(GameObject i_obj, int i_index)
			{
				LineObject = i_obj;
				LineIndex = i_index;
				// A null object gives a null collider, and SetEnableColliderOfLine skips such
				// lines.
				LineCollider = (i_obj != null) ? i_obj.GetComponent<Collider>() : null;
			}
		}

		/// <summary>
		/// The phases run in this order inside State_Merge.
		/// </summary>
		private enum EMergePhase
		{
			ReadyMerge,	// マージ演出の準備.
			MergeEffect,	// マージ演出.
			AfterMerge,	// マージ後.
		}
	}
}

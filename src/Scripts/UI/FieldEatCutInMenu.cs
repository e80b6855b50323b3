/*
 * Plays the harvest eating sequence. Awake locks touch and turns off shake, then commits the
 * reserved hamsters to the field, drops mandragoras, builds one list row per stored crop, picks
 * the rarest ID and clears the crop storage. Start leaves at once when there is no rare ID;
 * otherwise it creates the eat cut-in and parks the list panel one cell low. When the cut-in
 * raises OnStartEat, a state machine loops MovePanel, Shot and StayPanel. Each pass slides the
 * panel, shoots objects for one row and counts the hamster display up by that row's added count.
 * After the last row it ends the cut-in, whose finish returns to the Main menu. Holding a touch
 * switches every duration to its high-speed value.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI {
internal class FieldEatCutInMenu : FieldMenuBase
{
	//-------------------------------------------------
	// 定数宣言.
	//-------------------------------------------------
	private const int FALL_MAX = 10;

	//-------------------------------------------------
	// タイム情報クラス.
	//-------------------------------------------------
	[System.Serializable]
	private class TimeInfo
	{
		[SerializeField]
		private float m_normal = 0.5f;  // 通常状態の時間.
		public float Normal {get{return m_normal;}}

		[SerializeField]
		private float m_hiSpeed = 0.1f;  // 高速状態の時間.
		public float HiSpeed {get{return m_hiSpeed;}}
	}

	//-------------------------------------------------
	// SeriazlayzField.
	//-------------------------------------------------
	[SerializeField]
	private UIPanel m_historyPanel;
	[SerializeField]
	private UIGrid m_historyGrid;
	[SerializeField]
	private Gameplay.HamCountTextBox m_hamCountTextBox;
	[SerializeField]
	private GameObject m_shotField;
	[SerializeField]
	private GameObject m_shotTarget;
	[SerializeField]
	private string m_historyResource = string.Empty;
	[SerializeField]
	private TimeInfo m_slideTime = new TimeInfo();  // リスト表示のスライド時間.
	[SerializeField]
	private TimeInfo m_alphaTime = new TimeInfo();  // リスト表示のアルファ時間.
	[SerializeField]
	private TimeInfo m_stayTime = new TimeInfo();  // リスト表示の停滞する時間.
	[SerializeField]
	private TimeInfo m_shotMoveTimeMin = new TimeInfo();  // とりいれ中の動いている時間(最小値).
	[SerializeField]
	private TimeInfo m_shotMoveTimeMax = new TimeInfo();  // とりいれ中の動いている時間(最大値).
	[SerializeField]
	private TimeInfo m_shotAlphaTime = new TimeInfo();  // とりいれ中のアルファ時間.
	[SerializeField]
	private TimeInfo m_countUpTime = new TimeInfo();  // ハムカウントアップ時間.

	//-------------------------------------------------
	// the others.
	//-------------------------------------------------
	protected CutIn.EatCutIn m_cutIn;

	private List<FieldCropHistoryItem> m_historyItemList = new List<FieldCropHistoryItem>();  // とりいれリストのアイテムリスト.
	private int m_currentHistoryIndex = 0;  // 現在のとりいれリストの番号.
	private Vallara.FSMState m_fsmState = new Vallara.FSMState();  // ステートマシン.
	private Vallara.Timer m_stayTimer = new Vallara.Timer();  // リスト毎の停止タイマー.
	/// <summary>
	/// Base for the hamster display. It starts at the pre-harvest count and grows by one row's
	/// AddCount each time the Shot state ends after a row has been shot.
	/// </summary>
	private ulong m_currentCount = 0;  // 現在のハム数.
	private bool m_hiSpeedMode = false;  // 高速モードフラグ.
	private Vallara.Timer m_countUpTimer = new Vallara.Timer();  // ハム増加演出タイマー.
	/// <summary>
	/// Pool of shot objects collected once in AwakeInternal and reused for every row.
	/// </summary>
	private List<FieldCropHistoryShot> m_shotObjList = new List<FieldCropHistoryShot>();  // とりいれで飛ばすオブジェクトリスト.
	private int m_rareMandragoraID = 0;  // もっとも希少価値の高いマンドラゴラのID.
	private TweenAlpha m_currentTweenAlpha;  // Alpha用現在のアニメーション.
	private TweenPosition m_currentTweenPos;  // Position用現在のアニメーション.
	/// <summary>
	/// Shots still in flight for the current row. ShotMandragora sets it and OnFinishShot lowers
	/// it, and the Shot state waits until it reaches zero.
	/// </summary>
	private int m_shootingCount  = 0;  // とりいれ中のオブジェクトの数.
	private bool m_countUpFlag = false;  // ハムカウント増加しているかフラグ.
	/// <summary>
	/// Shake state saved in Awake and restored in OnRelease.
	/// </summary>
	private bool m_prevShakeFlag = true;  // ゲーム初めにパンをしていたか.

    //-------------------------------------------------
    // Define property.
    //-------------------------------------------------
	public ulong HamsterCount
	{
		set
		{
			if (m_hamCountTextBox != null) {
				m_hamCountTextBox.Count = value;
			}
		}
	}

	public float SlideTime
	{
		// Every duration getter picks the high-speed or normal value by m_hiSpeedMode, so a read
		// made after a touch change returns the new mode's time.
		get{return m_hiSpeedMode ? m_slideTime.HiSpeed : m_slideTime.Normal;}
	}

	public float AlphaTime
	{
		get{return m_hiSpeedMode ? m_alphaTime.HiSpeed : m_alphaTime.Normal;}
	}

	public float StayTime
	{
		get{return m_hiSpeedMode ? m_stayTime.HiSpeed : m_stayTime.Normal;}
	}

	public float ShotAlphaTime
	{
		get{return m_hiSpeedMode ? m_shotAlphaTime.HiSpeed : m_shotAlphaTime.Normal;}
	}

	public float CountUpTime
	{
		get{return m_hiSpeedMode ? m_countUpTime.HiSpeed : m_countUpTime.Normal;}
	}

	public float ShotMoveTime
	{
		// Each read draws a fresh random value between min and max for the current mode, so every
		// shot object gets its own move time.
		get{return m_hiSpeedMode ? Random.Range(m_shotMoveTimeMin.HiSpeed, m_shotMoveTimeMax.HiSpeed) : Random.Range(m_shotMoveTimeMin.Normal, m_shotMoveTimeMax.Normal);}
	}

	//-------------------------------------------------
    // Event method.
    //-------------------------------------------------
	protected override void Awake()
	{
		base.Awake ();

		if (m_hamCountTextBox == null) {
			// Falls back to a child component when the inspector field is empty.
			m_hamCountTextBox = GetComponentInChildren<Gameplay.HamCountTextBox> ();
		}

		// タッチ入力をできなくする.
		Gameplay.FieldManager.Instance.LockTouch();

		// パンを一時的に解除().
		m_prevShakeFlag = GameSystem.GameShake.ShakeEnable;
		GameSystem.GameShake.ShakeEnable = false;

		// 内部初期化.
		AwakeInternal ();
	}

	/// <summary>
	/// Ons the start.
	/// </summary>
	private void Start()
	{
		// マンドラゴラ情報が無い場合
		if (m_rareMandragoraID == 0) {
			// メニュー終了.
			OnReturn ();
			// With no rarest mandragora, no cut-in is created and OnReturn goes straight back to
			// the Main menu.
			return;
		}

		// 食べるカットイン作成.
		CreateEatCutIn (m_rareMandragoraID);

		// パネルを非表示に.
		Vector3 localPosition = m_historyPanel.transform.localPosition;
		// The panel starts one grid cell below its resting place and disabled. OnStartEat enables
		// it, and each MovePanel step lifts it by one cellHeight. With a cellHeight of 40 it
		// starts at y-40, and the first slide brings it back to y.
		localPosition.y -= m_historyGrid.cellHeight;
		m_historyPanel.transform.localPosition = localPosition;
		m_historyPanel.enabled = false;

		// タイマー設定.
		m_stayTimer.Set (StayTime);
		// The timers take the durations of the mode current at Start; UpdateHiSpeed adjusts them
		// later.
		m_countUpTimer.Set (CountUpTime);

		// 待機ステートへ.
		m_fsmState.ChangeState (State_Idle);
	}

    /// <summary>
    /// Raises the update event.
    /// </summary>
    protected override void Update()
    {
		// 位置調整.
		UpdatePanelPosition ();

		// タッチ状態の更新.
		UpdateHiSpeed ();

		// ステートマシン更新.
		m_fsmState.Update ();
	}

	protected override void OnRelease()
	{
		base.OnRelease ();

		// Undoes the touch lock and the shake change made in Awake.
		Gameplay.FieldManager.Instance.UnlockTouch ();

		GameSystem.GameShake.ShakeEnable = m_prevShakeFlag;
	}

	/// <summary>
	/// a wake internal.
	/// </summary>
	protected virtual void AwakeInternal()
	{
		// ステートの登録.
		RegistryState ();

		// 飛んでくるとりいれオブジェクトの収集.
		CollectShotObject ();

		// The reserved hamsters are committed to the field up front; the list and the count-up
		// below only replay them on screen. Every CropStorage read in this method comes before the
		// final Reset.
		ulong addHamCount = Vallara.Singleton<Mandragora.CropStorage>.Instance.ComputeReserveAddCount ();
		Gameplay.FieldManager.Instance.AddHamster (addHamCount);

		// マンドラゴラを落とす
		MandragoraFalls(Vallara.Singleton<Mandragora.CropStorage>.Instance.GetHistory(FALL_MAX));

		// とりいれ前のハム数を取得.
		m_currentCount = Vallara.Singleton<SaveSystem.SaveVariable>.Instance.HamsterCount;
		// The display starts at the saved count minus the reserve. With 540 saved and 40 reserved
		// it starts at 500 and climbs back to 540 as the rows play.
		m_currentCount -= Vallara.Singleton<Mandragora.CropStorage>.Instance.ComputeReserveAddCount ();
		HamsterCount = m_currentCount;

		// とりいれアイテムのリスト作成.
		List<Mandragora.CropStorage.CropInformation> storageList = Vallara.Singleton<Mandragora.CropStorage>.Instance.GetStorage();
		foreach(Mandragora.CropStorage.CropInformation currentInfo in storageList) {
			// Creates one row per storage entry, in storage order.
			CreateCropHistoryItem(currentInfo.MandragoraID, currentInfo.CropCount, currentInfo.ReserveAddCount);
		}

		// リポジション.
		m_historyGrid.sorting = UIGrid.Sorting.Alphabetic;  // レア度でソートすると最初に召喚したマンドラゴラから表示などになるので、IDでソートしてリストをしっかりと出す.
		// Rows are named History_ plus the ID padded to three digits, so alphabetic order follows
		// the ID: History_007 comes before History_012.
		m_historyGrid.Reposition ();

		// 食べる時のラストに表示するマンドラゴラを取得する.
		m_rareMandragoraID = Vallara.Singleton<Mandragora.CropStorage>.Instance.FindMostRare ();

		// 集計のストレージをクリアする.
		Vallara.Singleton<Mandragora.CropStorage>.Instance.Reset ();
	}

	/// <summary>
	/// _mandragora falls.
	/// </summary>
	protected void MandragoraFalls(int[] i_mandragoraList) {
		// The tutorial subclass also calls this, passing a fixed ID array instead of the crop
		// history.
		Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.ResetPosition();

		Vallara.VallaraDebug.NullAssert (Gameplay.FieldManager.Instance, "Not created FieldManager!");

		Gameplay.FieldManager.Instance.MandragoraFalls (i_mandragoraList);
	}

	/// <summary>
	/// a create eat cut in.
	/// </summary>
	protected void CreateEatCutIn(int i_mandragoraID)
	{
		// OnStartEat starts the list animation and OnFinishCutIn leaves the menu; both are virtual
		// so a subclass can replace them.
		m_cutIn = CutIn.EatCutIn.CreateCutIn (gameObject, i_mandragoraID);
		m_cutIn.OnStartEat += OnStartEat;
		m_cutIn.OnFinishCutIn += OnFinishCutIn;
	}

	/// <summary>
	/// Creates the crop history item.
	/// </summary>
	private void CreateCropHistoryItem(int i_id, int i_count, ulong i_add)
	{
		GameObject historyObj = Vallara.Singleton<GameSystem.ResourceCache>.Instance.LoadGameObject(m_historyResource);
		GameSystem.GameUtility.AttachParentGameObject(ref historyObj, m_historyGrid.gameObject);
		FieldCropHistoryItem item = historyObj.GetComponent<FieldCropHistoryItem>();
		Vallara.VallaraDebug.NullAssert(item, "Not found FieldCropHistoryItem!");
		// The row name sets its place in the alphabetic grid sort.
		historyObj.name = "History_" + i_id.ToString("D3");
		item.MandragoraID = i_id;
		item.Count = i_count;
		item.AddCount = i_add;

		// NextHistory and the Shot state reach rows through this list by m_currentHistoryIndex.
		m_historyItemList.Add(item);
	}

	/// <summary>
	/// Collects the shot object.
	/// Note:この関数は1フレーム内で実行する.
	/// </summary>
	private void CollectShotObject()
	{
		if (m_shotField == null) {
			return;
		}

		// Shot objects come from m_shotField's children. Each is reset, given times and subscribed
		// to OnFinishShot once, because this runs only from AwakeInternal.
		FieldCropHistoryShot[] shotObjects = m_shotField.GetComponentsInChildren<FieldCropHistoryShot> ();
		m_shotObjList.AddRange (shotObjects);

		foreach (FieldCropHistoryShot currentObj in m_shotObjList) {
			currentObj.Reset ();
			currentObj.MoveTime = ShotMoveTime;
			currentObj.AlphaTime = ShotAlphaTime;
			currentObj.OnFinished += OnFinishShot;
		}
	}

	private void UpdatePanelPosition()
	{
		// パネルとグリッドとの位置調整.
		Vector2 clipOffset = m_historyPanel.clipOffset;
		// Moving clipOffset opposite to the panel keeps the clip window fixed on screen while the
		// rows scroll through it.
		clipOffset.y = -m_historyPanel.transform.localPosition.y;
		m_historyPanel.clipOffset = clipOffset;
	}

	private void UpdateHiSpeed()
	{
		// タッチ状態の更新.
		bool oldHiSpeed = m_hiSpeedMode;
		m_hiSpeedMode = GameSystem.GameInput.IsScreenTouch ();

		// Durations are rewritten only on the frame the touch state changes.
		if (oldHiSpeed == m_hiSpeedMode) {
			return;
		}

		// タッチによって時間が変わるものは、現在の値を一度更新しておく.
		if (m_currentTweenAlpha != null) {
			m_currentTweenAlpha.duration = AlphaTime;
		}
		if (m_currentTweenPos != null) {
			m_currentTweenPos.duration = SlideTime;
		}
		// The remaining time is clamped to the new duration. Switching to a 0.1 high-speed stay
		// with 0.4 left gives 0.1; switching back to 0.5 keeps 0.1.
		m_stayTimer.TimeDuration = StayTime;
		m_stayTimer.TimeLeft = StayTime < m_stayTimer.TimeLeft ? StayTime : m_stayTimer.TimeLeft;  // タイマーの値が大きいと、タイマーが終了しない.
		m_countUpTimer.TimeDuration = CountUpTime;
		m_countUpTimer.TimeLeft = CountUpTime < m_countUpTimer.TimeLeft ? CountUpTime : m_countUpTimer.TimeLeft;  // タイマーの値が大きいと、タイマーが終了しない.
		// In-flight shots get a new random move time and alpha time for the new mode.
		foreach (FieldCropHistoryShot currentObj in m_shotObjList) {
			currentObj.MoveTime = ShotMoveTime;
			currentObj.AlphaTime = ShotAlphaTime;
		}
	}

	private void NextHistory()
	{
		// Reached only from StayPanel, which the Shot state enters only while the index is below
		// the list count.
		FieldCropHistoryItem item = m_historyItemList[m_currentHistoryIndex];

		// とりいれのマンドラゴラ飛ばす.
		ShotMandragora(item);

		// ローカを飛ばした物を透明にする.
		m_currentTweenAlpha = TweenAlpha.Begin (item.gameObject, AlphaTime, 0.0f);
		// Clearing onFinished first drops any callback left on a reused tween component, so only
		// OnEndTweenAlphaOfPanel runs.
		m_currentTweenAlpha.onFinished.Clear ();
		m_currentTweenAlpha.onFinished.Add (new EventDelegate (OnEndTweenAlphaOfPanel));

		// 次のアイテムの番号.
		m_currentHistoryIndex++;
	}

	private void ShotMandragora(FieldCropHistoryItem i_cropItem)
	{
		Vallara.VallaraDebug.NullAssert (i_cropItem, "Not set i_cropItem!");

		// カウント初期化.
		m_shootingCount = 0;

		// The count-up waits for the first shot of this row to land.
		m_countUpFlag = false;

		// マンドラゴラ情報取得.
		Mandragora.MandragoraInformation mandragoraInfo = Vallara.Singleton<Mandragora.MandragoraTable>.Instance.GetInfo (i_cropItem.MandragoraID);
		Vallara.VallaraDebug.NullAssert (mandragoraInfo, "Not found MandragoraInformation! id=" + i_cropItem.MandragoraID);

		// とりいれた際に吹き飛んで行く先の座標作成.
		BoxCollider2D collider2d = m_shotTarget.GetComponent<BoxCollider2D> ();
		// Scatter targets fall inside the target's BoxCollider2D. A target at (100,50) with size
		// (200,80) gives random points between (0,10) and (200,90).
		Vector2 halfSize = new Vector2 (collider2d.size.x * 0.5f, collider2d.size.y * 0.5f);
		Vector2 targetPosition = m_shotTarget.transform.localPosition;
		Vector2 scatterStartPosition = targetPosition - halfSize;  // ちらばり開始座標.
		Vector2 scatterEndPosition = targetPosition + halfSize;  // ちらばり終了座標.

		// ハムスター表示用オブジェクトリストから適切な個数分の物を使用する.
		foreach(FieldCropHistoryShot currentObj in m_shotObjList) {
			// 散らばり座標をランダムで取得.
			Vector2 scatterPosition = GameSystem.GameUtility.GetRandomVector2 (scatterStartPosition, scatterEndPosition);

			// とりいれ飛ばすマンドラゴラ生成.
			currentObj.StartShot(mandragoraInfo, scatterPosition);

			// カウント増加.
			m_shootingCount++;

			// 個数分処理していたら終了.
			if (i_cropItem.Count <= m_shootingCount) {
				// The check follows the launch, so a non-empty pool always launches at least one.
				// Count 3 with 10 pooled objects launches 3, and Count 20 launches all 10.
				break;
			}
		}
	}

	/// <summary>
	/// on return.
	/// </summary>
	public override void OnReturn()
	{
		base.OnReturn ();

		SendCommand (GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString());
	}

	/// <summary>
	/// a on start eat.
	/// </summary>
	protected virtual void OnStartEat()
	{
		// The panel stays disabled until the cut-in signals the start of eating.
		m_historyPanel.enabled = true;

		m_fsmState.ChangeState (State_MovePanel);
	}
	
	/// <summary>
	/// a on finish cut in.
	/// </summary>
	protected virtual void OnFinishCutIn()
	{
		// The cut-in's end returns to the Main menu through OnReturn.
		OnReturn ();
	}

	/// <summary>
	/// ステート：リストの移動終了.
	/// </summary>
	private void OnEndTweenMoveOfPanel()
	{
		m_currentTweenPos = null;
		// The slide has finished, so the next row can be shot.
		m_fsmState.ChangeState (State_Shot);
	}

	/// <summary>
	/// ステート：リストのフレードアウト終了.
	/// </summary>
	private void OnEndTweenAlphaOfPanel()
	{
		m_currentTweenAlpha = null;
	}

	/// <summary>
	/// とりいれオブジェクトの演出終了.
	/// </summary>
	private void OnFinishShot()
	{
		// The first landing starts the count-up even while other shots are still flying.
		m_countUpFlag = true;
		m_shootingCount--;
	}

	//-------------------------------------------------
	// ステート.
	//-------------------------------------------------
	/// <summary>
	/// ステートの登録.
	/// </summary>
	private void RegistryState()
	{
		// The states are cleared and registered in AwakeInternal, before Start enters State_Idle.
		m_fsmState.Reset ();
		m_fsmState.Registry (State_Idle, State_Idle_Begin, State_Idle_End);
		m_fsmState.Registry (State_MovePanel, State_MovePanel_Begin, State_MovePanel_End);
		m_fsmState.Registry (State_Shot, State_Shot_Begin, State_Shot_End);
		m_fsmState.Registry (State_StayPanel, State_StayPanel_Begin, State_StayPanel_End);
	}

	/// <summary>
	/// a state_ idle_ begin.
	/// </summary>
	private void State_Idle_Begin()
	{
	}

	/// <summary>
	/// a state_ idle.
	/// </summary>
	private void State_Idle()
	{
	}

	/// <summary>
	/// a state_ idle_ end.
	/// </summary>
	private void State_Idle_End()
	{
	}

	/// <summary>
	/// a state_ move panel_ begin.
	/// </summary>
	private void State_MovePanel_Begin()
	{
		Vector3 targetPos = m_historyPanel.transform.localPosition;
		targetPos.y += m_historyGrid.cellHeight;
		// Lifts the panel by one grid cell over SlideTime; UpdateHiSpeed may change the duration
		// mid-slide.
		m_currentTweenPos = TweenPosition.Begin (m_historyPanel.gameObject, SlideTime, targetPos);
		m_currentTweenPos.onFinished.Clear ();
		m_currentTweenPos.onFinished.Add (new EventDelegate (OnEndTweenMoveOfPanel));
	}

	/// <summary>
	/// a state_ move panel.
	/// </summary>
	private void State_MovePanel()
	{
	}

	/// <summary>
	/// a state_ move panel_ end.
	/// </summary>
	private void State_MovePanel_End()
	{
	}

	/// <summary>
	/// a state_ shot_ begin.
	/// </summary>
	private void State_Shot_Begin()
	{
		// The count-up restarts from zero for every row.
		m_countUpTimer.Reset ();
	}

	/// <summary>
	/// a state_ shot.
	/// </summary>
	private void State_Shot()
	{
		// ハムカウントアップ更新.
		if ((m_countUpFlag || m_shootingCount <= 0) && m_currentHistoryIndex > 0) {
			// ハムカウントアップ時間更新.
			m_countUpTimer.Update ();

			// 現在のリスト位置から、追加ハム数を取得.
			int index = m_currentHistoryIndex - 1;
			// Counting runs once a shot has landed or nothing is in flight, and never on the first
			// pass, where index 0 means no row has been shot yet.
			FieldCropHistoryItem item = m_historyItemList [index];

			double addCount = item.AddCount;
			double countUp = addCount * m_countUpTimer.TimePercent;
			// With a base of 500, AddCount 40 and TimePercent 0.33, countUp is 13.2, truncated to
			// 13, so 513 is shown.
			HamsterCount = m_currentCount + (ulong)countUp;
		}

		// 飛ばしたとりいれオブジェクト再生ここまで.
		if (m_shootingCount <= 0) {
			// ハムカウントアップしているならここで終了するまで待つ.
			if (m_currentHistoryIndex > 0 && !m_countUpTimer.IsOver ()) {
				// Moving on waits until the count-up timer completes.
				return;
			}

			// 次のアイテムがあるなら.
			if (m_currentHistoryIndex < m_historyItemList.Count) {
				// Leaving Shot runs State_Shot_End, which commits the row's AddCount to the base
				// before the next row.
				m_fsmState.ChangeState (State_StayPanel);
			} else {
				// ここでカットイン演出の終了をする.
				m_cutIn.EndEatCutIn();

				// 待機ステートに.
				m_fsmState.ChangeState (State_Idle);
			}
		}
	}

	/// <summary>
	/// a state_ shot_ end.
	/// </summary>
	private void State_Shot_End()
	{
		// ハムカウント更新.
		if (m_currentHistoryIndex > 0) {
			// 現在のリスト位置から、追加ハム数を取得.
			int index = m_currentHistoryIndex - 1;
			FieldCropHistoryItem item = m_historyItemList [index];
			// The base of 500 with AddCount 40 becomes 540, so the next row counts up from there.
			m_currentCount += item.AddCount;
		}
	}

	/// <summary>
	/// a state_ stay panel_ begin.
	/// </summary>
	private void State_StayPanel_Begin()
	{
		m_stayTimer.Reset ();
	}

	/// <summary>
	/// a state_ stay panel.
	/// </summary>
	private void State_StayPanel()
	{
		// タイマー更新.
		m_stayTimer.Update ();

		// 元のリストにアニメーション.
		if (m_stayTimer.IsOver ()) {
			// NextHistory shoots and fades the next row and advances the index; MovePanel then
			// slides to it.
			NextHistory ();
			m_fsmState.ChangeState (State_MovePanel);
		}
	}

	/// <summary>
	/// a state_ stay panel_ end.
	/// </summary>
	private void State_StayPanel_End()
	{
	}
}
} // namespace

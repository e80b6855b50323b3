using UnityEngine;

namespace UI {
internal class FieldTutorialEatCutInMenu : FieldEatCutInMenu
{
	//-------------------------------------------------
	// 定数宣言.
	//-------------------------------------------------
	private const int MANDRAGORA_ID = 1; // ニンジン
	private const ulong MANDRAGORA_ADD_COUNT = 100; // 増える個数
	private const float EAT_TIME = 5.0f; // 食べる時間

	/// <summary>
	/// Six drops, all with ID 1.
	/// </summary>
	private readonly int[] MANDRAGORA_RAIN = {1, 1, 1, 1, 1, 1};

	Vallara.Timer m_endTimer = new Vallara.Timer();

	//-------------------------------------------------
	// Event method.
	//-------------------------------------------------
	protected override void Awake()
	{
		base.Awake ();
	}
	
	/// <summary>
	/// Ons the start.
	/// </summary>
	private void Start()
	{
		// The timer starts in Start, so the cut-in lasts EAT_TIME, 5 seconds, from the first
		// frame.
		m_endTimer.Set (EAT_TIME);

		CreateEatCutIn (MANDRAGORA_ID);
	}

    /// <summary>
    /// Raises the update event.
    /// </summary>
    protected override void Update()
    {
		// Replaces the base Update without calling it. The cut-in ends only through this timer.
		m_endTimer.Update ();
		if (m_endTimer.IsOver ()) {
			// とりいれ演出の終了.
			m_cutIn.EndEatCutIn();
		}
	}
	
	/// <summary>
	/// The 100 starting hamsters are added before the mandragoras fall.
	/// </summary>
	protected override void AwakeInternal()
	{
		// 最初のハム数を加算する.
		Gameplay.FieldManager.Instance.AddHamster (MANDRAGORA_ADD_COUNT);

		// マンドラゴラを落とす
		MandragoraFalls(MANDRAGORA_RAIN);
	}
	
	/// <summary>
	/// a on start eat.
	/// </summary>
	protected override void OnStartEat()
	{

	}
	
	/// <summary>
	/// a on finish cut in.
	/// </summary>
	protected override void OnFinishCutIn()
	{
		// The tutorial returns to Tutorial_Main, not to Main.
		SendCommand (GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Tutorial_Main.ToString());
	}
}
} // namespace

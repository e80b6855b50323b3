/*
 * Base for menus that spell text with hamsters. It brings the spawned hamster count to what the
 * CharacterFontTable text needs, and it shows the auto-order button only when valid text exists.
 * OnAutoOrder orders every hamster AI, plays a whistle, hides the button and completes the
 * Tutorial_01 norm. OnReturn sends the Main menu command without calling base.OnReturn.
 */
using UnityEngine;

/// ---------------------------------------------
/// ハムスター列が必要なメニュー基底.
/// ---------------------------------------------
namespace UI {
internal class FieldHamTextMenuBase : FieldMenuBase
{
	//-------------------------------------------------
	// SerializeField.
	//-------------------------------------------------
	[SerializeField]
	private UIButton m_autoOrderButton;

    //-------------------------------------------------
    // Public method.
    //-------------------------------------------------
	/// <summary>
	/// ハムスターの個数を計算して、足りない要員を追加する.
	/// </summary>
	protected void RegulateHamsterCount()
	{
		ulong necessaryCount = (ulong)Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.CountNecessaryForText;
		Gameplay.FieldManager.Instance.RegulateSpawnHamsterCount (necessaryCount);
	}

	protected void ShowAutoOrderButton()
	{
		// ハム文字が有るか.
		if (Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.ValidText) {
			SetVisibleAutoOrderButton (true);
		}
	}

	protected void HideAutoOrderButton()
	{
		SetVisibleAutoOrderButton (false);
	}

	private void SetVisibleAutoOrderButton(bool i_visible)
	{
		if (m_autoOrderButton != null) {
			// Visibility is ignored when no button is assigned.
			m_autoOrderButton.gameObject.SetActive (i_visible);
		}
	}
    
    //-------------------------------------------------
    // Event method.
    //-------------------------------------------------
	/// <summary>
	/// on return.
	/// </summary>
	public override void OnReturn()
	{
		SendCommand (GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString());
	}

	/// <summary>
	/// on auto order.
	/// </summary>
	public void OnAutoOrder()
	{
		Vallara.VallaraDebug.NullAssert (m_autoOrderButton, "Not set m_autoOrderButton!");

		// 全てのハムスター改に命令する.
		GameSystem.GameVariable.SpawnHamsterAIs.ForEach((Character.HamsterAI ai) => {
				ai.AutoOrder();
				});

		// サウンドエフェクト再生
		Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Whistle);

		// ボタンを無効.
		if (m_autoOrderButton != null) {
			m_autoOrderButton.gameObject.SetActive (false);
		}

		// Runs on every press; any handling of repeats is left to NormTable.
		Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm ("Tutorial_01");
	}
}
} // namespace

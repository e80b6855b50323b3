/*
 * Commits the hamsters earned from stored crops and from the NoahManager reward to the field in
 * one AddHamster call, clears both sources and resets the space of every spawned hamster AI. It
 * then brings up a staff cut-in whose three events run in sequence: arrival shows the fixed
 * message, the end of the message sends the staff away, and the return switches back to the Main
 * menu.
 */
using UnityEngine;

namespace Gameplay.FieldUI {
internal class FieldNoahEventMenu : UI.FieldMenuBase
{
	//-------------------------------------------------
	// Const.
	//-------------------------------------------------
	private const string MESSAGE = "どうやら他のアプリから\nハムスター達が\n流れ着いたようです。";

	protected override void Awake()
	{
		base.Awake ();

		//-------------------------------------------------
		// 今回作ったマンドラゴラとノアからの報酬を反映.
		//-------------------------------------------------
		ulong reserveNum = 0;
		// The count is read before Reset on the next line, so it reflects the storage as it stood
		// when this menu opened.
		reserveNum += Vallara.Singleton<Mandragora.CropStorage>.Instance.ComputeReserveAddCount ();
		Vallara.Singleton<Mandragora.CropStorage>.Instance.Reset ();
		// Reward hamsters are read before UseRewardPoint consumes them; with no crops and no
		// reward, AddHamster receives 0.
		reserveNum += Vallara.Singleton<GameSystem.Social.NoahManager>.Instance.GetRewardIncHamsterCount ();
		Vallara.Singleton<GameSystem.Social.NoahManager>.Instance.UseRewardPoint ();

		FieldManager.Instance.AddHamster (reserveNum);

		GameSystem.GameVariable.SpawnHamsterAIs.ForEach((Character.HamsterAI ai) => {
				ai.ResetSpace ();
				});

		// スタッフを表示.
		CutIn.StaffCutIn staffCutIn = CutIn.StaffCutIn.CreateCutIn (gameObject, true);
		// These handlers only chain through the cut-in's events, so the Main menu is reached only
		// after the staff has come up, shown the message and returned.
		staffCutIn.OnEndComesUp += OnEndComesUpStaff;
		staffCutIn.OnEndMessage += OnEndMessage;
		staffCutIn.OnEndReturn += OnEndReturnStaff;
	}

	/// <summary>
	/// スタッフがトモ側から出てきた.
	/// </summary>
	private void OnEndComesUpStaff(CutIn.StaffCutIn i_cutIn)
	{
		Vallara.VallaraDebug.NullAssert (i_cutIn, "Not set i_cutIn!");

		i_cutIn.ShowMessageWindow(UI.EMessageWindowType.SmallForStaff, MESSAGE);
	}
	
	/// <summary>
	/// メッセージが表示された.
	/// </summary>
	private void OnEndMessage(CutIn.StaffCutIn i_cutIn)
	{
		i_cutIn.HideStaff ();
	}
	
	/// <summary>
	/// スタッフがトモ側へ帰った.
	/// </summary>
	private void OnEndReturnStaff(CutIn.StaffCutIn i_cutIn)
	{
		SendCommand (GameSystem.EStateCommand.SwitchMenu, UI.FieldUIManager.EMenu.Main.ToString());
	}
}
} // namespace

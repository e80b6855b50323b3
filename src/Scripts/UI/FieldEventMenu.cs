/*
 * Commits reserved crop hamsters to the field, clears the storage and resets every spawned hamster
 * AI, then looks for a completed event and returns to the Main menu when there is none. Otherwise
 * a staff cut-in shows the event's messages from the staff message table, turning action strings
 * into callbacks. When the staff returns, the event is marked shown and the game switches to the
 * Ending state or back to the Main menu, depending on the event's ActionString.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace UI {

internal class FieldEventMenu : FieldMenuBase
{
	//-------------------------------------------------
	// 定数宣言.
	//-------------------------------------------------
	private const string ACTION_HAMTEXT = "HamText";

	//-------------------------------------------------
	// the others.
	//-------------------------------------------------
	private GameSystem.EventInformation m_currentEvent;

	/// <summary>
	/// Texts for HamText actions, queued while messages are built and dequeued by OnEventHamText.
	/// </summary>
	private Queue<string> m_hamTextQueue = new Queue<string>();

	protected override void Awake()
	{
		base.Awake ();

		// カウント演出処理.
		ulong addHamCount = Vallara.Singleton<Mandragora.CropStorage>.Instance.ComputeReserveAddCount ();
		Gameplay.FieldManager.Instance.AddHamster (addHamCount);
		Vallara.Singleton<Mandragora.CropStorage>.Instance.Reset ();

		GameSystem.GameVariable.SpawnHamsterAIs.ForEach((Character.HamsterAI ai) => {
				ai.ResetSpace ();
				});

		// 確定しているイベントがない場合.
		m_currentEvent = Vallara.Singleton<GameSystem.EventTable>.Instance.FindCompleteEvent ();
		if (m_currentEvent == null) {
			SendCommand (GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString());
			return;
		}

		// スタッフを表示.
		CutIn.StaffCutIn staffCutIn = CutIn.StaffCutIn.CreateCutIn (gameObject, true);
		staffCutIn.OnEndComesUp += OnEndComesUpStaff;
		staffCutIn.OnEndMessage += OnEndMessage;
		staffCutIn.OnEndReturn += OnEndReturnStaff;
	}

	/// <summary>
	/// Gets the message action.
	/// </summary>
	private System.Action GetMessageAction(string i_action)
	{
		// "HamText:ABC" splits into HamText and ABC, queues ABC and returns OnEventHamText. A bare
		// "HamText" or an unknown name returns null, leaving the message without a callback, and
		// anything after a second colon is dropped.
		string[] param = i_action.Split(new char[]{':'});
		switch (param[0]) {
		case ACTION_HAMTEXT:
			if (param.Length > 1) {
				m_hamTextQueue.Enqueue(param[1]);
				return OnEventHamText;
			}
			break;
		}

		return null;
	}

	/// <summary>
	/// スタッフがトモ側から出てきた.
	/// </summary>
	private void OnEndComesUpStaff(CutIn.StaffCutIn i_cutIn)
	{
		// メッセージを出す.
		Vallara.VallaraDebug.NullAssert (m_currentEvent, "Not set m_currentEvent!");

		GameSystem.StaffMessageInformation[] messageActionList = Vallara.Singleton<GameSystem.StaffMessageTable>.Instance.GetMessageActionList (m_currentEvent.MessageID);

		List<MessageWindow.MessageInfo> messageList = new List<MessageWindow.MessageInfo>();
		foreach(GameSystem.StaffMessageInformation current in messageActionList) {
			// ActionInfoが無いなら、メッセージのみ設定する.
			if (string.IsNullOrEmpty(current.ActionInfo)) {
				messageList.Add(new MessageWindow.MessageInfo(current.Message));
			} else {  // ActionInfoがあるときはデリゲートを生成.
				// The callback may be null, so the message is added without an action.
				System.Action callback = GetMessageAction(current.ActionInfo);
				messageList.Add(new MessageWindow.MessageInfo(current.Message, callback));
			}
		}

		i_cutIn.ShowMessageWindow(EMessageWindowType.SmallForStaff, messageList.ToArray());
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
		Vallara.VallaraDebug.NullAssert (m_currentEvent, "Not set m_currentEvent!");

		// イベントを閲覧したことにする.
		Vallara.Singleton<GameSystem.EventTable>.Instance.ShowedEvent(m_currentEvent.ID, m_currentEvent.Type);

		// Only "Ending" leaves the field state; every other value returns to the Main menu.
		switch (m_currentEvent.ActionString) {
		// エンディング.
		case "Ending":
			SendCommand(GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.Ending.ToString());
			break;

		default:
			SendCommand (GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString());
			break;
		}
	}

	private void OnEventHamText()
	{
		// Texts come out first-in first-out, in the order GetMessageAction queued them.
		string text = m_hamTextQueue.Dequeue ();
		Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.SetText (text);

		// The spawned hamsters are brought to the number the new text needs, then every AI is
		// ordered into place.
		ulong needCount = (ulong)Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.CountNecessaryForText;
		Gameplay.FieldManager.Instance.RegulateSpawnHamsterCount (needCount);
		GameSystem.GameVariable.SpawnHamsterAIs.ForEach((Character.HamsterAI ai) => {
				ai.AutoOrder();
				});
	}
}
} // namespace

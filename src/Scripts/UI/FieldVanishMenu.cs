/*
 * Plays the meteor event. Awake mutes the BGM after saving its volume, locks touch and registers
 * two states. Start enters Meteor, which sends every hamster AI escaping and plays the meteor
 * sound, then waits for the meteor effect to stop. Leaving it completes a norm, logs the vanish
 * and wipes out the hamsters. EarthDamage then waits until all listed effects have stopped, and
 * End switches to the Main menu, unlocks touch and restores the BGM volume.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI {
internal class FieldVanishMenu : FieldMenuBase
{
	//-------------------------------------------------
	// Const.
	//-------------------------------------------------
	private const float ESCAPE_TIME = 5.0f;
	
	//-------------------------------------------------
	// SerializeField.
	//-------------------------------------------------
	[SerializeField]
	private ParticleSystem m_meteorEffect;
	[SerializeField]
	private List<ParticleSystem> m_effectList = new List<ParticleSystem>();

	//-------------------------------------------------
	// the others.
	//-------------------------------------------------
	private Vallara.FSMState m_fsmState = new Vallara.FSMState();
	/// <summary>
	/// Saved in Awake and restored only by End.
	/// </summary>
	private float m_oldBGMVolume;

	protected override void Awake()
	{
		base.Awake ();

		// 一時的にBGMを消す.
		m_oldBGMVolume = Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.BGMVolume;
		Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.BGMVolume = 0.0f;

		// タッチ入力をできなくする.
		Gameplay.FieldManager.Instance.LockTouch();

		// イベント用ステート
		RegistryState();
    }
    
	private void Start()
	{
		// Entering Meteor runs State_Meteor_Begin, which starts the escape and the sound.
		m_fsmState.ChangeState (State_Meteor);
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	protected override void Update()
	{
		base.Update ();

		// ステートマシン更新.
		m_fsmState.Update ();
	}

	/// <summary>
	/// ステートの登録.
	/// </summary>
	private void RegistryState()
	{
		m_fsmState.Reset ();
		m_fsmState.Registry (State_Meteor, State_Meteor_Begin, State_Meteor_End);
		m_fsmState.Registry (State_EarthDamage, State_EarthDamage_Begin, State_EarthDamage_End);
	}

	/// <summary>
	/// 演出の終了.
	/// </summary>
	private void End()
	{
		// フィールドメニューに遷移
		SendCommand(GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.Main.ToString());

		// フィールドのタッチ入力を有効.
		Gameplay.FieldManager.Instance.UnlockTouch();

		// 短時間のみ設定していた音をOFFしたのをもどす.
		Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.BGMVolume = m_oldBGMVolume;
	}

	//-------------------------------------------------
	// State method.
	//-------------------------------------------------
	/// <summary>
	/// meteor state begin.
	/// </summary>
	private void State_Meteor_Begin()
	{
		// ハムスターの消滅.
		GameSystem.GameVariable.SpawnHamsterAIs.ForEach((Character.HamsterAI ai) => {
				// Every AI gets the same ESCAPE_TIME.
				ai.Escape (ESCAPE_TIME);
				});

		// 隕石サウンドの再生
		Vallara.SingletonMonoBehaviour<Sound.SoundManger>.Instance.PlayOnceSE(Sound.ESEType.Meteor);
	}
	
	/// <summary>
	/// meteor state.
	/// </summary>
	private void State_Meteor()
	{
		// メテオ演出が終了したか.
		if (!m_meteorEffect.isPlaying) {
			// 次へ遷移.
			m_fsmState.ChangeState (State_EarthDamage);
		}
	}

	/// <summary>
	/// meteor state end.
	/// </summary>
	private void State_Meteor_End()
	{
		// ギミック：隕石の実績解除.
		Vallara.Singleton<Norm.NormTable>.Instance.CompleteNorm ("BombHamster_00");
		
		// ハムリザが消滅したログ.
		Vallara.Singleton<Social.FlurryManager>.Instance.SendLogEvent (Social.EFlurryID.HamstarVanish);

		// 残りのハムスターを1メッセージ分だけにする.
		Gameplay.FieldManager.Instance.WipeoutToHamster ();
	}

	private void State_EarthDamage_Begin()
	{
	}

	private void State_EarthDamage()
	{
		// An empty effect list leaves allStop true, so End runs on the first update in this state.
		bool allStop = true;
		foreach(ParticleSystem currentEffect in m_effectList) {
			if (currentEffect.isPlaying) {
				allStop = false;
				break;
			}
		}

		if (allStop) {
			// 終了.
			End();
		}
	}

	/// <summary>
	/// earth damage state end.
	/// </summary>
	private void State_EarthDamage_End()
	{
	}
}
} // namespace

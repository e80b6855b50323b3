/*
 * Shared base for field menus. Awake hides the Noah offer button when NoahManager has offers
 * disabled. CollectUIButton snapshots the child UIButtons so SetButtonEnable can switch them
 * together. ShowWarningMessage shows at most one staff-message cut-in at a time and disables those
 * buttons until the cut-in's destroy callback runs OnFinishedCutIn.
 */
using UnityEngine;

namespace UI
{
	//------------------------------------------
	// フィールドメニューベース
	//------------------------------------------
	internal class FieldMenuBase : UIBase
	{
		[SerializeField]
		private UIButton	m_noahButton = null;

		/// <summary>
		/// Starts empty, so SetButtonEnable does nothing until a subclass calls CollectUIButton.
		/// </summary>
		private System.Collections.Generic.List<UIButton>	m_buttonList = new System.Collections.Generic.List<UIButton>();
		
		/// <summary>
		/// Holds the cut-in now on screen, or null when there is none.
		/// </summary>
		private CutIn.CutInAction							m_cutInAction;

		//-------------------------------------------------------------------
		// 初期化
		protected override void Awake()
		{
			base.Awake();

			// ノーアドのボタンを操作可能にするかどうか
			if( m_noahButton != null && !Vallara.Singleton< GameSystem.Social.NoahManager >.Instance.EnableOffer )
				m_noahButton.gameObject.SetActive( false );
		}

		//-------------------------------------------------------------------
		// UIButtonを配下から収集
		protected void CollectUIButton()
		{
			UIButton[] list = gameObject.GetComponentsInChildren<UIButton>();

			// Replaces the list each call instead of appending, so calling again cannot add
			// duplicate entries.
			m_buttonList = new System.Collections.Generic.List<UIButton>( list );
		}

		//-------------------------------------------------------------------
		// ボタン可操作設定
		protected void SetButtonEnable( bool i_enable )
		{
			m_buttonList.ForEach( ( UIButton button )=>
			{
				button.isEnabled = i_enable;
			} );
		}

		//-------------------------------------------------------------------
		// 警告メッセージカットイン表示
		protected void ShowWarningMessage( CutIn.StaffMessageCutIn.EMessage i_type )
		{
			// Uses Unity's object truth test, which is false once the cut-in is destroyed, so a
			// new warning is dropped while one is still showing.
			if( m_cutInAction )
			{
				return;
			}

			CutIn.StaffMessageCutIn cutIn = CutIn.StaffMessageCutIn.CreateCutIn( gameObject, i_type );
			// The destroy callback clears m_cutInAction and re-enables the buttons.
			cutIn.OnDestroyCallback += OnFinishedCutIn;
			m_cutInAction = cutIn;

			// Buttons stay disabled until the cut-in is destroyed.
			SetButtonEnable( false );
		}

		//-------------------------------------------------------------------
		// Androidの戻るボタン
		protected override void OnAndroidReturn()
		{
			base.OnAndroidReturn();
			// Routes the back button to OnReturn, which does nothing unless a subclass overrides
			// it.
			OnReturn();
		}
		
		public virtual void OnReturn(){}

		//-------------------------------------------------------------------
		// エリアマップシーンへ戻る
		public void OnSwitchEarthMapScene()
		{
			SendCommand( GameSystem.EStateCommand.SwitchState, GameSystem.EGameState.IncursionMap.ToString() );
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// ノアドボタン報酬を選択しました
		/// </summary>
		public void OnNoahButton()
		{
			Vallara.Singleton< GameSystem.Social.NoahManager >.Instance.ShowOffer();
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// カットイン終了
		/// </summary>
		private void OnFinishedCutIn()
		{
			m_cutInAction = null;
			SetButtonEnable( true );
		}
	}
}

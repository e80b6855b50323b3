/*
 * Runs the menu where the player picks a kind of hamster text and shares it. Every pick, including
 * the first one in Start and each repeat, goes through StartHamSearch. It stores the type in
 * GameVariable.CurrentTextType, shows a random text of that type, closes the pull-down, adds to
 * the saved per-type count and puts that type's sprite on the repeat button. The share handlers
 * rebuild their messages from that stored type and the text now shown. Assigning the PullDownState
 * property also switches which pull-down objects are active.
 */
using UnityEngine;
using Social;
using Vallara;

//--------------------------------------------------------------------
// <summary>
// フィールド穴メニュー
// </summary>
//--------------------------------------------------------------------
namespace UI
{
	/// <summary>
	/// Per-text-type data comes from m_labelNameList, which must hold an entry for every type that
	/// can be picked or shared.
	/// </summary>
	internal class FieldAnaMenu : FieldHamTextMenuBase
	{
		/// <summary>
		/// Each entry pairs a GameObject with the pull-down state in which it is visible.
		/// </summary>
		[SerializeField]
		private System.Collections.Generic.List< MenuButtonInformation > m_pullDownMenus = new System.Collections.Generic.List< MenuButtonInformation >();

		[SerializeField]
		private UIButton			m_repeatMenuButton = null;

		[SerializeField]
		private UISprite			m_repeatMenuSprite = null;

		[SerializeField]
		private System.Collections.Generic.List< MenuLabelInformation > m_labelNameList = new System.Collections.Generic.List< MenuLabelInformation >();

		[SerializeField]
		private string				m_twitterHash = "#ハムゴラ";

		/// <summary>
		/// Read and written only through PullDownState, so that the shown objects always match the
		/// stored state.
		/// </summary>
		private EPullDownState		m_pullDownState;

		private const string		FACEBOOK_PICTURE_LINK = "";

		// -------------------------------------------------------------------
		// プロパティ

		private EPullDownState PullDownState
		{
			get
			{
				return m_pullDownState;
			}

			set
			{
				// The objects are switched before the value is stored; assigning the current state
				// again still reapplies the visibility.
				SwitchPullDownMenu( value );

				m_pullDownState = value;
			}
		}

		// -------------------------------------------------------------------
		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			// Collects the child buttons for the base class's SetButtonEnable.
			CollectUIButton();

			// 初期はプルダウン状態を閉じる
			PullDownState = EPullDownState.Close;
		}

		// -------------------------------------------------------------------
		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// 最初はレパートリーのセリフを生成
			StartHamSearch( GameSystem.GameVariable.CurrentTextType );
		}

		// -------------------------------------------------------------------
		/// <summary>
		/// Androidの戻るボタン
		/// </summary>
		protected override void OnAndroidReturn()
		{
			base.OnAndroidReturn();

			// 穴ボタンメニュー切り替え
			SendCommand( GameSystem.EStateCommand.SwitchMenu, FieldUIManager.EMenu.SelectAna.ToString() );
		}

		// -------------------------------------------------------------------
		/// <summary>
		/// セリフ変更
		/// </summary>
		private void ChangeText( GameSystem.TextTable.ETextType i_type )
		{
			// WEBのURLを空に
			GameSystem.GameVariable.WebURL = string.Empty;

			// セリフ変更
			string text = Vallara.Singleton< GameSystem.TextTable >.Instance.GetRandomText( i_type );
			// The chosen text is handed to CharacterFontTable, and the share handlers later read
			// it back from there through its Text property.
			Vallara.Singleton< GameSystem.CharacterFontTable >.Instance.SetText( text );

			// 必要に応じて生成したハムスターを消す
			RegulateHamsterCount();

			// ハムスターのバグ防止処理
			GameSystem.GameVariable.SpawnHamsterAIs.ForEach( ( Character.HamsterAI ai )=>
			{
				// Resets the space of each spawned hamster AI after the text changes.
				ai.ResetSpace();
			} );

			ShowAutoOrderButton();
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// 穴ボタンメニューのプルダウン切り替え
		/// </summary>
		/// <param name="i_state">切り替え時のプルダウン状態</param>
		private void SwitchPullDownMenu( EPullDownState i_state )
		{
			if( m_pullDownMenus == null )
			{
				return;
			}

			m_pullDownMenus.ForEach( ( MenuButtonInformation info )=>
			{
				VallaraDebug.NullAssert( info.MenuObject, "Not set m_pullDownMenus!" );
				info.MenuObject.SetActive( info.State == i_state );
			} );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// ハム語り開始
		/// </summary>
		private void StartHamSearch( GameSystem.TextTable.ETextType i_type )
		{
			// Stored first, so OnRepeat, Start and the share handlers see this type as the current
			// one.
			GameSystem.GameVariable.CurrentTextType = i_type;
			// Each call picks a new random text, so calling again with the same type, as OnRepeat
			// does, can show different text.
			ChangeText( i_type );

			// プルダウンを閉じる
			PullDownState = EPullDownState.Close;

			// 穴語り回数を取得
			if( Vallara.Singleton< SaveSystem.SaveVariable >.Instance.HamSearchCountList[i_type] < 99999999 )
			{
				// The saved count rises only while it is below 99999999, so it never goes past
				// that value; once it reaches it, the count stops rising and UpdateNorm_HamSearch
				// is no longer called.
				++Vallara.Singleton< SaveSystem.SaveVariable >.Instance.HamSearchCountList[i_type];
				Vallara.Singleton< Norm.NormTable >.Instance.UpdateNorm_HamSearch();
			}

			// 穴店ボタンのスプライトを、今検索しているハム語り用のスプライトに変更
			MenuLabelInformation info = m_labelNameList.Find( ( MenuLabelInformation m ) =>
			{
				// List.Find returns the first matching entry or null, so when a type has duplicate
				// entries, only the first is used.
				return ( m.Type == i_type );
			} );

			VallaraDebug.NullAssert( info, "Not found LabelState! label=" + i_type );

			// The button's normal sprite and the separate sprite both take the name, so the two
			// stay in step.
			m_repeatMenuButton.normalSprite = info.SpriteName;
			m_repeatMenuSprite.spriteName	= info.SpriteName;

			// Each search is logged to Flurry with its text type, including repeats.
			Vallara.Singleton<FlurryManager>.Instance.SendLogEvent( EFlurryID.HamQuote, i_type );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// 広める機能 フラリー送信
		/// </summary>
		/// <param name="i_type"></param>
		private void SendViralityFlurry( EViralityType i_type )
		{
			// Logs the share channel and updates the saved share count and the local time of the
			// last share; the share handlers call this before building or sending their message.
			Vallara.Singleton<FlurryManager>.Instance.SendLogEvent( EFlurryID.Virality, i_type );
			
			++Vallara.Singleton< SaveSystem.SaveVariable >.Instance.ViralityActionCount;
			Vallara.Singleton< SaveSystem.SaveVariable >.Instance.LastViralityDate = System.DateTime.Now;
		}

		#region アニメーションウィンドウのボタン処理

		// -------------------------------------------------------------------------
		/// <summary>
		/// ラッキーアイテム開始
		/// </summary>
		public void OnLuckyItem()
		{
			StartHamSearch( GameSystem.TextTable.ETextType.LuckyItem );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// ミニ語録開始
		/// </summary>
		public void OnAdage()
		{
			StartHamSearch( GameSystem.TextTable.ETextType.Adage );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// メニュー開始
		/// </summary>
		public void OnMenu()
		{
			StartHamSearch( GameSystem.TextTable.ETextType.Menu );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// ハムーツイート開始
		/// </summary>
		public void OnHamTweet()
		{
			StartHamSearch( GameSystem.TextTable.ETextType.Tweet );
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// プルダウン開閉
		/// </summary>
		public void OnPullDown()
		{
			PullDownState = ( PullDownState == EPullDownState.Open )? EPullDownState.Close : EPullDownState.Open;
		}

		// -------------------------------------------------------------------------
		/// <summary>
		/// 繰り返し開始
		/// </summary>
		public void OnRepeat()
		{
			StartHamSearch( GameSystem.GameVariable.CurrentTextType );

			return;
		}

		#endregion

		#region 広める処理

		/// <summary>
		/// Builds a tweet from the label, the current text in 「」, the hashtag and the homepage URL,
		/// each followed by one space. With label L and text T this gives "L 「T」 #hash URL ",
		/// trailing space included.
		/// </summary>
		public void OnTwitter()
		{
			SendViralityFlurry( EViralityType.Twitter );
			GameSystem.TextTable.ETextType type = GameSystem.GameVariable.CurrentTextType;
			// Looks the entry up by the stored current type, not by a parameter, so the tweet
			// matches the most recent search.
			MenuLabelInformation info = m_labelNameList.Find( ( MenuLabelInformation m )=>
			{
				return ( m.Type == type );
			} );

			VallaraDebug.NullAssert( info, "Not found LabelState! label=" + type );

			string text = string.Empty;

			text += info.TwitterLabel + " ";
			text += "「" + Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.Text + "」 ";
			text += m_twitterHash + " ";
			text += GameSystem.GameFixedValue.HomepageURL + " ";

			Vallara.Singleton<TwitterManager>.Instance.Tweet( text );
		}

		/// <summary>
		/// Posts a feed entry whose description has three lines: the quoted current text, the
		/// entry's Facebook after-label and the homepage URL. The link is the homepage URL and the
		/// title is FacebookTitle.
		/// </summary>
		public void OnFaceBook()
		{
			SendViralityFlurry( EViralityType.Facebook );
			GameSystem.TextTable.ETextType type = GameSystem.GameVariable.CurrentTextType;
			MenuLabelInformation info = m_labelNameList.Find( ( MenuLabelInformation m )=>
			{
				return ( m.Type == type );
			} );

			VallaraDebug.NullAssert( info, "Not found LabelState! label=" + type );

			// レイアウト
			string link			= GameSystem.GameFixedValue.HomepageURL;
			string title		= info.FacebookTitle;
			string pictureLink	= string.Empty;					// 添付画像を作る手間と、画像のキャッシュ機能がないので今回は使用してない
			string description	= string.Empty;
			// The caption is a single space, not an empty string.
			string caption		= " ";

			// 本文
			description += "「" + Vallara.Singleton<GameSystem.CharacterFontTable>.Instance.Text + "」" + "\n";
			description += info.FacebookAfterLabel + "\n";		
			description += GameSystem.GameFixedValue.HomepageURL;

			Vallara.Singleton<FacebookManager>.Instance.Feed( link, title, caption, description, pictureLink );
		}

		#endregion

		/// <summary>
		/// Links one pull-down GameObject to the EPullDownState in which SwitchPullDownMenu shows
		/// it; the default state is Open.
		/// </summary>
		[System.Serializable]
		private class MenuButtonInformation
		{
			[SerializeField]
			private GameObject		m_object			= null;

			[SerializeField]
			private EPullDownState	m_state				= EPullDownState.Open;

			public EPullDownState State
			{
				get
				{
					return m_state;
				}
			}

			public GameObject MenuObject
			{
				get
				{
					return m_object;
				}
			}
		}

		/// <summary>
		/// Holds, for one text type, the repeat button sprite name and the label strings used by
		/// the Twitter and Facebook messages.
		/// </summary>
		[System.Serializable]
		private class MenuLabelInformation
		{
			[SerializeField]
			private GameSystem.TextTable.ETextType	m_type;

			[SerializeField]
			private string							m_spriteName	= string.Empty;

			[SerializeField]
			private string							m_fbTitle		= string.Empty;

			[SerializeField]
			private string							m_fbAfterLabel	= string.Empty;

			[SerializeField]
			private string							m_twLabel		= string.Empty;

			public GameSystem.TextTable.ETextType Type
			{
				get
				{
					return m_type;
				}
			}

			public string SpriteName
			{
				get
				{
					return m_spriteName;
				}
			}

			public string FacebookTitle
			{
				get
				{
					return m_fbTitle;
				}
			}

			public string FacebookAfterLabel
			{
				get
				{
					return m_fbAfterLabel;
				}
			}

			public string TwitterLabel
			{
				get
				{
					return m_twLabel;
				}
			}
		}

		/// <summary>
		/// Close is set in Awake and after each search; OnPullDown toggles between the two states.
		/// </summary>
		private enum EPullDownState
		{
			Close,
			Open,
		}
	}
}

/*
 * Links the Noah offer and banner SDK with the game server library. Initialize registers for SDK
 * callbacks and adds the server component, and InitializeGUID fetches the player's GUID; once both
 * the GUID and the SDK connection have succeeded, whichever arrives second passes the GUID to the
 * SDK. After the SDK accepts it, reward points are fetched from the server and added to the saved
 * NoahRewardPoint, which is read as a hamster count and cleared with UseRewardPoint. Initialize
 * must come before the other server calls, since they need m_serverLib.
 */
using UnityEngine;

namespace GameSystem.Social
{
	/// <summary>
	/// ノアのマネージャー
	/// </summary>
	class NoahManager : Vallara.Singleton<NoahManager>
	{
		private bool m_initialized = false;
		private Gameplay.Initializer.HamugoraGameServerLib m_serverLib = null;
		//--------
		private EGUIDState m_guidState = EGUIDState.Failure;
		private EConnectState m_connectState = EConnectState.Failure;
		private ENoahGUIDState m_setNoahGUIDState = ENoahGUIDState.Failure;
		private ERewardState m_rewardState = ERewardState.Failure;
		/// <summary>
		/// The first reward request is always sent; later ones only when the SDK reports pending
		/// rewards.
		/// </summary>
		private bool m_firstLoadReward = true;

		private enum EGUIDState
		{
			Loading,
			Success,
			Failure,
		}

		private enum EConnectState
		{
			Checking,
			Success,
			Failure,
		}

		private enum ENoahGUIDState
		{
			Setting,
			Success,
			Failure,
		}
		private enum ERewardState
		{
			Loading,
			Success,
			Failure,
		}

		private NoahManager()
		{}

		public string GUID
		{
			// Null until Initialize has added the server component.
			get { return m_serverLib != null ? m_serverLib.GetGUID() : null; }
		}

		//オファー出来る状態か？
		//Open前は無視して表示出来るが、技術的な言及がないから一応ここで設定する
		public bool EnableOffer
		{
			// Needs the GUID accepted by the SDK plus the SDK's own offer and reward flags.
			get { return (m_setNoahGUIDState == ENoahGUIDState.Success) && NoahUnity.Noah.Instance.GetOfferFlag() && NoahUnity.Noah.Instance.GetRewardFlag(); }
		}

		public void Initialize(GameObject i_obj)
		{
			Vallara.VallaraDebug.NullAssert(i_obj, "Not set i_obj!");

			if(m_initialized)
			{
				Vallara.VallaraDebug.WarningLog("Already initialized " + typeof(NoahManager));
				return;
			}
			m_initialized = true;
			//とりあえずコールバックを設定しておこう
			m_connectState = EConnectState.Checking;
			// From here on callbacks reach OnNoahCallback, which may send the GUID as soon as the
			// connection succeeds.
			NoahHandler.m_callback += OnNoahCallback;

			m_serverLib = i_obj.AddComponent<Gameplay.Initializer.HamugoraGameServerLib>();
		}

		public void InitializeGUID()
		{
			m_guidState = EGUIDState.Loading;

			Vallara.VallaraDebug.NullAssert(m_serverLib, "not set m_serverLib");
			m_serverLib.StartCoroutine(m_serverLib.InitParam(OnSetGUID));
		}

		public void ShowOffer()
		{
			if(EnableOffer)
			{
				Vallara.VallaraDebug.NullAssert(GUID, "not set GUID");
				NoahUnity.Noah.Instance.Offer(GUID, NoahUnity.Noah.Orientation.PORTRAIT);
			}
		}

		public void ShowBanner()
		{
			if(NoahUnity.Noah.Instance.GetBannerFlag())
			{
				// Android gets the S_MULTIPLE size and other platforms 320x50, shown at offset (0,
				// 0).
				NoahUnity.Noah.BannerSize size = Application.platform == RuntimePlatform.Android ? NoahUnity.Noah.BannerSize.S_MULTIPLE : NoahUnity.Noah.BannerSize.S320x50;
				NoahUnity.Noah.Instance.ShowBannerView(size, 0f, 0f);
			}
		}
		public void CloseBanner()
		{
			NoahUnity.Noah.Instance.CloseBanner();
		}

		/// <summary>
		/// 報酬情報を取得、一度呼ばれたら、サーバーにリクエストするまで呼び出さないように。
		/// </summary>
		public void GetRewardPoint()
		{
			// A request in flight blocks another; a failed or finished one does not.
			if(m_rewardState == ERewardState.Loading)
			{
				return;
			}

			if(m_firstLoadReward == false && NoahUnity.Noah.Instance.GetRewardNum() <= 0)
			{
				return;
			}

			m_firstLoadReward = false;

			m_rewardState = ERewardState.Loading;

			Vallara.VallaraDebug.NullAssert(m_serverLib, "not set m_serverLib");
			m_serverLib.StartCoroutine(m_serverLib.GetRewardPoint(OnGetRewardPoint));
		}

		/// <summary>
		/// GUID取得中？
		/// </summary>
		/// <returns>true = 取得中</returns>
		public bool IsLoadingGUID()
		{
			return m_guidState == EGUIDState.Loading;
		}

		/// <summary>
		/// ノア報酬ハムスターが増加したか？
		/// </summary>
		/// <returns>true = 増加した</returns>
		public bool IsIncreasedNoahRewardPoint()
		{
			return Vallara.Singleton<SaveSystem.SaveVariable>.Instance.NoahRewardPoint > 0f;
		}

		/// <summary>
		/// ノア報酬ハムスターの増加数
		/// </summary>
		/// <returns>増加数</returns>
		public ulong GetRewardIncHamsterCount()
		{
			// The stored point is scaled by 100,000,000 and truncated, so 0.5 points gives
			// 50,000,000.
			double count = Vallara.Singleton<SaveSystem.SaveVariable>.Instance.NoahRewardPoint * 100000000f;
			return (ulong)count;
		}

		/// <summary>
		/// ノア報酬ポイントを消化
		/// </summary>
		public void UseRewardPoint()
		{
			Vallara.Singleton<SaveSystem.SaveVariable>.Instance.NoahRewardPoint = 0f;
		}

		//noahsDK初期化とか
		private void OnNoahCallback(ENoahCallback i_msg)
		{
			switch(i_msg)
			{
			case GameSystem.Social.ENoahCallback.Connect_Success:
				Gameplay.GameDaemon.DebugMessage = "Connect_Success";
				m_connectState = EConnectState.Success;

				//接続成功＆GUIDが取れたら、noahにGUIDを設定する
				if(m_guidState == EGUIDState.Success)
				{
					SetNoahGUID();
				}
				break;
			case GameSystem.Social.ENoahCallback.Connect_Unconnected:
				Gameplay.GameDaemon.DebugMessage = "Connect_Unconnected";
				m_connectState = EConnectState.Failure;
				break;
			case GameSystem.Social.ENoahCallback.Connect_Failure:
				Gameplay.GameDaemon.DebugMessage = "Connect_Failure";
				m_connectState = EConnectState.Failure;
				break;
			case GameSystem.Social.ENoahCallback.SetGUID_Success:
				Gameplay.GameDaemon.DebugMessage = "SetGUID_Success";
				m_setNoahGUIDState = ENoahGUIDState.Success;

				// Rewards are requested only once game data is initialized; OnGetRewardPoint adds
				// the result to the saved point.
				if(Vallara.SingletonMonoBehaviour<Gameplay.GameDaemon>.Instance.GameDataInitialized)
				{
					GetRewardPoint();
				}
				break;
			case GameSystem.Social.ENoahCallback.SetGUID_Unconnected:
				Gameplay.GameDaemon.DebugMessage = "SetGUID_Unconnected";
				m_setNoahGUIDState = ENoahGUIDState.Failure;
				break;
			case GameSystem.Social.ENoahCallback.SetGUID_Failure:
				Gameplay.GameDaemon.DebugMessage = "SetGUID_Failure";
				m_setNoahGUIDState = ENoahGUIDState.Failure;
				break;
				default:break;
			}
		}

		private void SetNoahGUID()
		{
			// Blocks a second SetGUID while one is pending; after success or failure a later
			// connection success can send it again.
			if(m_setNoahGUIDState == ENoahGUIDState.Setting)
			{
				return;
			}
			m_setNoahGUIDState = ENoahGUIDState.Setting;

			Vallara.VallaraDebug.NullAssert(GUID, "Not set GUID!");
			NoahUnity.Noah.Instance.SetGUID(GUID);
		}

		private void OnSetGUID(string i_msg)
		{
			// A null message means the GUID could not be obtained.
			m_guidState = i_msg != null ? EGUIDState.Success : EGUIDState.Failure;

			if((m_guidState == EGUIDState.Success) && (m_connectState == EConnectState.Success))
			{
				SetNoahGUID();
			}
		}

		private void OnGetRewardPoint(float i_incPoint)
		{
			Gameplay.GameDaemon.DebugMessage = "GetReward:" + i_incPoint.ToString();
			// A negative value marks a failed request; otherwise the increase is added to the
			// saved point rather than replacing it.
			if(i_incPoint < 0f)
			{
				m_rewardState = ERewardState.Failure;
				return;
			}

			m_rewardState = ERewardState.Success;
			Vallara.Singleton<SaveSystem.SaveVariable>.Instance.NoahRewardPoint += i_incPoint;
		}
	}
}

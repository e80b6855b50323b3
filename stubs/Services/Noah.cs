// Stand-in for the Noah offer-wall and reward SDK (NoahUnity.Noah, its NoahHandler callback and ENoahCallback):
// it starts when the game registers its callback and reports the connection on the next frame, as the native side's
// message arrives; it has an offer wall and a banner and prints what it opens, shows and closes; the GUID it is given
// is acknowledged through the callback. It pays nothing: no rewards.
using System;
using UnityEngine;

namespace NoahUnity
{
	public class Noah
	{
		public enum Orientation
		{
			PORTRAIT,
		}

		public enum BannerSize
		{
			S_MULTIPLE,
			S320x50,
		}

		private static Noah s_instance;

		private bool m_bannerShown;

		public static Noah Instance
		{
			get { return s_instance ?? (s_instance = new Noah()); }
		}

		private Noah()
		{
		}

		public bool GetOfferFlag() { return true; }
		public bool GetRewardFlag() { return true; }
		public bool GetBannerFlag() { return true; }
		public int GetRewardNum() { return 0; }

		public void Offer(string i_guid, Orientation i_orientation)
		{
			Debug.Log("Noah: offer wall opened for " + i_guid + " (" + i_orientation + ")");
		}

		public void ShowBannerView(BannerSize i_size, float i_x, float i_y)
		{
			m_bannerShown = true;
			Debug.Log("Noah: banner " + i_size + " shown at " + i_x + "," + i_y);
		}

		public void CloseBanner()
		{
			if (m_bannerShown)
			{
				m_bannerShown = false;
				Debug.Log("Noah: banner closed");
			}
		}

		public void SetGUID(string i_guid)
		{
			Debug.Log("Noah: SetGUID " + i_guid);
			GameSystem.Social.NoahHandler.Send(GameSystem.Social.ENoahCallback.SetGUID_Success);
		}

		/// <summary>
		/// The native side, started: its connection is reported on its first frame.
		/// </summary>
		internal class Native : MonoBehaviour
		{
			private void Start()
			{
				GameSystem.Social.NoahHandler.Send(GameSystem.Social.ENoahCallback.Connect_Success);
			}
		}
	}
}

namespace GameSystem.Social
{
	public enum ENoahCallback
	{
		Connect_Success,
		Connect_Unconnected,
		Connect_Failure,
		SetGUID_Success,
		SetGUID_Unconnected,
		SetGUID_Failure,
	}

	/// <summary>
	/// The SDK's native callbacks arrive here.
	/// </summary>
	internal static class NoahHandler
	{
		private static Action<ENoahCallback> s_callback = (ENoahCallback i_msg) => { };

		/// <summary> The SDK starts once the game listens. </summary>
		public static event Action<ENoahCallback> m_callback
		{
			add
			{
				s_callback += value;
				new GameObject().AddComponent<NoahUnity.Noah.Native>().name = "NoahNative";
			}
			remove { s_callback -= value; }
		}

		internal static void Send(ENoahCallback i_msg)
		{
			s_callback(i_msg);
		}
	}
}

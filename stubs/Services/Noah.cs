// Stand-in for the Noah offer-wall and reward SDK (NoahUnity.Noah, its NoahHandler callback and ENoahCallback):
// it has no offers, no rewards and no banner; the GUID it is given is acknowledged through the callback.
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

		public static Noah Instance
		{
			get { return s_instance ?? (s_instance = new Noah()); }
		}

		private Noah()
		{
		}

		public bool GetOfferFlag() { return false; }
		public bool GetRewardFlag() { return false; }
		public bool GetBannerFlag() { return false; }
		public int GetRewardNum() { return 0; }

		public void Offer(string i_guid, Orientation i_orientation)
		{
			Debug.Log("Noah: Offer " + i_guid);
		}

		public void ShowBannerView(BannerSize i_size, float i_x, float i_y)
		{
			Debug.Log("Noah: ShowBannerView " + i_size);
		}

		public void CloseBanner()
		{
		}

		public void SetGUID(string i_guid)
		{
			Debug.Log("Noah: SetGUID " + i_guid);
			GameSystem.Social.NoahHandler.m_callback(GameSystem.Social.ENoahCallback.SetGUID_Success);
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
		public static Action<ENoahCallback> m_callback = (ENoahCallback i_msg) => { };
	}
}

// Stand-in for the ad network wrapper (Social.ADManager): prints the ad it would have asked for; no ad is shown.
using UnityEngine;
using Vallara;

namespace Social
{
	public class ADManager : Singleton<ADManager>
	{
		private ADManager()
		{
		}

		public void Initialize()
		{
		}

		public void ShowAd(EAdType i_type)
		{
			Debug.Log("Ad: " + i_type);
		}
	}
}

// Stand-in for the Facebook SDK wrapper (Social.FacebookManager): prints the feed post it would have sent.
using UnityEngine;
using Vallara;

namespace Social
{
	internal class FacebookManager : Singleton<FacebookManager>
	{
		private FacebookManager()
		{
		}

		public void Initialize()
		{
		}

		public void Feed(string i_link, string i_name, string i_caption, string i_description, string i_picture)
		{
			Debug.Log("Facebook feed: " + string.Join(" | ", i_link, i_name, i_caption, i_description, i_picture));
		}
	}
}

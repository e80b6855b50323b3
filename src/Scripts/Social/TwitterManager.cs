/*
 * Sends tweets through TwitterPlugin once Initialize has set the ready flag; a Tweet before
 * Initialize, or a second Initialize, only logs a warning. Each tweet is composed with an empty
 * image argument.
 */
using UnityEngine;

namespace Social
{
	using Vallara;
	internal class TwitterManager : Singleton<TwitterManager>
	{
		private bool m_initialized = false;

		public TwitterManager()
		{}

		public void Initialize()
		{
			if(m_initialized)
			{
				VallaraDebug.WarningLog("Already initialized " + typeof(TwitterManager));
				return;
			}
			m_initialized = true;
		}

		public void Tweet(string i_text)
		{
			if(!m_initialized)
			{
				VallaraDebug.WarningLog("Not initialized " + typeof(TwitterManager));
				return;
			}
			//一時的に・・・画像は機能しないから。
			TwitterPlugin.ComposeTweet(i_text, string.Empty);
		}
	}
}

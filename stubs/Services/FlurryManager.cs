// Stand-in for the Flurry analytics SDK wrapper (Social.FlurryManager): prints each event it would have sent to Flurry.
using UnityEngine;
using Vallara;

namespace Social
{
	internal class FlurryManager : Singleton<FlurryManager>
	{
		/// <summary>
		/// ミニゲーム開始イベントの引数
		/// </summary>
		public class ArgParam_Minigame
		{
			public int ID { get; set; }
			public int Level { get; set; }

			public override string ToString()
			{
				return "ID=" + ID + " Level=" + Level;
			}
		}

		private bool m_initialized = false;

		private FlurryManager()
		{
		}

		public void Initialize()
		{
			m_initialized = true;
			Debug.Log("Flurry: StartSession");
		}

		public void SendLogEvent(EFlurryID i_id)
		{
			SendLogEvent(i_id, null);
		}

		public void SendLogEvent(EFlurryID i_id, object i_param)
		{
			if (!m_initialized)
			{
				return;
			}
			Debug.Log("Flurry: " + i_id + (i_param != null ? " " + i_param : string.Empty));
		}
	}
}

// Stand-in for the game server library (Gameplay.Initializer.HamugoraGameServerLib): makes this install's GUID once
// and keeps it in PlayerPrefs; it knows of no reward points. A test may make the server unreachable.
using System;
using System.Collections;
using UnityEngine;

namespace Gameplay.Initializer
{
	internal class HamugoraGameServerLib : MonoBehaviour
	{
		private const string GUID_KEY = "HamugoraGameServerLib_GUID";

		/// <summary> Only a test sets this: the server does not answer. </summary>
		internal static bool s_unreachable;

		private string m_guid;

		public string GetGUID()
		{
			return m_guid;
		}

		public IEnumerator InitParam(Action<string> i_onGUID)
		{
			yield return null;

			if (s_unreachable)
			{
				i_onGUID(null);
				yield break;
			}
			if (!PlayerPrefs.HasKey(GUID_KEY))
			{
				PlayerPrefs.SetString(GUID_KEY, Guid.NewGuid().ToString());
				PlayerPrefs.Save();
			}
			m_guid = PlayerPrefs.GetString(GUID_KEY);
			i_onGUID(m_guid);
		}

		public IEnumerator GetRewardPoint(Action<float> i_onPoint)
		{
			yield return null;

			i_onPoint(s_unreachable ? -1f : 0f);
		}
	}
}

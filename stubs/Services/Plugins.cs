// Stand-ins for the native plugins in namespace Plugin: ScreenshotPlugin prints what the camera's view would be saved
// with; MannerModePlugin reports the phone's silent mode, which is off.
using System;
using UnityEngine;

namespace Plugin
{
	internal static class ScreenshotPlugin
	{
		public static void StartCapture(GameObject i_cameraObject, Action i_onFinished)
		{
			var sprites = new System.Collections.Generic.List<string>();
			foreach (UISprite sprite in i_cameraObject.transform.parent.gameObject.GetComponentsInChildren<UISprite>())
			{
				if (!string.IsNullOrEmpty(sprite.spriteName))
				{
					sprites.Add(sprite.spriteName);
				}
			}
			Debug.Log("Screenshot: saved the view of " + i_cameraObject.name + " (" + string.Join(", ", sprites) + ")");
			// the capture ends on a later frame, as the device's does
			i_cameraObject.AddComponent<CaptureEnd>().m_onFinished = i_onFinished;
		}

		private class CaptureEnd : MonoBehaviour
		{
			public Action m_onFinished;

			private void Update()
			{
				Destroy(this);
				if (m_onFinished != null)
				{
					m_onFinished();
				}
			}
		}
	}

	internal class MannerModePlugin : MonoBehaviour
	{
		[SerializeField]
		private bool m_mannerMode = false;

		public bool IsMannerMode()
		{
			return m_mannerMode;
		}
	}
}

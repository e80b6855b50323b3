// Stand-in for the Everyplay video-recording SDK: keeps whether it is recording and prints each call; nothing is filmed.
using System.Collections.Generic;
using UnityEngine;

internal static class Everyplay
{
	private static bool s_recording;
	private static bool s_paused;
	private static bool s_hasRecording;
	private static readonly Dictionary<string, object> s_metadata = new Dictionary<string, object>();

	/// <summary>
	/// Reports recording as supported on every device here; the Everyplay SDK checks the device.
	/// </summary>
	public static bool IsRecordingSupported()
	{
		return true;
	}

	public static void SetDisableSingleCoreDevices(bool i_disable)
	{
	}

	public static void SetLowMemoryDevice(bool i_lowMemory)
	{
	}

	public static void StartRecording()
	{
		s_recording = true;
		s_paused = false;
		Debug.Log("Everyplay: StartRecording");
	}

	public static void StopRecording()
	{
		if (s_recording)
		{
			s_hasRecording = true;
		}
		s_recording = false;
		Debug.Log("Everyplay: StopRecording");
	}

	public static void PauseRecording()
	{
		s_paused = s_recording;
		Debug.Log("Everyplay: PauseRecording");
	}

	public static void ResumeRecording()
	{
		s_paused = false;
		Debug.Log("Everyplay: ResumeRecording");
	}

	public static void SetMetadata(string i_key, string i_value)
	{
		s_metadata[i_key] = i_value;
	}

	public static void SetMetadata(string i_key, int i_value)
	{
		s_metadata[i_key] = i_value;
	}

	/// <summary>
	/// Only prints whether a recording exists, along with the metadata; no sharing dialog opens.
	/// </summary>
	public static void ShowSharingModal()
	{
		var pairs = new List<string>();
		foreach (var pair in s_metadata)
		{
			pairs.Add(pair.Key + "=" + pair.Value);
		}
		Debug.Log("Everyplay: share " + (s_hasRecording || s_recording ? "the recording" : "no recording") + " " + string.Join(", ", pairs));
	}

	public static void Show()
	{
		Debug.Log("Everyplay: Show");
	}
}

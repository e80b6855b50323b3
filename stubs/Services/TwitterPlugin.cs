// Stand-in for the native Twitter plugin: prints the tweet it would have composed.
using UnityEngine;

internal static class TwitterPlugin
{
	public static void ComposeTweet(string i_text, string i_imagePath)
	{
		Debug.Log("Tweet: " + i_text + (string.IsNullOrEmpty(i_imagePath) ? string.Empty : " [" + i_imagePath + "]"));
	}
}

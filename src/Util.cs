/*
 * Thin wrappers over Unity's Debug log; Log_FB adds a "[FB] " prefix to the message.
 */
using UnityEngine;

public static class Util
{
	public static void Log (string message)
	{
		Debug.Log (message);
	}

	public static void LogError (string message)
	{
		Debug.LogError (message);
	}

	public static void Log_FB (string message)
	{
		Debug.Log ("[FB] " + message);
	}
}

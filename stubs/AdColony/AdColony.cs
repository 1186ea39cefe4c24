// Stand-in for the AdColony SDK (an ad service, not rebuilt): a configured zone has a video, which plays to the end at once.
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
	public delegate void VideoFinishedDelegate (bool ad_was_shown);

	public static VideoFinishedDelegate OnVideoFinished;
	static readonly HashSet<string> zones = new HashSet<string> ();

	public static void Configure (string version, string appId, params string[] zoneIds)
	{
		zones.UnionWith (zoneIds);
	}

	public static bool IsVideoAvailable (string zoneId) { return zones.Contains (zoneId); }

	public static bool ShowV4VC (bool popup, string zoneId)
	{
		if (!IsVideoAvailable (zoneId))
			return false;
		Debug.Log ("[AdColony] video " + zoneId + " played");
		if (OnVideoFinished != null)
			OnVideoFinished (true);
		return true;
	}

	internal static void Reset ()
	{
		zones.Clear ();
		OnVideoFinished = null;
	}
}

// Stand-in for Unity Ads (an ad service, not rebuilt): every placement is ready and its video plays to the end at once.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady (string placementId) { return true; }

		public static void Show (string placementId, ShowOptions options)
		{
			Debug.Log ("[Unity Ads] video " + placementId + " played");
			if (options != null && options.resultCallback != null)
				options.resultCallback (ShowResult.Finished);
		}
	}
}

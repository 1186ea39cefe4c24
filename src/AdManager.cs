using UnityEngine;
using System.Collections;

/// <summary>
/// Downloads the list of ad networks to use and keeps whether and where the banner shows.
/// </summary>
public class AdManager : Singleton<AdManager>
{
	public enum BannerPosition
	{
		TOP,
		BOTTOM,
	}

	public bool isBannerShown = false;
	public BannerPosition bannerPosition = BannerPosition.BOTTOM;

	public void Init ()
	{
		StartCoroutine (DownloadSDKs ());
	}

	IEnumerator DownloadSDKs ()
	{
		WWW www = new WWW (Values.URL_SDKS);
		yield return www;
		if (www.error == null) {
			PlayerPrefs.SetString (Values.STORAGE_SDKS, www.text);
			PlayerPrefs.Save ();
		} else {
			Util.LogError ("Failed to download the ad network list: " + www.error);
		}
	}

	public void ShowBannerAds (BannerPosition position)
	{
		isBannerShown = true;
		bannerPosition = position;
	}

	public void HideBannerAds ()
	{
		isBannerShown = false;
	}
}

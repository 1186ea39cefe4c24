/*
 * Runs the "continue playing" offer shown when a level runs out of moves, time or flowers, and
 * records the player's choice in RESULT. ShowDialog sets RESULT to Waiting, blocks level select,
 * shows a bottom banner, fills in the diamond price and message for the chosen type, and activates
 * the dialog. Every way out goes through HideDialogCoroutine, which sets RESULT last, after the
 * close animation and deactivation. The video path reads a stored SDK list, then either shows a
 * Unity Ads rewarded video or configures AdColony and lets Update keep trying to play it each
 * frame until a video is available.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.Advertisements;

public class MoreMoveDialog : MonoBehaviour 
{
	/// <summary>
	/// Chooses which item price and message ShowDialog uses.
	/// </summary>
	public enum MoreMoveDlgType
	{
		ask_more_extra_move = 0,
		ask_more_extra_time = 1,
		ask_more_remove_flower = 2,
		
	}
	public static readonly string EXTRA_MOVE_TEXT = "You can continue to play game with extra move.";
	public static readonly string EXTRA_TIME_TEXT = "You can continue to play game with extra time.";
	public static readonly string RAND_REMOVE_TEXT = "You can continue to play game by removing flowers randomly.";
	
	/// <summary>
	/// Waiting is set when the dialog opens; the other values are set only at the end of
	/// HideDialogCoroutine.
	/// </summary>
	public enum DialogResult
	{
		Waiting = 0,
		Cancel,
		Ok,
		Video
	}
	
	public DialogResult RESULT { get; set; }
	
	public UILabel MessageLabel;
	public UILabel MoreMovePriceLabel;
	
	public Animator anim;
	public UIButton playOnButton;

    /// <summary>
    /// Set when the AdColony path starts; while it is true, Update tries to play an AdColony video
    /// every frame.
    /// </summary>
    private bool launchedAds = false;
	
	private MoreMoveDlgType dialogType;
    /// <summary>
    /// Stays -1 until ShowRewardedAd picks an SDK.
    /// </summary>
    private int selectedAd = -1;


	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Polls each frame: if no video is ready yet, playAdColonyVideo logs "Video Not Available"
        // and Update tries again on the next frame.
        if(launchedAds)
        {
            if(selectedAd == Values.ADS_ADCOLONY)
            {
                playAdColonyVideo(Values.ADS_ADCOLONY_ZONE);
            }
        }
    }
	
	public void PlayOnButton()
	{
		StartCoroutine(HideDialogCoroutine(DialogResult.Ok));
	}
	
	public void PlayVideoButton()
	{
		Debug.Log("video launch event");

        ShowRewardedAd();
	}

    public void ShowRewardedAd()
    {
        // The stored JSON array is scanned in order, and the first entry named "unityads" or
        // "adcolony" wins; for example, [{"name":"x"},{"name":"adcolony"}] picks AdColony. If no
        // entry matches, nothing is shown.
        string strSDKs = PlayerPrefs.GetString(Values.STORAGE_SDKS);

        Debug.Log("SDKs downloaded: " + strSDKs);

        JSONNode sdkList = JSON.Parse(strSDKs);

        for (int i=0;i<sdkList.Count ; i++)
        {
            JSONNode node = sdkList[i];
            string name = node["name"];
            if(name == "unityads")
            {
                showUnityAds();
                break;
            }
            else if(name == "adcolony")
            {
               showAdColonyAds();
               break;
            }

        }
    }

    private void showUnityAds()
    {
        selectedAd = Values.ADS_UNITYADS;
        Debug.Log("show unityads");

        // If the "rewardedVideo" placement is not ready, this falls back to AdColony, which
        // overwrites selectedAd.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            this.showAdColonyAds();   
        }

        
    }

    private void showAdColonyAds()
    {
        selectedAd = Values.ADS_ADCOLONY;
        // Setting this before Configure lets Update start polling for a video on the following
        // frames.
        launchedAds = true;
        Debug.Log("show adcolony");
        
        this.initializeAdColony();
    }

    public void initializeAdColony()
	{
        // The finish callback is assigned before Configure so that AdColony completions reach
        // OnVideoFinished.
        AdColony.OnVideoFinished = OnVideoFinished;

        AdColony.Configure( "version:1.1,store:google", Values.ADS_ADCOLONY_APP, new string[]{Values.ADS_ADCOLONY_ZONE});
    }

    public void playAdColonyVideo(string zoneID)
    {
        Debug.Log("playing zone: " + zoneID);
        if (AdColony.IsVideoAvailable (zoneID)) 
        {
				Debug.Log("Play AdColony Video");   			 
                // Cleared before showing, so Update does not launch the same video again on the
                // next frame.
                launchedAds = false;	                                   
				AdColony.ShowV4VC(false, zoneID);
    	}
    	else
    	{
    			Debug.Log("Video Not Available");
		}
        
    }

    private void HandleShowResult(ShowResult result)
    {
        // Only Finished closes the dialog with Video; Skipped or Failed leave it open with RESULT
        // still Waiting.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                StartCoroutine(HideDialogCoroutine(DialogResult.Video));
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Closes with Video whatever ad_was_shown holds.
    /// </summary>
    private void OnVideoFinished(bool ad_was_shown)
    {
        Debug.Log("On Video adcolony Finished");
        StartCoroutine(HideDialogCoroutine(DialogResult.Video));
    }
	
	public void EndGame()
	{
		StartCoroutine(HideDialogCoroutine(DialogResult.Cancel));	
	}
	
	public void ShowDialog(MoreMoveDlgType dlg_type)
	{
		Debug.Log("show dialog");
		
		RESULT = DialogResult.Waiting;
		
		// While this flag is set, the guarded start-scene handlers return early.
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		
		dialogType = dlg_type;
		
		// Each branch reads the item's diamond price and enables play-on only if the player can
		// afford it; the price label is filled in even when the button is disabled.
		int require_diamond = 0;
		if(dlg_type == MoreMoveDlgType.ask_more_extra_move)
		{
			require_diamond = GameSetting.GetItemPriceForDiamond(GameItem.ItemType.more_move);
			if(GameSetting.CanPurchaseItemUsingDiamond(GameItem.ItemType.more_move))
			{
				playOnButton.isEnabled = true;	
			}
			else
			{
				playOnButton.isEnabled = false;
			}
			MoreMovePriceLabel.text = require_diamond.ToString();
			MessageLabel.text = EXTRA_MOVE_TEXT;
		}
		else if(dlg_type == MoreMoveDlgType.ask_more_extra_time)
		{
			require_diamond = GameSetting.GetItemPriceForDiamond(GameItem.ItemType.more_time);
			if(GameSetting.CanPurchaseItemUsingDiamond(GameItem.ItemType.more_time))
			{
				playOnButton.isEnabled = true;	
			}
			else
			{
				playOnButton.isEnabled = false;	
			}
			MoreMovePriceLabel.text = require_diamond.ToString();
			MessageLabel.text = EXTRA_TIME_TEXT;
		}
		else if(dlg_type == MoreMoveDlgType.ask_more_remove_flower)
		{
			require_diamond = GameSetting.GetItemPriceForDiamond(GameItem.ItemType.more_flower_after_end);
			if(GameSetting.CanPurchaseItemUsingDiamond(GameItem.ItemType.more_flower_after_end))
			{
				playOnButton.isEnabled = true;	
			}
			else
			{
				playOnButton.isEnabled = false;	
			}
			MoreMovePriceLabel.text = require_diamond.ToString();
			MessageLabel.text = RAND_REMOVE_TEXT;
		}
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The close trigger fires first, and the 0.2 second wait gives the animation time to play
	/// before the object is deactivated. RESULT is assigned only after the level-select flag is
	/// cleared.
	/// </summary>
	private IEnumerator HideDialogCoroutine(DialogResult result)
	{
		anim.SetTrigger("CloseTrigger");
		
		yield return new WaitForSeconds(0.2f);
		
		gameObject.SetActive(false);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		
		RESULT = result;
		
		Singleton<AdManager>.Instance.HideBannerAds();
		
		Debug.Log("finish hide dialog");
	}
	
	
}

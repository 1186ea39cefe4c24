/*
 * Runs the game's social layer on the Facebook Unity SDK: login, profile and friend loading,
 * picture fetches, feed posts, app requests, and a heart-mail inbox kept in step with the game's
 * own server. Login is a chain of callbacks: OnConnectFacebook or FBInitCallBack reaches
 * OnLoggedInFB, whose profile callback starts FBLoginProcess. That coroutine loads friends and
 * pictures, registers the player by POST, caches friend ids in PlayerPrefs and requests scores.
 * Coroutines and callbacks coordinate through isWaitingFlags: a coroutine sets a named flag,
 * starts a request, and polls until the matching callback clears it.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.MiniJSON;
using SimpleJSON;

public class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Graph API path for the signed-in user; the fields requested are the keys
	/// DeserializeJSONProfile reads back.
	/// </summary>
	public static readonly string GET_USERPROFILE_URL = "/me?fields=id,email,name,first_name,last_name,picture";
	public static readonly string GET_FRIENDS_URL = "/me/friends?fields=name,picture,id,first_name,last_name";

	/// <summary>
	/// Set by the first InviteFriendPopup call; while it stays true, later calls return at once.
	/// </summary>
	public bool isFirst = false;
	/// <summary>
	/// Named wait flags shared by coroutines and async callbacks. Reading a key that was never set
	/// throws KeyNotFoundException, so a flag must be written before any loop polls it. OnInit
	/// clears the whole dictionary before SDK initialization.
	/// </summary>
	public Dictionary<string, bool> isWaitingFlags = new Dictionary<string, bool>();
	private GameMail tempMail;
    
	/// <summary>
	/// Mail shown to the player. PushMail keeps at most one entry per (type, sender) pair, and
	/// every access in this class goes through lock (InBox).
	/// </summary>
	public List<GameMail> InBox = new List<GameMail>();
	/// <summary>
	/// Rebuilt by each send call, with one outgoing mail per recipient id.
	/// </summary>
	private List<GameMail> sendingMails = new List<GameMail>();
	/// <summary>
	/// Server ids of the messages read by the last inbox check; CheckInBox deletes each one on the
	/// server and then empties the list.
	/// </summary>
	private List<string> messageIds = new List<string>();

	/// <summary>
	/// Friend selector settings read by CallAppRequestAsFriendSelector. Filters is a JSON array
	/// string, exclude ids are comma-separated, and max is a decimal integer string; an empty
	/// string means "not set".
	/// </summary>
	public string FriendSelectorTitle = "Play Garden Hero game with me!";
	public string FriendSelectorMessage = string.Empty;
	public string FriendSelectorFilters = "[\"app_users\"]";
	public string FriendSelectorData = "{}";
	public string FriendSelectorExcludeIds = string.Empty;
	public string FriendSelectorMax = string.Empty;

	/// <summary>
	/// Direct request settings; DirectRequestTo holds comma-separated recipient ids and must be
	/// non-empty when CallAppRequestAsDirectRequest runs.
	/// </summary>
	public string DirectRequestTitle = string.Empty;
	public string DirectRequestMessage = "Herp";
	string DirectRequestTo = string.Empty;

	public string GetPrefix()
	{
		// Key prefix scoped to the current user; for user id 123 it yields "PickFlower_FB_123_".
		return "PickFlower_FB_" + FB.UserId + "_";
	}
	
	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}
	
	public bool IsInited()
	{
		return FB.IsInitialized;
	}
	
	public void OnInit()
	{
		// Initializes only once, so repeated calls are harmless.
		if (!FB.IsInitialized) {
			Util.Log ("Facebook initialize.");
			// Wait flags are cleared before SDK callbacks can start setting them.
			isWaitingFlags.Clear ();
			// FBInitCallBack runs when initialization completes; OnHideUnity runs whenever the SDK
			// covers or uncovers the game.
			FB.Init (FBInitCallBack, OnHideUnity);
		}
	}
	
	/// <summary>
	/// If a session already exists after init, it enters the same profile chain as a fresh login.
	/// The inbox polling coroutine is started either way; it does nothing until the player is
	/// logged in and not loading.
	/// </summary>
	private void FBInitCallBack ()
	{
		Util.Log("Enter to SetInit function");
		
		if (FB.IsLoggedIn) {
			Util.Log ("Already login.");
			GameManager.Instance.StartLoadingData ();
			OnLoggedInFB ();
		}
		StartCoroutine (CheckInBox ());
	}
	
	void OnHideUnity (bool isGameShown)
	{
		Util.Log ("OnHideUnity --> isGameShow = " + isGameShown);
		// A timeScale of 0 freezes time-based updates while SDK UI covers the game; 1 resumes
		// them.
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	
	/// <summary>
	/// Facebook Personal API 
	/// </summary>
	public void OnConnectFacebook ()
	{
		// Loading begins before either branch. FinishLoadingData ends it, called from the failure
		// branches of the callbacks or at the end of FBLoginProcess.
		GameManager.Instance.StartLoadingData ();
		
		if (!FB.IsLoggedIn) {
			Util.Log ("[Facebook]: Call FB.Login");
			GameManager.Instance.LoadingMessage = "Connecting to facebook...";
			GameManager.Instance.LoadingProgressValue = 0.1f;
			// Requested permissions form one comma-separated scope string; LoginCallback receives
			// the outcome.
			FB.Login ("public_profile,user_friends,email,publish_actions", LoginCallback);
		} else {
			Util.Log ("[Facebook]: Already LoggedIn");
			OnLoggedInFB ();
		}
	}

	/// <summary>
	/// Three outcomes. An error sets a message and ends loading. A live session continues to the
	/// profile request. No error but no session is treated the same as an error.
	/// </summary>
	private void LoginCallback (FBResult result)
	{
		// The message is cleared first, so a stale error from an earlier attempt is not shown on
		// success.
		GameManager.Instance.ErrorMessage = string.Empty;
		Util.Log ("[Facebook]: LoginCallback");
		Debug.Log ("facebookid: " + FB.UserId);

		if (result.Error != null) {
			Util.Log ("[Facebook Error]: Failed Login");
			GameManager.Instance.ErrorMessage = "Facebook login failed !";
			GameManager.Instance.FinishLoadingData ();
		} else if (FB.IsLoggedIn) {
			Util.Log ("[Facebook]: Success Login");
			OnLoggedInFB ();
		} else {
			Util.LogError ("[Facebook Error]: Failed Login");
			GameManager.Instance.ErrorMessage = "Facebook login failed !";
			GameManager.Instance.FinishLoadingData ();
			Util.Log ("Finish Loading " + GameManager.Instance.IsLoadingData);
		}
	}
	
	/// <summary>
	/// Progress 0.2 marks the profile request; UserInfoAPICallback continues the chain.
	/// </summary>
	private void OnLoggedInFB ()
	{
		Util.Log ("[Facebook logged in] : ID = " + FB.UserId);
		GameManager.Instance.LoadingMessage = "Loading user information...";
		GameManager.Instance.LoadingProgressValue = 0.2f;
		FB.API (GET_USERPROFILE_URL, Facebook.HttpMethod.GET, UserInfoAPICallback);
	}

	private void UserInfoAPICallback (FBResult result)
	{		
		GameManager.Instance.ErrorMessage = string.Empty;
		// On failure loading ends and FBLoginProcess is never started.
		if (result.Error != null) {
			Util.LogError ("Failed to get user information: " + result.Error);
			GameManager.Instance.ErrorMessage = "Failed to get user information";
			GameManager.Instance.FinishLoadingData ();
			return;
		} else {
			// Load Profile information - user id, first name, last name, user email, picture url.
			Dictionary<string, string> fb_user_profile = DeserializeJSONProfile (result.Text);
			// The indexer throws if a key is absent. Email is always present because
			// DeserializeJSONProfile synthesizes it, but first_name, last_name and picture exist
			// only when the response carried them.
			GameSetting.user_id = fb_user_profile ["id"];
			GameSetting.user_first_name = fb_user_profile ["first_name"];
			GameSetting.user_last_name = fb_user_profile ["last_name"];
			GameSetting.user_email = fb_user_profile ["email"];
			GameSetting.user_photo_url = fb_user_profile ["picture"];
			GameManager.Instance.LoadingProgressValue = 0.3f;
            
			Util.Log ("[Load FB profile information] --> ( id : " + GameSetting.user_id + 
			          " , first name : " + GameSetting.user_first_name + 
			          " , last name : " + GameSetting.user_last_name + 
			          " , user email : " + GameSetting.user_email + " , user photo url : " + GameSetting.user_photo_url + " ) ");
            
		}

		// The rest of the login work runs as a coroutine so it can wait for the friend list across
		// frames.
		StartCoroutine (FBLoginProcess ());

	}
	
	IEnumerator FBLoginProcess ()
	{
		// Local profile and inbox are loaded before the friend data that later steps merge with
		// them.
		GameManager.Instance.LoadProfileDataFromLocal ();
		GameManager.Instance.LoadInBox ();
		GameManager.Instance.LoadingProgressValue = 0.6f;

		GameManager.Instance.LoadingMessage = "Loading friend's score...";

		// Load Friends List & Friend's Profile Picture. 
		isWaitingFlags ["load_friends"] = true;
		LoadFBFriends ();
		while (isWaitingFlags["load_friends"]) {
			// If the session ends while waiting, loading finishes and the remaining steps are
			// skipped.
			if (FB.IsLoggedIn == false) {
				GameManager.Instance.FinishLoadingData ();
				yield break;
			}
			yield return null;
		}
		
		//  Load User Profile Picture.
		GameManager.Instance.LoadingMessage = "Loading player's image...";
		GameManager.Instance.LoadingProgressValue = 0.9f;
		
		// The own-picture request is started but not awaited here; OnLoadUserPhotoCallback clears
		// this shared flag.
		isWaitingFlags ["load_picture"] = true;
		LoadPictureAPI (GetPictureURL ("me", 64, 64), FB.UserId, OnLoadUserPhotoCallback);
		
		// Registration form with the device id and Facebook id. POST returns at once; its
		// completion coroutine stores the reply and then calls getScores.
		Dictionary<string, string> postDict = new Dictionary<string, string> ();
		postDict.Add ("deviceId", SystemInfo.deviceUniqueIdentifier);
		postDict.Add ("facebookId", FB.UserId);

		WWW www = POST (Values.URL_PLAYER_ADD, postDict);

		Debug.Log ("----------- get friend's information from my server. --- " + GameSetting.friendInfoList.Count);
		// Builds a JSON array from the friend ids, for example [{"id":"11"},{"id":"22"}].
		// getFriendsScores reads this array back from PlayerPrefs.
		List<object> node = new List<object> ();
		foreach (var entry in GameSetting.friendInfoList) {
			Dictionary<string, object> array_item = new Dictionary<string, object> ();
			array_item.Add ("id", entry.Key);
			node.Add (array_item);
		}
		
		string jsonData = Json.Serialize (node);
		
		Debug.Log ("friends connected: " + jsonData);
		PlayerPrefs.SetString (Values.STORAGE_FRIENDS, jsonData);
		PlayerPrefs.Save ();
		
		// The friend score request is sent right away from the list just stored.
		getFriendsScores ();
		
		// The first-login reward is granted once: isFirstFBLogin goes from 0 to 1, then coins and
		// diamonds are added and pushed to the profile and inventory.
		if (GameSetting.isFirstFBLogin == 0
			&& FacebookManager.Instance.IsLoggedIn()) {
			GameSetting.isFirstFBLogin = 1;
			
			GameSetting.coin += GameSetting.FB_LOGIN_REWARD_COIN;
			GameSetting.diamond += GameSetting.FB_LOGIN_REWARD_DIAMOND;

			GameManager.Instance.UpdateProfileData ();
			GameManager.Instance.UpdateInventoryWithFB ();
		}

		// Loading is reported finished while the POST and score requests may still be in flight;
		// their handlers update PlayerPrefs and the profile later.
		GameManager.Instance.LoadingMessage = "Finished Loading...";
		GameManager.Instance.LoadingProgressValue = 1.0f;
		GameManager.Instance.FinishLoadingData ();
        
		yield return null;
	}
    
	/// <summary>
	/// Every request sent through POST is completed by WaitForRequestLoginFacebook. So any
	/// successful POST overwrites STORAGE_PLAYER and triggers getScores, whatever the caller meant
	/// it for.
	/// </summary>
	public WWW POST (string url, Dictionary<string, string> post)
	{
		Debug.Log ("sending post" + url);
		WWWForm form = new WWWForm ();
		foreach (KeyValuePair<string, string> post_arg in post) {
			form.AddField (post_arg.Key, post_arg.Value);
		}
		WWW www = new WWW (url, form);
		StartCoroutine (WaitForRequestLoginFacebook (www));
		return www;
	}
	
	IEnumerator WaitForRequestLoginFacebook (WWW www)
	{
		// Yielding a WWW suspends the coroutine until the download finishes or fails.
		yield return www;

		// check for errors
		if (www.error == null) {
			Debug.Log ("WWW Ok facebook!:" + www.text);
			// The raw reply is kept because getScores later parses its "id" field to build the
			// score URL.
			PlayerPrefs.SetString (Values.STORAGE_PLAYER, www.text);
			PlayerPrefs.Save ();
			
			getScores ();
            
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}
	}
	
	public void getFriendsScores ()
	{
		// Reads the id array written by FBLoginProcess and joins the ids into one comma-separated
		// query suffix.
		string json = PlayerPrefs.GetString (Values.STORAGE_FRIENDS, string.Empty);
		
		Debug.Log ("friends stored: " + json);
		JSONNode result = JSON.Parse (json);

		string identifierString = string.Empty;
		
		for (int i = 0; i < result.Count; i++) {
			JSONNode friend = result [i];
			// For stored [{"id":"11"},{"id":"22"}], the loop produces "11,22," and the trim below
			// leaves "11,22".
			identifierString = identifierString + (string)friend ["id"] + ",";
		}
		// The guard stops Substring(0, -1) from throwing when there are no friends; the URL then
		// gets an empty suffix.
		if (identifierString.Length > 0) {
			identifierString = identifierString.Substring (0, identifierString.Length - 1);
		}
		string requestString = Values.URL_SCORE_FRIENDS + identifierString;
		Debug.Log ("sending get friends" + requestString);
		WWW www = new WWW (requestString);
		Debug.Log (www.url);
		try {
			StartCoroutine (WaitForRequest (www));
		} catch (UnityException e) {
			Debug.Log (e.Message);
		}
	}
	
	IEnumerator WaitForRequest (WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null) {
			Debug.Log ("WWW Ok friends scores!: " + www.text);
			var jsonFriendsScores = JSON.Parse (www.text);
			// The raw friend-levels reply is cached as-is under STORAGE_FRIENDS_LEVELS.
			PlayerPrefs.SetString (Values.STORAGE_FRIENDS_LEVELS, www.text);
			PlayerPrefs.Save ();
        
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}
	}

	/// <summary>
	/// Retrieve all friends.
	/// </summary>
	public void LoadFBFriends ()
	{
		// The result goes to FriendListAPICallback, which either clears load_friends on error or
		// hands the text to LoadFriendInfo.
		Util.Log ("Load facebook friends");
		FB.API ("/me/friends?fields=name,first_name,last_name,picture,id", Facebook.HttpMethod.GET, FriendListAPICallback);
	}

	void FriendListAPICallback (FBResult result)
	{
		Util.Log ("Receive friend list");
		if (result.Error != null) {
			Util.LogError ("Receive friend list success - " + result.Error);
			GameManager.Instance.ErrorMessage = result.Error;
			// Clearing the flag lets FBLoginProcess leave its wait loop. It then carries on with
			// whatever friendInfoList already holds.
			isWaitingFlags ["load_friends"] = false;
			GameManager.Instance.FinishLoadingData ();
			return;
		} else {
			StartCoroutine (LoadFriendInfo (result.Text));
		}
	}
	
	/// <summary>
	/// Rebuilds friendInfoList from the response's data array. Each entry needs a unique id: Add
	/// throws on a repeated key, and GetFriendProfileInfo returns null for an entry without one.
	/// </summary>
	IEnumerator LoadFriendInfo (string response)
	{
		List<object> friendList = DeserializeJSONFriends (response);
		GameSetting.friendInfoList.Clear ();
		foreach (object friendObject in friendList) {
			FriendInfo friendInfo = GetFriendProfileInfo (friendObject);
			GameSetting.friendInfoList.Add (friendInfo.user_id, friendInfo);
			
			// Load friend's photo.
			isWaitingFlags ["load_picture"] = true;
			LoadPictureAPI (GetPictureURL (friendInfo.user_id, 64, 64), friendInfo.user_id, OnLoadUserPhotoCallback);

		}
		// Cleared once every picture request has been issued, not when the pictures arrive, so
		// FBLoginProcess resumes without waiting for images.
		isWaitingFlags ["load_friends"] = false;
		yield return null;
	}
	
	void UpdateInvenCallBack (string result)
	{
		// Success is judged from the static ServerManager.error, not from the result text; both
		// branches clear the flag.
		if (!string.IsNullOrEmpty (ServerManager.error)) {
			Util.LogError ("Receive friend list success - " + result);
			GameManager.Instance.ErrorMessage = ServerManager.error;
			isWaitingFlags ["update_inventory"] = false;
			return;
		} else {
			isWaitingFlags ["update_inventory"] = false;
		}
	}
	
	public IEnumerator UpdateInventoryData ()
	{
		
		string jsonData = this.CreateUpdateItemJsonData ();
		Util.Log ("Sending JSON data for update inventory = " + jsonData);
		
		// Set before the server coroutine starts so a waiter sees the flag already raised.
		isWaitingFlags ["update_inventory"] = true;
		
		// Yields until the ServerManager.UpdateItem coroutine has finished.
		yield return StartCoroutine (ServerManager.Instance.UpdateItem (jsonData, UpdateInvenCallBack));
	}

	public IEnumerator UpdateAllInformation ()
	{
		// Sends the full local state. ServerLoginCallback handles the reply and overwrites local
		// level, records and inventory with the server's copy.
		string jsonData = this.CreateLoginRegisterJsonData ();
		Util.Log ("Sending JSON data for login = " + jsonData);
		isWaitingFlags ["update_all_info"] = true;
		
		yield return StartCoroutine (ServerManager.Instance.UpdateAllInfo (jsonData, ServerLoginCallback));
		
	}
	
	void UpdateAllInfoCallBack (string result)
	{
		// Same pattern as UpdateInvenCallBack, here for the update_all_info flag.
		if (!string.IsNullOrEmpty (ServerManager.error)) {
			Util.LogError ("Receive friend list success - " + result);
			GameManager.Instance.ErrorMessage = ServerManager.error;
			isWaitingFlags ["update_all_info"] = false;
			return;
		} else {
			isWaitingFlags ["update_all_info"] = false;
		}
	}
	
	public void LogOutFacebook ()
	{
		Util.Log ("Log out facebook.");
		// Logout is only requested while a session exists.
		if (FB.IsLoggedIn) {
			FB.Logout ();
		}
	}
	
	public void OnBragToFriends ()
	{
		Util.Log ("Facebook brag to friend");
 
		// Rate-limited feed post: it is shown when no brag time is stored, or when the elapsed
		// milliseconds reach BRAG_INTERVAL. For example, a stored 10:00 and a current 10:30 give
		// 1,800,000 ms.
		string prefix = GameManager.Instance.GetPrefixeString ();
		bool shouldShow = false;
		if (!PlayerPrefs.HasKey (prefix + GameManager.LAST_BRAG)) {
			shouldShow = true;
		} else {
			// The time is written with DateTime.ToString and read with Convert.ToDateTime, both
			// using the current culture. An unparsable value falls back to now, which makes the
			// elapsed time near zero and suppresses the post.
			string lastTimeString = PlayerPrefs.GetString (prefix + GameManager.LAST_BRAG, System.DateTime.Now.ToString ());
			try {
				System.DateTime value = Convert.ToDateTime (lastTimeString);
				GameSetting.lastBragTime = value;

			} catch (Exception e) {
				GameSetting.lastBragTime = System.DateTime.Now;
				Util.LogError (e.ToString ());
			}
 
			System.DateTime now = System.DateTime.Now;
			double elapsedMilliseconds = (now - GameSetting.lastBragTime).TotalMilliseconds;

			if (elapsedMilliseconds >= GameManager.BRAG_INTERVAL) {
				shouldShow = true;
			}
		}

		if (shouldShow) {
			FB.Feed (
				toId: string.Empty,
				link: "http://apps.samsung.com/earth/topApps/topAppsDetail.as?productId=000000911620",
				linkName: "Garden Hero",
				linkCaption: " I just played Garden Hero game. friends! Did you played this game ?",
				linkDescription: string.Empty,
				picture: Values.URL_SHARE,
				mediaSource: "",
				actionName: "",
				actionLink: "",
				reference: "",
				properties: null,
				callback: null);

			// The timestamp is saved as soon as Feed is called; with a null callback the feed
			// outcome is never checked.
			PlayerPrefs.SetString (prefix + GameManager.LAST_BRAG, System.DateTime.Now.ToString ());
			PlayerPrefs.Save ();
		}
	}
	
	public void InviteFriendPopup ()
	{
		// Only the first call per instance gets past this guard; the flag is set before the time
		// check, so even a suppressed popup uses up the chance.
		if (isFirst == true)
			return;
		isFirst = true;
		Util.Log ("Facebook invite to friend");
 
		// Same rate-limit rule as OnBragToFriends, using LAST_INVITE_TIME and INVITE_INTERVAL.
		string prefix = GameManager.Instance.GetPrefixeString ();
		bool shouldShow = false;
		if (!PlayerPrefs.HasKey (prefix + GameManager.LAST_INVITE_TIME)) {
			shouldShow = true;
		} else {
			string lastTimeString = PlayerPrefs.GetString (prefix + GameManager.LAST_INVITE_TIME, System.DateTime.Now.ToString ());
			try {
				System.DateTime value = Convert.ToDateTime (lastTimeString);
				GameSetting.lastInvitePopupTime = value;
			} catch (Exception e) {
				// A parse failure counts as "just shown", so the popup stays hidden this time.
				GameSetting.lastInvitePopupTime = System.DateTime.Now;
				Util.LogError (e.ToString ());
			}
			
			System.DateTime now = System.DateTime.Now;
			double elapsedMilliseconds = (now - GameSetting.lastInvitePopupTime).TotalMilliseconds;
			if (elapsedMilliseconds >= GameManager.INVITE_INTERVAL) {
				shouldShow = true;
			}
		}
		
		if (shouldShow) {
			InviteFriendWithMe ();
			
			// The time is recorded when the selector is opened, not when a request is actually
			// sent.
			PlayerPrefs.SetString (prefix + GameManager.LAST_INVITE_TIME, System.DateTime.Now.ToString ());
			PlayerPrefs.Save ();
		}
	}
	
	/// <summary>
	/// Invite Friends
	/// </summary>
	public void InviteFriendWithMe ()
	{
		// The selector fields are reset on each call; the empty filters string means no filter
		// list is passed to AppRequest. InviteFriendCallback clears this flag.
		isWaitingFlags ["invite_friend"] = true;

		FriendSelectorTitle = "Play Garden Hero game with me!";
		FriendSelectorMessage = "Garden Hero Game is very funny! please play with me.";
		FriendSelectorFilters = string.Empty;
		FriendSelectorData = "{}";
		FriendSelectorExcludeIds = string.Empty;
		FriendSelectorMax = string.Empty;
		CallAppRequestAsFriendSelector (InviteFriendCallback);
	}
	
	void InviteFriendCallback (FBResult result)
	{
		Util.Log_FB ("Invite friend callback.");
		if (null != result) {
			// The result text is read as a JSON object: a "cancelled" key means the user backed
			// out, a "request" key means the request was sent. Both are only logged.
			var dict = Json.Deserialize (result.Text) as Dictionary<string, object>;
			object obj = 0;
			if (dict.TryGetValue ("cancelled", out obj)) {
				Util.Log_FB ("Request cancelled");
			} else if (dict.TryGetValue ("request", out obj)) {
				Util.Log_FB ("Request sent");
			}
		}
		
		// Cleared whether or not a result arrived, so any waiter is released.
		isWaitingFlags ["invite_friend"] = false;
	}
	
	/// <summary>
	/// Send Heart
	/// </summary>
	public IEnumerator SendHeartRequest (string[] friendIds)
	{
		//if there has no select friends, stop the sending flag.
		if (friendIds.Length <= 0) {
			isWaitingFlags ["wait_server_send"] = false;
			sendingMails.Clear ();
			tempMail = null;
			yield break;
		}
		
		string friend_list = string.Empty;
		sendingMails.Clear ();
		for (int i = 0; i < friendIds.Length; i++) {
			// Ids are joined with a trailing comma, for example "a,b,", and trimmed to "a,b"
			// before the Facebook request.
			friend_list = friend_list + friendIds [i] + ",";
			GameMail mail = this.MakeSendMailForRequest (friendIds [i], 1);
			sendingMails.Add (mail);
			
			// record heart request gift time.
			GameManager.Instance.SaveHeartRequestTime (mail.to);
		}
		
		isWaitingFlags ["wait_server_send"] = true;
		
		// Built for the first recipient only to supply type, sender, count and text, which are the
		// same for every recipient. The full id array goes to the server.
		GameMail tmpMail = this.MakeSendMailForRequest (friendIds [0], 1);
		
		StartCoroutine (ServerManager.Instance.SendMessage (GameMail.MailTypeToString (tmpMail.type), tmpMail.from, friendIds, tmpMail.count, tmpMail.text, SendHeartRequestServerCallback));

		// waiting for callback
		while (isWaitingFlags["wait_server_send"]==true) {
			yield return null;
		}
		
		if (friendIds.Length > 0) {
			friend_list = friend_list.Substring (0, friend_list.Length - 1);
			
			DirectRequestTitle = "Please give me heart!";
			DirectRequestMessage = "Now, I want you to give me heart.";
			DirectRequestTo = friend_list;

			// One app request reaches all recipients; it throws ArgumentException if
			// DirectRequestTo were empty, which the earlier early return rules out.
			CallAppRequestAsDirectRequest (SendHeartRequestFBCallback);
			isWaitingFlags ["wait_server_send"] = false;
		}
	}
	
	void SendHeartRequestServerCallback (string result)
	{
		Util.Log_FB (result);
		// Clears the flag that SendHeartRequest is polling.
		tempMail = null;
		isWaitingFlags ["wait_server_send"] = false;
	}
	
	void SendHeartRequestFBCallback (FBResult result)
	{
		Util.Log_FB ("Sent mail for heart request - " + result.Error);
	}
	
	public IEnumerator SendHeart (string[] friendIds)
	{
		//if there has no select friends, stop the sending flag.
		if (friendIds.Length <= 0) {
			isWaitingFlags ["wait_server_send"] = false;
			sendingMails.Clear ();
			tempMail = null;
			yield break;
		}
		
		string friend_list = string.Empty;
		sendingMails.Clear ();
		for (int i = 0; i < friendIds.Length; i++) {
			friend_list = friend_list + friendIds [i] + ",";
			GameMail mail = this.MakeSendMailForSendRequest (friendIds [i], 1);
			sendingMails.Add (mail);
		}
		
		isWaitingFlags ["wait_server_send"] = true;
		// Only the shared fields of this mail are used; every recipient id is passed in friendIds.
		GameMail tmpMail = this.MakeSendMailForSendRequest (friendIds [0], 1);
		
		StartCoroutine (ServerManager.Instance.SendMessage (GameMail.MailTypeToString (tmpMail.type), tmpMail.from, friendIds, tmpMail.count, tmpMail.text, SendHeartServerCallback));
		
		if (friendIds.Length > 0) {
			friend_list = friend_list.Substring (0, friend_list.Length - 1);
			
			DirectRequestTitle = "I sent you a heart!";
			DirectRequestMessage = "Here is a heart for you.";
			DirectRequestTo = friend_list;
			
			CallAppRequestAsDirectRequest (SendHeartFBCallback);
			isWaitingFlags ["wait_server_send"] = false;
		}
	}
	
	void SendHeartServerCallback (string result)
	{
		Util.Log (result);
		// Clears the send flag once the server has answered.
		isWaitingFlags ["wait_server_send"] = false;
	}
	
	void SendHeartFBCallback (FBResult result)
	{
		Util.Log ("Sent mail for heart sending - ");
	}
	
	/// <summary>
	/// Post score
	/// </summary>
	public void PostScore (int maxlevel)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		// The highest level is posted as the "score" parameter of the Graph API scores endpoint;
		// the callback only logs the reply.
		parameters ["score"] = maxlevel.ToString ();

		FB.API ("/me/scores", Facebook.HttpMethod.POST, PostScoreCallBack, parameters);
	}

	void PostScoreCallBack (FBResult result)
	{
		Util.Log ("Result:" + result.Text);
	}
	
	public void ScreenShare ()
	{
		string photoTitle = "Garden Hero";
		string photoMessage = "Wow! I am playing this game.";
		
		// TakeScreenshotCallback clears this flag whatever the upload result.
		isWaitingFlags ["screen_share"] = true;
		StartCoroutine (TakeScreenshot (photoTitle, photoMessage));
	}

	public void FBShare ()
	{
		Util.Log ("Facebook share to friend");
		// The feed dialog opens and the screenshot upload starts straight after, without waiting
		// for the feed result (the callback is null).
		FB.Feed (
			toId: string.Empty,
			link: "https://play.google.com/store/apps/details?id=es.calnotec.gardenhero",
			linkName: "Garden Hero",
			linkCaption: " I just played Garden Hero game. friends! Did you played this game ?",
			linkDescription: string.Empty,
			picture: Values.URL_SHARE,
			mediaSource: "",
			actionName: "",
			actionLink: "",
			reference: "",
			properties: null,
			callback: null);
		
		ScreenShare ();
	}
	
	public IEnumerator TakeScreenshot (string title, string message)
	{
		// Waiting for end of frame ensures the frame is fully rendered before ReadPixels copies
		// it.
		yield return new WaitForEndOfFrame ();
		int width = Screen.width;
		int height = Screen.height;		
		// A full-screen RGB24 texture without mipmaps is read, applied, encoded to PNG and
		// destroyed, so only the byte array lives on.
		var tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		tex.Apply ();
		byte[] screenshot = tex.EncodeToPNG();
		Destroy (tex);
		
		var wwwForm = new WWWForm ();
		wwwForm.AddBinaryData ("image", screenshot, "screenshare.png");
		wwwForm.AddField ("message", message);

		// The PNG and the message are uploaded as a multipart form to the user's photos.
		FB.API ("me/photos", Facebook.HttpMethod.POST, TakeScreenshotCallback, wwwForm);
	}
	
	void TakeScreenshotCallback (FBResult result)
	{
		isWaitingFlags ["screen_share"] = false;
	}
	
	/// <summary>
	/// Save login time
	/// </summary>
	public void SaveLoginTime ()
	{
		// Uses this class's user-scoped GetPrefix, while the brag and invite times use
		// GameManager.GetPrefixeString.
		string prefix = GetPrefix ();
		PlayerPrefs.SetString (prefix + GameManager.FB_LOGIN_TIME, System.DateTime.Now.ToString ());
		PlayerPrefs.Save ();
		Util.Log ("Save facebook login time = " + System.DateTime.Now.ToString ());
	}
	
	public IEnumerator CheckInBox ()
	{
		// Endless poll. Each pass that finds the player logged in and not loading fetches
		// messages, waits for the callback, deletes the fetched ids on the server, then sleeps 120
		// seconds.
		while (true) {
			if (this.IsLoggedIn() && GameManager.Instance.IsLoadingData == false) {
				isWaitingFlags ["check_inbox"] = true;
				yield return StartCoroutine (ServerManager.Instance.MessageCheck (FB.UserId, OnCheckMessageCallback));
				
				// MessageCheck may finish before its callback runs, so the flag is polled as well.
				while (isWaitingFlags["check_inbox"]) {
					yield return null;
				}
				
				// On a server error nothing is deleted, and the next check runs after 120 seconds.
				// The same messages are fetched again; PushMail's (type, sender) check stops them
				// being added twice.
				if (!string.IsNullOrEmpty (ServerManager.error)) {
					yield return new WaitForSeconds (120.0f);
					continue;
				}

				// remove the received messages from the server
				for (int i=0; i<messageIds.Count; i++) {
					// Each removal waits for its MessageRemove coroutine to finish; the
					// inbox_msg_remove flag is set but not polled here.
					isWaitingFlags ["inbox_msg_remove"] = true;
					Util.Log ("Sending message = " + messageIds [i]);
					yield return StartCoroutine (ServerManager.Instance.MessageRemove (FB.UserId, messageIds [i], OnMessageRemoveCallback));
				}
				messageIds.Clear ();
			}
			yield return new WaitForSeconds (120.0f);
		}
	}
	
	void OnMessageRemoveCallback (string result)
	{
		Util.Log (result);
		isWaitingFlags ["inbox_msg_remove"] = false;
	}

	void OnCheckMessageCallback (string result)
	{
		// An empty reply means no messages; the flag is cleared so CheckInBox can move on.
		if (string.IsNullOrEmpty (result)) {
			isWaitingFlags ["check_inbox"] = false;
			return;
		}
		
		var mail_list = Json.Deserialize (result) as List<object>;
		// Cleared first so messageIds holds only this batch.
		messageIds.Clear ();
		if (null != mail_list) {
			for (int i=0; i<mail_list.Count; i++) {
				Dictionary<string, object> item = (Dictionary<string, object>)mail_list [i];
				Util.Log ("id :" + item ["id"]);
				Util.Log ("type :" + item ["type"]);
				Util.Log ("from_id :" + item ["from_id"]);
				Util.Log ("count :" + item ["count"]);
				Util.Log ("text :" + item ["text"]);
				
				string from = item ["from_id"].ToString ();
				// The count must be an integer string, or int.Parse throws and the flag below is
				// never cleared.
				int count = int.Parse (item ["count"].ToString ());
				string text = item ["text"].ToString ();

				// Every message id is queued for removal, including types that are not turned into
				// mail.
				messageIds.Add (item ["id"].ToString ());	// push message ids.

				// "heartsend" becomes a received-heart mail, "heartrequest" becomes a
				// request-confirm mail; other types are only deleted.
				if (item ["type"].ToString () == "heartsend") {
					this.PushHeartReceivedMail (from, count, text);
				} else if (item ["type"].ToString () == "heartrequest") {
					this.PushHeartConfirmMail (from, count, text);
				}
			}
		}
		
		isWaitingFlags ["check_inbox"] = false;
	}

	public Dictionary<string, string> DeserializeJSONProfile (string response)
	{
		// Copies the string fields that are present. The response must be a JSON object, or result
		// is null.
		var result = Json.Deserialize (response) as Dictionary<string, object>;
		object outValue;
		Dictionary<string, string> profileInfo = new Dictionary<string, string> ();
		if (result.TryGetValue ("id", out outValue)) {
			profileInfo ["id"] = (string)outValue;
		}
		if (result.TryGetValue ("name", out outValue)) {
			profileInfo ["name"] = (string)outValue;
		}
		if (result.TryGetValue ("email", out outValue)) {
			profileInfo ["email"] = (string)outValue;
		} else {
			// When the email is absent, an address is built from the id, so the email key always
			// exists. This needs "id" to be present, or the indexer throws.
			profileInfo ["email"] = profileInfo ["id"] + "@m.facebook.com";
		}
		if (result.TryGetValue ("first_name", out outValue)) {
			profileInfo ["first_name"] = (string)outValue;
		}
		if (result.TryGetValue ("last_name", out outValue)) {
			profileInfo ["last_name"] = (string)outValue;
		}

		// The picture URL is nested as picture.data.url.
		if (result.TryGetValue ("picture", out outValue)) {
			Dictionary<string, object> pictureObj = outValue as Dictionary<string, object>;
			Dictionary<string, object> dataObj = pictureObj ["data"] as Dictionary<string, object>;
			string picture_url = (string)dataObj ["url"];
			profileInfo ["picture"] = picture_url;
		}
		return profileInfo;
	}

	public string GetPictureURL (string facebookID, int? width = null, int? height = null, string type = null)
	{
		// For ("me", 64, 64) the result is "/me/picture?g&width=64&height=64&redirect=false".
		// redirect=false makes the Graph API return JSON holding data.url instead of the image
		// bytes.
		string url = string.Format ("/{0}/picture", facebookID);
		string query = width != null ? "&width=" + width.ToString () : "";
		query += height != null ? "&height=" + height.ToString () : "";
		query += type != null ? "&type=" + type : "";
		query += "&redirect=false";
		// The query always contains at least the redirect parameter, so this branch always runs.
		if (query != "") {
			url += "?g" + query;
		}
		return url;
	}

	/// <summary>
	/// On download failure the texture is null; the callback runs in both cases.
	/// </summary>
	delegate void LoadPictureCallback (Texture texture, string userId);

	IEnumerator LoadPictureEnumerator (string url, string userId, LoadPictureCallback callback)
	{
		WWW www = new WWW (url);
		yield return www;
		// On error the callback still runs, with null, so any flag it clears is released.
		if (www.error != null) {
			Util.Log_FB (www.error);
			callback (null, userId);

			yield break;
		}
		callback (www.texture, userId);
	}

	/// <summary>
	/// Two steps: a Graph call returns JSON with data.url, then LoadPictureEnumerator downloads
	/// that URL. If the Graph call fails, only a log entry is written and the callback never runs.
	/// </summary>
	void LoadPictureAPI (string url, string userId, LoadPictureCallback callback)
	{
		FB.API (url, Facebook.HttpMethod.GET, delegate(FBResult result) {
			if (result.Error != null) {
				Util.LogError (result.Error);
				return;
			}
			
			string imageUrl = DeserializePictureURLString (result.Text);
			StartCoroutine (LoadPictureEnumerator (imageUrl, userId, callback));
		});
	}

	public static string DeserializePictureURLString (string response)
	{
		// Parses the response text and hands the resulting object to DeserializePictureURLObject.
		return DeserializePictureURLObject (Json.Deserialize (response));

	}
	
	public static string DeserializePictureURLObject (object pictureObj)
	{
		// Expects {"data":{"url":...}}. The casts throw if either level is not an object, and a
		// missing url gives null.
		object data = ((Dictionary<string, object>)pictureObj) ["data"];
		object url = null;
		
		if (((Dictionary<string, object>)data).TryGetValue ("url", out url)) {
			return (string)url;
		}
		return null;
	}

	void LoadPictureURL (string url, string userId, LoadPictureCallback callback)
	{
		// Downloads a URL that is already known, skipping the Graph lookup.
		StartCoroutine (LoadPictureEnumerator (url, userId, callback));
	}

	void OnLoadUserPhotoCallback (Texture texture, string userId)
	{
		// The user's own photo is told apart from a friend's by comparing with
		// GameSetting.user_id, which UserInfoAPICallback set from the profile.
		if (userId == GameSetting.user_id) {
			GameSetting.userPhotoTexture = texture;
		} else {
			FriendInfo friend;
			// A texture for an id no longer in friendInfoList is dropped.
			if (GameSetting.friendInfoList.TryGetValue (userId, out friend)) {
				friend.user_photo_texture = texture;
				GameSetting.friendInfoList [userId] = friend;
			}
		}

		// Any completed picture clears the single shared flag.
		isWaitingFlags ["load_picture"] = false;
	}

	/// <summary>
	/// `data` : `friends list` 
	/// `paging`:`cursors`
	/// </summary>
	/// <returns>The JSON friends.</returns>
	/// <param name="response">Response.</param>
	public List<object> DeserializeJSONFriends (string response)
	{
		var result = Json.Deserialize (response) as Dictionary<string, object>;
		object outValue;
		List<object> friends = new List<object> ();
		// Returns the "data" array, or an empty list when the key is missing. Paging cursors are
		// not followed, so only the friends in this response are returned.
		if (result.TryGetValue ("data", out outValue)) {
			friends = (List<object>)outValue;
		}
		return friends;
	}

	/// <summary>
	/// id : first name : last name : picture
	/// </summary>
	/// <param name="friendObject">Friend object.</param>
	public FriendInfo GetFriendProfileInfo (object friendObject)
	{
		// Returns null when the entry is not an object or has no id; the name and picture fields
		// are optional.
		FriendInfo friendInfo = null;

		object outValue;
		Dictionary<string, object> profile = friendObject as Dictionary<string, object>;

		if (profile != null) {
			if (profile.TryGetValue ("id", out outValue)) {
				friendInfo = new FriendInfo ();
				friendInfo.user_id = (string)outValue;
			} else
				return null;
			
			if (profile.TryGetValue ("first_name", out outValue)) {
				friendInfo.user_first_name = (string)outValue;
			}
			if (profile.TryGetValue ("last_name", out outValue)) {
				friendInfo.user_last_name = (string)outValue;
			}
			
			if (profile.TryGetValue ("picture", out outValue)) {
				Dictionary<string, object> pictureObj = outValue as Dictionary<string, object>;
				Dictionary<string, object> dataObj = pictureObj ["data"] as Dictionary<string, object>;
				// The picture URL is nested as picture.data.url, as in DeserializeJSONProfile.
				friendInfo.user_photo_url = (string)dataObj ["url"];
			}
		}
		if (friendInfo != null)
			Util.Log ("[FB FriendInfo] : id = " + friendInfo.user_id + ", first_name = " + friendInfo.user_first_name + ", last_name = " + friendInfo.user_last_name + ", picture_url = " + friendInfo.user_photo_url );

		return friendInfo;
	}
	
	/// <summary>
	/// Server Request Routine
	/// </summary>
	private string CreateLoginRegisterJsonData ()
	{
		/// root
		Dictionary<string, object> json_node = new Dictionary<string, object> ();
		{
			/// id
			json_node.Add ("id", GameSetting.user_id);
			
			/// email
			json_node.Add ("email", GameSetting.user_email);				
			
			/// max_level
			json_node.Add ("max_level", GameSetting.maxLevel);
			
			/// records
			List<object> records = new List<object> ();
			// One record per level from 1 to maxLevel; missing records are sent as zeros. With
			// maxLevel 3 and a record only for level 1, levels 2 and 3 go out with score 0 and
			// star 0.
			for (int lvl = 1; lvl <= GameSetting.maxLevel; lvl++) {
				LevelPlayRecord record = GameSetting.GetRecordedData (lvl);
				Dictionary<string, object> array_item;
				
				if (record != null) {
					array_item = new Dictionary<string, object> ();
					// The level is sent as a string, while score and star stay numeric.
					array_item.Add ("level", lvl.ToString ());
					array_item.Add ("score", record.score);
					array_item.Add ("star", record.star);
					records.Add (array_item);
				} else {
					array_item = new Dictionary<string, object> ();
					array_item.Add ("level", lvl.ToString ());
					array_item.Add ("score", 0);
					array_item.Add ("star", 0);
					records.Add (array_item);
				}
			}
			json_node.Add ("records", records);

			/// inven
			List<object> inven = new List<object> ();
			// Checks item slots 0 to 10; absent slots are skipped. Each item becomes
			// {"name":"item_<type>","count":"<n>"}, the format ServerLoginCallback parses back.
			for (int i=0; i<11; i++) {
				GameItem item = null;
				if (GameSetting.owned_items.ContainsKey (i)) {
					item = GameSetting.owned_items [i];
				}
				if (item == null)
					continue;
				Dictionary<string, object> item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "item_" + ((int)item.item_type).ToString ());
				item_node.Add ("count", item.item_count.ToString());
				inven.Add (item_node);
			}
			// add money
			{
				// Coin and diamond totals travel as inventory entries with fixed names rather than
				// as separate fields.
				Dictionary<string, object> item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "coin");
				item_node.Add ("count", GameSetting.coin.ToString ());
				inven.Add (item_node);
				
				item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "diamond");
				item_node.Add ("count", GameSetting.diamond.ToString ());
				inven.Add (item_node);
			}
			json_node.Add ("inven", inven);
			
			
			/// achieve
			List<object> achievement = new List<object> ();
			// Ten achievement entries, 0 to 9, each sent with status "1".
			for (int i=0; i<10; i++) {
				Dictionary<string, object> achieve_node = new Dictionary<string, object> ();
				achieve_node.Add ("achievement", i.ToString ());
				achieve_node.Add ("status", "1");
				achievement.Add (achieve_node);
			}
			json_node.Add ("achieve", achievement);
		}
		// convert to json string.
		return Json.Serialize (json_node);
	}

	void getScores ()
	{
		// Reads the player record saved by WaitForRequestLoginFacebook and uses its "id" in the
		// score URL.
		string json = PlayerPrefs.GetString (Values.STORAGE_PLAYER);
		
		var result = JSON.Parse (json);
		string requestString = Values.URL_SCORES_ME + (string)result ["id"];
		Debug.Log ("sending get " + requestString);
		WWW www = new WWW (requestString);
		StartCoroutine (WaitForRequestGetMyScore (www));
	}


	IEnumerator WaitForRequestGetMyScore (WWW www)
	{
		yield return www;
		
		// check for errors
		if (www.error == null) {
			Debug.Log ("scores: " + www.text);
			var scoresJson = JSON.Parse (www.text);

			string prefix = GameManager.Instance.GetPrefixeString ();
			// Each entry is written to PlayerPrefs under prefix + constant + level and appended to
			// the records.
			for (int i=0; i<scoresJson.Count; i++) {

				LevelPlayRecord record = new LevelPlayRecord ();
				JSONNode score = scoresJson [i];
				record.score = score ["score"].AsInt;
				record.star = score ["stars"].AsInt;
				record.level = score ["level"].AsInt;
				// Assigned on every pass, so the last entry wins; with levels 1, 2 and 5 in that
				// order, maxLevel and curLevel both become 6.
				GameSetting.maxLevel = record.level + 1;
				GameSetting.curLevel = record.level + 1;

				PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_SCORE + record.level.ToString (), record.score);
				PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_STAR + record.level.ToString (), record.star);
				PlayerPrefs.Save ();

				// Appended without clearing, so records already in the list stay.
				GameSetting.records.Add (record);
			}
			GameManager.Instance.UpdateProfileData ();
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}
	}
	
	public void ServerLoginCallback (string result)
	{
		int max_level = 0;
       
		// An empty reply changes nothing and only releases login_myserver.
		if (result == string.Empty) {
			isWaitingFlags ["login_myserver"] = false;
			return;
		}
		Util.Log ("ServerLoginCallback - " + result);
		
		// MAX_LEVEL
		var jsonData = Json.Deserialize (result) as Dictionary<string, object>;
		// A reply that is not a JSON object sets the shared error that callers read from
		// ServerManager.error.
		if (null == jsonData) {
			ServerManager.error = "Invalid Server Response.";
			isWaitingFlags ["login_myserver"] = false;
			return;
		}
        
		string prefix = GameManager.Instance.GetPrefixeString ();
		
		string max_level_str = jsonData ["max_level"].ToString ();
		Util.Log ("max_level:" + max_level_str);
		// A max_level that fails to parse is logged and the previous maxLevel is kept.
		try {
			max_level = int.Parse (max_level_str);
			GameSetting.maxLevel = max_level;
		} catch (Exception e) {
			Util.LogError (e.ToString ());
		}
		
		// RECORDS
		List<object> records = (List<object>)jsonData ["records"];
		Util.Log ("---------- Received Records: ------------");
		// The server's records replace the local list, and each one is mirrored into PlayerPrefs
		// by level.
		GameSetting.records.Clear ();
		for (int i=0; i<records.Count; i++) {
			LevelPlayRecord record = new LevelPlayRecord ();
			Dictionary<string, object> item = (Dictionary<string, object>)records [i];
			record.score = int.Parse (item ["score"].ToString ());
			record.star = int.Parse (item ["star"].ToString ());
			record.level = int.Parse (item ["level"].ToString ());
			
			PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_SCORE + record.level.ToString (), record.score);
			PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_STAR + record.level.ToString (), record.star);
			PlayerPrefs.Save ();

			GameSetting.records.Add (record);
		}

		// INVENTORY
		List<object> inven = (List<object>)jsonData ["inven"];
		Debug.Log ("---------- Receive Inventory data: ------------");
		// The inventory is rebuilt: "coin" and "diamond" set totals, and names of the form
		// "item_N" become items of type N.
		GameSetting.owned_items.Clear ();
		for (int j=0; j<inven.Count; j++) {
			Dictionary<string, object> item = (Dictionary<string, object>)inven [j];
			
			string item_name = item ["name"].ToString ();
			int item_count = int.Parse (item ["count"].ToString ());

			if (item_name == "coin") {
				GameSetting.coin = item_count;
			} else if (item_name == "diamond") {
				GameSetting.diamond = item_count;
			} else if (item_name.StartsWith("item_")) {
				GameItem game_item = new GameItem ();

				// For "item_3", the text after the prefix is "3", giving type 3. Non-numeric text
				// throws FormatException, which is not caught here.
				int type = int.Parse (item_name.Substring ("item_".Length));
				game_item.item_type = (GameItem.ItemType)type;
				game_item.item_name = item_name;
				game_item.item_count = item_count;
				game_item.consumable = GameItem.IsConsumableItem (game_item.item_type);
				// Add throws if the reply lists the same item type twice.
				GameSetting.owned_items.Add ((int)game_item.item_type, game_item);
			}
		}

		GameManager.Instance.UpdateProfileData ();
		isWaitingFlags ["login_myserver"] = false;
	}
	
	public void ServerGetFriendInfo (string result)
	{
		Util.Log_FB (result);
		
		if (result == string.Empty) {
			isWaitingFlags ["get_friend_info"] = false;
			return;
		}
		
		// The reply is a list of user objects; an empty string returns early above.
		var jsonData = Json.Deserialize (result) as List<object>;
		
		for (int i=0; i<jsonData.Count; i++) {
			Dictionary<string, object> item = (Dictionary<string, object>)jsonData [i];
			
			ServerManager.Instance.ParseUserInfo (item);
			string facebookID = item ["id"].ToString ();

			// The player's own entry is skipped; only friends already in friendInfoList are
			// updated.
			if (GameSetting.user_id == facebookID)
				continue;
			
			string max_level_str = item ["max_level"].ToString ();
			
			Util.Log ("FB User [" + facebookID + "] -- max_level:" + max_level_str);

			FriendInfo friendInfo = null;
			
			if (GameSetting.friendInfoList.TryGetValue (facebookID, out friendInfo)) {
			
				// Update server information.
				friendInfo.unlocked_max_level = int.Parse (max_level_str);
				// Converts the highest level to a 1-based pack number. With a pack size of 20,
				// level 20 gives pack 1 and level 21 gives pack 2.
				friendInfo.unlocked_max_levelpack = (friendInfo.unlocked_max_level - 1) / GameSetting.MAX_LEVELS_IN_PACKAGE + 1;
				
				// Update record from my server.
				List<object> records = (List<object>)item ["records"];
				
				Util.Log ("---------- Received Friend Records: ------------");
				// The friend's records are replaced by the server's copy.
				friendInfo.records.Clear ();
				for (int j=0; j<records.Count; j++) {
					LevelPlayRecord record = new LevelPlayRecord ();
					
					Dictionary<string, object> record_node = (Dictionary<string, object>)records [j];
					record.score = int.Parse (record_node ["score"].ToString ());
					record.star = int.Parse (record_node ["star"].ToString ());
					record.level = int.Parse (record_node ["level"].ToString ());
					
                    friendInfo.records.Add (record);
                    
                    Util.Log("-------  [FB Friend -- " + friendInfo.user_id + "] -- leader board ( " + record.level.ToString () + ", " + record.score.ToString () + ", " + record.star.ToString () + " ) ");
				}
				// The updated entry is written back under the same id.
				GameSetting.friendInfoList [facebookID] = friendInfo;
            }
			
		}
		isWaitingFlags ["get_friend_info"] = false;
	}

	public string CreateUpdateItemJsonData ()
	{
		/// root
		Dictionary<string, object> json_node = new Dictionary<string, object> ();
		{
			/// id
			json_node.Add ("id", GameSetting.user_id);
			
			/// inven
			List<object> inven = new List<object> ();
			// Same inventory encoding as CreateLoginRegisterJsonData, but sent with only the user
			// id.
			for (int i=0; i<11; i++) {
				GameItem item = null;
				if (GameSetting.owned_items.ContainsKey (i)) {
					item = GameSetting.owned_items [i];
				}
				if (item == null)
					continue;
				Dictionary<string, object> item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "item_" + ((int)item.item_type).ToString ());
				item_node.Add ("count", item.item_count.ToString());
				inven.Add (item_node);
			}
			// add money
			{
				Dictionary<string, object> item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "coin");
				item_node.Add ("count", GameSetting.coin.ToString ());
				inven.Add (item_node);
				
				item_node = new Dictionary<string, object> ();
				item_node.Add ("name", "diamond");
				item_node.Add ("count", GameSetting.diamond.ToString ());
				inven.Add (item_node);
			}
			json_node.Add ("inven", inven);
		}
		// convert to json string.
		return Json.Serialize (json_node);
	}

	void CallAppRequestAsFriendSelector (Facebook.FacebookDelegate callback)
	{
		int? maxRecipients = null;
		// A max that fails to parse is logged and left null, so AppRequest gets no limit.
		if (FriendSelectorMax != string.Empty) {
			try {
				maxRecipients = int.Parse (FriendSelectorMax);
			} catch (Exception e) {
				Util.Log (e.Message);
			}
		}
		
		// Comma-separated ids are split into an array; an empty string passes null.
		string[] excludeIds = (FriendSelectorExcludeIds == "") ? null : FriendSelectorExcludeIds.Split (',');
		
		List<object> filters = null;
		if (!String.IsNullOrEmpty (FriendSelectorFilters)) {
			try {
				// Invalid JSON is rethrown as a generic exception, so the selector is not opened.
				filters = Json.Deserialize (FriendSelectorFilters) as List<object>;
			} catch {
				throw new Exception ("JSON Parse error");
			}
		}
		
		FB.AppRequest (message: FriendSelectorMessage,
		               filters: filters,
		               excludeIds: excludeIds,
		               maxRecipients: maxRecipients,
		               data: FriendSelectorData,
		               title: FriendSelectorTitle,
		               callback: callback);
	}

	void AppRequestCallback (FBResult result)
	{
		Util.Log ("appRequestCallback");
	}
	
	void CallAppRequestAsDirectRequest (Facebook.FacebookDelegate callback)
	{
		// A recipient list is required; an empty one throws ArgumentException before the SDK is
		// called.
		if (DirectRequestTo == string.Empty) {
			throw new ArgumentException ("\"To Comma Ids\" must be specificed", "to");
		}
		
		FB.AppRequest (message: DirectRequestMessage,
		               to : DirectRequestTo.Split (','),
		               filters: null,
		               excludeIds: null,
		               maxRecipients: null,
		               data: string.Empty,
		               title: DirectRequestTitle,
		               callback: callback);
	}

	/// <summary>
	/// In Box
	/// </summary>
	public void TrashInBox ()
	{
		// The lock matches the one used by the other InBox accessors.
		lock (InBox) {
			InBox.Clear ();
		}
	}
	
	public void PushMail (GameMail mail)
	{
		// Null mail is ignored.
		if (mail == null)
			return;
		lock (InBox) {
			foreach (GameMail gmail in InBox) {
				// A mail with the same type and sender as one already held is dropped even if its
				// count or text differ, so the first one is kept.
				if (mail.type == gmail.type && mail.from == gmail.from) {
					Util.Log ("Already have mail.");
					return;
				}
			}
			InBox.Add (mail);
		}
	}
	
	public GameMail GetMail (int index)
	{
		GameMail mail = null;
		lock (InBox) {
			// The index must be in range, or the list throws ArgumentOutOfRangeException; the
			// returned mail is used outside the lock.
			mail = InBox [index];
		}
		return mail;
	}
	
	public void RemoveMail (string mailId)
	{
		// Removes the first mail whose id matches, if any.
		lock (InBox) {
			foreach (GameMail mail in InBox) {
				if (mail.id == mailId) {
					InBox.Remove (mail);
					// The break is required: changing the list and then continuing the foreach
					// would throw InvalidOperationException.
					break;
				}
			}
		}
	}
	
	public int GetMailCount ()
	{
		int count = 0;
		lock (InBox) {
			// The count is read under the same lock as writes.
			count = InBox.Count;
		}
		return count;
	}


	/// <summary>
	/// Builds an incoming request_heart mail addressed to the player. The inbox is saved after the
	/// push even when the push drops a duplicate.
	/// </summary>
	public void PushHeartConfirmMail (string from, int count, string text)
	{
		GameMail heartConfirmMail = new GameMail ();
		heartConfirmMail.type = GameMail.MailType.request_heart;
		heartConfirmMail.from = from;
		heartConfirmMail.to = GameSetting.user_id;
		heartConfirmMail.count = count;
		heartConfirmMail.text = text;
		
		this.PushMail (heartConfirmMail);
		GameManager.Instance.SaveInBox ();
	}

	/// <summary>
	/// Builds an incoming send_heart mail addressed to the player and saves the inbox.
	/// </summary>
	public void PushHeartReceivedMail (string from, int count, string text)
	{
		GameMail heartReceivedMail = new GameMail ();
		heartReceivedMail.type = GameMail.MailType.send_heart;
		heartReceivedMail.to = GameSetting.user_id;
		heartReceivedMail.from = from;
		heartReceivedMail.count = count;
		heartReceivedMail.text = text;
		
		this.PushMail (heartReceivedMail);
		GameManager.Instance.SaveInBox ();
	}

	/// <summary>
	/// Builds an outgoing request_heart mail from the player; the text begins with the player's
	/// first name.
	/// </summary>
	public GameMail MakeSendMailForRequest (string to, int count)
	{
		GameMail mail = new GameMail ();
		mail.type = GameMail.MailType.request_heart;
		mail.from = GameSetting.user_id;
		mail.to = to;
		mail.count = count;
		mail.text = GameSetting.user_first_name + "  asks you to send a heart!";

		return mail;
	}
	
	/// <summary>
	/// Builds an outgoing send_heart mail from the player, worded as a gift.
	/// </summary>
	public GameMail MakeSendMailForSendRequest (string to, int count)
	{
		GameMail mail = new GameMail ();
		
		mail.type = GameMail.MailType.send_heart;
		mail.from = GameSetting.user_id;
		mail.to = to;
		mail.count = count;
		mail.text = GameSetting.user_first_name + " gave you a heart!";
		
		return mail;
	}

}

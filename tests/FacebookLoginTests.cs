/*
 * Drives Facebook login and the server sync through the running game. Each test starts from the
 * GameTest reset, opens the start scene, presses buttons by name through Program.Execute and steps
 * frames with Host.RunFrames. It then checks GameSetting, PlayerPrefs and which buttons are
 * active. Server requests run as ServerManager coroutines collected with Call, so a test can seed
 * the server, as with Records, before the login reads the data back.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class FacebookLoginTests : GameTest
{
	/// <summary>
	/// Records for user 1001: level 1 scored 900 with 3 stars, and level 2 scored 400 with 1 star.
	/// The login test expects maxLevel 3 and curLevel 3 after these two levels.
	/// </summary>
	const string Records = "{\"id\":\"1001\",\"records\":[{\"level\":\"1\",\"score\":900,\"star\":3},{\"level\":\"2\",\"score\":400,\"star\":1}]}";

	[Fact]
	public void LoginLoadsProfileFriendsScoresAndReward ()
	{
		StartScene ();
		// The records are stored on the server before logging in, so the login's download has
		// something to load.
		Call (cb => ServerManager.Instance.UpdateRecord (Records, cb));
		Program.Execute ("FacebookLoginButton");
		// Three frames let the login's coroutines finish. Each WWW request completes while it is
		// being created, so the frames only step the coroutines.
		Host.RunFrames (3);

		Assert.Equal ("1001", GameSetting.user_id);
		Assert.Equal ("Ann", GameSetting.user_first_name);
		Assert.Equal ("Lee", GameSetting.user_last_name);
		Assert.Equal ("ann@example.com", GameSetting.user_email);
		Assert.Equal (new[] { "1002", "1003" }, GameSetting.friendInfoList.Keys);
		Assert.Equal (50, GameSetting.friendInfoList ["1002"].user_photo_texture.width);
		Assert.NotNull (GameSetting.userPhotoTexture);
		Assert.Contains ("\"1001\"", PlayerPrefs.GetString (Values.STORAGE_PLAYER));
		Assert.Equal ("[{\"id\":\"1002\"},{\"id\":\"1003\"}]", PlayerPrefs.GetString (Values.STORAGE_FRIENDS));
		Assert.True (PlayerPrefs.HasKey (Values.STORAGE_FRIENDS_LEVELS));
		Assert.Equal (3, GameSetting.maxLevel);
		Assert.Equal (900, GameSetting.GetRecordedData (1).score);
		// The first login adds the reward on top of the starting balance.
		Assert.Equal (GameSetting.START_COIN + GameSetting.FB_LOGIN_REWARD_COIN, GameSetting.coin);
		Assert.Equal (GameSetting.START_DIAMOND + GameSetting.FB_LOGIN_REWARD_DIAMOND, GameSetting.diamond);
		// Asking the server again shows that the rewarded coin total was uploaded as the string
		// field "count".
		Assert.Contains ("\"count\":\"" + GameSetting.coin + "\"", Call (cb => ServerManager.Instance.UpdateUserInfo ("{\"id\":\"1001\"}", cb)));
		Assert.Equal (1.0f, GameManager.Instance.LoadingProgressValue);
		Assert.False (GameManager.Instance.IsLoadingData);
		Assert.False (Named ("LoadingScreen").activeSelf);
		Assert.False (Named ("FacebookLoginButton").activeSelf);
		Assert.True (Named ("FacebookLogoutButton").activeSelf);
		Assert.Empty (Host.errors);
	}

	[Fact]
	public void LoginWithoutAUserFails ()
	{
		// A graph with an empty friend list and no user makes the login fail. The GameTest
		// constructor clears FB_GRAPH_FILE again before the next test.
		string graph = Path.GetTempFileName ();
		File.WriteAllText (graph, "{\"friends\":[]}");
		System.Environment.SetEnvironmentVariable ("FB_GRAPH_FILE", graph);
		Login ();
		Assert.Equal ("Facebook login failed !", GameManager.Instance.ErrorMessage);
		Assert.False (GameManager.Instance.IsLoadingData);
		Assert.True (Named ("FacebookLoginButton").activeSelf);
	}

	[Fact]
	public void RewardIsGivenOnceAndTheLoginIsRemembered ()
	{
		Login ();
		int coin = GameSetting.coin;
		// Restart keeps the PlayerPrefs file, and user_id is cleared by hand, so only the saved
		// login can bring back 1001. The coin count staying the same shows the reward is not paid
		// twice.
		Restart ();
		GameSetting.user_id = string.Empty;
		StartScene ();
		Assert.Equal ("1001", GameSetting.user_id);
		Assert.Equal (coin, GameSetting.coin);
		Assert.True (Named ("FacebookLogoutButton").activeSelf);
	}

	[Fact]
	public void LogoutShowsTheLoginButtonAgain ()
	{
		Login ();
		Program.Execute ("StartSceneManager.OnLogoutFacebook");
		Assert.False (FB.IsLoggedIn);
		Assert.True (Named ("FacebookLoginButton").activeSelf);
		Assert.False (Named ("FacebookLogoutButton").activeSelf);
	}

	[Fact]
	public void ScoresControllerLoadsThePlayersScores ()
	{
		Login ();
		Call (cb => ServerManager.Instance.UpdateRecord (Records, cb));
		// Clearing the local records makes the level-select scene load them again. Level 2's one
		// star is then written under the per-user prefix.
		GameSetting.records.Clear ();
		Open (GameManager.LEVEL_SELECT_SCENE);
		Assert.Equal (2, GameSetting.records.Count);
		Assert.Equal (3, GameSetting.curLevel);
		Assert.Equal ("1", PlayerPrefs.GetString (GameManager.Instance.GetPrefixeString () + GameManager.LEVEL_RECORD_STAR + "2"));
	}

	[Fact]
	public void UpdateAllInformationTakesTheServersAnswer ()
	{
		StartScene ();
		GameSetting.user_id = "2001";
		GameSetting.maxLevel = 2;
		GameSetting.records.Add (new LevelPlayRecord { level = 1, score = 70, star = 2 });
		GameSetting.owned_items [1] = new GameItem { item_type = GameItem.ItemType.more_move, item_count = 4 };
		GameSetting.coin = 120;
		// StartCoroutine runs the coroutine up to its first yield, so it sends the coin, item and
		// record values set above. Wiping them afterwards means the values checked after two
		// frames can only come from the server's answer.
		FacebookManager.Instance.StartCoroutine (FacebookManager.Instance.UpdateAllInformation ());
		GameSetting.coin = 0;
		GameSetting.owned_items.Clear ();
		GameSetting.records.Clear ();
		Host.RunFrames (2);
		Assert.Equal (120, GameSetting.coin);
		Assert.Equal (4, GameSetting.GetItemCount (GameItem.ItemType.more_move));
		Assert.True (GameSetting.owned_items [1].consumable);
		Assert.Equal (new[] { 70, 0 }, GameSetting.records.ConvertAll (r => r.score));
	}

	[Fact]
	public void FriendInfoComesFromGetUserInfoList ()
	{
		StartScene ();
		Call (cb => ServerManager.Instance.UpdateAllInfo ("{\"id\":\"3002\",\"max_level\":25,\"records\":[{\"level\":\"4\",\"score\":10,\"star\":1}]}", cb));
		// The friend entry is added first for ServerGetFriendInfo to fill. 3003 is asked for but
		// has no entry in the list.
		GameSetting.friendInfoList ["3002"] = new FriendInfo { user_id = "3002" };
		string answer = Call (cb => ServerManager.Instance.GetUserInfoList ("[{\"id\":\"3002\"},{\"id\":\"3003\"}]", cb));
		FacebookManager.Instance.ServerGetFriendInfo (answer);
		FriendInfo friend = GameSetting.friendInfoList ["3002"];
		Assert.Equal (25, friend.unlocked_max_level);
		// The test expects pack 2 to be derived from the stored max_level 25.
		Assert.Equal (2, friend.unlocked_max_levelpack);
		Assert.Equal (4, friend.records [0].level);
	}

	[Fact]
	public void AnUnreachableServerSetsTheError ()
	{
		StartScene ();
		IWebProxy proxy = HttpClient.DefaultProxy;
		// A loopback proxy at port 9 makes the request fail to connect, so the callback gets an
		// empty string and ServerManager.error keeps the message. HttpClient.DefaultProxy is
		// process-wide, which is why finally restores it.
		HttpClient.DefaultProxy = new WebProxy ("http://127.0.0.1:9");
		try {
			Assert.Equal (string.Empty, Call (cb => ServerManager.Instance.LoginRegister ("{\"id\":\"1001\"}", cb)));
			Assert.NotEmpty (ServerManager.error);
		} finally {
			HttpClient.DefaultProxy = proxy;
		}
	}
}

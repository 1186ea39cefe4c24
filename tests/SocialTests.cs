/*
 * Tests the social features: leaderboard rows and their order, and brag, invite and share posts
 * with their time limits kept in PlayerPrefs. It also covers the mail helpers and the fairy
 * animation on level select. Saved and Save read and write those timestamps under the current
 * user's prefix. Save backdates a timestamp by a given span, so a test can put the last post
 * inside or outside an interval without waiting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest
{
	[Fact]
	public void LeaderboardRowShowsRankNameScoreAndPhoto ()
	{
		Open (GameManager.LEVEL_SELECT_SCENE);
		FBLeaderboadItemController row = Find<FBLeaderboadItemController> ();
		row.SetLeaderboardEntry (0, new LeaderboardEntry { Score = 1200, LinkedFriendInfo = new FriendInfo { user_id = "1002", user_first_name = "Bob", user_last_name = "Ray" } });
		Host.RunFrame ();
		// Rank 0 is shown as "1.", counting from one.
		Assert.Equal ("1.", row.rankLabel.text);
		Assert.Equal ("Bob Ray", row.nameLabel.text);
		Assert.Equal ("1200", row.scoreLabel.text);
		Assert.Equal (50, Named ("UserPhoto").GetComponent<SpriteRenderer> ().sprite.rect.width);
		// Destroying the row and running a frame must leave no errors behind.
		UnityEngine.Object.Destroy (row.gameObject);
		Host.RunFrame ();
		Assert.Empty (Host.errors);
	}

	[Fact]
	public void LeaderboardEntriesSortHighestFirst ()
	{
		List<LeaderboardEntry> entries = new List<LeaderboardEntry> { new LeaderboardEntry { Score = 10 }, new LeaderboardEntry { Score = 30 }, new LeaderboardEntry { Score = 20 } };
		// LeaderboardEntry compares in descending score order, so Sort gives 30, 20, 10.
		entries.Sort ();
		Assert.Equal (new[] { 30, 20, 10 }, entries.ConvertAll (e => e.Score));
	}

	static string Saved (string key)
	{
		return PlayerPrefs.GetString (GameManager.Instance.GetPrefixeString () + key);
	}

	static void Save (string key, TimeSpan ago)
	{
		PlayerPrefs.SetString (GameManager.Instance.GetPrefixeString () + key, (DateTime.Now - ago).ToString ());
	}

	[Fact]
	public void BragPostsAtMostOncePerInterval ()
	{
		Login ();
		FacebookManager.Instance.OnBragToFriends ();
		Assert.NotEmpty (Saved (GameManager.LAST_BRAG));
		// A brag 23 hours ago is still inside the interval, so no new brag is posted and the
		// stored time stays the same. At 25 hours a brag goes out and the time is reset to now.
		Save (GameManager.LAST_BRAG, TimeSpan.FromHours (23));
		string last = Saved (GameManager.LAST_BRAG);
		FacebookManager.Instance.OnBragToFriends ();
		Assert.Equal (last, Saved (GameManager.LAST_BRAG));
		Save (GameManager.LAST_BRAG, TimeSpan.FromHours (25));
		FacebookManager.Instance.OnBragToFriends ();
		Assert.True (DateTime.Now - Convert.ToDateTime (Saved (GameManager.LAST_BRAG)) < TimeSpan.FromMinutes (1));
	}

	[Fact]
	public void InviteShowsOnceASessionAndOncePerInterval ()
	{
		Login ();
		Save (GameManager.LAST_INVITE_TIME, TimeSpan.FromDays (2));
		string last = Saved (GameManager.LAST_INVITE_TIME);
		// The stored time stays the same with two and with four days back while isFirst is still
		// set. Only after isFirst is cleared does the popup run and rewrite it.
		FacebookManager.Instance.InviteFriendPopup ();
		Assert.Equal (last, Saved (GameManager.LAST_INVITE_TIME));
		Save (GameManager.LAST_INVITE_TIME, TimeSpan.FromDays (4));
		last = Saved (GameManager.LAST_INVITE_TIME);
		FacebookManager.Instance.InviteFriendPopup ();
		Assert.Equal (last, Saved (GameManager.LAST_INVITE_TIME));
		FacebookManager.Instance.isFirst = false;
		FacebookManager.Instance.InviteFriendPopup ();
		Assert.NotEqual (last, Saved (GameManager.LAST_INVITE_TIME));
		Assert.False (FacebookManager.Instance.isWaitingFlags ["invite_friend"]);
	}

	[Fact]
	public void ShareUploadsAScreenshotAndScoreAndLoginTimeArePosted ()
	{
		Login ();
		FacebookManager.Instance.FBShare ();
		// Share keeps its waiting flag set until the next frame has run.
		Assert.True (FacebookManager.Instance.isWaitingFlags ["screen_share"]);
		Host.RunFrame ();
		Assert.False (FacebookManager.Instance.isWaitingFlags ["screen_share"]);
		FacebookManager.Instance.PostScore (12);
		FacebookManager.Instance.SaveLoginTime ();
		Assert.NotEmpty (PlayerPrefs.GetString (FacebookManager.Instance.GetPrefix () + GameManager.FB_LOGIN_TIME));
		Assert.Empty (Host.errors);
	}

	[Fact]
	public void MailHelpersAndTrash ()
	{
		Login ();
		GameMail ask = FacebookManager.Instance.MakeSendMailForRequest ("1002", 1);
		GameMail give = FacebookManager.Instance.MakeSendMailForSendRequest ("1002", 1);
		Assert.Equal ("heartrequest", GameMail.MailTypeToString (ask.type));
		Assert.Equal ("heartsend", GameMail.MailTypeToString (give.type));
		Assert.Equal ("Ann gave you a heart!", give.text);
		Assert.NotEqual (ask.id, give.id);
		FacebookManager.Instance.PushMail (ask);
		FacebookManager.Instance.TrashInBox ();
		Assert.Equal (0, FacebookManager.Instance.GetMailCount ());
	}

	[Theory]
	[InlineData (0.1f, 0, 0, 0)]
	[InlineData (0.25f, 1, 0, 0)]
	[InlineData (0.4f, 1, 1, 0)]
	[InlineData (0.6f, 0, 1, 1)]
	public void FairyPlaysThePartsInTheDrawsRange (float draw, int head, int eye, int wing)
	{
		Open (GameManager.LEVEL_SELECT_SCENE, 1);
		FairyAnimation fairy = Find<FairyAnimation> ();
		Host.draws.Enqueue (draw);
		// Runs 1.5 s of game time plus three frames before counting the rebinds.
		Host.RunFrames ((int)(1.5f / Host.FrameStep) + 3);
		Assert.Equal (new[] { head, eye, wing }, new[] { fairy.HeadAnimation.rebindCount, fairy.EyeAnimation.rebindCount, fairy.WingAnimation.rebindCount });
		Assert.Equal (wing == 1 ? "FairWings" : null, fairy.WingAnimation.state);
	}
}

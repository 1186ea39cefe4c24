/*
 * Tests heart requests and the inbox: asking friends for hearts from level select, accepting mail
 * from the inbox dialog, and FacebookManager's mail list. Messages and Clear work on the test
 * server through ServerManager's MessageCheck and MessageRemove, so each test can begin with an
 * empty server inbox for the friends it checks. Dialogs are opened and their buttons pressed by
 * name through Program.Execute, and Host.RunFrames lets their requests and close animations finish
 * before the asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeartTests : GameTest
{
	static string Messages (string id)
	{
		return Call (cb => ServerManager.Instance.MessageCheck (id, cb));
	}

	static void Clear (string id)
	{
		// Takes each message id from the raw JSON by splitting on "id":" and keeping the text up
		// to the next quote; Skip(1) drops the text before the first id. For
		// [{"id":"7","type":...}] this removes message 7, and for "[]" it removes nothing.
		foreach (string msg in Messages (id).Split ("\"id\":\"").Skip (1).Select (s => s.Split ('"') [0]))
			Call (cb => ServerManager.Instance.MessageRemove (id, msg, cb));
	}

	[Fact]
	public void SendAsksTheCheckedFriendsForHearts ()
	{
		Login ();
		Clear ("1002");
		Clear ("1003");
		// With no photo, the friend row shows a 64-wide default icon. The 50-wide photo set below
		// changes the icon without a frame, so the row reads the friend's texture each time it is
		// asked.
		GameSetting.friendInfoList ["1002"].user_photo_texture = null;
		Open (GameManager.LEVEL_SELECT_SCENE);
		Program.Execute ("AskHeartDialog.ShowDialog");
		Host.RunFrames (2);
		Assert.True (GameManager.Instance.isDisableLevelSelect && AdManager.Instance.isBannerShown);
		FacebookFriendItem[] rows = Named ("FriendGrid").transform.Cast<Transform> ().Select (t => t.GetComponent<FacebookFriendItem> ()).ToArray ();
		Assert.Equal ("Bob Ray", rows [0].transform.Find ("user_info").GetComponent<UILabel> ().text);
		UITexture icon = rows [0].transform.Find ("user_icon").GetComponent<UITexture> ();
		Assert.Equal (64, icon.mainTexture.width);
		GameSetting.friendInfoList ["1002"].user_photo_texture = new Texture2D (50, 50);
		Assert.Equal (50, icon.mainTexture.width);
		Program.Execute ("CheckAllToggle");
		Assert.True (rows.All (r => r.IsChecked ()));
		// Unchecking the second row leaves only 1002 to be asked. 1003's server inbox must stay
		// empty.
		rows [1].SetCheck (false);
		Program.Execute ("AskHeartDialog.Send");
		Host.RunFrames (20);
		Assert.Contains ("\"type\":\"heartrequest\",\"from_id\":\"1001\"", Messages ("1002"));
		Assert.Equal ("[]", Messages ("1003"));
		// The time of the request is stored per friend under the user's prefix.
		Assert.True (PlayerPrefs.HasKey (GameManager.Instance.GetPrefixeString () + GameManager.HEART_REQUEST_TIME + "1002"));
		Assert.False (Named ("AskHeartDialog").activeSelf);
		Assert.False (GameManager.Instance.isDisableLevelSelect || AdManager.Instance.isBannerShown);
	}

	[Fact]
	public void TheRequestStillGoesOutWhenTheDialogClosesBeforeTheAnswer ()
	{
		Login ();
		Open (GameManager.LEVEL_SELECT_SCENE);
		Program.Execute ("AskHeartDialog.ShowDialog");
		Host.RunFrames (2);
		Program.Execute ("CheckAllToggle");
		// As when the server answers after the dialog's 0.7 s close animation has deactivated it.
		Find<AskHeartDialog> ().Send ();
		Named ("AskHeartDialog").SetActive (false);
		Host.RunFrames (2);
		// The log line comes from the app request that was sent, so the request still went out
		// after the dialog was deactivated.
		Assert.Contains ("app request \"Please give me heart!\" to [\"1002\",\"1003\"]", log.ToString ());
	}

	[Fact]
	public void SendWithNoneCheckedSendsNothing ()
	{
		Login ();
		Clear ("1002");
		// An empty list of friends must reach the server as no message at all.
		StartCoroutine (FacebookManager.Instance.SendHeartRequest (new string[0]));
		Assert.Equal ("[]", Messages ("1002"));
	}

	static void StartCoroutine (System.Collections.IEnumerator routine)
	{
		FacebookManager.Instance.StartCoroutine (routine);
		Host.RunFrames (2);
	}

	[Fact]
	public void InboxCheckFillsTheInboxAndEmptiesTheServer ()
	{
		Login ();
		Clear ("1001");
		Call (cb => ServerManager.Instance.SendMessage ("heartsend", "1002", new[] { "1001" }, 1, "Bob gave you a heart!", cb));
		Call (cb => ServerManager.Instance.SendMessage ("heartrequest", "1003", new[] { "1001" }, 1, "Cid asks", cb));
		Call (cb => ServerManager.Instance.SendMessage ("heartrequest", "1003", new[] { "1001" }, 1, "Cid asks again", cb));
		// One heart gift and two requests from 1003 are sent, then a little over 120 s of game
		// time runs (120 / FrameStep frames plus five) before the inbox is checked. The inbox
		// keeps one mail per type and sender, so the second request is dropped, and the server
		// list ends up empty.
		Host.RunFrames ((int)(120 / Host.FrameStep) + 5);
		Assert.Equal (new[] { GameMail.MailType.send_heart, GameMail.MailType.ask_heart }, FacebookManager.Instance.InBox.Select (m => m.type));
		Assert.Equal ("[]", Messages ("1001"));
		// TrashInBox empties the list in memory and LoadInBox reads it back from storage, so the
		// mails must have been saved. The request kept is the first one, "Cid asks".
		FacebookManager.Instance.TrashInBox ();
		GameManager.Instance.LoadInBox ();
		Assert.Equal ("Cid asks", FacebookManager.Instance.GetMail (1).text);
	}

	/// <summary>
	/// Logs in, puts the given mails and heart count in place, and accepts them all through the
	/// inbox dialog. 1002's server inbox is cleared first so the tests can look for the answer sent
	/// to it.
	/// </summary>
	void Inbox (int hearts, params GameMail[] mails)
	{
		Login ();
		Clear ("1002");
		foreach (GameMail mail in mails)
			FacebookManager.Instance.PushMail (mail);
		GameSetting.heart = hearts;
		Open (GameManager.LEVEL_SELECT_SCENE);
		Program.Execute ("InboxDialog.ShowDialog");
		Host.RunFrames (2);
		Program.Execute ("CheckAllToggle");
		Program.Execute ("InboxDialog.AcceptAll");
		Host.RunFrames (20);
	}

	[Fact]
	public void AcceptAllAnswersRequestsAndAddsHearts ()
	{
		// Starting from 3 hearts, the gift adds one to give 4, and the request is answered by
		// sending a heart to 1002. Both mails leave the inbox.
		Inbox (3, new GameMail { type = GameMail.MailType.request_heart, from = "1002", text = "ask" }, new GameMail { type = GameMail.MailType.send_heart, from = "1003", text = "heart" });
		Assert.Equal (4, GameSetting.heart);
		Assert.Equal (0, FacebookManager.Instance.GetMailCount ());
		Assert.Contains ("\"type\":\"heartsend\"", Messages ("1002"));
		Assert.Contains ("app request \"I sent you a heart!\" to [\"1002\"]", log.ToString ());
		Assert.False (Named ("InboxDialog").activeSelf);
	}

	[Fact]
	public void FullHeartsKeepTheReceivedHeart ()
	{
		// At MAX_HEART the gift cannot be added, so its mail stays in the inbox.
		Inbox (GameSetting.MAX_HEART, new GameMail { type = GameMail.MailType.send_heart, from = "1003", text = "heart" });
		Assert.Equal (GameSetting.MAX_HEART, GameSetting.heart);
		Assert.Equal (1, FacebookManager.Instance.GetMailCount ());
	}

	[Fact]
	public void PushMailSkipsASecondMailOfTheSameTypeFromTheSameSender ()
	{
		FacebookManager inbox = FacebookManager.Instance;
		inbox.PushMail (inbox.MakeSendMailForRequest ("1002", 1));
		inbox.PushMail (inbox.MakeSendMailForRequest ("1002", 1));
		inbox.PushMail (inbox.MakeSendMailForSendRequest ("1002", 1));
		// The second request mail from 1002 is skipped. The send mail from 1002 is another type
		// and is kept, giving 2.
		Assert.Equal (2, inbox.GetMailCount ());
	}

	[Fact]
	public void RemoveMailRemovesTheMailWithThatId ()
	{
		FacebookManager inbox = FacebookManager.Instance;
		inbox.PushMail (new GameMail { type = GameMail.MailType.ask_heart, from = "1002" });
		inbox.PushMail (new GameMail { type = GameMail.MailType.ask_heart, from = "1003" });
		// Removing by the id of the second mail leaves the first at index 0.
		inbox.RemoveMail (inbox.GetMail (1).id);
		Assert.Equal ("1002", inbox.GetMail (0).from);
		Assert.Equal (1, inbox.GetMailCount ());
	}
}

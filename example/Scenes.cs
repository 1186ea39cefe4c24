// The host's scenes and prefabs, built in code as the game's scenes would hold them.
using System;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Start is the scene Program opens first; the level select scene uses GameManager's constant,
	/// so the name registered here matches the one the game's scripts load.
	/// </summary>
	public const string Start = "StartScene";
	public const string GamePlay = "GamePlayScene";

	/// <summary>
	/// Scene names map to builder methods and prefab paths to factories that return a fresh object
	/// per call; child names such as "mail_text" and "Toggle" must match what the item scripts look
	/// up, since MailUIItem finds them with transform.Find.
	/// </summary>
	public static void Register ()
	{
		Host.RegisterScene (Start, BuildStart);
		Host.RegisterScene (GameManager.LEVEL_SELECT_SCENE, BuildLevelSelect);
		Host.RegisterScene (GamePlay, BuildGamePlay);
		Host.RegisterPrefab ("Prefabs/Dialogs/FriendItem", () => {
			GameObject item = new GameObject ("FriendItem");
			item.AddComponent<FacebookFriendItem> ();
			Add<UITexture> (item, "user_icon");
			Add<UILabel> (item, "user_info");
			Add<UIToggle> (item, "Toggle");
			return item;
		});
		// Sent and ask items share one layout and differ only in their object name.
		Host.RegisterPrefab ("Prefabs/Dialogs/SentMessageItem", () => MailItem ("SentMessageItem"));
		Host.RegisterPrefab ("Prefabs/Dialogs/AskMessageItem", () => MailItem ("AskMessageItem"));
	}

	static GameObject MailItem (string name)
	{
		GameObject item = new GameObject (name);
		item.AddComponent<MailUIItem> ();
		Add<UILabel> (item, "mail_text");
		Add<UIToggle> (item, "Toggle");
		return item;
	}

	/// <summary>
	/// An object built with active false stays in the scene but hidden until a script activates it,
	/// as HelpScript.OpenHelpDialog does for the help dialog.
	/// </summary>
	static GameObject Child (GameObject parent, string name, bool active = true)
	{
		GameObject child = new GameObject (name);
		child.transform.parent = parent.transform;
		child.SetActive (active);
		return child;
	}

	/// <summary>
	/// The component goes on a new named child, never on the parent itself, so each widget is its
	/// own object on the screen.
	/// </summary>
	static T Add<T> (GameObject parent, string name) where T : Component
	{
		return Child (parent, name).AddComponent<T> ();
	}

	/// <summary>
	/// The handler is stored on the toggle, so changing that toggle reaches the owning script's
	/// method, such as StartSceneManager.OnMuteCheck.
	/// </summary>
	static UIToggle Toggle (GameObject parent, string name, Action onChange)
	{
		UIToggle toggle = Add<UIToggle> (parent, name);
		toggle.onChange = onChange;
		return toggle;
	}

	/// <summary>
	/// Each builder starts with its own camera object, since every load builds a whole scene again.
	/// </summary>
	static void Camera ()
	{
		new GameObject ("Main Camera").AddComponent<UnityEngine.Camera> ();
	}

	/// <summary>
	/// The manager's fields are set directly, as a saved scene would hold them; the loading screen
	/// starts active, while the Facebook connect screen and the help and quit dialogs start hidden.
	/// </summary>
	static void BuildStart ()
	{
		Camera ();
		GameObject root = new GameObject ("StartScreen");
		StartSceneManager manager = root.AddComponent<StartSceneManager> ();
		manager.musicMuteButton = Toggle (root, "MusicMuteToggle", manager.OnMuteCheck);
		manager.soundMuteButton = Toggle (root, "SoundMuteToggle", manager.OnMuteSound);
		manager.facebookLoginButton = Add<GeneralButton> (root, "FacebookLoginButton");
		manager.facebookLogoutButton = Add<UIButton> (root, "FacebookLogoutButton");
		manager.playButton = Add<GeneralButton> (root, "PlayButton");
		manager.loginScreen = Child (root, "LoadingScreen");
		manager.connectFBScreen = Child (root, "ConnectFBScreen", false);
		manager.helpDialog = Child (root, "HelpDialog", false).AddComponent<HelpScript> ();
		manager.quitDialog = Child (root, "QuitDialog", false);
	}

	/// <summary>
	/// Both dialogs start hidden, each with an Animator on the dialog object, a grid for its rows
	/// and a check-all toggle bound to its own CheckAll.
	/// </summary>
	static void BuildLevelSelect ()
	{
		Camera ();
		GameObject root = new GameObject ("LevelSelect");
		root.AddComponent<ScoresController> ();

		GameObject ask = Child (root, "AskHeartDialog", false);
		AskHeartDialog askDialog = ask.AddComponent<AskHeartDialog> ();
		askDialog.DialogPanelAnim = ask.AddComponent<Animator> ();
		askDialog.FriendListGrid = Add<UIGrid> (ask, "FriendGrid");
		askDialog.checkToggle = Toggle (ask, "CheckAllToggle", askDialog.CheckAll);

		GameObject inbox = Child (root, "InboxDialog", false);
		InboxDialog inboxDialog = inbox.AddComponent<InboxDialog> ();
		inboxDialog.DialogPanelAnim = inbox.AddComponent<Animator> ();
		inboxDialog.InboxGrid = Add<UIGrid> (inbox, "InboxGrid");
		inboxDialog.checkToggle = Toggle (inbox, "CheckAllToggle", inboxDialog.CheckAll);

		GameObject row = Child (root, "LeaderboardRow");
		FBLeaderboadItemController rowController = row.AddComponent<FBLeaderboadItemController> ();
		rowController.rankLabel = Add<UILabel> (row, "Rank");
		rowController.nameLabel = Add<UILabel> (row, "Name");
		rowController.scoreLabel = Add<UILabel> (row, "Score");
		Add<SpriteRenderer> (row, "UserPhoto");

		GameObject fairy = Child (root, "Fairy");
		FairyAnimation fairyAnimation = fairy.AddComponent<FairyAnimation> ();
		fairyAnimation.HeadAnimation = Add<Animator> (fairy, "Head");
		fairyAnimation.EyeAnimation = Add<Animator> (fairy, "Eye");
		fairyAnimation.WingAnimation = Add<Animator> (fairy, "Wing");
	}

	static void BuildGamePlay ()
	{
		Camera ();
		GameObject root = new GameObject ("GamePlay");
		GamePlayManager manager = root.AddComponent<GamePlayManager> ();
		manager.coinLabel = Add<UILabel> (root, "CoinLabel");
		manager.purchaseCoinDialog = Child (root, "PurchaseCoinDialog", false).AddComponent<PurchaseDialog> ();

		// GameBoard counts its active direct children tagged Flower, so this board gives 6 until a
		// flower is deactivated.
		GameObject board = Child (root, "Board");
		board.AddComponent<GameBoard> ();
		for (int i = 0; i < 6; i++)
			Child (board, "Flower" + i).tag = "Flower";

		// Only two of the four item types get buttons, at x -1.5 and 1.5 on the same row.
		ItemButton (root, GameItem.ItemType.remove_one_flower, -1.5f);
		ItemButton (root, GameItem.ItemType.more_move, 1.5f);

		GameObject pause = Child (root, "PauseDialog", false);
		PauseDialogScript pauseDialog = pause.AddComponent<PauseDialogScript> ();
		pauseDialog.musicMuteButton = Toggle (pause, "MusicMuteToggle", pauseDialog.OnMuteCheck);
		pauseDialog.soundMuteButton = Toggle (pause, "SoundMuteToggle", pauseDialog.OnMuteSound);

		GameObject more = Child (root, "MoreMoveDialog", false);
		MoreMoveDialog moreDialog = more.AddComponent<MoreMoveDialog> ();
		moreDialog.anim = more.AddComponent<Animator> ();
		moreDialog.MessageLabel = Add<UILabel> (more, "Message");
		moreDialog.MoreMovePriceLabel = Add<UILabel> (more, "Price");
		moreDialog.playOnButton = Add<UIButton> (more, "PlayOnButton");
	}

	// An item button at x on the bottom row, its plus button at its top right.
	static void ItemButton (GameObject root, GameItem.ItemType type, float x)
	{
		GameObject item = Child (root, "Item_" + type);
		item.transform.localPosition = new Vector3 (x, -3, 0);
		PlayItemButton button = item.AddComponent<PlayItemButton> ();
		button.item_type = type;
		button.backgroundImage = Add<SpriteRenderer> (item, "Icon");
		button.currentCount = Add<TMPro.TextMeshPro> (item, "Count");
		button.plusButton = Child (item, "Plus");
		button.plusButton.tag = "PlusButton";
		button.plusButton.transform.localPosition = new Vector3 (0.5f, 0.5f, 0);
		button.plusButton.AddComponent<BoxCollider2D> ().size = new Vector2 (0.5f, 0.5f);
		button.PriceBar = Child (item, "PriceBar");
		button.PriceText = Add<TMPro.TextMeshPro> (button.PriceBar, "PriceText");
	}
}

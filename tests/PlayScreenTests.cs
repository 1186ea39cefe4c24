/*
 * Tests the game-play scene: the pause dialog, the extra-move dialog and its video ads, and the
 * item buttons. The constructor gives the player 150 coins and 5 diamonds and opens the GamePlay
 * scene, so each test starts inside a level with that balance, and the prices and counts checked
 * below follow from those numbers. Buttons are pressed by name or by screen position through
 * Program.Execute, and Host.RunFrame(s) lets dialogs finish closing before their results are read.
 */
using UnityEngine;
using Xunit;

public class PlayScreenTests : GameTest
{
	public PlayScreenTests ()
	{
		GameSetting.coin = 150;
		GameSetting.diamond = 5;
		Open (Scenes.GamePlay);
	}

	[Fact]
	public void PauseDialogResumesExitsAndMutes ()
	{
		GameSetting.MuteSound (true);
		PauseDialogScript pause = Find<PauseDialogScript> ();
		Program.Execute ("PauseDialogScript.ShowDialog");
		// The sound toggle shows the mute set through GameSetting, and the music toggle is still
		// off.
		Assert.True (pause.soundMuteButton.value && SoundManager.isMuteSound && !pause.musicMuteButton.value);
		Assert.True (GameManager.Instance.isDisableLevelSelect && AdManager.Instance.isBannerShown);
		Program.Execute ("MusicMuteToggle");
		Assert.True (GameSetting.isMuteMusic && SoundManager.isMuteMusic);
		// Time is stopped by hand so the check shows that Resume sets timeScale back to 1.
		Time.timeScale = 0;
		Program.Execute ("PauseDialogScript.ResumeButton_Clicked");
		Assert.Equal (1, Time.timeScale);
		Assert.False (pause.gameObject.activeSelf || GameManager.Instance.isDisableLevelSelect || AdManager.Instance.isBannerShown);
		Program.Execute ("PauseDialogScript.ExitGame_Clicked");
		Assert.Equal (GameManager.LEVEL_SELECT_SCENE, Host.sceneName);
	}

	[Fact]
	public void ResumeFallsBackToTheBonusRound ()
	{
		// With the level's manager destroyed and a bonus-round manager added, Exit must still
		// reach level select.
		Object.Destroy (Find<GamePlayManager> ());
		new GameObject ("BonusPlay").AddComponent<BonusPlayManager> ();
		Host.RunFrame ();
		Program.Execute ("PauseDialogScript.ExitGame_Clicked");
		Assert.Equal (GameManager.LEVEL_SELECT_SCENE, Host.sceneName);
	}

	[Fact]
	public void MoreMoveDialogShowsEachTypeWithItsDiamondPrice ()
	{
		MoreMoveDialog dialog = Find<MoreMoveDialog> ();
		dialog.ShowDialog (MoreMoveDialog.MoreMoveDlgType.ask_more_extra_move);
		Assert.Equal (MoreMoveDialog.EXTRA_MOVE_TEXT, dialog.MessageLabel.text);
		// The extra-move price is 5 diamonds and the player has exactly 5, so Play On is enabled.
		// The flower-removal price of 8 is more than 5, so it is disabled below.
		Assert.Equal ("5", dialog.MoreMovePriceLabel.text);
		Assert.True (dialog.playOnButton.isEnabled);
		dialog.ShowDialog (MoreMoveDialog.MoreMoveDlgType.ask_more_extra_time);
		Assert.Equal (MoreMoveDialog.EXTRA_TIME_TEXT, dialog.MessageLabel.text);
		dialog.ShowDialog (MoreMoveDialog.MoreMoveDlgType.ask_more_remove_flower);
		Assert.Equal (MoreMoveDialog.RAND_REMOVE_TEXT, dialog.MessageLabel.text);
		Assert.Equal ("8", dialog.MoreMovePriceLabel.text);
		Assert.False (dialog.playOnButton.isEnabled);
	}

	[Fact]
	public void PlayOnAndEndGameGiveTheirResultOnceClosed ()
	{
		MoreMoveDialog dialog = Find<MoreMoveDialog> ();
		Program.Execute ("MoreMoveDialog.ShowDialog ask_more_extra_move");
		Program.Execute ("MoreMoveDialog.PlayOnButton");
		// Play On only starts the close animation (CloseTrigger). RESULT stays Waiting until the
		// dialog has closed a few frames later.
		Assert.Equal (MoreMoveDialog.DialogResult.Waiting, dialog.RESULT);
		Assert.Contains ("CloseTrigger", dialog.anim.triggers);
		Host.RunFrames (5);
		Assert.Equal (MoreMoveDialog.DialogResult.Ok, dialog.RESULT);
		Assert.False (dialog.gameObject.activeSelf || GameManager.Instance.isDisableLevelSelect || AdManager.Instance.isBannerShown);
		Program.Execute ("MoreMoveDialog.ShowDialog ask_more_extra_move");
		Program.Execute ("MoreMoveDialog.EndGame");
		Host.RunFrames (5);
		Assert.Equal (MoreMoveDialog.DialogResult.Cancel, dialog.RESULT);
	}

	MoreMoveDialog PlayVideo (string networks)
	{
		// The list of ad networks is read from STORAGE_SDKS. The dialog should use the first name
		// it knows and skip unknown ones such as "other".
		PlayerPrefs.SetString (Values.STORAGE_SDKS, networks);
		MoreMoveDialog dialog = Find<MoreMoveDialog> ();
		Program.Execute ("MoreMoveDialog.ShowDialog ask_more_extra_time");
		Program.Execute ("MoreMoveDialog.PlayVideoButton");
		Host.RunFrames (6);
		return dialog;
	}

	[Fact]
	public void VideoPlaysOnTheFirstListedNetwork ()
	{
		Assert.Equal (MoreMoveDialog.DialogResult.Video, PlayVideo ("[{\"name\":\"other\"},{\"name\":\"unityads\"},{\"name\":\"adcolony\"}]").RESULT);
		Assert.False (AdColony.IsVideoAvailable (Values.ADS_ADCOLONY_ZONE));
		Assert.Equal (MoreMoveDialog.DialogResult.Video, PlayVideo ("[{\"name\":\"adcolony\"},{\"name\":\"unityads\"}]").RESULT);
		Assert.True (AdColony.IsVideoAvailable (Values.ADS_ADCOLONY_ZONE));
	}

	[Fact]
	public void NoKnownNetworkShowsNoVideo ()
	{
		// With no known network, no video starts: the result stays Waiting and the dialog stays
		// open.
		MoreMoveDialog dialog = PlayVideo ("[{\"name\":\"other\"}]");
		Assert.Equal (MoreMoveDialog.DialogResult.Waiting, dialog.RESULT);
		Assert.True (dialog.gameObject.activeSelf);
	}

	static PlayItemButton Item (GameItem.ItemType type)
	{
		return Named ("Item_" + type).GetComponent<PlayItemButton> ();
	}

	[Fact]
	public void ItemButtonShowsTheCountOrThePrice ()
	{
		// The player owns 2 more_move items and no remove_one_flower, so that button shows its
		// price of 100 and a plus button at half opacity.
		GameSetting.owned_items [1] = new GameItem { item_type = GameItem.ItemType.more_move, item_count = 2 };
		Host.RunFrame ();
		PlayItemButton none = Item (GameItem.ItemType.remove_one_flower), owned = Item (GameItem.ItemType.more_move);
		Assert.Equal ("100", none.PriceText.text);
		Assert.True (none.plusButton.activeSelf && !none.currentCount.gameObject.activeSelf && !none.isEnable);
		Assert.Equal (0.5f, none.backgroundImage.material.color.a);
		Assert.Equal ("2", owned.currentCount.text);
		Assert.True (owned.isEnable && !owned.plusButton.activeSelf && owned.backgroundImage.sprite != null);
		Assert.Equal (1f, owned.backgroundImage.material.color.a);
		// With the three flowers deactivated, the test expects the owned button to turn disabled
		// after one frame.
		for (int i = 0; i < 3; i++)
			Named ("Flower" + i).SetActive (false);
		Host.RunFrame ();
		Assert.False (owned.isEnable);
		Assert.Equal (0.5f, owned.backgroundImage.material.color.a);
	}

	[Fact]
	public void PlusButtonBuysWithCoinsOrOpensThePurchaseDialog ()
	{
		// The click at (160, 200) buys one remove_one_flower with coins: 150 minus its price of
		// 100 leaves 50. The click at (400, 200) then buys no more_move and opens the purchase
		// dialog instead.
		Program.Execute ("click 160 200");
		Assert.Equal (1, GameSetting.GetItemCount (GameItem.ItemType.remove_one_flower));
		Assert.Equal ("50", Named ("CoinLabel").GetComponent<UILabel> ().text);
		Assert.False (Named ("PurchaseCoinDialog").activeSelf);
		Program.Execute ("click 400 200");
		Assert.Equal (0, GameSetting.GetItemCount (GameItem.ItemType.more_move));
		Assert.True (Named ("PurchaseCoinDialog").activeSelf);
	}
}

/*
 * Drives the start scene through a test host and checks what the player would see. Each test
 * starts the scene with StartScene, then runs frames, executes named commands through
 * Program.Execute, or calls StartSceneManager handlers directly. It then checks which named
 * objects are active, the host's scene name and quit flag, and the saved settings. Mute state is
 * either set before start or toggled in the scene, and Restart followed by a second start checks
 * that the toggles survive.
 */
using UnityEngine;
using Xunit;

public class StartSceneTests : GameTest
{
	[Fact]
	public void StartSceneRunsAndShowsLoginWhileLoggedOut ()
	{
		StartScene ();
		// Three frames let startup run, and the host's collected errors must stay empty.
		Host.RunFrames (3);
		Assert.Empty (Host.errors);
		Assert.True (Named ("FacebookLoginButton").activeSelf);
		Assert.False (Named ("FacebookLogoutButton").activeSelf);
		Assert.False (Named ("LoadingScreen").activeSelf);
	}

	[Fact]
	public void StartShowsSavedMuteSettingsAndStoresTheAdNetworkList ()
	{
		// Muting music before the scene starts checks that start reads the saved value; sound
		// stays unmuted and no music plays.
		GameSetting.MuteMusic (true);
		StartSceneManager scene = StartScene ();
		Assert.True (scene.musicMuteButton.value);
		Assert.False (scene.soundMuteButton.value);
		Assert.True (SoundManager.isMuteMusic);
		Assert.Null (SoundManager.playingMusic);
		Assert.Contains ("adcolony", PlayerPrefs.GetString (Values.STORAGE_SDKS));
	}

	[Fact]
	public void MuteTogglesAreSavedForTheNextStart ()
	{
		StartScene ();
		Program.Execute ("MusicMuteToggle");
		Program.Execute ("SoundMuteToggle");
		Assert.True (SoundManager.isMuteMusic && SoundManager.isMuteSound);
		// The toggles checked after this second start must reflect state that outlasted Restart.
		Restart ();
		StartSceneManager scene = StartScene ();
		Assert.True (scene.musicMuteButton.value);
		Assert.True (scene.soundMuteButton.value);
	}

	[Fact]
	public void PlayLoadsTheProfileAndOpensLevelSelect ()
	{
		StartScene ();
		Program.Execute ("PlayButton");
		Assert.Equal (GameManager.LEVEL_SELECT_SCENE, Host.sceneName);
		Assert.Equal (GameSetting.START_COIN, GameSetting.coin);
	}

	[Fact]
	public void PlayStartsNothingWhileTheOverlayIsUp ()
	{
		StartSceneManager scene = StartScene ();
		// With the login overlay up, OnPlay must neither leave the start scene after a frame nor
		// set isDisableLevelSelect.
		scene.loginScreen.SetActive (true);
		scene.OnPlay ();
		Host.RunFrame ();
		Assert.Equal (Scenes.Start, Host.sceneName);
		Assert.False (GameManager.Instance.isDisableLevelSelect);
	}

	[Fact]
	public void HelpAndQuitDialogs ()
	{
		StartScene ();
		Program.Execute ("StartSceneManager.OnHelpDialog");
		Assert.True (Named ("HelpDialog").activeSelf);
		// Escape while help is open is expected to bring up the quit dialog.
		Program.Execute ("key Escape");
		Assert.True (Named ("QuitDialog").activeSelf);
		Program.Execute ("StartSceneManager.CloseQuitDialog");
		Assert.False (Named ("QuitDialog").activeSelf);
		Program.Execute ("StartSceneManager.OnExitGame");
		// OnExitGame reopens the quit dialog, and its quit button is expected to set the host's
		// quit flag.
		Program.Execute ("StartSceneManager.QuitGameButton");
		Assert.True (Host.quit);
	}

	[Fact]
	public void HandlersWaitWhileLevelSelectIsDisabledOrDataIsLoading ()
	{
		StartSceneManager scene = StartScene ();
		GameManager.Instance.isDisableLevelSelect = true;
		scene.OnHelpDialog ();
		scene.OnExitGame ();
		Assert.False (Named ("HelpDialog").activeSelf || Named ("QuitDialog").activeSelf);

		GameManager.Instance.isDisableLevelSelect = false;
		// While data loads, the toggle must be ignored: the loading screen shows and music stays
		// unmuted both on the button and in the setting.
		GameManager.Instance.StartLoadingData ();
		Program.Execute ("MusicMuteToggle");
		Assert.True (Named ("LoadingScreen").activeSelf);
		Assert.False (scene.musicMuteButton.value);
		Assert.False (GameSetting.isMuteMusic);
		scene.OnHelpDialog ();
		Assert.False (Named ("HelpDialog").activeSelf);
	}
}

/*
 * Title-scene controller. Start sets the screen to never sleep, portrait, at 15 fps, initialises
 * Facebook and ads, syncs the mute toggles, starts the music and hooks the login and play buttons.
 * Each frame, Update switches the login and logout buttons to match the Facebook login state,
 * shows loginScreen only while GameManager is loading data, and checks Escape. Almost every
 * handler returns early while GameManager.isDisableLevelSelect or IsLoadingData is set, and some
 * set the flag themselves for the length of their work.
 */
using UnityEngine;

public class StartSceneManager : MonoBehaviour 
{	
	public UIToggle musicMuteButton;
	public UIToggle soundMuteButton;
	public UIButton facebookLogoutButton;
	
	public GeneralButton facebookLoginButton;
	public GeneralButton playButton;
	
	// Login screen
	public GameObject loginScreen;
	public GameObject connectFBScreen;

	//Help dialog
	public HelpScript helpDialog;

	//Quit dialog for android
	public GameObject quitDialog;
	
	// Use this for initialization
	void Start () 
    {
        // Stops the device screen from dimming while the scene runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.orientation = ScreenOrientation.Portrait;

		//Setup Frame rate
		Application.targetFrameRate = 15;

		Util.Log(Application.targetFrameRate.ToString());

		Util.Log("Enter to StartSceneManager.");
		//----------------- Facebook initializer
		Singleton<FacebookManager>.Instance.OnInit();
		
		//----------------- initialize AdManager
		Singleton<AdManager>.Instance.Init();
		
		//----------------- Update2DCamera
		loginScreen.SetActive(false);	
		// Starts with the flag cleared so the guarded handlers accept input.
		Singleton<GameManager>.Instance.isDisableLevelSelect = false ;
		ScreenManager.Instance.Update2DCameras(0, 0, Screen.width, Screen.height);
		
		UpdateSoundCheck();
		
		//----------------- Play music
		SoundManager.PlayMusic(SoundManager.MusicName.bgmusic_1, true);
		
		// Called once from Start; each call adds another subscription to the button events.
		SetupHandler();
	}
	
	private void SetupHandler()
	{
		facebookLoginButton.onButtonHandler += new GeneralButton.OnButtonHandler(OnConnectFacebook);
		playButton.onButtonHandler += new GeneralButton.OnButtonHandler(OnPlay);
	}
		
	// Update is called once per frame
	void Update () 
	{
		// UpdateProgressBar runs every frame, so loginScreen is turned off again on the next frame
		// unless GameManager reports it is loading.
		UpdateSceneInformation();
		
		UpdateProgressBar();
		
        CheckPressExitGameButton();
		
		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
		{
			facebookLogoutButton.gameObject.SetActive(true);
		}
		else
		{
			facebookLogoutButton.gameObject.SetActive(false);
		}
	}
	
	//This function will be called when login is done.
	void UpdateSceneInformation()
	{
		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
		{
			facebookLoginButton.gameObject.SetActive(false);
		}
		else
		{
			facebookLoginButton.gameObject.SetActive(true);
		}		
		
	}
	
	// This function will be called while loading screen
	void UpdateProgressBar()
	{
		// loginScreen serves as the loading overlay, and it follows IsLoadingData every frame.
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			loginScreen.gameObject.SetActive(true);
		}
		else
		{
			loginScreen.gameObject.SetActive(false);	
		}
	}
	
	public void OnExitGame()
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}
		
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		
		// Only opens the confirmation; the app quits only through QuitGameButton.
		quitDialog.SetActive(true);
	}

	public void QuitGameButton()
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}
		
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		// Reached only when no dialog flag or loading is active.
		Application.Quit();
	}

	public void CloseQuitDialog() 
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}
		
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		quitDialog.SetActive(false);	
	}	
		
	public void OnHelpDialog()
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}

		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		helpDialog.OpenHelpDialog();
	}

	// When press exit key
    public void CheckPressExitGameButton()
    {
        // GetKeyDown is true only on the frame the key goes down, so one press opens the dialog once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape goes through OnExitGame, so the same guards apply.
            OnExitGame();
        }
    }
	
	public void OnMuteCheck()
	{
		//---------------------------------------------------
		// If loading is done then can click with button
		//---------------------------------------------------
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		// While loading, the toggle is flipped back to undo the click, and the saved setting stays
		// unchanged.
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			musicMuteButton.value = !(musicMuteButton.value);
			return;
		}
		
		// The flag is set around the mute calls and cleared right after them.
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		SoundManager.MuteMusic(musicMuteButton.value);
		GameSetting.MuteMusic(musicMuteButton.value);
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	public void OnMuteSound()
	{
		//---------------------------------------------------
		// If loading is done then can click with button
		//---------------------------------------------------
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			soundMuteButton.value = !(soundMuteButton.value);
			return;
		}

		
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		SoundManager.MuteSound(soundMuteButton.value);
		GameSetting.MuteSound(soundMuteButton.value);
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	public void OnPlay()
	{		
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		// An active loginScreen means a play or login request is already running, so a second tap
		// does nothing. The flag is cleared at the end either way.
		if(loginScreen.gameObject.activeSelf == false)
		{
			loginScreen.gameObject.SetActive(true);
			SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
			Singleton<GameManager>.Instance.OnPlayGame();
		}
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	public void OnConnectFacebook()
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}

		if(Singleton<GameManager>.Instance.IsLoadingData)
		{
			return;	
		}
		
		// Also guards on loginScreen, so only one Facebook connect starts while the overlay is
		// showing.
		if(loginScreen.gameObject.activeSelf == false)
		{
			loginScreen.gameObject.SetActive(true);
			Singleton<FacebookManager>.Instance.OnConnectFacebook();
		}
	}
	
	public void OnLogoutFacebook()
	{
		if(Singleton<GameManager>.Instance.isDisableLevelSelect)
		{
			return;	
		}
		
		// Logout checks only isDisableLevelSelect, not IsLoadingData.
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
		{		
			Singleton<FacebookManager>.Instance.LogOutFacebook();
		}
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	/// <summary>
	/// Loads the saved settings, sets the toggles (true means muted) and applies the same mute
	/// state to SoundManager.
	/// </summary>
	public void UpdateSoundCheck()
	{
		//------------------------------------------
		// Turn on the music setting
		//------------------------------------------
		GameSetting.LoadEnvSetting();
		
		musicMuteButton.value = GameSetting.isMuteMusic;
		soundMuteButton.value = GameSetting.isMuteSoundEffect;
		
		SoundManager.MuteMusic(GameSetting.isMuteMusic);
		SoundManager.MuteSound(GameSetting.isMuteSoundEffect);
		
	}
}

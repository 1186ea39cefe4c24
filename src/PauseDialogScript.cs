/*
 * Pause menu. ShowDialog shows a banner, blocks level select, activates the dialog and syncs the
 * mute toggles with saved settings, and HideDialog undoes all three. Resume and exit are sent to
 * GamePlayManager, or to BonusPlayManager when GamePlayManager.Instance is null, and then the
 * dialog hides.
 */
using UnityEngine;


public class PauseDialogScript : MonoBehaviour 
{
	public UIToggle musicMuteButton;
	public UIToggle soundMuteButton;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	public void ShowDialog()
	{
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		gameObject.SetActive(true);
		
		UpdateSoundCheck();
	}
	
	public void HideDialog()
	{
		Singleton<AdManager>.Instance.HideBannerAds();
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		gameObject.SetActive(false);
	}
	
	public void ResumeButton_Clicked()
	{
		// A null GamePlayManager.Instance sends the call to BonusPlayManager instead.
		if(GamePlayManager.Instance == null)
		{
			BonusPlayManager.Instance.OnResumeGame();
		}
		else
		{
			GamePlayManager.Instance.OnResumeGame();
		}
		
		HideDialog();		
	}
	
	public void ExitGame_Clicked()
	{
		if(GamePlayManager.Instance == null)
		{
			BonusPlayManager.Instance.QuitGameButton();
		}
		else
		{
			GamePlayManager.Instance.QuitGameButton();
		}
		
		HideDialog();		
	}
	
	public void OnMuteCheck()
	{
		// Each toggle applies its value to SoundManager right away and also saves it through
		// GameSetting.
		SoundManager.MuteMusic(musicMuteButton.value);
		GameSetting.MuteMusic(musicMuteButton.value);
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
	}
	
	
	public void OnMuteSound()
	{
		SoundManager.MuteSound(soundMuteButton.value);
		GameSetting.MuteSound(soundMuteButton.value);
		SoundManager.PlaySound(SoundManager.SoundName.Button_Click_Sound);
	}
	
	public void UpdateSoundCheck()
	{
		//------------------------------------------
		// Turn on the music setting
		//------------------------------------------
		GameSetting.LoadEnvSetting();
		
		// A toggle value of true means muted, matching the GameSetting flags.
		musicMuteButton.value = GameSetting.isMuteMusic;
		soundMuteButton.value = GameSetting.isMuteSoundEffect;
		
		SoundManager.MuteMusic(GameSetting.isMuteMusic);
		SoundManager.MuteSound(GameSetting.isMuteSoundEffect);
		
	}
}

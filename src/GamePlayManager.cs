using UnityEngine;

/// <summary>
/// The play screen: pausing and resuming, leaving the game and the coin display.
/// </summary>
public class GamePlayManager : MonoBehaviour
{
	public static GamePlayManager Instance {
		get { return FindObjectOfType<GamePlayManager> (); }
	}

	public PurchaseDialog purchaseCoinDialog;
	public UILabel coinLabel;

	void Start ()
	{
		UpdateCoinData ();
	}

	public void OnResumeGame ()
	{
		Time.timeScale = 1;
	}

	public void QuitGameButton ()
	{
		Time.timeScale = 1;
		Application.LoadLevel (GameManager.LEVEL_SELECT_SCENE);
	}

	public void UpdateCoinData ()
	{
		coinLabel.text = GameSetting.coin.ToString ();
	}
}

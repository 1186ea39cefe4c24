using UnityEngine;

/// <summary>
/// The bonus round's play screen: resuming and leaving it.
/// </summary>
public class BonusPlayManager : MonoBehaviour
{
	public static BonusPlayManager Instance {
		get { return FindObjectOfType<BonusPlayManager> (); }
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
}

/*
 * When the player is already logged in to Facebook at start, fetches the player's level scores
 * from the server. They are copied into PlayerPrefs, GameSetting.records and the current and
 * maximum level, and then GameManager refreshes the profile. The player id comes from the JSON
 * stored under Values.STORAGE_PLAYER.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ScoresController : MonoBehaviour
{
	void Start ()
	{
		if (FB.IsLoggedIn) {
			getScores ();
		}
	}
	
	public void getScores ()
	{
		string json = PlayerPrefs.GetString (Values.STORAGE_PLAYER);
		JSONNode temp_user = JSON.Parse (json);
		string url = Values.URL_SCORES_ME + (string)temp_user ["id"];
		
		Debug.Log ("sending get " + url);
		
		WWW request = new WWW (url);
		StartCoroutine (WaitForRequestGetMyScore (request));
	}
	
	private IEnumerator WaitForRequestGetMyScore (WWW www)
	{
		yield return www;
		if (www.error == null) {
			Debug.Log ("scores: " + www.text);

			JSONNode scores = JSON.Parse (www.text);
			string prefix = Singleton<GameManager>.Instance.GetPrefixeString ();
			// Every record overwrites maxLevel and curLevel with its level plus one, so the last
			// record decides both: levels 3, 7, 5 leave both at 6.
			for (int i = 0; i < scores.Count; i++) {
				LevelPlayRecord record = new LevelPlayRecord ();
				JSONNode score = scores [i];
				record.score = score ["score"].AsInt;
				record.star = score ["stars"].AsInt;
				record.level = score ["level"].AsInt;
				GameSetting.maxLevel = record.level + 1;
				GameSetting.curLevel = record.level + 1;
				// Score and star are saved under keys made of the GameManager prefix, the field
				// name and the level number, and saved to disk per record.
				PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_SCORE + record.level.ToString (), record.score);
				PlayerPrefs.SetInt (prefix + GameManager.LEVEL_RECORD_STAR + record.level.ToString (), record.star);
				PlayerPrefs.Save ();
				
				GameSetting.records.Add (record);
				
			}
			// Runs only after every record has been applied; a request error skips it and only
			// logs the error.
			Singleton<GameManager>.Instance.UpdateProfileData ();
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}
	}
}

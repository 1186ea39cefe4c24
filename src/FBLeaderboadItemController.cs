/*
 * Fills one leaderboard row with a rank, a full name and a score, then downloads the friend's
 * profile picture and shows it on the SpriteRenderer of the UserPhoto child. OnDestroy detaches
 * UserPhotoUpdated from the linked friend's PhotTextureUpdated event once an entry has been set.
 */
using UnityEngine;
using System.Collections;

public class FBLeaderboadItemController : MonoBehaviour {
	
	/// <summary>
	/// Stays null until SetLeaderboardEntry runs, which is why OnDestroy checks it.
	/// </summary>
	private LeaderboardEntry leaderboardEntry;
	
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	
	private bool isSent;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	void OnDestroy()
	{
		if(leaderboardEntry != null)
		{
			leaderboardEntry.LinkedFriendInfo.PhotTextureUpdated -= UserPhotoUpdated;
		}
	}
	
	void UserPhotoUpdated(Texture userPhotoTexture)
	{
	}
	
	public void SetLeaderboardEntry(int rank, LeaderboardEntry leaderboardEntry)
	{
		this.leaderboardEntry = leaderboardEntry;
		Debug.Log("leaderboard");
		// rank is zero-based: rank 0 shows as "1." and rank 9 as "10.".
		rankLabel.text = (rank+1).ToString() + ".";
		scoreLabel.text = leaderboardEntry.Score.ToString();
		nameLabel.text = leaderboardEntry.LinkedFriendInfo.user_first_name + " " + leaderboardEntry.LinkedFriendInfo.user_last_name;
		
		Debug.Log("before photo " + leaderboardEntry.LinkedFriendInfo.user_id);
		Debug.Log("userphoto: " + transform.Find("UserPhoto").ToString());
		
		StartCoroutine(LoadImage(leaderboardEntry.LinkedFriendInfo.user_id));
	}
	
	IEnumerator LoadImage(string facebookId) {
		// The request address is the facebookId placed between two fixed parts taken from Values.
		string url = Values.URL_FACEBOOK_IMAGE1 + facebookId + Values.URL_FACEBOOK_IMAGE2;
		WWW www = new WWW(url);
		Debug.Log("Loading image from: " + url);
        yield return www;
		
		GameObject go = transform.Find("UserPhoto").gameObject;
		Debug.Log("pos: " + go.transform.position.ToString());
		
		float deltaX = -0.05f;
		float deltaY = -0.05f;
		
		// The sprite covers the whole downloaded texture, with its pivot at the bottom-left corner
		// (0,0).
		Sprite newSprite = Sprite.Create(	www.texture, 
											new Rect(0, 0, www.texture.width, 
											www.texture.height), new Vector2(0,0));
		
		Debug.Log("pos: " + go.transform.position.ToString());
		Debug.Log("pos parent: " + go.transform.parent.transform.position.ToString());
		go.GetComponent<SpriteRenderer>().sprite = newSprite;
		
		// Moves the photo by -0.05 on x and y in world space from wherever it is now, so each
		// LoadImage run shifts it by that amount again.
		go.transform.position = new Vector3(go.transform.position.x + deltaX, go.transform.position.y + deltaY, go.transform.position.z);
		www.Dispose();
	}
}

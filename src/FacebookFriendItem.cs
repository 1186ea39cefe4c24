/*
 * Shows one friend in the heart-request list: the photo in the user_icon UITexture, the full name
 * in user_info, and a Toggle that starts unchecked. SetFriendInfo subscribes to the friend's
 * PhotTextureUpdated event so that a photo arriving later replaces the icon, and OnDestroy removes
 * that handler. The children are looked up by name on every call.
 */
using UnityEngine;

public class FacebookFriendItem : MonoBehaviour {
	
	private FriendInfo friendInfo;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void UserPhotoUpdated(Texture userPhotoTexture)
	{
		UITexture iconTex = transform.Find("user_icon").GetComponent<UITexture>();
		Texture2D userPhotoTexture2D = userPhotoTexture as Texture2D;
		// Either a null texture or one that is not a Texture2D falls back to the bundled
		// placeholder image.
		if(userPhotoTexture2D == null)
		{
			iconTex.mainTexture = (Texture2D)Resources.Load("Images/LevelPack/UserPhoto");
		}
		else
		{
			iconTex.mainTexture = userPhotoTexture2D;
		}
	}
	
	public void SetFriendInfo(FriendInfo friendInfo)
	{
		UITexture iconTex = transform.Find("user_icon").GetComponent<UITexture>();
		if(friendInfo.user_photo_texture == null)
		{
			iconTex.mainTexture = (Texture2D)Resources.Load("Images/LevelPack/UserPhoto");
		}
		else
		{
			iconTex.mainTexture = friendInfo.user_photo_texture;
		}
		// OnDestroy unsubscribes through the friendInfo field stored below, which is the same
		// object that receives this handler.
		friendInfo.PhotTextureUpdated += UserPhotoUpdated;
		
		UILabel nameLabel = transform.Find("user_info").GetComponent<UILabel>();
		nameLabel.text = friendInfo.user_first_name + " " + friendInfo.user_last_name;
		UIToggle check = transform.Find("Toggle").GetComponent<UIToggle>();
		check.value = false;
		this.friendInfo = friendInfo;
	}
	
	public bool IsChecked()
	{
		UIToggle check = transform.Find("Toggle").GetComponent<UIToggle>();
		return check.value;
	}
	public void SetCheck(bool bCheckValue)
	{
		UIToggle check = transform.Find("Toggle").GetComponent<UIToggle>();
		check.value = bCheckValue;
	}
	
	public FriendInfo GetFriendInfo()
	{
		return friendInfo;
	}
	
	public void OnDestroy()
	{
		if(friendInfo != null)
		{
			friendInfo.PhotTextureUpdated -= UserPhotoUpdated;
		}
	}
	
}

/*
 * Holds one friend's profile, unlocked progress and level records. Setting the photo texture
 * stores it and raises the update event with the new value, so a view can redraw without polling.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendInfo
{
	public delegate void PhotoTextureUpdatedHandler (Texture texture);

	/// <summary>
	/// Raised each time user_photo_texture is set.
	/// </summary>
	public event PhotoTextureUpdatedHandler PhotTextureUpdated;

	public string user_id;
	public string user_first_name;
	public string user_last_name;
	public string user_photo_url;
	public int unlocked_max_level;
	public int unlocked_max_levelpack;
	public List<LevelPlayRecord> records = new List<LevelPlayRecord> ();

	private Texture photoTexture;

	public Texture user_photo_texture {
		get { return photoTexture; }
		set {
			photoTexture = value;
			// Null is passed on like any texture, so handlers must accept a null photo.
			if (PhotTextureUpdated != null)
				PhotTextureUpdated (value);
		}
	}
}

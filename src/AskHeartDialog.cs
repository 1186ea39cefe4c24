/*
 * Builds a list of friends from GameSetting.friendInfoList, lets the player tick some or all of
 * them, and sends a heart request to the ticked ones through FacebookManager. ShowDialog blocks
 * level selection in GameManager, shows a bottom banner ad and activates the object. Hiding plays
 * a disappear animation, waits 0.7 seconds, then lifts the block, hides the banner and deactivates
 * the object. Start builds the list once, when the object is first enabled, so it reflects
 * friendInfoList as it stood then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AskHeartDialog : MonoBehaviour
{

	public UIGrid	FriendListGrid;
	public Animator	DialogPanelAnim;
	public UIToggle checkToggle;

	// Use this for initialization
	void Start ()
	{
		Debug.Log ("launched askheartdialog");
		UpdateFriendList ();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void ShowDialog ()
	{
		Debug.Log ("askhearthdialog show dialog");
		// Level selection stays blocked until HideDialogProcess clears the flag.
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		Singleton<AdManager>.Instance.ShowBannerAds (AdManager.BannerPosition.BOTTOM);
		this.gameObject.SetActive (true);
	}
	
	IEnumerator ConstructFriendList ()
	{
		// Destroyed children go away only at the end of the frame, so the yield after the loop
		// lets the old items leave before new ones are added and laid out.
		yield return null;
		foreach (Transform friendItemTrans in FriendListGrid.transform) {
			DestroyObject (friendItemTrans.gameObject);
		}
		yield return null;
		foreach (KeyValuePair<string, FriendInfo> friendEntry in GameSetting.friendInfoList) {
			// Each new item is parented and then has its local position and scale reset, so it
			// takes the grid's space and scale before Reposition arranges it.
			GameObject friendItemPrefab = Resources.Load<GameObject> ("Prefabs/Dialogs/FriendItem");
			GameObject friendItemObject = Object.Instantiate (friendItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			friendItemObject.transform.parent = FriendListGrid.transform;
			friendItemObject.transform.localPosition = Vector3.zero;
			friendItemObject.transform.localScale = Vector3.one;
			friendItemObject.GetComponent<FacebookFriendItem> ().SetFriendInfo (friendEntry.Value);
		}
		FriendListGrid.Reposition ();
	}
	
	private void UpdateFriendList ()
	{
		StartCoroutine (ConstructFriendList ());
	}
	
	public void CheckAll ()
	{
		// Copies the header toggle's current value to every item, so the same call both checks and
		// unchecks all.
		foreach (Transform friendItemTrans in FriendListGrid.transform) {
			FacebookFriendItem friendItem = friendItemTrans.GetComponent<FacebookFriendItem> ();
			friendItem.SetCheck (checkToggle.value);
		}
		
	}
	
	public void Send ()
	{
		List<string> friendIds = new List<string> ();
		// Only checked items add their user_id; with none checked, the request still starts with
		// an empty array.
		foreach (Transform friendItemTrans in FriendListGrid.transform) {
			FacebookFriendItem friendItem = friendItemTrans.GetComponent<FacebookFriendItem> ();
			if (friendItem.IsChecked ()) {
				FriendInfo friendInfo = friendItem.GetFriendInfo ();
				friendIds.Add (friendInfo.user_id);
			}
		}
		Singleton<FacebookManager>.Instance.StartCoroutine (Singleton<FacebookManager>.Instance.SendHeartRequest (friendIds.ToArray ()));
		
		// Starts the hide animation right away; the request runs on FacebookManager, so deactivating
		// this dialog does not stop it.
		HideDialog ();
	}
	
	public void HideDialog ()
	{
		StartCoroutine (HideDialogProcess ());
	}
	
	IEnumerator HideDialogProcess ()
	{
		DialogPanelAnim.CrossFade ("AskFriendDisappear", 0);
		// The wait lets AskFriendDisappear play before the panel is deactivated; deactivating at
		// once would cut the animation off.
		yield return new WaitForSeconds (0.7f);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		Singleton<AdManager>.Instance.HideBannerAds ();
		
		this.gameObject.SetActive (false);
		yield return null;
	}
}

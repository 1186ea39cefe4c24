/*
 * Lists the player's mail held by FacebookManager, building an ask-heart or sent-heart item for
 * each, and lets the player tick items and process them in AcceptAll. ShowDialog blocks level
 * selection, shows the bottom banner and rebuilds the list. Hiding plays a disappear animation,
 * waits 0.7 seconds, then lifts the block, hides the banner and deactivates the object. AcceptAll
 * hands the collected sender ids to FacebookManager.SendHeart and then closes the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class InboxDialog : MonoBehaviour {
	
	public UIGrid	InboxGrid;
	public Animator	DialogPanelAnim;
	public UIToggle	checkToggle;
	// Use this for initialization
	void Start () {
		// Runs once, when the object is first enabled, in addition to the rebuild that ShowDialog
		// starts.
		UpdateInboxList();

	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void ShowDialog()
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		this.gameObject.SetActive(true);
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		UpdateInboxList();
	}
	
	public void CheckAll()
	{
		foreach(Transform mailTrans in InboxGrid.transform)
		{
			MailUIItem mailItem = mailTrans.GetComponent<MailUIItem>();
			// The header toggle's value goes to every item, so a single call both checks and
			// unchecks all.
			mailItem.SetCheck(checkToggle.value);
		}
	}
	
	public void AcceptAll()
	{
		List<string> acceptedMailList = new List<string>();
		foreach(Transform mailTrans in InboxGrid.transform)
		{
			MailUIItem mailItem = mailTrans.GetComponent<MailUIItem>();
			if(mailItem.IsChecked())
			{
				GameMail gameMail = mailItem.GetMailInfo();
				// For ask-heart mail, the sender id is kept for a heart sent back, and the mail is
				// removed and the inbox saved right away.
				if(gameMail.type == GameMail.MailType.ask_heart)
				{
					acceptedMailList.Add(gameMail.from);
					Singleton<FacebookManager>.Instance.RemoveMail(gameMail.id);
					Singleton<GameManager>.Instance.SaveInBox();
				}
				else if(gameMail.type == GameMail.MailType.send_heart)
				{
					// Sent-heart mail is used only while hearts are not full; once full, the
					// ticked mail stays in the inbox and no heart is added.
					if(Singleton<GameManager>.Instance.IsFullHeart() == false){
						Singleton<GameManager>.Instance.IncreaseHeart();
						Singleton<FacebookManager>.Instance.RemoveMail(gameMail.id);
						Singleton<GameManager>.Instance.SaveInBox();
					}
				}
			}
		}
		// Started even when nothing was accepted, with an empty array of ids.
		StartCoroutine(Singleton<FacebookManager>.Instance.SendHeart(acceptedMailList.ToArray()));
		HideDialog();
	}
	
	public void UpdateInboxList()
	{
		StartCoroutine(ConstructInboxList());
	}
	
	IEnumerator ConstructInboxList()
	{
		// Destroyed items go away only at the end of the frame, so for this frame the old items
		// sit next to the new ones; the yield before Reposition lets them go first.
		foreach(Transform mailTrans in InboxGrid.transform)
		{
			DestroyObject(mailTrans.gameObject);
		}
		
		GameObject mailObjectPrefab = null;
		// Mail is read by index from 0, and GetMailCount is read again on every pass.
		for(int i=0; i<Singleton<FacebookManager>.Instance.GetMailCount(); i++)
		{
			GameMail gameMail = Singleton<FacebookManager>.Instance.GetMail(i);
			
			if(gameMail.type == GameMail.MailType.send_heart)
			{
				mailObjectPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/SentMessageItem");
			}
			else if(gameMail.type == GameMail.MailType.ask_heart)
			{
				mailObjectPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/AskMessageItem");
			}
			if(mailObjectPrefab != null)
			{
				GameObject mailObject = Object.Instantiate(mailObjectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				mailObject.transform.parent = InboxGrid.transform;
				mailObject.transform.localPosition = Vector3.zero;
				mailObject.transform.localScale = Vector3.one;
				mailObject.GetComponent<MailUIItem>().SetMailItem(gameMail);
			}
		}
		
		yield return null;
		InboxGrid.Reposition();
		yield return null;
	}
	
	public void HideDialog()
	{
		StartCoroutine(HideDialogProcess()	);
	}
	
	IEnumerator HideDialogProcess()
	{
		DialogPanelAnim.CrossFade("AskFriendDisappear", 0.0f);
		yield return new WaitForSeconds(0.7f);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		Singleton<AdManager>.Instance.HideBannerAds();
		
		this.gameObject.SetActive(false);
		yield return null;
	}
}

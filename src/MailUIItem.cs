using UnityEngine;

/// <summary>
/// A single mail row in the inbox list, showing the mail's text with a check toggle.
/// </summary>
public class MailUIItem : MonoBehaviour
{
	private GameMail mail;

	public void SetMailItem (GameMail mail)
	{
		transform.Find ("mail_text").GetComponent<UILabel> ().text = mail.text;
		SetCheck (false);
		this.mail = mail;
	}

	public bool IsChecked ()
	{
		return transform.Find ("Toggle").GetComponent<UIToggle> ().value;
	}

	public void SetCheck (bool bCheckValue)
	{
		transform.Find ("Toggle").GetComponent<UIToggle> ().value = bCheckValue;
	}

	public GameMail GetMailInfo ()
	{
		return mail;
	}
}

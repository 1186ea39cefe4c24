/*
 * Opens the help dialog by activating the object this script sits on.
 */
using UnityEngine;

public class HelpScript : MonoBehaviour
{
	public void OpenHelpDialog ()
	{
		gameObject.SetActive (true);
	}
}

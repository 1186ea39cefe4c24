using UnityEngine;

/// <summary>
/// The dialog that offers coins; it only opens here, no purchase is made.
/// </summary>
public class PurchaseDialog : MonoBehaviour
{
	public void ShowDialog ()
	{
		gameObject.SetActive (true);
	}
}

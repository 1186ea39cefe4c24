using UnityEngine;

/// <summary>
/// A button that calls its handlers when clicked.
/// </summary>
public class GeneralButton : MonoBehaviour
{
	public delegate void OnButtonHandler ();

	public event OnButtonHandler onButtonHandler;

	void OnClick ()
	{
		if (onButtonHandler != null)
			onButtonHandler ();
	}
}

// Stand-in for the NGUI widget kit: the widget state the scripts read and write, and the click a tap delivers.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = string.Empty;
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
}

public class UIToggle : MonoBehaviour
{
	public bool value;
	// What the scene wires to the toggle's change, as NGUI's onChange list does.
	public Action onChange;

	void OnClick ()
	{
		value = !value;
		if (onChange != null)
			onChange ();
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100;

	// Lays the children out top to bottom in their order.
	public void Reposition ()
	{
		int row = 0;
		foreach (Transform child in transform)
			child.localPosition = new Vector3 (0, -cellHeight * row++, 0);
	}
}

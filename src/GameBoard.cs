using UnityEngine;

/// <summary>
/// The play board; its flowers are the active children tagged Flower.
/// </summary>
public class GameBoard : MonoBehaviour
{
	void Start ()
	{
		GamePlaySetting.gameBoard = this;
	}

	public int GetFlowerCount ()
	{
		int count = 0;
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf && child.tag == "Flower")
				count++;
		}
		return count;
	}
}

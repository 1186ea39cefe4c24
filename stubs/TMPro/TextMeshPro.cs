// Stand-in for TextMeshPro: a text component that holds its text.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : MonoBehaviour
	{
		public string text = string.Empty;
	}
}

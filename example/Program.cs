// The host's part: plays Unity for the game's scripts. It opens the start scene, then reads one command a line:
//   Component.Method [argument]   a tap, as the scene's button wiring calls it
//   ObjectName                    a tap on that object (OnClick)
//   key KEY | click X Y           a key held for a frame | a mouse press and release at a screen point
//   frames N | load SCENE | print run frames | open a scene | print the screen
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	public static void Main ()
	{
		// Scenes must be registered before the first LoadLevel, or the start scene's name has no
		// builder to resolve to.
		Scenes.Register ();
		Application.LoadLevel (Scenes.Start);
		// The start scene gets three frames so its scripts can set themselves up before the first
		// screen is printed.
		Host.RunFrames (3);
		Console.WriteLine (Screen ());
		string line;
		// The loop ends at end of input or once a command has set Host.quit; an empty result
		// prints nothing after the echoed command.
		while (!Host.quit && (line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			string output = Execute (line.Trim ());
			if (output != string.Empty)
				Console.WriteLine (output);
		}
	}

	public static string Execute (string line)
	{
		// Repeated spaces give no empty words, so a blank or all-space line returns empty output
		// and runs no frame.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return string.Empty;
		// "print" and "frames" return at once, while every case that breaks runs one more frame
		// below: "load" runs two frames and "click" runs the press frame and then the release
		// frame. A missing or non-numeric count makes int.Parse throw out of Execute.
		switch (words [0]) {
		case "print":
			return Screen ();
		case "frames":
			Host.RunFrames (int.Parse (words [1]));
			return string.Empty;
		case "load":
			Application.LoadLevel (words [1]);
			Host.RunFrame ();
			break;
		case "key":
			// Enum.Parse here is case-sensitive, so the word must match a KeyCode member name
			// exactly.
			Input.HoldKey ((KeyCode)Enum.Parse (typeof(KeyCode), words [1]));
			break;
		case "click":
			// Invariant culture makes "12.5" parse the same on any locale; the press and the
			// release fall in separate frames, as a real tap would.
			Input.PressMouse (new Vector3 (float.Parse (words [1], CultureInfo.InvariantCulture), float.Parse (words [2], CultureInfo.InvariantCulture), 0));
			Host.RunFrame ();
			Input.ReleaseMouse ();
			break;
		default:
			// Tap gives null on success; an error text returns before the trailing frame, so a
			// failed tap advances no time.
			string error = Tap (words);
			if (error != null)
				return error;
			break;
		}
		Host.RunFrame ();
		// "(quit)" reports that this command set Host.quit, which also ends Main's loop.
		return Host.quit ? "(quit)" : string.Empty;
	}

	/// <summary>
	/// One word sends OnClick to every component of the first active object with that name; a
	/// dotted word, such as "GameManager.PurchasePlayingGameItemUsingCoin more_move", calls a
	/// public instance method whose parameter count equals the number of words after it.
	/// </summary>
	static string Tap (string[] words)
	{
		string[] parts = words [0].Split ('.');
		if (parts.Length == 1) {
			GameObject target = Host.ActiveObjects ().FirstOrDefault (g => g.name == parts [0]);
			if (target == null)
				return "No active object " + parts [0];
			foreach (Component c in target.GetComponents<Component> ())
				Host.SendMessage (c, "OnClick");
			return null;
		}
		// OrderBy puts false first, so active objects' components are searched first; the sort is
		// stable, so scene order holds within each group, and inactive objects are still searched,
		// so a closed dialog's handler can be called.
		Component component = Host.AllObjects ().OrderBy (g => !g.activeInHierarchy).SelectMany (g => g.GetComponents<Component> ())
			.FirstOrDefault (c => c.GetType ().Name == parts [0]);
		MethodInfo method = component == null ? null : component.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault (m => m.Name == parts [1] && m.GetParameters ().Length == words.Length - 1);
		if (method == null)
			return "No " + words [0] + " taking " + (words.Length - 1) + " argument(s)";
		// Enum parameters take a member name, so "more_move" becomes GameItem.ItemType.more_move;
		// other types go through Convert.ChangeType, so "1.5" becomes 1.5f for a float. A value
		// that does not convert throws.
		object[] args = method.GetParameters ().Select ((p, i) => p.ParameterType.IsEnum ? Enum.Parse (p.ParameterType, words [i + 1])
			: Convert.ChangeType (words [i + 1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray ();
		// A method that returns an IEnumerator is started as a coroutine on the same component, so
		// its later steps run in later frames.
		if (Host.SendMessage (component, parts [1], args) is System.Collections.IEnumerator routine)
			((MonoBehaviour) component).StartCoroutine (routine);
		return null;
	}

	// The active objects, indented by depth, with what their widgets show.
	public static string Screen ()
	{
		string text = "== " + Host.sceneName + " ==";
		foreach (GameObject go in Host.ActiveObjects ()) {
			int depth = 0;
			// Depth counts ancestors, so a grandchild of a root object is indented four spaces.
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				depth++;
			text += "\n" + new string (' ', 2 * depth) + go.name + string.Concat (go.GetComponents<Component> ().Select (Describe));
		}
		return text;
	}

	/// <summary>
	/// The first matching check wins, so a component adds at most one phrase; an Animator shows its
	/// triggers only while its state is null.
	/// </summary>
	static string Describe (Component c)
	{
		if (c is UILabel)
			return " label \"" + ((UILabel)c).text + "\"";
		if (c is TMPro.TextMeshPro)
			return " text \"" + ((TMPro.TextMeshPro)c).text + "\"";
		if (c is UIToggle)
			return " toggle " + (((UIToggle)c).value ? "[x]" : "[ ]");
		if (c is UIButton)
			return " button " + (((UIButton)c).isEnabled ? "enabled" : "disabled");
		if (c is GeneralButton)
			return " button";
		if (c is UITexture && ((UITexture)c).mainTexture != null)
			return " texture " + ((UITexture)c).mainTexture.width + "x" + ((UITexture)c).mainTexture.height;
		if (c is SpriteRenderer && ((SpriteRenderer)c).sprite != null)
			return " sprite " + ((SpriteRenderer)c).sprite.rect.width + "x" + ((SpriteRenderer)c).sprite.rect.height + " alpha " + ((SpriteRenderer)c).material.color.a;
		if (c is Animator && ((Animator)c).state != null)
			return " animator " + ((Animator)c).state;
		if (c is Animator && ((Animator)c).triggers.Count > 0)
			return " animator triggers " + string.Join (",", ((Animator)c).triggers);
		if (c is BoxCollider2D) {
			Vector3 p = c.transform.position;
			// An orthographic camera shows twice its size in world units from top to bottom. With
			// a screen 800x600 and size 5 that gives 60 pixels a unit, so the Plus button at world
			// (2, -2.5) prints "click 520 150", which the click command accepts.
			float pixelsPerUnit = UnityEngine.Screen.height / (2 * UnityEngine.Camera.main.orthographicSize);
			return string.Format (CultureInfo.InvariantCulture, " click {0:F0} {1:F0}", p.x * pixelsPerUnit + UnityEngine.Screen.width / 2f, p.y * pixelsPerUnit + UnityEngine.Screen.height / 2f);
		}
		return string.Empty;
	}
}

// Stand-in for the Unity engine: time, input, application, screen, player prefs, resources and logging.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale = 1;

		internal static void Reset () { time = realtimeSinceStartup = 0; timeScale = 1; }
		internal static void Advance (float step)
		{
			time += step * timeScale;
			realtimeSinceStartup += step;
		}
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		static bool mouseDown, mouseUp;
		public static Vector3 mousePosition;

		public static bool GetKeyDown (KeyCode key) { return keys.Contains (key); }
		/// <summary>
		/// Only button 0 is tracked here; Unity's GetMouseButtonDown and GetMouseButtonUp also
		/// report buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown (int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && mouseUp; }

		// Host API: a key pressed during the next frame, a mouse press or release during the next frame.
		public static void HoldKey (KeyCode key) { keys.Add (key); }
		public static void PressMouse (Vector3 position) { mousePosition = position; mouseDown = true; }
		public static void ReleaseMouse () { mouseUp = true; }

		internal static void EndFrame () { keys.Clear (); mouseDown = mouseUp = false; }
		internal static void Reset () { EndFrame (); mousePosition = Vector3.zero; }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("ERROR: " + message); }
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static void LoadLevel (string name) { Host.pendingScene = name; }
		public static void Quit () { Host.quit = true; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public enum ScreenOrientation { Unknown, Portrait }

	public static class Screen
	{
		/// <summary>
		/// A fixed, writable 480 by 800 screen in this stub; in Unity, Screen.width and
		/// Screen.height are read-only and give the real display size.
		/// </summary>
		public static int width = 480;
		public static int height = 800;
		public static int sleepTimeout;
		public static ScreenOrientation orientation;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This stub gives the machine name; Unity gives an identifier for the device.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public class UnityException : Exception
	{
		public UnityException (string message) : base (message) { }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();
		public static float Range (float min, float max)
		{
			float draw = Host.draws.Count > 0 ? Host.draws.Dequeue () : (float)random.NextDouble ();
			return min + (max - min) * draw;
		}
	}

	// Kept in memory; Save writes them to the file that PLAYERPREFS_FILE names (default PlayerPrefs.json).
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		static Dictionary<string, string> Values {
			get {
				if (values == null)
					Open (Environment.GetEnvironmentVariable ("PLAYERPREFS_FILE") ?? "PlayerPrefs.json");
				return values;
			}
		}

		internal static void Open (string path)
		{
			file = path;
			values = File.Exists (path) ? JsonSerializer.Deserialize<Dictionary<string, string>> (File.ReadAllText (path)) : new Dictionary<string, string> ();
		}

		public static bool HasKey (string key) { return Values.ContainsKey (key); }
		public static void DeleteKey (string key) { Values.Remove (key); }
		public static string GetString (string key, string defaultValue = "")
		{
			string value;
			return Values.TryGetValue (key, out value) ? value : defaultValue;
		}
		public static void SetString (string key, string value) { Values [key] = value; }
		public static int GetInt (string key, int defaultValue = 0)
		{
			int value;
			return int.TryParse (GetString (key), out value) ? value : defaultValue;
		}
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }
		public static void Save () { File.WriteAllText (file, JsonSerializer.Serialize (Values)); }
	}

	// Images from the build's Resources folder as blank textures of the file's size; prefabs the host registered.
	public static class Resources
	{
		public static T Load<T> (string path) where T : Object { return Load (path, typeof(T)) as T; }
		/// <summary>
		/// With no type, this stub loads only a PNG as a texture; Unity's Load(path) returns
		/// whatever asset is at the path.
		/// </summary>
		public static Object Load (string path) { return Load (path, typeof(Texture2D)); }

		public static Object Load (string path, Type type)
		{
			if (type == typeof(GameObject))
				return Host.LoadPrefab (path);
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists (file))
				return null;
			Texture2D texture = Texture2D.FromPng (File.ReadAllBytes (file));
			if (type == typeof(Sprite))
				return Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);
			return texture;
		}
	}
}

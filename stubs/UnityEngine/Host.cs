// Stand-in for the Unity engine: the host API (not Unity's) that runs frames, coroutines, scenes and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameStep = 0.05f;
		internal static readonly List<GameObject> roots = new List<GameObject> ();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		internal static readonly List<Object> destroyQueue = new List<Object> ();
		static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>> ();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static string pendingScene;
		public static int frameCount { get; private set; }
		public static bool quit { get; internal set; }
		public static string sceneName { get; private set; }
		// Exceptions thrown by scripts, logged and kept as Unity's console keeps them.
		public static readonly List<Exception> errors = new List<Exception> ();
		// Draws that Random.Range takes first, each in [0, 1].
		public static readonly Queue<float> draws = new Queue<float> ();

		public static void RegisterPrefab (string path, Func<GameObject> build) { prefabs [path] = build; }
		public static void RegisterScene (string name, Action build) { scenes [name] = build; }

		internal static GameObject LoadPrefab (string path)
		{
			Func<GameObject> build;
			if (!prefabs.TryGetValue (path, out build))
				return null;
			GameObject asset = build ();
			roots.Remove (asset);
			asset.prefab = build;
			return asset;
		}

		// Ends every object and coroutine, clears the registrations and opens the PlayerPrefs file.
		public static void Reset (string playerPrefsFile)
		{
			foreach (GameObject root in roots.ToList ())
				DestroyNow (root);
			roots.Clear ();
			coroutines.Clear ();
			destroyQueue.Clear ();
			prefabs.Clear ();
			scenes.Clear ();
			errors.Clear ();
			draws.Clear ();
			pendingScene = null;
			quit = false;
			Time.Reset ();
			Input.Reset ();
			PlayerPrefs.Open (playerPrefsFile);
			FB.Reset ();
			AdColony.Reset ();
		}

		public static IEnumerable<GameObject> AllObjects ()
		{
			return roots.ToList ().SelectMany (r => Tree (r.transform)).Select (t => t.gameObject);
		}

		public static IEnumerable<GameObject> ActiveObjects ()
		{
			return AllObjects ().Where (g => g.activeInHierarchy && !g.destroyed);
		}

		static IEnumerable<Transform> Tree (Transform t)
		{
			return new[] { t }.Concat (t.children.ToList ().SelectMany (Tree));
		}

		public static void RunFrames (int count)
		{
			for (int i = 0; i < count && !quit; i++)
				RunFrame ();
		}

		public static void RunFrame ()
		{
			frameCount++;
			Time.Advance (FrameStep);
			List<MonoBehaviour> behaviours = ActiveObjects ().SelectMany (g => g.components).OfType<MonoBehaviour> ().Where (b => b.enabled).ToList ();
			foreach (MonoBehaviour b in behaviours.Where (b => !b.started)) {
				b.started = true;
				// Only Start and Update are sent each frame; Unity also sends Awake when a script
				// is created and LateUpdate after every Update.
				SendMessage (b, "Start");
			}
			foreach (MonoBehaviour b in behaviours.Where (b => !b.destroyed && b.gameObject.activeInHierarchy))
				SendMessage (b, "Update");
			foreach (Coroutine c in coroutines.ToList ()) {
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
				else if (c.Ready ())
					c.Step ();
			}
			coroutines.RemoveAll (c => c.done);
			foreach (Object o in destroyQueue.ToList ())
				DestroyNow (o);
			destroyQueue.Clear ();
			if (pendingScene != null)
				OpenScene ();
			Input.EndFrame ();
		}

		static void OpenScene ()
		{
			string scene = pendingScene;
			pendingScene = null;
			foreach (GameObject root in roots.Where (r => !r.keepOnLoad).ToList ())
				DestroyNow (root);
			sceneName = scene;
			// A scene name never registered throws KeyNotFoundException out of RunFrame; Unity
			// logs an error and keeps the current scene.
			scenes [scene] ();
		}

		static void DestroyNow (Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				if (c == null) {
					obj.destroyed = true;
					return;
				}
				SendMessage (c, "OnDestroy");
				c.gameObject.components.Remove (c);
				c.destroyed = true;
				return;
			}
			foreach (Transform child in go.transform.children.ToList ())
				DestroyNow (child.gameObject);
			foreach (Component c in go.components) {
				if (c is MonoBehaviour)
					SendMessage (c, "OnDestroy");
				c.destroyed = true;
			}
			go.transform.parent = null;
			roots.Remove (go);
			go.destroyed = true;
		}

		// Calls a method by name, private ones too, as Unity calls its messages; exceptions are logged.
		public static object SendMessage (Component target, string method, params object[] args)
		{
			for (Type t = target.GetType (); t != null; t = t.BaseType) {
				MethodInfo m = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault (x => x.Name == method && x.GetParameters ().Length == args.Length);
				if (m == null)
					continue;
				try {
					return m.Invoke (target, args);
				} catch (TargetInvocationException e) {
					errors.Add (e.InnerException);
					Debug.LogError (e.InnerException);
				}
				return null;
			}
			return null;
		}
	}

	public class YieldInstruction
	{
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		int stepFrame;
		float resumeTime;

		internal Coroutine (MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool Ready ()
		{
			Coroutine inner = routine.Current as Coroutine;
			if (inner != null)
				return inner.done;
			if (routine.Current is WaitForSeconds)
				return Time.time >= resumeTime;
			// Any other yield, WaitForEndOfFrame included, resumes on a later frame; Unity resumes
			// after WaitForEndOfFrame at the end of the same frame.
			return Host.frameCount > stepFrame;
		}

		internal void Step ()
		{
			stepFrame = Host.frameCount;
			bool more;
			try {
				more = routine.MoveNext ();
			} catch (Exception e) {
				Host.errors.Add (e);
				Debug.LogError (e);
				more = false;
			}
			done = !more;
			WaitForSeconds wait = more ? routine.Current as WaitForSeconds : null;
			if (wait != null)
				resumeTime = Time.time + wait.seconds;
		}
	}
}

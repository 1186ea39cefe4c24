// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public override string ToString () { return name; }
		public override bool Equals (object other) { return ReferenceEquals (this, other); }
		public override int GetHashCode () { return base.GetHashCode (); }

		// Like Unity, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = ReferenceEquals (a, null) || a.destroyed;
			bool bNull = ReferenceEquals (b, null) || b.destroyed;
			return aNull && bNull || !aNull && !bNull && ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// The copy comes from the prefab's builder, so changes made to the original are not
			// carried over and the rotation is dropped; Unity's Instantiate clones the original as
			// it stands.
			GameObject copy = ((GameObject)original).prefab ();
			copy.transform.position = position;
			return copy;
		}

		public static void Destroy (Object obj) { Host.destroyQueue.Add (obj); }
		public static void DestroyObject (Object obj) { Destroy (obj); }
		public static void DontDestroyOnLoad (Object obj) { ((GameObject)obj).keepOnLoad = true; }

		public static T FindObjectOfType<T> () where T : Object { return (T)FindObjectOfType (typeof(T)); }
		public static Object FindObjectOfType (Type type)
		{
			return Host.ActiveObjects ().SelectMany (g => g.components).FirstOrDefault (c => type.IsInstanceOfType (c));
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true;
		internal bool keepOnLoad;
		internal Func<GameObject> prefab;

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			AddComponent<Transform> ();
			Host.roots.Add (this);
		}

		public Transform transform { get { return (Transform)components [0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes; Unity also sends OnEnable or OnDisable to the object's enabled
		/// scripts.
		/// </summary>
		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component
		{
			T component = (T)Activator.CreateInstance (typeof(T), true);
			component.gameObject = this;
			component.name = name;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : Component { return components.OfType<T> ().FirstOrDefault (); }
		public T[] GetComponents<T> () where T : Component { return components.OfType<T> ().ToArray (); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T> (); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null)
					parentTransform.children.Remove (this);
				else
					Host.roots.Remove (gameObject);
				parentTransform = value;
				if (value != null)
					value.children.Add (this);
				else
					Host.roots.Add (gameObject);
			}
		}

		public Vector3 position {
			// Parent scale is ignored and positions just add; Unity scales and rotates a local
			// position by its parents.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		// A direct child by name, like Unity's Find without a path.
		public Transform Find (string childName) { return children.FirstOrDefault (c => c.gameObject.name == childName); }

		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine (this, routine);
			coroutine.Step ();
			if (!coroutine.done)
				Host.coroutines.Add (coroutine);
			return coroutine;
		}
	}
}

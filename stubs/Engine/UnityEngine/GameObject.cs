// Stand-in for UnityEngine (Unity 4): GameObject, with components, activation, lookup and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		[NonSerialized] internal readonly List<Component> components = new List<Component> ();
		[NonSerialized] internal bool dontDestroyOnLoad, dying;
		bool active = true;
		/// <summary>
		/// A plain field here with no check, where Unity refuses a layer outside 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, where Unity rejects a tag that is not defined in the tag
		/// manager.
		/// </summary>
		public string tag = "Untagged";

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) : this (name, true, null) { }

		internal GameObject (string name, bool active, Transform parent) {
			this.name = name;
			this.active = active;
			Transform t = new Transform ();
			t.gameObject = this;
			components.Add (t);
			if (parent != null) {
				t.parentT = parent;
				parent.children.Add (t);
			}
			EngineLoop.objects.Add (this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			if (active == value) return;
			active = value;
			EngineLoop.Refresh (this);
		}

		public Component AddComponent (Type type) {
			Component c = (Component)Activator.CreateInstance (type, true);
			c.gameObject = this;
			components.Add (c);
			EngineLoop.Refresh (this, c);
			return c;
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component GetComponent (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType (c) && c.Alive) return c;
			return null;
		}
		public T GetComponent<T> () where T : Component { return (T)GetComponent (typeof (T)); }
		public Component GetComponent (string type) {
			foreach (Component c in components) if (c.Alive && (c.GetType ().Name == type || c.GetType ().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T> () where T : Component { return components.OfType<T> ().Where (c => c.Alive).ToArray (); }

		public T GetComponentInChildren<T> () where T : Component {
			if (!activeInHierarchy) return null;
			T found = GetComponent<T> ();
			foreach (Transform child in transform.children) if (found == null) found = child.gameObject.GetComponentInChildren<T> ();
			return found;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody> (); } }
		public Collider collider { get { return GetComponent<Collider> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		public void SendMessage (string methodName) { SendMessage (methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage (string methodName, object value) { SendMessage (methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage (methodName, null, options, false); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { SendMessage (methodName, value, options, true); }

		void SendMessage (string methodName, object value, SendMessageOptions options, bool hasValue) {
			bool answered = false;
			if (activeInHierarchy) {
				foreach (Component c in components.ToArray ()) {
					if (c.Alive && EngineLoop.Call (c, methodName, value, hasValue)) answered = true;
				}
			}
			if (!answered && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError ("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		public static GameObject Find (string name) {
			foreach (GameObject go in EngineLoop.objects) {
				// Compares the whole name only, where Unity's Find also takes a path of names
				// joined by slashes.
				if (go.activeInHierarchy && go.name == name) return go;
			}
			return null;
		}
	}
}

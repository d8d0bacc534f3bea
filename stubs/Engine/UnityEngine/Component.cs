// Stand-in for UnityEngine (Unity 4): Component, Behaviour and MonoBehaviour (messages, coroutines).
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, live, started;

		public GameObject gameObject { get { if (destroyed) throw new MissingReferenceException (GetType ().Name); return go; } internal set { go = value; } }
		public Transform transform { get { return gameObject.transform; } }
		internal override bool Alive { get { return !destroyed && go != null && !go.destroyed; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T> () where T : Component { return go.GetComponent<T> (); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T GetComponentInChildren<T> () where T : Component { return go.GetComponentInChildren<T> (); }

		public Renderer renderer { get { return go.renderer; } }
		public void SendMessage (string methodName) { go.SendMessage (methodName); }

		internal virtual bool ShouldBeLive { get { return go.activeInHierarchy; } }
	}

	// A destroyed component's object read, as Unity refuses it.
	public class MissingReferenceException : Exception {
		public MissingReferenceException (string type) : base ("The object of type '" + type + "' has been destroyed but you are still trying to access it.") { }
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (Alive) EngineLoop.Refresh (go, this);
			}
		}
		internal override bool ShouldBeLive { get { return isEnabled && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Only the IEnumerator overload is here. Unity can also start a coroutine by method name.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) { return EngineLoop.StartCoroutine (this, routine); }
	}
}

// Stand-in for UnityEngine (Unity 4): Component, Behaviour and MonoBehaviour (messages, coroutines).
using System;
using System.Collections;

namespace UnityEngine {
	public class Component : Object {
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, live, started;

		public GameObject gameObject { get { return go; } internal set { go = value; } }
		public Transform transform { get { return go.transform; } }
		internal override bool Alive { get { return !destroyed && go != null && !go.destroyed; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T> () where T : Component { return go.GetComponent<T> (); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T GetComponentInChildren<T> () where T : Component { return go.GetComponentInChildren<T> (); }

		public Renderer renderer { get { return go.renderer; } }
		public void SendMessage (string methodName) { go.SendMessage (methodName); }

		internal virtual bool ShouldBeLive { get { return go.activeInHierarchy; } }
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
		public Coroutine StartCoroutine (IEnumerator routine) { return EngineLoop.StartCoroutine (this, routine); }
	}
}

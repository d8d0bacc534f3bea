// Stand-in for the Unity 4 player loop: object registry, messages, coroutines, scene loading and Time, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int steppedFrame;
	}

	public class AsyncOperation {
		internal string level;
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; }
	}

	public static class Time {
		internal static double now;
		internal static int frameCount;
		/// <summary>
		/// Each frame lasts exactly step here, 1/30 s unless changed, where Unity measures how long
		/// each frame really took; smoothDeltaTime below gives the same fixed value.
		/// </summary>
		public static float deltaTime { get { return EngineLoop.step; } }
		public static float smoothDeltaTime { get { return EngineLoop.step; } }
		public static float time { get { return (float)now; } }
		/// <summary>
		/// Counts simulated frames times step here, where Unity's realtimeSinceStartup counts real
		/// seconds since the player started.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)now; } }
	}

	public static class EngineLoop {
		public static float step = 1f / 30f;
		public static string loadedLevelName = "";
		public static readonly List<Exception> Exceptions = new List<Exception> ();

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Object> destroyQueue = new List<Object> ();
		static readonly List<Component> pendingStart = new List<Component> ();
		static readonly List<Coroutine> coroutines = new List<Coroutine> ();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo> ();
		static bool building, inFrame;
		static string pendingLevel;
		static AsyncOperation pendingAsync;

		public static IEnumerable<GameObject> Objects { get { return objects.Where (o => o).ToArray (); } }

		public static void Reset (string dataPath, int seed) {
			System.Text.Encoding.RegisterProvider (System.Text.CodePagesEncodingProvider.Instance);
			building = inFrame = false;
			// an OnDisable may create an object (a device message): destroy until none is left
			while (objects.Any (go => go && go.transform.parent == null))
				foreach (GameObject go in objects.ToArray ()) if (go && go.transform.parent == null) Object.DestroyImmediate (go);
			objects.Clear ();
			destroyQueue.Clear ();
			pendingStart.Clear ();
			coroutines.Clear ();
			scenes.Clear ();
			pendingLevel = null;
			pendingAsync = null;
			loadedLevelName = "";
			Exceptions.Clear ();
			Time.now = 0;
			Time.frameCount = 0;
			Input.Clear ();
			Physics.Clear ();
			AndroidJavaObject.dialog = null;
			Random.seed = seed;
			Application.persistentDataPath = dataPath;
		}

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }

		public static void LoadLevel (string name) {
			if (inFrame) pendingLevel = name;
			else DoLoad (name);
		}

		/// <summary>
		/// Nothing loads in the background and there is no progress: the level is built at the end
		/// of the first Frame in which allowSceneActivation is true.
		/// </summary>
		public static AsyncOperation LoadLevelAsync (string name) {
			pendingAsync = new AsyncOperation { level = name, allowSceneActivation = true };
			return pendingAsync;
		}

		static void DoLoad (string name) {
			Action build;
			if (!scenes.TryGetValue (name, out build)) {
				Debug.LogError ("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray ()) {
				if (go && go.transform.parent == null && !go.dontDestroyOnLoad) Object.DestroyImmediate (go);
			}
			loadedLevelName = name;
			building = true;
			try {
				build ();
			} finally {
				building = false;
			}
			foreach (GameObject go in objects.ToArray ()) if (go && go.transform.parent == null) Refresh (go);
		}

		public static void Run (int frames) {
			for (int i = 0; i < frames; i++) Frame ();
		}

		public static void Frame () {
			inFrame = true;
			Input.BeginFrame ();
			RunStarts ();
			// FixedUpdate runs exactly once per frame here, before Update, where Unity runs it
			// zero or more times per frame on its own fixed timestep.
			Broadcast ("FixedUpdate");
			Physics.Step ();
			Broadcast ("Update");
			foreach (Coroutine co in coroutines.ToArray ()) if (!co.done && co.steppedFrame != Time.frameCount) Step (co);
			Broadcast ("LateUpdate");
			coroutines.RemoveAll (co => co.done);
			inFrame = false;
			while (destroyQueue.Count > 0) {
				Object[] list = destroyQueue.ToArray ();
				destroyQueue.Clear ();
				foreach (Object o in list) Object.DestroyImmediate (o);
			}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				DoLoad (level);
			}
			if (pendingAsync != null && pendingAsync.allowSceneActivation) {
				AsyncOperation op = pendingAsync;
				pendingAsync = null;
				DoLoad (op.level);
				op.isDone = true;
			}
			Time.now += step;
			Time.frameCount++;
		}

		public static void Pause (bool paused) {
			SendToAll ("OnApplicationPause", paused);
			SendToAll ("OnApplicationFocus", !paused);
		}

		public static void Quit () {
			SendToAll ("OnApplicationQuit", null);
		}

		static void SendToAll (string message, object arg) {
			foreach (GameObject go in objects.ToArray ()) {
				if (!go || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray ()) if (c.Alive) Call (c, message, arg, arg != null);
			}
		}

		static void Broadcast (string message) {
			foreach (GameObject go in objects.ToArray ()) {
				if (!go || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray ()) if (c.live && c.started && c.Alive) Call (c, message);
			}
		}

		static void RunStarts () {
			while (pendingStart.Count > 0) {
				Component[] list = pendingStart.ToArray ();
				pendingStart.Clear ();
				foreach (Component c in list) {
					if (c.Alive && c.live && !c.started) {
						c.started = true;
						Call (c, "Start");
					}
				}
			}
		}

		internal static void Refresh (GameObject go, Component only = null) {
			if (building || !go) return;
			foreach (Component c in go.components.ToArray ()) {
				if ((only != null && c != only) || !c.Alive) continue;
				if (!c.awoken && go.activeInHierarchy) {
					c.awoken = true;
					Call (c, "Awake");
					if (!c.Alive) continue;
				}
				if (!c.awoken) continue;
				bool should = c.ShouldBeLive;
				if (should != c.live) {
					c.live = should;
					if (should && !c.started) pendingStart.Add (c);
					Call (c, should ? "OnEnable" : "OnDisable");
				}
				if (!go.activeInHierarchy) StopCoroutines (c);
			}
			if (only == null) foreach (Transform child in go.transform.children.ToArray ()) Refresh (child.gameObject);
		}

		internal static bool Call (Component c, string name, object arg = null, bool hasArg = false) {
			if (!(c is MonoBehaviour)) return false;
			MethodInfo m = FindMethod (c.GetType (), name, hasArg);
			if (m == null) return false;
			try {
				m.Invoke (c, m.GetParameters ().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				Report (e.InnerException);
			} catch (ArgumentException e) {
				Report (e);
			}
			return true;
		}

		static MethodInfo FindMethod (Type type, string name, bool hasArg) {
			MethodInfo found;
			if (methods.TryGetValue ((type, name, hasArg), out found)) return found;
			for (Type t = type; found == null && t != typeof (MonoBehaviour); t = t.BaseType) {
				MethodInfo[] ms = t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where (m => m.Name == name && m.GetParameters ().Length <= 1 && !m.IsGenericMethodDefinition).ToArray ();
				found = ms.OrderBy (m => m.GetParameters ().Length == (hasArg ? 1 : 0) ? 0 : 1).FirstOrDefault ();
			}
			methods[(type, name, hasArg)] = found;
			return found;
		}

		static void Report (Exception e) {
			Exceptions.Add (e);
			Debug.LogError (e.ToString ());
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add (co);
			Step (co);
			return co;
		}

		internal static void StopCoroutines (Component owner) {
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		// the game's coroutines only `yield return null`: each resumes once a frame, after Update
		static void Step (Coroutine co) {
			co.steppedFrame = Time.frameCount;
			try {
				if (co.routine.MoveNext ()) return;
			} catch (Exception ex) {
				Report (ex);
			}
			co.done = true;
		}
	}
}

// Stand-in for the Unity 4 player loop: object registry, messages, coroutines, scene loading and Time, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		internal object wait;
		internal double resumeAt;
		internal bool endOfFrame, done;
		internal int steppedFrame = -1;
	}

	public class AsyncOperation : YieldInstruction {
		internal string level;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; }
	}

	public static class Time {
		internal static double now, levelStart;
		public static float deltaTime { get { return EngineLoop.step; } }
		public static float smoothDeltaTime { get { return EngineLoop.step; } }
		public static float time { get { return (float)now; } }
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelStart); } }
		public static int frameCount { get; internal set; }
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
		static readonly Dictionary<Type, PropertyInfo> isDoneProps = new Dictionary<Type, PropertyInfo> ();
		static bool building, inFrame;
		static string pendingLevel;
		static AsyncOperation pendingAsync;

		public static IEnumerable<GameObject> Objects { get { return objects.Where (o => o).ToArray (); } }

		public static void Reset (string dataPath, int seed) {
			System.Text.Encoding.RegisterProvider (System.Text.CodePagesEncodingProvider.Instance);
			building = inFrame = false;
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
			Time.now = Time.levelStart = 0;
			Time.frameCount = 0;
			Input.Clear ();
			Physics.Clear ();
			Random.seed = seed;
			Application.persistentDataPath = dataPath;
			PlayerPrefs.Reload ();
		}

		public static void RegisterScene (string name, Action build) { scenes[name] = build; }

		public static void LoadLevel (string name) {
			if (inFrame) pendingLevel = name;
			else DoLoad (name);
		}

		public static AsyncOperation LoadLevelAsync (string name) {
			pendingAsync = new AsyncOperation { level = name, progress = 0.9f, allowSceneActivation = true };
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
			Time.levelStart = Time.now;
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
			Broadcast ("FixedUpdate");
			Physics.Step ();
			Broadcast ("Update");
			foreach (Coroutine co in coroutines.ToArray ()) {
				if (co.done || co.endOfFrame || co.steppedFrame == Time.frameCount) continue;
				if (co.resumeAt > Time.now + 1e-6 || (co.wait != null && !IsDone (co.wait))) continue;
				Step (co);
			}
			Broadcast ("LateUpdate");
			foreach (Coroutine co in coroutines.ToArray ()) if (!co.done && co.endOfFrame) Step (co);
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
				op.progress = 1f;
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
				object r = m.Invoke (c, m.GetParameters ().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator) StartCoroutine ((MonoBehaviour)c, (IEnumerator)r);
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
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push (routine);
			coroutines.Add (co);
			Step (co);
			return co;
		}

		internal static void StopCoroutines (Component owner) {
			foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
		}

		static void Step (Coroutine co) {
			co.wait = null;
			co.endOfFrame = false;
			co.resumeAt = 0;
			co.steppedFrame = Time.frameCount;
			while (co.stack.Count > 0) {
				IEnumerator e = co.stack.Peek ();
				bool more;
				try {
					more = e.MoveNext ();
				} catch (Exception ex) {
					Report (ex);
					break;
				}
				if (co.done) return;
				if (!more) {
					co.stack.Pop ();
					continue;
				}
				object y = e.Current;
				if (y is WaitForSeconds) co.resumeAt = Time.now + ((WaitForSeconds)y).seconds;
				else if (y is WaitForEndOfFrame) co.endOfFrame = true;
				else if (y is IEnumerator) {
					co.stack.Push ((IEnumerator)y);
					continue;
				} else if (y is Coroutine || (y != null && IsDoneProperty (y.GetType ()) != null)) co.wait = y;
				return;
			}
			co.done = true;
		}

		static PropertyInfo IsDoneProperty (Type type) {
			PropertyInfo p;
			if (!isDoneProps.TryGetValue (type, out p)) {
				p = type.GetProperty ("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof (bool)) p = null;
				isDoneProps[type] = p;
			}
			return p;
		}

		static bool IsDone (object wait) {
			Coroutine co = wait as Coroutine;
			return co != null ? co.done : (bool)IsDoneProperty (wait.GetType ()).GetValue (wait);
		}
	}
}

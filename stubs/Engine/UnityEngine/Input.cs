// Stand-in for UnityEngine (Unity 4): Input (one touch, mouse button 0 following it, the back key), fed by the host between frames.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public enum KeyCode { Escape = 27 }

	public struct Touch {
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input {
		static readonly Queue<(bool end, Vector2 pos)> events = new Queue<(bool, Vector2)> ();
		static readonly List<KeyCode> keyQueue = new List<KeyCode> ();
		static HashSet<KeyCode> keysDown = new HashSet<KeyCode> ();
		static bool hasTouch;
		static Touch touch;

		public static void SetTouch (Vector2 screenPosition) { events.Enqueue ((false, screenPosition)); }
		public static void EndTouch () { events.Enqueue ((true, Vector2.zero)); }
		public static void PressKey (KeyCode key) { keyQueue.Add (key); }

		internal static void Clear () {
			events.Clear ();
			keyQueue.Clear ();
			keysDown.Clear ();
			hasTouch = false;
			touch = new Touch ();
		}

		// One Began or Ended per frame: a touch set and ended between two frames is Began on one frame and Ended on the next.
		internal static void BeginFrame () {
			keysDown = new HashSet<KeyCode> (keyQueue);
			keyQueue.Clear ();
			if (hasTouch && touch.phase == TouchPhase.Ended) hasTouch = false;
			if (hasTouch) touch.phase = TouchPhase.Stationary;
			while (events.Count > 0) {
				(bool end, Vector2 pos) = events.Peek ();
				if (!hasTouch) {
					events.Dequeue ();
					if (end) continue;
					hasTouch = true;
					touch = new Touch { position = pos, phase = TouchPhase.Began };
					break;
				}
				if (touch.phase == TouchPhase.Began) break;
				events.Dequeue ();
				if (end) {
					touch.phase = TouchPhase.Ended;
					break;
				}
				if (pos != touch.position) {
					touch.position = pos;
					touch.phase = TouchPhase.Moved;
				}
			}
		}

		public static int touchCount { get { return hasTouch ? 1 : 0; } }
		public static Touch GetTouch (int index) { return touch; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && hasTouch && touch.phase == TouchPhase.Ended; }
		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains (key); }
	}
}

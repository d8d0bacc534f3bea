// Stand-in for iTween 2.0: MoveTo/ScaleTo/RotateTo add a component that tweens the transform over the frames, sets
// the exact target, sends oncomplete to oncompletetarget (else its own object) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { easeInCubic, easeOutCubic, easeInOutCubic, easeOutExpo, easeOutBounce }

	enum Kind { Move, Scale, Rotate }

	Kind kind;
	Hashtable args;
	bool isLocal;
	bool started;
	float time;
	float runningTime;
	EaseType easeType;
	Vector3 from;
	Vector3 to;

	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable ();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void MoveTo (GameObject target, Hashtable args) {
		Launch (target, args, Kind.Move);
	}

	public static void ScaleTo (GameObject target, Hashtable args) {
		Launch (target, args, Kind.Scale);
	}

	public static void RotateTo (GameObject target, Hashtable args) {
		Launch (target, args, Kind.Rotate);
	}

	static void Launch (GameObject target, Hashtable args, Kind kind) {
		foreach (iTween running in target.GetComponents<iTween> ()) {
			if (running.kind == kind && (!running.started || running.runningTime < running.time) && Same (running.args, args)) {
				return;
			}
		}
		iTween tween = target.AddComponent<iTween> ();
		tween.kind = kind;
		tween.args = new Hashtable (args);
		tween.isLocal = kind == Kind.Scale || (args.ContainsKey ("islocal") && (bool)args["islocal"]);
	}

	// a tween identical to one still running on the object is dropped (the game calls some every frame)
	static bool Same (Hashtable a, Hashtable b) {
		if (a.Count != b.Count) {
			return false;
		}
		foreach (DictionaryEntry e in b) {
			if (!a.ContainsKey (e.Key) || !Equals (a[e.Key], e.Value)) {
				return false;
			}
		}
		return true;
	}

	void Update () {
		if (!started) {
			Begin ();
		}
		runningTime += Time.deltaTime;
		if (runningTime < time) {
			Set (from + (to - from) * Ease (runningTime / time));
			return;
		}
		Set (to);
		Destroy (this);
		string method = args["oncomplete"] as string;
		if (!string.IsNullOrEmpty (method)) {
			GameObject target = args["oncompletetarget"] as GameObject;
			(target != null ? target : gameObject).SendMessage (method, null, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Begin () {
		started = true;
		// Only time, speed, easetype, islocal and x, y, z are read here; delay, looptype,
		// oncompleteparams and a position, scale or rotation Vector3 argument are ignored, unlike
		// iTween, which honours them.
		time = args.ContainsKey ("time") ? Convert.ToSingle (args["time"]) : 1f;
		// An ease type given as a string fails this cast, unlike iTween, which also accepts ease
		// names.
		easeType = args.ContainsKey ("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		from = Get ();
		to = new Vector3 (Axis ("x", from.x), Axis ("y", from.y), Axis ("z", from.z));
		if (kind == Kind.Rotate) {
			to = new Vector3 (Shortest (from.x, to.x), Shortest (from.y, to.y), Shortest (from.z, to.z));
		}
		if (args.ContainsKey ("speed")) {
			time = Vector3.Distance (from, to) / Convert.ToSingle (args["speed"]);
		}
	}

	float Axis (string key, float current) {
		return args.ContainsKey (key) ? Convert.ToSingle (args[key]) : current;
	}

	static float Shortest (float start, float end) {
		if (end - start > 180f) {
			return end - 360f;
		}
		if (end - start < -180f) {
			return end + 360f;
		}
		return end;
	}

	Vector3 Get () {
		if (kind == Kind.Scale) {
			return transform.localScale;
		}
		if (kind == Kind.Rotate) {
			return isLocal ? transform.localEulerAngles : transform.eulerAngles;
		}
		return isLocal ? transform.localPosition : transform.position;
	}

	void Set (Vector3 value) {
		if (kind == Kind.Scale) {
			transform.localScale = value;
		} else if (kind == Kind.Rotate && isLocal) {
			transform.localEulerAngles = value;
		} else if (kind == Kind.Rotate) {
			transform.eulerAngles = value;
		} else if (isLocal) {
			transform.localPosition = value;
		} else {
			transform.position = value;
		}
	}

	float Ease (float t) {
		switch (easeType) {
		case EaseType.easeInCubic:
			return t * t * t;
		case EaseType.easeOutCubic:
			t -= 1f;
			return t * t * t + 1f;
		case EaseType.easeInOutCubic:
			t *= 2f;
			if (t < 1f) {
				return 0.5f * t * t * t;
			}
			t -= 2f;
			return 0.5f * (t * t * t + 2f);
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) {
				return 7.5625f * t * t;
			}
			if (t < 2f / 2.75f) {
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f) {
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		default:
			return 1f - Mathf.Pow (2f, -10f * t);
		}
	}
}

// Stand-in for UnityEngine (Unity 4) physics: colliders, Rigidbody, contact messages, Raycast/SphereCast, layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class SphereCollider : Collider {
		public float radius = 0.5f;
		/// <summary>
		/// Scaled by the x axis alone here, where Unity scales a sphere collider by the largest
		/// absolute axis of the scale.
		/// </summary>
		internal float worldRadius { get { return radius * Math.Abs (transform.lossyScale.x); } }
	}

	public class BoxCollider : Collider {
		public Vector3 size = Vector3.one;
		public Bounds bounds {
			get {
				// An axis-aligned box centred on the transform, ignoring rotation, where Unity's
				// box collider turns with its object and can have an offset center.
				Vector3 s = Vector3.Scale (transform.lossyScale, size);
				return new Bounds (transform.position, new Vector3 (Math.Abs (s.x), Math.Abs (s.y), Math.Abs (s.z)));
			}
		}
	}

	public class Rigidbody : Component {
		/// <summary>
		/// Flags only: Step never moves a body, so nothing falls or gets pushed, unlike Unity's
		/// simulation.
		/// </summary>
		public bool useGravity = true;
	}

	public class Collision {
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
	}

	public static class LayerMask {
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Bubble", "FallBubble", "RayBubble", "NextBubble", "TargetBubble", "Wall", "TransparentBubble" };
		public static int NameToLayer (string name) { return Array.IndexOf (names, name); }
	}

	public static class Physics {
		static readonly bool[,] ignored = new bool[32, 32];
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)> ();

		public static void IgnoreLayerCollision (int layer1, int layer2, bool ignore = true) {
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		internal static void Clear () {
			Array.Clear (ignored);
			contacts.Clear ();
		}

		static List<T> Live<T> () where T : Collider {
			List<T> list = new List<T> ();
			foreach (GameObject go in EngineLoop.objects) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is T && ((T)c).enabled && c.Alive) list.Add ((T)c);
			}
			return list;
		}

		internal static void Step () {
			// Only sphere pairs with a Rigidbody on at least one side are tested, and only Enter
			// messages are sent, where Unity tests every collider shape and also sends Stay and
			// Exit.
			List<SphereCollider> spheres = Live<SphereCollider> ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			List<(Collider, Collider)> began = new List<(Collider, Collider)> ();
			foreach (SphereCollider a in spheres) {
				if (a.GetComponent<Rigidbody> () == null) continue;
				foreach (SphereCollider b in spheres) {
					if (a == b || ignored[a.gameObject.layer, b.gameObject.layer]) continue;
					if (b.GetComponent<Rigidbody> () != null && b.GetInstanceID () < a.GetInstanceID ()) continue;
					if (Vector3.Distance (a.transform.position, b.transform.position) >= a.worldRadius + b.worldRadius) continue;
					var pair = (a as Collider, b as Collider);
					now.Add (pair);
					if (!contacts.Contains (pair)) began.Add (pair);
				}
			}
			contacts = now;
			foreach ((Collider a, Collider b) in began) {
				if (!a.Alive || !b.Alive) continue;
				if (a.isTrigger || b.isTrigger) {
					Send (a.gameObject, "OnTriggerEnter", b);
					Send (b.gameObject, "OnTriggerEnter", a);
				} else {
					Send (a.gameObject, "OnCollisionEnter", new Collision { collider = b });
					Send (b.gameObject, "OnCollisionEnter", new Collision { collider = a });
				}
			}
		}

		static void Send (GameObject go, string message, object arg) {
			if (!go) return;
			foreach (Component c in go.components.ToArray ()) if (c.Alive) EngineLoop.Call (c, message, arg, true);
		}

		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			return SphereCast (ray, 0f, out hitInfo, distance, layerMask);
		}

		public static bool SphereCast (Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit ();
			float best = distance;
			bool hit = false;
			Vector3 o = ray.origin, d = ray.direction;
			foreach (Collider c in Live<Collider> ()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float t;
				Vector3 point, normal;
				if (c is SphereCollider) {
					SphereCollider s = (SphereCollider)c;
					Vector3 sc = s.transform.position;
					float r = s.worldRadius + radius;
					Vector3 oc = o - sc;
					float b = Vector3.Dot (oc, d), q = oc.sqrMagnitude - r * r;
					if (q <= 0 || b > 0 || b * b - q < 0) continue;
					t = -b - (float)Math.Sqrt (b * b - q);
					Vector3 at = o + d * t;
					normal = (at - sc).normalized;
					point = sc + normal * s.worldRadius;
				} else if (c is BoxCollider) {
					Bounds bb = ((BoxCollider)c).bounds;
					Vector3 min = bb.min - new Vector3 (radius, radius, radius), max = bb.max + new Vector3 (radius, radius, radius);
					float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
					int axis = -1;
					bool miss = false;
					for (int i = 0; i < 3 && !miss; i++) {
						if (Math.Abs (d[i]) < 1e-9f) {
							miss = o[i] < min[i] - 1e-4f || o[i] > max[i] + 1e-4f;
							continue;
						}
						float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
						if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
						if (t1 > tIn) { tIn = t1; axis = i; }
						tOut = Math.Min (tOut, t2);
					}
					if (miss || axis < 0 || tIn <= 0 || tIn > tOut) continue;
					t = tIn;
					normal = Vector3.zero;
					normal[axis] = d[axis] > 0 ? -1 : 1;
					Vector3 at = o + d * t;
					point = Vector3.Max (bb.min, Vector3.Min (bb.max, at));
				} else continue;
				if (t <= best) {
					best = t;
					hit = true;
					hitInfo = new RaycastHit { point = point, normal = normal, distance = t, collider = c };
				}
			}
			return hit;
		}
	}
}

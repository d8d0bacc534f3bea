// Stand-in for UnityEngine (Unity 4): Transform. World position = parent position + parent lossyScale * localPosition
// (rotation does not move children); setting parent keeps the world position, scale and rotation, as Unity 4 does.
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Transform : Component {
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform> ();
		internal Vector3 localPos, localScl = Vector3.one, localEuler;
		internal Quaternion localRot = Quaternion.identity;

		public Transform parent {
			get { return parentT; }
			set {
				if (value == parentT) return;
				Vector3 pos = position, scale = lossyScale;
				Quaternion rot = rotation;
				if (parentT != null) parentT.children.Remove (this);
				parentT = value;
				if (value != null) value.children.Add (this);
				position = pos;
				localScl = value == null ? scale : Div (scale, value.lossyScale);
				localRotation = value == null ? rot : Quaternion.Inverse (value.rotation) * rot;
				EngineLoop.Refresh (gameObject);
			}
		}

		static Vector3 Div (Vector3 a, Vector3 b) {
			return new Vector3 (b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children[index]; }
		public Transform FindChild (string name) { return children.Find (c => c.gameObject.name == name); }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 position {
			get { return parentT == null ? localPos : parentT.position + Vector3.Scale (parentT.lossyScale, localPos); }
			set { localPos = parentT == null ? value : Div (value - parentT.position, parentT.lossyScale); }
		}
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 lossyScale { get { return parentT == null ? localScl : Vector3.Scale (parentT.lossyScale, localScl); } }

		public Vector3 localEulerAngles {
			get { return localEuler; }
			set { localEuler = value; localRot = Quaternion.Euler (value); }
		}
		public Quaternion localRotation {
			get { return localRot; }
			set { localRot = value; localEuler = value.eulerAngles; }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRot : parentT.rotation * localRot; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse (parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (value); } }

		/// <summary>
		/// Ignores rotation, unlike Unity, which also undoes the transform's world rotation before
		/// dividing by scale.
		/// </summary>
		public Vector3 InverseTransformPoint (Vector3 p) { return Div (p - position, lossyScale); }
	}
}

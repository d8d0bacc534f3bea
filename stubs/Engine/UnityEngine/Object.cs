// Stand-in for UnityEngine (Unity 4): Object, with Unity's null for destroyed objects, Instantiate, Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public class Object {
		static int lastId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] readonly int instanceId = ++lastId;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID () { return instanceId; }
		internal virtual bool Alive { get { return !destroyed; } }
		public override string ToString () { return name + " (" + GetType ().FullName + ")"; }
		public override bool Equals (object o) { return o is Object ? this == (Object)o : o == null && !Alive; }
		public override int GetHashCode () { return instanceId; }

		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || !a.Alive, bNull = (object)b == null || !b.Alive;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return (object)o != null && o.Alive; }

		public static void Destroy (Object obj) {
			if (obj) EngineLoop.destroyQueue.Add (obj);
		}

		public static void DestroyImmediate (Object obj) {
			if (!obj) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null) DestroyGameObject (go);
			else if (c is Transform) DestroyGameObject (c.gameObject);
			else if (c != null) {
				TearDown (c);
				c.go.components.Remove (c);
			} else obj.destroyed = true;
		}

		static void TearDown (Component c) {
			bool wasLive = c.live;
			c.live = false;
			if (wasLive) EngineLoop.Call (c, "OnDisable");
			if (c.awoken) EngineLoop.Call (c, "OnDestroy");
			EngineLoop.StopCoroutines (c);
			c.destroyed = true;
		}

		static void DestroyGameObject (GameObject go) {
			if (go.dying) return;
			go.dying = true;
			Transform t = go.transform;
			foreach (Component c in go.components.ToArray ()) TearDown (c);
			foreach (Transform child in t.children.ToArray ()) DestroyGameObject (child.gameObject);
			if (t.parentT != null) t.parentT.children.Remove (t);
			go.destroyed = true;
			EngineLoop.objects.Remove (go);
		}

		public static void DontDestroyOnLoad (Object obj) {
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null) go.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType (Type type) {
			return Search (type, false).FirstOrDefault ();
		}

		/// <summary>
		/// Returns only scene objects here, inactive ones included. Unity's version also returns
		/// assets such as prefabs.
		/// </summary>
		public static Object[] FindObjectsOfTypeIncludingAssets (Type type) {
			List<Object> list = Search (type, true).ToList ();
			Object[] result = (Object[])Array.CreateInstance (type, list.Count);
			for (int i = 0; i < list.Count; i++) result[i] = list[i];
			return result;
		}

		static IEnumerable<Object> Search (Type type, bool includeInactive) {
			foreach (GameObject go in EngineLoop.objects.ToArray ()) {
				if (!go || !(includeInactive || go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType (go)) yield return go;
				foreach (Component c in go.components) if (type.IsInstanceOfType (c)) yield return c;
			}
		}

		public static Object Instantiate (Object original) {
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : (GameObject)original;
			var map = new Dictionary<object, object> (ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree (go, null, map);
			Transform ct = clone.transform, ot = go.transform;
			ct.localPos = ot.position;
			ct.localScl = ot.lossyScale;
			ct.localRotation = ot.rotation;
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in map.ToArray ()) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields (pair.Key, pair.Value, pair.Key.GetType (), map, 0);
			}
			EngineLoop.Refresh (clone);
			return comp != null ? (Object)map[comp] : clone;
		}

		static GameObject CloneTree (GameObject go, Transform parent, Dictionary<object, object> map) {
			GameObject clone = new GameObject (go.name, go.activeSelf, parent);
			clone.layer = go.layer;
			clone.tag = go.tag;
			clone.dontDestroyOnLoad = false;
			Transform ot = go.transform, ct = clone.transform;
			ct.localPos = ot.localPos;
			ct.localScl = ot.localScl;
			ct.localEuler = ot.localEuler;
			ct.localRot = ot.localRot;
			map[go] = clone;
			map[ot] = ct;
			foreach (Component c in go.components) {
				if (c is Transform) continue;
				Component cc = (Component)RuntimeHelpers.GetUninitializedObject (c.GetType ());
				ConstructorInfo ctor = c.GetType ().GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) ctor.Invoke (cc, null);
				cc.gameObject = clone;
				clone.components.Add (cc);
				map[c] = cc;
			}
			foreach (Transform child in ot.children) CloneTree (child.gameObject, ct, map);
			return clone;
		}

		static bool Serialized (FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsDefined (typeof (NonSerializedAttribute), false)) return false;
			Type d = f.DeclaringType;
			if (d == typeof (Object) || d == typeof (Component)) return false;
			if (d.Assembly == typeof (Object).Assembly) return true;
			return f.IsPublic || f.IsDefined (typeof (SerializeField), true);
		}

		static void CopyFields (object from, object to, Type type, Dictionary<object, object> map, int depth) {
			for (Type t = type; t != null && t != typeof (object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!Serialized (f)) continue;
					object v = f.GetValue (from);
					if (CopyValue (ref v, f.FieldType, map, depth)) f.SetValue (to, v);
				}
			}
		}

		static bool CopyValue (ref object v, Type type, Dictionary<object, object> map, int depth) {
			// A null array, list or serializable class stays null in the clone. Unity's serializer
			// would give an empty array or list, or a new instance.
			if (v == null || v is string || type.IsValueType || type.IsEnum) return true;
			if (v is Object) {
				object mapped;
				if (map.TryGetValue (v, out mapped)) v = mapped;
				return true;
			}
			if (depth > 7) return false;
			if (v is Array) {
				Array a = (Array)((Array)v).Clone ();
				Type et = type.GetElementType ();
				for (int i = 0; i < a.Length; i++) {
					object e = a.GetValue (i);
					if (!CopyValue (ref e, et, map, depth + 1)) return false;
					a.SetValue (e, i);
				}
				v = a;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition () == typeof (List<>)) {
				IList list = (IList)Activator.CreateInstance (type);
				Type et = type.GetGenericArguments ()[0];
				foreach (object item in (IList)v) {
					object e = item;
					if (!CopyValue (ref e, et, map, depth + 1)) return false;
					list.Add (e);
				}
				v = list;
				return true;
			}
			if (type.IsClass && type.IsDefined (typeof (SerializableAttribute), false) && !typeof (Delegate).IsAssignableFrom (type)) {
				// Copies the value's own runtime class, where Unity's serializer would build the
				// field's declared type.
				object copy = Activator.CreateInstance (v.GetType (), true);
				CopyFields (v, copy, v.GetType (), map, depth + 1);
				v = copy;
				return true;
			}
			return false;
		}
	}
}

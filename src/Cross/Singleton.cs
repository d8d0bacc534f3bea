/*
 * Component base whose Instance lazily finds a T in the scene; Awake makes the first one the
 * instance, kept across scene loads, and returns true for a duplicate.
 */
using UnityEngine;

namespace Cross {
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
		static T instance;

		public static T Instance {
			get {
				if(!instance) {
					instance = (T)FindObjectOfType(typeof(T));
				}
				return instance;
			}
		}

		protected bool Awake() {
			if(!instance) {
				instance = this as T;
				DontDestroyOnLoad(gameObject);
				return false;
			}
			return instance != this;
		}
	}
}

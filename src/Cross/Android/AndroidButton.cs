using UnityEngine;

namespace Cross.Android {
	// A component run by an Android hardware key: the back key (Unity's KeyCode.Escape).
	public abstract class AndroidButton : MonoBehaviour {
		
		protected virtual void Update () {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Execute ();
			}
		}
		
		protected abstract void Execute ();
	}
}

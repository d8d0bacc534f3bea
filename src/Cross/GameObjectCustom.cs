/*
 * Deactivates an object before destroying it, so it stops showing and updating at once rather than
 * at frame end.
 */
using UnityEngine;

namespace Cross {
	public static class GameObjectCustom {
		public static void Destroy(GameObject go) {
			go.SetActive(false);
			Object.Destroy(go);
		}
	}
}

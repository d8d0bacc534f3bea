// Stand-in for NGUI 2.x: NGUITools, the helpers the game calls.
using UnityEngine;

public static class NGUITools {
	public static void Broadcast (string funcName) {
		foreach (Object o in Object.FindObjectsOfType (typeof (GameObject))) {
			((GameObject)o).SendMessage (funcName, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}

// Stand-in for NGUI 2.x: NGUITools, the helpers the game calls.
using UnityEngine;

public static class NGUITools {
	public static void Broadcast (string funcName) {
		foreach (GameObject go in EngineLoop.Objects) go.SendMessage (funcName, null, SendMessageOptions.DontRequireReceiver);
	}
}

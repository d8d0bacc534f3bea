/*
 * Process-wide static state: device id, country, the current scene manager, and a coroutine host
 * that is created on a GameObject kept across scene loads when none is set.
 */
using UnityEngine;

public static class Global
{
	public static string deviceId = string.Empty;
	public static string country = string.Empty;
	public static SceneManager scene;

	static MonoBehaviour monoValue;

	public static MonoBehaviour mono {
		get {
			if(!monoValue) {
				GameObject host = new GameObject("Global");
				Object.DontDestroyOnLoad(host);
				monoValue = host.AddComponent<CoroutineHost>();
			}
			return monoValue;
		}
		set {
			monoValue = value;
		}
	}

	class CoroutineHost : MonoBehaviour
	{
	}
}

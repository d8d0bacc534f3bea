using UnityEngine;

public class GameFeatButton : MonoBehaviour {

    // Use this for initialization
    void Awake()
    {

    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        // Gets the current Unity activity through JNI and passes it to the static show method.
        // This needs the Android player.
        AndroidJavaClass controller = new AndroidJavaClass("jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController");
        AndroidJavaClass m_unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject m_activity = m_unityActivity.GetStatic<AndroidJavaObject>("currentActivity");

        controller.CallStatic("show", m_activity);
        // Dispose releases the JNI references held by these wrappers.
        m_activity.Dispose();
        m_unityActivity.Dispose();
        controller.Dispose();
    }
}

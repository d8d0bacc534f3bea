/*
 * On click, plays the touch sound unless muted and sends each configured method name to its
 * object. It then loads the named scene, or reloads the current one when nextSceneSame is set.
 * With onClickFlag off, clicks are ignored entirely.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchMessage : MonoBehaviour
{
	[System.Serializable]
	public class SendObject
	{
		public GameObject sendObject;
		public string methodName;
	}

	public List<SendObject> sendObjects = new List<SendObject>();
	public string nextSceneName;
	public bool nextSceneSame = false;
	public bool onClickFlag = true;

	void OnClick ()
	{
		if(!onClickFlag)
		{
			return;
		}

		AudioSource touchSound = MainManager.instance.touchSound;
		if(touchSound != null && !SaveData.instance.data.muteFlag)
		{
			touchSound.Play ();
		}

		for(int i = 0; i < sendObjects.Count; i++)
		{
			sendObjects[i].sendObject.SendMessage (sendObjects[i].methodName);
		}

		string sceneName = nextSceneSame ? Application.loadedLevelName : nextSceneName;
		// With nextSceneSame off and no scene name, nothing is loaded.
		if(!string.IsNullOrEmpty (sceneName))
		{
			SceneManager2.instance.Load (sceneName);
		}
	}
}

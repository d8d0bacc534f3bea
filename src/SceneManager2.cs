/*
 * Fades the screen and changes scenes, and survives scene loads as a single instance. Update runs
 * whichever fade step updateFunc currently points to. Load starts an async scene load with
 * activation held back. The coroutine waits until fade-out sets sceneChangeTiming, then lets the
 * scene activate and switches back to fade-in.
 */
using UnityEngine;
using System.Collections;

public class SceneManager2 : MonoBehaviour {

	public static SceneManager2 instance { get; private set; }

	public UISprite fadeSprite;
	public UISprite fillterSprite;
	public float fadeTime;
	float fadeTimer;

	System.Action updateFunc;

	string nextSceneName;
	AsyncOperation asyncOperation;
	bool sceneChangeTiming;

	void Awake () {
		// A second copy that arrives with a newly loaded scene is destroyed, so the first instance
		// stays.
		if (instance != null)	{
			gameObject.SetActive (false);
			Destroy (gameObject);
			return;
		}
		instance = this;	
	}

	void Start () {
		DontDestroyOnLoad (this.gameObject);
		updateFunc = UpdateFadein;
		fadeTimer = fadeTime;

		if (!fadeSprite) {
			Debug.LogError ("fadeSprite");
		}

	}

	void Update () {
		updateFunc ();
	}

	void UpdateDummy () {
	}

	void UpdateFadeout () {
		fadeTimer += Time.deltaTime;
		
		Color color = fadeSprite.color;
		// Alpha is the elapsed share of fadeTime; with fadeTime 0.5 and fadeTimer 0.25, alpha is
		// 0.5.
		color.a = fadeTimer / fadeTime;
		fadeSprite.color = color;
		fillterSprite.alpha = color.a;
		
		if (fadeTimer >= fadeTime) {
			fadeTimer = fadeTime;
			updateFunc = UpdateDummy;
			sceneChangeTiming = true;
		}
	}
	
	void UpdateFadein () {
		fadeTimer -= Time.deltaTime;
		
		Color color = fadeSprite.color;
		color.a = fadeTimer / fadeTime;
		fadeSprite.color = color;
		fillterSprite.alpha = color.a;
		
		if (fadeTimer <= 0) {
			fadeTimer = 0;
			updateFunc = UpdateDummy;
		}
	}

	public void Load (string sceneName) {
		// A non-empty nextSceneName means a load is still running, so further requests are ignored
		// until the coroutine clears it.
		if (!string.IsNullOrEmpty (nextSceneName)) {
			return;
		}
		nextSceneName = sceneName;
		StartCoroutine (LoadCoroutine ());
		updateFunc = UpdateFadeout;
	}

	public IEnumerator LoadCoroutine () {
		asyncOperation = Application.LoadLevelAsync (nextSceneName);
		// Holding activation keeps the old scene visible until the fade-out has finished.
		asyncOperation.allowSceneActivation = false;

		while (!sceneChangeTiming) {
			yield return null;
		}
		sceneChangeTiming = false;
		asyncOperation.allowSceneActivation = true;

		while (!asyncOperation.isDone) {
			yield return null;
		}
		// Clearing the name here allows the next Load call.
		nextSceneName = null;
		updateFunc = UpdateFadein;
	}
}

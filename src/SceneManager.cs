/*
 * Keeps one registered scene root active at a time and switches between them behind a fade.
 * SceneChange records the target scene and starts the loader's fade-out; FinishFadeOut then swaps
 * in the matching SceneObject and starts the fade-in, and FinishFadeIn hides the loader. At start
 * every scene root is parented here and deactivated, and the starting scene is chosen from
 * develop.
 */
using System;
using UnityEngine;

public class SceneManager : MonoBehaviour {
	public const Scene INIT_SCENE = Scene.Title;

	[Serializable]
	public class Develop {
		public bool isDevelop = default(bool);
		public Scene scene = default(Scene);

		public Develop(bool isDevelop, Scene scene) {
			this.isDevelop = isDevelop;
			this.scene = scene;
		}
	}

	/// <summary>
	/// If develop is left null, InitSceneObject enters no scene at all.
	/// </summary>
	public Develop develop = null;

	[Serializable]
	public class SceneObject {
		public Scene scene = default(Scene);
		public GameObject gameObject = default(GameObject);

		public SceneObject(GameObject gameObject, Scene scene) {
			this.gameObject = gameObject;
			this.scene = scene;
		}

		/// <summary>
		/// Returns the object only for its own scene and null otherwise; SetScene uses it as a
		/// match test.
		/// </summary>
		public GameObject IsChange(Scene scene) {
			if(this.scene != scene)
				return null;
			return gameObject;
		}
	}

	public SceneObject[] sceneObject = null;
	public Scene scene = Scene.None;
	public LoadManager load = null;
	
	private GameObject current = null;
	
	[Serializable]
	public enum Scene : int {
		None,
		Main,
		Title,
		Game,
		Ranking,
	}
	
	private void Awake() {
		Global.scene = gameObject.GetComponent<SceneManager>();
	}
	
	// Use this for initialization
	private void Start() {
		InitSceneObject();
	}
	
	private void InitSceneObject() {
		//SceneObject配列がnullの場合処理しない
		if(sceneObject == null)
			return;
			
		//SceneObject配列の処理を繰り返す
		for(int i = 0; i < sceneObject.Length; i++) {
			//SceneObjectがnullの場合処理しない
			if(sceneObject[i] == null)
				continue;
			
			//SceneObjectの親をこのオブジェクトにし、オブジェクトを反対化する
			sceneObject[i].gameObject.transform.parent = transform;
			sceneObject[i].gameObject.SetActive(false);
		}
		
		// Normal mode uses the serialized scene field and develop mode uses develop.scene; in
		// both, None falls back to Title.
		if(develop != null && develop.isDevelop == false) {
			//現在のSceneがない場合は初期Sceneを設定
			if(scene == Scene.None)
				scene = Scene.Title;
			//Scene変更
			SceneChange(scene);
		} else if(develop != null && develop.isDevelop == true) {
			//起動開始Sceneがない場合は初期Sceneを設定
			if(develop.scene == Scene.None)
				develop.scene = Scene.Title;
			//Scene変更
			SceneChange(develop.scene);
		}
	}
	
	public void SceneChange(Scene scene) {
		// Without a loader the call returns before recording the scene, so no change happens.
		if(load == null)
			return;
		//暗転のオブジェクトのアクティブを有効にし
		load.gameObject.SetActive(true);
		//暗転開始
		load.StartFadeOut();
		this.scene = scene;
	}
	
	private void SetScene() {
		if(sceneObject == null)
			return;
		
		//SceneObject配列の分繰り返し処理
		for(int i = 0; i < sceneObject.Length; i++) {
			//SceneObjectがnullの場合処理しない
			if(sceneObject[i] == null)
				continue;
			
			//SceneObjectが切り替えるSceneの場合、変更すると変更したSceneをTrueにする
			GameObject gameObject = sceneObject[i].IsChange(scene);
			// The first matching entry wins; with no match, the current root stays active.
			if(gameObject != null) {
				ChangeSceneObject(gameObject);
				//切り替えるScene設定
				scene = sceneObject[i].scene;
				return;
			}
		}
	}
	
	private void ChangeSceneObject(GameObject gameObject) {
		if(current != null) {
			current.transform.parent = transform;
			// The outgoing root is shrunk and deactivated under this object, while the incoming
			// one is detached to the hierarchy root at full scale.
			current.transform.localScale = Vector3.one * 0.0001f;
			current.SetActive(false);
		}

		gameObject.transform.parent = null;
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(true);
		current = gameObject;
	}
	
	public void FinishFadeIn() {
		//ロードオブジェクトのアクティブをFalseに
		load.gameObject.SetActive(false);
	}
	
	public void FinishFadeOut() {
		SetScene();
		load.StartFadeIn();
	}
}

/*
 * Tests two scene switchers. SceneManager shows one child object per scene inside a single level
 * and fades with a LoadManager. SceneManager2 loads whole levels between fades of its sprites.
 * Build wires a fresh SceneManager and keeps it, its LoadManager and its fade sprite in fields for
 * the asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Scene = SceneManager.Scene;

public class SceneTests : GameTest {

	SceneManager manager;
	LoadManager load;
	UISprite fade;

	// The scene's SceneManager with its develop setting, one object per Scene and the load (fade) object.
	GameObject[] Build (bool isDevelop, Scene developScene, Scene scene) {
		GameObject loadObject = new GameObject ("Load");
		fade = loadObject.AddComponent<UISprite> ();
		load = loadObject.AddComponent<LoadManager> ();
		load.fadeSprite = fade;
		load.fadeTime = 0.5f;
		// The load object starts inactive; the first frame activates it, which the tests check.
		loadObject.SetActive (false);
		Scene[] scenes = { Scene.Title, Scene.Game, Scene.Ranking };
		GameObject[] objects = scenes.Select (s => new GameObject (s.ToString ())).ToArray ();
		manager = new GameObject ("SceneManager").AddComponent<SceneManager> ();
		manager.develop = new SceneManager.Develop (isDevelop, developScene);
		manager.scene = scene;
		manager.load = load;
		// The objects line up index by index with the scenes array: Title, Game, Ranking.
		manager.sceneObject = scenes.Select ((s, i) => new SceneManager.SceneObject (objects[i], s)).ToArray ();
		return objects;
	}

	[Fact]
	public void SceneChangeFadesOutSwitchesTheSceneObjectFadesInAndHidesTheLoadObject () {
		GameObject[] objects = Build (false, Scene.None, Scene.None);
		GameObject title = objects[0], game = objects[1];
		EngineLoop.Run (1);
		Assert.Same (manager, Global.scene);
		Assert.True (load.gameObject.activeSelf);
		Assert.All (objects, o => Assert.False (o.activeSelf));
		// Hidden scene objects sit under the manager. The shown one is unparented with scale one,
		// and a scene that is left goes back under the manager at scale 0.0001.
		Assert.All (objects, o => Assert.Same (manager.transform, o.transform.parent));
		EngineLoop.Run (7);
		// Eight frames into the 0.5 s fade-out, alpha is near the middle.
		Assert.InRange (fade.alpha, 0.3f, 0.7f);
		Assert.False (title.activeSelf);

		Assert.True (RunUntil (() => title.activeSelf, 30));
		Assert.Equal (1f, fade.alpha);
		Assert.Null (title.transform.parent);
		Assert.Equal (Vector3.one, title.transform.localScale);
		Assert.True (load.gameObject.activeSelf);
		Assert.True (RunUntil (() => !load.gameObject.activeSelf, 30));
		Assert.Equal (0f, fade.alpha);

		manager.SceneChange (Scene.Game);
		Assert.True (load.gameObject.activeSelf);
		Assert.True (RunUntil (() => game.activeSelf, 30));
		Assert.False (title.activeSelf);
		Assert.Same (manager.transform, title.transform.parent);
		Assert.Equal (0.0001f, title.transform.localScale.x, 6);
		Assert.True (RunUntil (() => !load.gameObject.activeSelf, 30));
		Assert.Equal (Scene.Game, manager.scene);
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>
	/// When developing, the first scene is the develop scene, or Title if that is None; the scene
	/// field is then ignored. Otherwise it is the scene field, or Title for None. For example,
	/// (true, None, Game) starts at Title.
	/// </summary>
	[Theory]
	[InlineData (false, Scene.Ranking, Scene.None, Scene.Title)]
	[InlineData (false, Scene.Ranking, Scene.Game, Scene.Game)]
	[InlineData (true, Scene.Ranking, Scene.Game, Scene.Ranking)]
	[InlineData (true, Scene.None, Scene.Game, Scene.Title)]
	public void TheFirstSceneIsTheDevelopSceneWhenDevelopingElseTheSceneOrTitle (bool isDevelop, Scene developScene, Scene scene, Scene first) {
		GameObject[] objects = Build (isDevelop, developScene, scene);
		EngineLoop.Run (1);
		Assert.True (RunUntil (() => !load.gameObject.activeSelf, 60));
		Assert.Equal (new[] { first.ToString () }, objects.Where (o => o.activeSelf).Select (o => o.name));
		Assert.Equal (first, manager.scene);
	}

	[Fact]
	public void SceneManager2FadesOutLoadsTheLevelAndFadesIn () {
		// The Next level brings its own SceneManager2, which is gone after the load, while
		// instance stays the persistent one.
		EngineLoop.RegisterScene ("Next", () => { new GameObject ("NextScene"); new GameObject ("NextFade").AddComponent<SceneManager2> (); });
		EngineLoop.RegisterScene ("Other", () => new GameObject ("OtherScene"));
		new GameObject ("OldScene");
		GameObject persistent = new GameObject ("Manager");
		SceneManager2 scenes = persistent.AddComponent<SceneManager2> ();
		UISprite fadeSprite = scenes.fadeSprite = new GameObject ("Fade").AddComponent<UISprite> ();
		scenes.fillterSprite = new GameObject ("Fillter").AddComponent<UISprite> ();
		fadeSprite.transform.parent = scenes.fillterSprite.transform.parent = persistent.transform;
		scenes.fadeTime = 0.5f;
		EngineLoop.Run (1);
		// The first frame starts fading in from full alpha.
		Assert.InRange (fadeSprite.alpha, 0.5f, 0.99f);
		Assert.True (RunUntil (() => fadeSprite.alpha <= 0f, 30));

		SceneManager2.instance.Load ("Next");
		// A second Load during a running change is ignored: Next loads, and 30 frames later the
		// level is still Next.
		SceneManager2.instance.Load ("Other");
		EngineLoop.Run (7);
		Assert.InRange (scenes.fillterSprite.alpha, 0.3f, 0.7f);
		// The old level's objects survive until the fade-out ends.
		Assert.NotNull (GameObject.Find ("OldScene"));
		Assert.True (RunUntil (() => Application.loadedLevelName == "Next", 30));
		Assert.Equal (1f, fadeSprite.alpha);
		Assert.Null (GameObject.Find ("OldScene"));
		Assert.NotNull (GameObject.Find ("NextScene"));
		Assert.Same (scenes, SceneManager2.instance);
		Assert.True (RunUntil (() => fadeSprite.alpha <= 0f, 30));
		Assert.Null (GameObject.Find ("NextFade"));
		EngineLoop.Run (30);
		Assert.Equal ("Next", Application.loadedLevelName);

		// Once idle, a new Load works again.
		SceneManager2.instance.Load ("Other");
		Assert.True (RunUntil (() => Application.loadedLevelName == "Other", 30));
		Assert.Empty (EngineLoop.Exceptions);
	}
}

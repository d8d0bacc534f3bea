/*
 * Checks three more-style buttons against the recorded device log that device.ToString() returns.
 * IconManager shows a default icon, then either the icon fetched from the test server or, with no
 * server, the default again; clicking opens the fetched URL or IconManager.Default. MoreButton2
 * needs a fully wired MainManager to load ad flags before a click opens their URL.
 * GameFeatButton's click is checked as one Android Java call on the current Unity activity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cross.Android;
using ObveZa.MonoBehaviour.More;
using UnityEngine;
using Xunit;

public class MoreTests : GameTest {

	[Theory]
	[InlineData (true, IconManager.Mode.Complete, "http://apps.example/jewelpopdeluxe")]
	[InlineData (false, IconManager.Mode.Failure, IconManager.Default)]
	public void IconManagerShowsTheFetchedIconAndOpensItsUrlOrTheDefault (bool server, IconManager.Mode mode, string opened) {
		// With no server the fetch ends in Failure, and the default icon and URL stay in use.
		if (server) StartServer ();
		GameObject more = new GameObject ("More");
		// The object stays inactive until defaultIcon is assigned, so activation already finds it
		// set.
		more.SetActive (false);
		MeshRenderer renderer = more.AddComponent<MeshRenderer> ();
		IconManager icon = more.AddComponent<IconManager> ();
		Texture defaultIcon = icon.defaultIcon = new Texture2D (1, 1);
		more.SetActive (true);
		EngineLoop.Run (1);
		Assert.Same (defaultIcon, renderer.material.mainTexture);
		// The fetch gets up to 1500 frames.
		Assert.True (RunUntil (() => icon.mode == mode, 1500));
		EngineLoop.Run (1);
		Assert.Same (server ? icon.icon : defaultIcon, renderer.material.mainTexture);
		// The served icon is 16 pixels wide, while the default texture is 1×1.
		Assert.Equal (server ? 16 : 1, renderer.material.mainTexture.width);
		// Switching the object off and on keeps the chosen texture without running a frame.
		more.SetActive (false);
		more.SetActive (true);
		Assert.Same (server ? icon.icon : defaultIcon, renderer.material.mainTexture);
		more.SendMessage ("OnClick");
		Assert.Contains ("OpenURL: " + opened + "\n", device.ToString ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void MoreButton2OpensTheMoreUrlOfTheAdFlags () {
		StartServer ();
		GameObject manager = new GameObject ("Manager");
		// The manager object is built inactive and activated only after all components and the
		// fields MainManager uses are in place.
		manager.SetActive (false);
		ORMAccess orm = manager.AddComponent<ORMAccess> ();
		manager.AddComponent<SaveData> ().oRMAccess = orm;
		manager.AddComponent<AudioSource> ();
		manager.AddComponent<AndroidManager> ();
		manager.AddComponent<AndroidBackButton> ();
		MainManager main = manager.AddComponent<MainManager> ();
		main.initTitleCallMethodList = new List<CallMethod> ();
		main.informationDialogPositiveObject = new GameObject ("Positive");
		main.informationDialogNegativeObject = new GameObject ("Negative");
		manager.SetActive (true);
		GameObject button = new GameObject ("MoreButton");
		button.AddComponent<MoreButton2> ();
		// The click must wait until MainManager has loaded the ad flags, because the URL it opens
		// comes from them.
		Assert.True (RunUntil (() => main.loadAdvertisementSuccessFlag));
		button.SendMessage ("OnClick");
		Assert.Contains ("OpenURL: http://more.example/bubblebunny\n", device.ToString ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void GameFeatButtonShowsTheGameFeatWallOnTheActivity () {
		GameObject button = new GameObject ("GameFeat");
		button.AddComponent<GameFeatButton> ();
		EngineLoop.Run (1);
		button.SendMessage ("OnClick");
		Assert.Contains ("AndroidJava: jp.basicinc.gamefeat.android.sdk.controller.GameFeatAppController.show(com.unity3d.player.UnityPlayer.currentActivity)", device.ToString ());
		Assert.Empty (EngineLoop.Exceptions);
	}
}

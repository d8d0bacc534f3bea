/*
 * Drives the game's ad code through AdManager and AdController placements, then checks the order
 * of results its callbacks report and what it asks of the device, counted in the device log. Each
 * test either builds a manager object with a hand-made ad table and network ids plus one or more
 * placements, or loads a real scene. It then advances frames with EngineLoop.Run and reads the
 * log. Host commands such as back and dialog positive go through Program.Command or Program.Run,
 * as the device's keys and dialog buttons would. Every test ends by checking that no frame threw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cross.Android.Ad;
using UnityEngine;
using Xunit;

public class AdTests : GameTest {

	GameObject target, camera;
	/// <summary>
	/// Each stage of a Play call appends its name and result here, so the tests can check order as
	/// well as outcome.
	/// </summary>
	List<string> events = new List<string> ();

	public AdTests () {
		camera = new GameObject ("Camera");
		Camera ui = camera.AddComponent<Camera> ();
		ui.orthographic = true;
		// With orthographicSize half the screen height (480 of 960), one world unit is one pixel,
		// so a 450 by 90 target at the camera's position spans x 320 ± 225 and y 480 ± 45 on the
		// 640 by 960 screen: the 95, 435, 545, 525 the banner test expects.
		ui.orthographicSize = Screen.height / 2;
		target = new GameObject ("AdTarget");
		target.transform.localScale = new Vector3 (450, 90, 1);
	}

	static AdTable.Ad Ad (AdSetting adSetting, int company, int percentage) {
		return new AdTable.Ad { adSetting = adSetting, company = company, percentage = percentage };
	}

	// The persistent manager object's AdManager with the ad table and network ids the scene sets.
	static void Manager (params AdTable.Ad[] ads) {
		GameObject manager = new GameObject ("Manager");
		// Built inactive because Unity defers Awake on an inactive object, so whatever AdManager
		// does when it starts sees the table and ids set below.
		manager.SetActive (false);
		AdManager adManager = manager.AddComponent<AdManager> ();
		adManager.adTable.adList = ads;
		// Only the Exit setting has a status row; its string02 and string03 turn up as the neutral
		// and positive labels in the exit dialog test.
		adManager.adTable.statusList = new[] { new AdTable.Status { adSetting = AdSetting.Exit, string02 = "More", string03 = "Quit" } };
		adManager.adInfomationData = new AdManager.InfomationData {
			mediation = new AdManager.InfomationData.Mediation { banner = new AdManager.InfomationData.Unit { adUnitId = "banner-unit" } },
			adMob = new AdManager.InfomationData.AdMob {
				interstitial = new AdManager.InfomationData.Unit { adUnitId = "admob-unit" },
				dialog = new AdManager.InfomationData.Unit { adUnitId = "dialog-unit", size = 1 } },
			nend = new AdManager.InfomationData.Nend {
				interstitial = new AdManager.InfomationData.Spot { spotID = "1", apiKey = "key" },
				icon = new AdManager.InfomationData.Spot { spotID = "2", apiKey = "key" } },
			appliPromotion = new AdManager.InfomationData.AppliPromotion { interstitial = new AdManager.InfomationData.AppliPromotionInterstitial { androidAppKey = "ap-key" } },
		};
		manager.SetActive (true);
	}

	/// <summary>
	/// Built the same way, inactive until its fields are set; with onEnable true it shows as soon
	/// as it is enabled, as the last test's counts show without any Play.
	/// </summary>
	AdController Placement (string name, AdController.AdType adType, AdSetting adSetting, bool onEnable) {
		GameObject placement = new GameObject (name);
		placement.SetActive (false);
		AdController ad = placement.AddComponent<AdController> ();
		ad.adType = adType;
		ad.adSetting = adSetting;
		ad.onEnable = onEnable;
		ad.target = target;
		ad.camera = camera.GetComponent<Camera> ();
		placement.SetActive (true);
		return ad;
	}

	void Play (AdController ad) {
		ad.Play (true, true, r => events.Add ("judge " + r), r => events.Add ("load " + r), r => events.Add ("show " + r), r => events.Add ("close " + r), r => events.Add ("finally " + r));
	}

	int Count (string text) {
		// Occurrences of text in the device log: n non-overlapping matches split it into n + 1
		// pieces.
		return device.ToString ().Split (text).Length - 1;
	}

	[Fact]
	public void BannerLoadsAtItsTargetShowsAndClosesThroughAdManager () {
		Manager (Ad (AdSetting.Banner, 1, 100));
		AdController banner = Placement ("Banner", AdController.AdType.Banner, AdSetting.Banner, false);
		EngineLoop.Run (1);
		Play (banner);
		EngineLoop.Run (3);
		// Close comes only from CloseAd, so it is logged after finally, as the expected order
		// shows.
		AdController.CloseAd (AdSetting.Banner);
		EngineLoop.Run (2);
		Assert.Equal (new[] { "judge True", "load True", "show True", "finally True", "close True" }, events);
		Assert.Equal (AdController.Company.Mediation, banner.SelectedCompany);
		// The load call carries the placement's Id and the target's screen rectangle worked out
		// from the constructor's camera.
		Assert.Equal (1, Count ("com.obveza.ad.MediationBunnerManager.load(Manager, " + banner.Id + ", 95, 435, 545, 525, banner-unit)"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (100, 3, 0, AdController.Company.AdMob, "com.obveza.ad.AdMobInterstitial.load(Manager, ", "judge True, load True, show True, finally True, close True")]
	[InlineData (0, 3, 100, AdController.Company.Nend, "com.obveza.ad.NendInterstitial.load(Manager, ", "judge True, load True, show True, finally True, close True")]
	[InlineData (0, 5, 100, AdController.Company.AppliPromotion, "APUnityPlugin: ShowAppliPromotionWall isClose=True, AndroidAppKey=ap-key", "judge True, load True, show True, finally True, close True")]
	[InlineData (0, 3, 0, AdController.Company.None, "Interstitial : OnLoadFailure", "judge False, finally False, load False")]
	public void InterstitialIsServedByTheNetworkItsSettingPicks (int adMob, int company, int percentage, AdController.Company served, string call, string results) {
		// Company 1 at the adMob percentage competes with the row's own company; the expected
		// values show company 3 served through Nend, 5 through AppliPromotion, no network when
		// both are 0, and company 1 as AdMob here though it is Mediation for the banner.
		Manager (Ad (AdSetting.Banner, 1, 100), Ad (AdSetting.Interstitial, 1, adMob), Ad (AdSetting.Interstitial, company, percentage));
		AdController interstitial = Placement ("Interstitial", AdController.AdType.Interstitial, AdSetting.Interstitial, false);
		EngineLoop.Run (1);
		Play (interstitial);
		EngineLoop.Run (3);
		Assert.Equal (served, interstitial.SelectedCompany);
		Assert.Equal (1, Count (call));
		// Distinct folds repeated events, so the next line separately pins load to exactly one; in
		// the no-network row load False comes last, after finally.
		Assert.Equal (results, string.Join (", ", events.Distinct ()));
		Assert.Equal (1, events.Count (e => e.StartsWith ("load ")));
		Assert.Empty (EngineLoop.Exceptions);
	}

	// The exit dialog placement, loaded through the AdMob dialog the table picks.
	AdController ExitDialog (bool applicationQuit) {
		Manager (Ad (AdSetting.Exit, 1, 100));
		GameObject exit = new GameObject ("Exit");
		exit.SetActive (false);
		AdController dialog = exit.AddComponent<AdController> ();
		dialog.adType = AdController.AdType.Dialog;
		dialog.adSetting = AdSetting.Exit;
		// With show false the dialog only loads, and the back key shows it later.
		dialog.show = false;
		dialog.applicationQuit = applicationQuit;
		dialog.alertDialogEnglish = dialog.alertDialogJapanese = new AdController.AlertDialog (Cross.Android.R.drawable.ic_dialog_alert, "Bubble Bunny", "Quit?",
			new AdController.AlertDialog.Button ("Yes", exit, "Positive", "yes"), new AdController.AlertDialog.Button ("", exit, "Neutral", ""), new AdController.AlertDialog.Button ("No", null, "", ""));
		exit.SetActive (true);
		// Three frames let the load finish before IsLoaded is checked.
		EngineLoop.Run (3);
		Assert.True (dialog.IsLoaded);
		return dialog;
	}

	[Theory]
	[InlineData (true, 1)]
	[InlineData (false, 0)]
	public void BackKeyShowsTheExitDialogWhosePositiveButtonQuitsWhenSet (bool applicationQuit, int quits) {
		AdController dialog = ExitDialog (applicationQuit);
		// The unit id gets _1 from the dialog unit's size of 1.
		Assert.Equal (1, Count ("com.obveza.ad.AdMobDialog.load(Manager, " + dialog.Id + ", dialog-unit_1)"));
		Assert.Equal (0, Count ("AdMobDialog.show("));

		string[] args = BackKeyThenTapPositive ("com.obveza.ad.AdMobDialog.show(");
		// Quit and More from the Exit status row replace the Yes and empty labels the placement
		// gave; each button then lists its object, method and argument, and the negative button,
		// with no target object, gives three empty strings after its label.
		Assert.Equal (new[] { "17301543", "Bubble Bunny", "Quit?", "Quit", "Exit", "Positive", "yes", "More", "Exit", "Neutral", "", "No", "", "", "" }, args);
		// applicationQuit decides whether the positive button also quits.
		Assert.Equal (quits, Application.quitCount);
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Loaded online, the exit dialog stays the loaded one offline: the logs of its show answers do not replace it.
	[Fact]
	public void OfflineTheBackKeyShowsTheLoadedExitDialogEachTime () {
		ExitDialog (false);
		Application.internetReachability = NetworkReachability.NotReachable;
		try {
			Program.Command (new[] { "back" });
			Program.Command (new[] { "back" });
		} finally {
			// Reachability is static engine state, so the finally restores it for the tests that
			// follow.
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
		// Both back presses show the dialog loaded online; the AdDialogNormal fallback never
		// appears.
		Assert.Equal (2, Count ("Dialog : ObveZa : OnShowSuccess"));
		Assert.Equal (2, Count ("com.obveza.ad.AdMobDialog.show("));
		Assert.Equal (0, Count ("AdDialogNormal"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	// The host's `back` and `dialog positive`: the dialog the device was asked to show, and its positive button pressed.
	string[] BackKeyThenTapPositive (string dialog) {
		Program.Command (new[] { "back" });
		// Single throws unless exactly one log line holds the call, so the dialog must have been
		// shown once; the line is read before the positive tap adds more.
		string shown = device.ToString ().Split ('\n').Single (l => l.Contains (dialog));
		Program.Command (new[] { "dialog", "positive" });
		// Arguments lie between the first ( and the closing ), with a \r trimmed for CRLF logs,
		// split on ", ", so a label holding a comma and space would split in two.
		return shown.Substring (shown.IndexOf ('(') + 1).TrimEnd ('\r', ')').Split (", ");
	}

	[Fact]
	public void BackThenTheQuitDialogsPositiveButtonSavesAndEndsTheRun () {
		Load ("ModeSelect");
		SaveData.instance.data.diamondPoint = 7;
		// Back opens the quit dialog, dialog positive accepts it, wait 600 lets the quit finish,
		// and screen dumps the screen, which must then lack the StageButton.
		Program.Run (new StringReader ("back\ndialog positive\nwait 600\nscreen\n"));
		Assert.Contains ("AlertDialog.show(17301543, BubbleBunny, Quit the game?, Yes, Manager, Positive, ", device.ToString ());
		Assert.Equal (1, Application.quitCount);
		Assert.DoesNotContain ("UI Root/StageButton", device.ToString ());
		Assert.Empty (EngineLoop.Exceptions);
		// Reading 7 back after Fresh(dataPath) shows the quit path saved the value set in memory.
		Fresh (dataPath);
		Assert.Equal (7, Persistent ().data.diamondPoint);
	}

	[Fact]
	public void ModeSelectShowsItsBannerAndLeavingTheSceneClosesIt () {
		Load ("ModeSelect");
		Assert.Equal (1, Count ("com.obveza.ad.MediationBunnerManager.load(Manager, "));
		// In the scene the banner sits at the top: y 880 to 960 on the 960-pixel-high screen.
		Assert.Contains (", 95, 880, 545, 960, ca-app-pub-0000000000000000/0000000000)", device.ToString ());
		Assert.Equal (1, Count ("Banner : Mediation : OnShowSuccess"));
		Assert.Equal (0, Count ("MediationBunnerManager.close()"));
		Click ("StageButton");
		// Leaving ModeSelect for StageSelect000 must close the banner exactly once.
		Assert.True (RunUntil (() => Application.loadedLevelName == "StageSelect000"));
		Assert.Equal (1, Count ("MediationBunnerManager.close()"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void CloseAdAndRemoveAdReachEveryControllerOfTheirSettingOnly () {
		Manager (Ad (AdSetting.Banner, 1, 100), Ad (AdSetting.Icon, 1, 100));
		AdController banner1 = Placement ("Banner1", AdController.AdType.Banner, AdSetting.Banner, true);
		AdController banner2 = Placement ("Banner2", AdController.AdType.Banner, AdSetting.Banner, true);
		AdController icon = Placement ("Icon", AdController.AdType.Icon, AdSetting.Icon, true);
		// The onEnable placements show without Play: two banner shows and one icon show after
		// three frames.
		EngineLoop.Run (3);
		Assert.Equal (2, Count ("MediationBunnerManager.show()"));
		Assert.Equal (1, Count ("NendIcon.show()"));

		// CloseAd acts at once, with no frame run, and touches only the Icon setting.
		AdController.CloseAd (AdSetting.Icon);
		Assert.Equal (1, Count ("NendIcon.close()"));
		Assert.Equal (0, Count ("MediationBunnerManager.close()"));
		// RemoveAd closes both Banner controllers now and destroys them by the next frame, after
		// which Unity's == null holds for them and the static list keeps only the icon.
		AdController.RemoveAd (AdSetting.Banner);
		Assert.Equal (2, Count ("MediationBunnerManager.close()"));
		EngineLoop.Run (1);
		Assert.True (banner1 == null && banner2 == null);
		Assert.False (icon == null);
		Assert.Equal (new[] { icon }, AdController.AdControllerList);
		Assert.Empty (EngineLoop.Exceptions);
	}
}

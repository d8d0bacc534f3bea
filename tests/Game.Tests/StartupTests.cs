/*
 * Checks behaviour from start-up to quit: the device id and save file on the first run, saved
 * values on a later run, lives returning over time, the play lock, pause notifications and the
 * language chosen from the locale. The constructor fixes LC_ALL to en_US. Dispose puts the earlier
 * value back before running the base class's Dispose, so a test that changes the locale does not
 * pass it on. Device counts lines of the device log that hold a text, and Until runs frames
 * without any wait for server replies. Tests that call Fresh on the data path and load again check
 * values across that reload.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start-up and save, lives and play lock, notifications, language.
public class StartupTests : GameTest, IDisposable {

	/// <summary>
	/// Read when the instance is created, before the constructor overwrites LC_ALL.
	/// </summary>
	string savedLocale = Environment.GetEnvironmentVariable ("LC_ALL");

	public StartupTests () {
		Environment.SetEnvironmentVariable ("LC_ALL", "en_US.UTF-8");
	}

	void IDisposable.Dispose () {
		Environment.SetEnvironmentVariable ("LC_ALL", savedLocale);
		// Dispose() here is the base class member; this explicit interface method is the one an
		// IDisposable call reaches.
		Dispose ();
	}

	int Device (string text) {
		// Counts lines, not occurrences, so two matches on one line count once.
		return device.ToString ().Split ('\n').Count (l => l.Contains (text));
	}

	static GameObject Find (string name) {
		return EngineLoop.Objects.First (o => o.activeInHierarchy && o.name == name);
	}

	// frames without the wait for replies: no server in these
	static bool Until (Func<bool> condition, int frames) {
		// At most frames frames run, fewer if the condition turns true early, and a final check
		// gives the result.
		for (int i = 0; i < frames && !condition (); i++) {
			EngineLoop.Frame ();
		}
		return condition ();
	}

	static int HeartsShown () {
		// heart_frame objects share the heart_ prefix and are excluded.
		return EngineLoop.Objects.Count (o => o.activeInHierarchy && o.name.StartsWith ("heart_") && !o.name.StartsWith ("heart_frame"));
	}

	[Fact]
	public void FirstStartTakesTheIssuedIdAndALaterStartLoadsEverySavedValueBack () {
		StartServer ();
		Load ("ModeSelect");
		SaveData save = SaveData.instance;
		// Waits for the issued id and the ad flags before reading anything else.
		Assert.True (RunUntil (() => !string.IsNullOrEmpty (save.data.deviceId) && MainManager.instance.loadAdvertisementSuccessFlag));
		string id = save.data.deviceId;
		Assert.Equal (id, Global.deviceId);
		Assert.Equal (1001, save.data.user_id);
		Assert.Equal ("http://more.example/bubblebunny", MainManager.instance.moreUrl);
		Assert.Equal (1, save.data.loginTotal);
		Assert.True (File.Exists (Path.Combine (dataPath, "BubbleBunny.db")));
		// The first status and ad calls go out with device_id still empty.
		Assert.Equal (1, ServerLines ("updateUserStatus [device_id=&country_code=US&user_name=Player&user_state01=0"));
		Assert.Equal (1, ServerLines ("loadAdStatus [device_id=&country_code=US]"));

		save.data.diamondPoint = 7;
		save.data.notificationFlag = true;
		save.data.playLockStage = 100;
		save.data.playLockTimer = 5000f;
		for (int mode = 0; mode < 4; mode++) {
			// StageSave(mode, 1, mode) stores the value mode for each of the four modes. They read
			// back below as 0, 1, 2 and 3 in stageStars, difficult, wednesday and eventStage1.
			save.StageSave (mode, 1, mode);
		}
		EngineLoop.Run (90);
		// Whole seconds since start minus MainManager.startTime; 90 frames must give at least 3.
		int session = (int)Time.realtimeSinceStartup - MainManager.instance.startTime;
		Assert.True (session >= 3);
		// Pausing is expected to report a login with exactly that play time and to store the same
		// value in playTime.
		EngineLoop.Pause (true);
		Assert.True (RunUntil (() => ServerLines ("insertUserLogin [device_id=" + id + "&total_playtime=" + session + "]") == 1 && ServerLines ("updateUserStatus [device_id=" + id) == 1));
		double playTime = save.data.playTime;
		Assert.Equal (session, playTime);
		EngineLoop.Pause (false);
		// Quitting must send a second login and status report and quit exactly once.
		MainManager.instance.ApplicationQuit ();
		float playLock = save.data.playLockTimer;
		Assert.True (RunUntil (() => ServerLines ("insertUserLogin [device_id=" + id) == 2 && ServerLines ("updateUserStatus [device_id=" + id) == 2 && Application.quitCount == 1));

		Fresh (dataPath);
		Load ("ModeSelect");
		save = SaveData.instance;
		Assert.Equal (id, Global.deviceId);
		Assert.Equal (1001, save.data.user_id);
		// loginTotal goes from 1 to 2 on the second start.
		Assert.Equal (2, save.data.loginTotal);
		Assert.Equal (7, save.data.diamondPoint);
		Assert.True (save.data.notificationFlag);
		Assert.Equal (100, save.data.playLockStage);
		// The lock timer may have counted down by up to 5 s between the quit and the reload.
		Assert.InRange (save.data.playLockTimer, playLock - 5f, playLock);
		Assert.Equal (playTime, save.data.playTime);
		Assert.Equal (new[] { 0 }, save.data.stageStars);
		Assert.Equal (new[] { 1 }, save.stageStarsData.difficult);
		Assert.Equal (new[] { 2 }, save.stageStarsData.wednesday);
		Assert.Equal (new[] { 3 }, save.stageStarsData.eventStage1);
		// A third status update and an action with category 0 follow, and the server issued the id
		// only once.
		Assert.True (RunUntil (() => ServerLines ("insertUserAction [device_id=" + id + "&action_category=0]") == 1 && ServerLines ("updateUserStatus [device_id=" + id) == 3));
		Assert.Equal (1, ServerLines ("(issued)"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void AStartWithoutTheServerKeepsNoIdNoAdFlagsAndTheDefaultMoreUrl () {
		Load ("ModeSelect");
		Assert.True (RunUntil (() => Device ("LoadAdvertisementFlagFailure") == 1 && Device ("LoadIncentiveFlagFailure") == 1));
		// Global.deviceId is the empty string while the saved id stays null.
		Assert.Equal ("", Global.deviceId);
		Assert.Null (SaveData.instance.data.deviceId);
		Assert.Null (MainManager.instance.GetAdFlag (21));
		Assert.False (MainManager.instance.loadAdvertisementSuccessFlag);
		Assert.Equal ("http://more.example/", MainManager.instance.moreUrl);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (1, 1800f, 3700, 3, 1700f)]
	[InlineData (1, 1800f, 100000, 5, 1800f)]
	[InlineData (4, 600f, 300, 4, 300f)]
	[InlineData (5, 1800f, 3700, 5, 1800f)]
	public void TimeAwayGivesBackOneLifePerAddChanceTimeUpToChanceMax (int chancePoint, float timer, int secondsAway, int expectedPoint, float expectedTimer) {
		Load ("ModeSelect");
		SaveData.Data data = SaveData.instance.data;
		data.chancePoint = chancePoint;
		data.addChanceTimer = timer;
		// DateTime ticks are 100 ns, so seconds times 10,000,000 moves the logout that far back.
		data.logoutTime = DateTime.Now.Ticks - secondsAway * 10000000L;
		// Resuming applies the time away at 1800 s per life. From 1 life, 3700 s gives 2 lives for
		// 3600 s and takes 100 s off the next (1800 to 1700). 100000 s stops at 5 lives with the
		// timer reset to 1800, 300 s takes 600 down to 300, and at 5 lives nothing changes.
		EngineLoop.Pause (false);
		Assert.Equal (expectedPoint, data.chancePoint);
		// The timer may be up to 1 s below the exact value, since time passes during the test.
		Assert.InRange (data.addChanceTimer, expectedTimer - 1f, expectedTimer);
	}

	[Fact]
	public void ALifeReturnsEveryAddChanceTimeWhilePlayingAndTheHeartsShowIt () {
		Load ("ModeSelect");
		SaveData.Data data = SaveData.instance.data;
		Assert.Equal (5, HeartsShown ());
		data.chancePoint = 3;
		data.addChanceTimer = 1f;
		// The hearts follow chancePoint on the next frame.
		EngineLoop.Run (1);
		Assert.Equal (3, HeartsShown ());
		// With the timer at 1 s, 31 frames bring a life back and restart the timer just under
		// 1800.
		EngineLoop.Run (31);
		Assert.Equal (4, data.chancePoint);
		Assert.InRange (data.addChanceTimer, 1799f, 1800f);
		Assert.Equal (4, HeartsShown ());
		// At the maximum of 5 the timer is set back to SaveData.addChanceTime and no sixth heart
		// appears.
		data.chancePoint = 5;
		data.addChanceTimer = 1f;
		EngineLoop.Run (60);
		Assert.Equal (5, data.chancePoint);
		Assert.Equal (5, HeartsShown ());
		Assert.Equal (SaveData.instance.addChanceTime, data.addChanceTimer);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (2, 2)]
	[InlineData (7, 5)]
	public void PlayingDropsTheLastHeartThenCallsTheStageSelectBack (int chancePoint, int dropped) {
		Load ("StageSelect000");
		SaveData.instance.data.chancePoint = chancePoint;
		// FindObjectOfType takes the scene's Heart, whose fallTarget is read before play.
		Heart heart = (Heart)UnityEngine.Object.FindObjectOfType (typeof (Heart));
		GameObject target = heart.fallTarget;
		Find ("1").SendMessage ("OnClick");
		Find ("PlayButton").SendMessage ("OnClick");
		Assert.True (heart.heartLoopParticle.isPlaying);
		GameObject drop = heart.heartLoopParticle.transform.parent.gameObject;
		// The dropping heart is the parent of the loop particle: heart_2 for 2 lives, and heart_5
		// for 7 lives, since the hearts stop at 5.
		Assert.Equal ("heart_" + dropped, drop.name);
		Assert.True (Until (() => heart.heartParticle.isPlaying, 60));
		Assert.True (Vector3.Distance (target.transform.position, drop.transform.position) < 0.01f);
		// The life is not spent while the heart falls; it drops by one only once the Stage scene
		// has loaded.
		Assert.Equal (chancePoint, SaveData.instance.data.chancePoint);
		Assert.True (Until (() => Application.loadedLevelName == "Stage", 120));
		Assert.Equal (chancePoint - 1, SaveData.instance.data.chancePoint);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void PlayLockTimerCountsDownThenRaisesPlayLockStageAndTellsTheServer () {
		StartServer ();
		Load ("ModeSelect");
		SaveData.Data data = SaveData.instance.data;
		data.playLockTimer = 1f;
		EngineLoop.Run (20);
		// Twenty frames run the 1 s timer out, but playLockStage stays at 50 until the server
		// report is seen.
		Assert.Equal (50, data.playLockStage);
		Assert.True (RunUntil (() => ServerLines ("insertUserAction [device_id=") == 1));
		Assert.Equal (100, data.playLockStage);
		Assert.Equal (-1f, data.playLockTimer);
		// The report carries state 0 and category 6.
		Assert.Equal (1, ServerLines ("&action_state01=0&action_category=6&app_ver=2]"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (49, -1f)]
	[InlineData (50, 172800f)]
	[InlineData (51, -1f)]
	public void ReachingThePlayLockStageStartsTheTwoDayLock (int stars, float timer) {
		Load ("ModeSelect");
		// stageStars holds one entry per cleared stage, so the cases have 49, 50 and 51 entries of
		// 3 stars. Only exactly 50 starts the 172800 s (48-hour) timer, and the lock stage stays
		// at 50.
		SaveData.instance.data.stageStars = Enumerable.Repeat (3, stars).ToList ();
		EngineLoop.Run (1);
		Assert.Equal (timer, SaveData.instance.data.playLockTimer);
		Assert.Equal (50, SaveData.instance.data.playLockStage);
	}

	[Theory]
	[InlineData ("en_US.UTF-8", false, 3, "(0, Life was all recovered., BubbleBunny, Life was all recovered., 3600000, 0)")]
	[InlineData ("ja_JP.UTF-8", false, 4, "(0, 体力が全回復しました。, バブルバニー, 体力が全回復しました。, 1800000, 0)")]
	[InlineData ("en_US.UTF-8", true, 3, null)]
	[InlineData ("en_US.UTF-8", false, 5, null)]
	public void PauseSchedulesTheLifeRecoveryNotificationAndResumeCancelsAll (string locale, bool notificationOff, int chancePoint, string scheduled) {
		Environment.SetEnvironmentVariable ("LC_ALL", locale);
		Load ("ModeSelect");
		// With notificationFlag true, no schedule is expected.
		SaveData.instance.data.notificationFlag = notificationOff;
		SaveData.instance.data.chancePoint = chancePoint;
		SaveData.instance.data.addChanceTimer = 1800f;
		EngineLoop.Pause (true);
		// The delay in ms is the time until all 5 lives are back. With 3 lives and 1800 s left it
		// is 1800 + 1800 s = 3600000; with 4 lives it is 1800000; with 5 lives nothing is
		// scheduled.
		Assert.Equal (scheduled == null ? 0 : 1, Device ("Notification.setNotificationSchedule"));
		Assert.Equal (scheduled == null ? 0 : 1, Device ("Notification.setNotificationSchedule" + scheduled));
		Assert.Equal (0, Device ("Notification.cancel"));
		EngineLoop.Pause (false);
		// Resume cancels all notifications once; pause cancels none.
		Assert.Equal (1, Device ("Notification.cancelNotificationAll()"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData ("ja_JP.UTF-8", 0, "プレゼント", "りれき")]
	[InlineData ("en_US.UTF-8", 1, "GIFT", "RECORD")]
	public void LanguageFollowsTheCountryOnFirstRunAndTextsFollowIt (string locale, int language, string giftTab, string recordTab) {
		Environment.SetEnvironmentVariable ("LC_ALL", locale);
		Load ("ModeSelect");
		// The first run stores the text language taken from the locale, while the button language
		// is stored as English.
		Assert.Equal (language, PlayerPrefs.GetInt (MainManager.settingLanguageKey));
		Assert.Equal (MainManager.languageEnglish, PlayerPrefs.GetInt (MainManager.settingButtonLanguageKey));
		Assert.Equal (language == MainManager.languageJapanese, MainManager.instance.GetLanguageIsJapanese ());
		Assert.False (MainManager.instance.GetLanguageIsJapanese (true));
		GiftWinodw gift = (GiftWinodw)UnityEngine.Object.FindObjectOfType (typeof (GiftWinodw));
		Assert.Equal (giftTab, gift.giftTabLabel.text);
		Assert.Equal (recordTab, gift.recordTabLabel.text);
		Assert.Equal ("setting", Find ("GearButton").GetComponent<UISprite> ().spriteName);

		// The locale flips before the second start, yet the stored language is kept.
		Environment.SetEnvironmentVariable ("LC_ALL", language == 0 ? "en_US.UTF-8" : "ja_JP.UTF-8");
		Fresh (dataPath);
		Load ("ModeSelect");
		Assert.Equal (language, PlayerPrefs.GetInt (MainManager.settingLanguageKey));
	}

	[Fact]
	public void SpritesSwitchBetweenTheEnglishAndJapaneseNames () {
		// The Japanese button setting is written before the scene loads.
		PlayerPrefs.SetInt (MainManager.settingButtonLanguageKey, MainManager.languageJapanese);
		Load ("StageSelect000");
		Assert.True (MainManager.instance.GetLanguageIsJapanese (true));
		Assert.Equal ("back_jp", Find ("BackButton").GetComponent<UISprite> ().spriteName);
		Assert.Equal ("frame_6_1", Find ("1").GetComponent<UISprite> ().spriteName);
		PlayerPrefs.SetInt (MainManager.settingButtonLanguageKey, MainManager.languageEnglish);
		// The English call switches sprites to their English names. The Japanese call then leaves
		// them unchanged, because the stored setting is English.
		MainManager.instance.AllSpriteTranslationEnglish ();
		Assert.Equal ("back", Find ("BackButton").GetComponent<UISprite> ().spriteName);
		MainManager.instance.AllSpriteTranslationJapanese ();
		Assert.Equal ("back", Find ("BackButton").GetComponent<UISprite> ().spriteName);
	}
}

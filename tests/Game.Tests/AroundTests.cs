/*
 * Drives the ModeSelect scene against a separately started server process, whose clock the tests
 * set over HTTP, and checks what the game shows and saves around play: the daily login bonus, the
 * gift list and its history, the event and Wednesday buttons, the information dialog and the gear
 * menu. Start sets the clock, resets the engine on the same data folder, loads the scene and waits
 * for the first answers. Leave makes the game save, so the next Start reads what the previous one
 * left. Find, Click, Rows and Frames work on the engine's live objects and run extra frames so
 * responses and coroutines can land. Tests that use Start call StartServer first; the rest keep
 * the server address GameTest sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Around the game on ModeSelect, as the host builds it: login bonus, gifts, events, the information dialog, settings.
public class AroundTests : GameTest {

	// The server stand-in's clock (its checkUtil days and loadDateTime).
	static void SetClock (string now) {
		using HttpClient client = new HttpClient ();
		// EnsureSuccessStatusCode throws on a non-success answer, so a test stops here rather than
		// later on wrong dates; Result blocks until the server has taken the new time.
		client.PostAsync (Environment.GetEnvironmentVariable ("GAME_SERVER") + "/server/clock", new FormUrlEncodedContent (new Dictionary<string, string> { ["now"] = now })).Result.EnsureSuccessStatusCode ();
	}

	// A start of the game on the saved data, with the server's clock at that time, until its first requests are answered.
	void Start (string clock = null) {
		// A null clock leaves whatever time the server already has, as the gift and dialog tests
		// rely on.
		if (clock != null) SetClock (clock);
		// Fresh resets the engine and static state but reuses dataPath, so the save written by an
		// earlier Leave is loaded again.
		Fresh (dataPath);
		Load ("ModeSelect");
		// A non-empty event title shows that the event request was answered; if it never is,
		// RunUntil gives up after its 600 frames and this assert fails.
		Assert.True (RunUntil (() => MainManager.instance.loadAdvertisementSuccessFlag && Find<EventWindow> ().event1Button.transform.FindChild ("Title").GetComponent<UILabel> ().text != ""));
	}

	// The user leaves the game: it saves.
	static void Leave () {
		EngineLoop.Pause (true);
		EngineLoop.Frame ();
	}

	static T Find<T> () where T : Component {
		// First throws if no live object has a T, and with several it returns whichever comes
		// first in EngineLoop.Objects.
		return EngineLoop.Objects.Select (o => o.GetComponent<T> ()).First (c => c != null);
	}

	static void Click (GameObject button) {
		// SendMessage calls OnClick directly, without any collider or input check; the two frames
		// after it let the UI react.
		button.SendMessage ("OnClick");
		EngineLoop.Run (2);
	}

	static GiftIndex[] Rows () {
		// Only active objects with a GiftIndex whose id is above 0 count, sorted by id, so rows
		// with ids 3, 1, 2 come back as 1, 2, 3.
		return EngineLoop.Objects.Where (o => o.activeSelf).Select (o => o.GetComponent<GiftIndex> ()).Where (g => g != null && g.id > 0).OrderBy (g => g.id).ToArray ();
	}

	static void Frames (int count) {
		// A condition that never holds makes RunUntil run exactly count frames; its false result
		// is ignored.
		RunUntil (() => false, count);
	}

	[Fact]
	public void LoginBonusShowsOnceADayAndCountsConsecutiveDays () {
		StartServer ();
		// Same day twice, the next day, then one day skipped: starts 1, 3 and 4 show a bonus,
		// start 2 shows none, and the skip resets the consecutive count to 1 while the total
		// reaches 3.
		string[] starts = { "2026-12-14 10:00:00", "2026-12-14 18:00:00", "2026-12-15 09:00:00", "2026-12-17 09:00:00" };
		string[] totals = { "Day 1 total login.", null, "Day 2 total login.", "Day 3 total login." };
		string[] continues = { "Day 1 consecutive login.", null, "Day 2 consecutive login.", "Day 1 consecutive login." };
		int[] chancePoints = { 6, 6, 6, 7 }, continuePoints = { 0, 0, 1, 1 };
		for (int i = 0; i < starts.Length; i++) {
			Start (starts[i]);
			LoginBonus bonus = Find<LoginBonus> ();
			// Server lines pile up across the loop, so after start i there are i + 1 checkUtil
			// lines.
			Assert.True (RunUntil (() => ServerLines ("checkUtil") == i + 1));
			if (totals[i] == null) {
				// An absence can't be waited for, so a fixed 15 frames run before checking the
				// bonus stayed hidden.
				Frames (15);
				Assert.False (bonus.gameObject.activeSelf);
				Assert.False (bonus.Filter.activeSelf);
			} else {
				Assert.True (RunUntil (() => bonus.window.gameObject.activeSelf));
				Assert.Equal (totals[i], bonus.totalLabel.text);
				Assert.Equal (continues[i], bonus.continueLabel.text);
				Click (bonus.window.transform.FindChild ("CloseButton").gameObject);
				Assert.False (bonus.gameObject.activeSelf);
			}
			Assert.Equal (chancePoints[i], SaveData.instance.data.chancePoint);
			Assert.Equal (continuePoints[i], SaveData.instance.data.continuePoint);
			// Saving here is what lets the next start count the days.
			Leave ();
		}
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void WithoutTheServerNoBonusNoEventButtonsNoGiftsAndNoDialogShow () {
		// No StartServer and no Start here: Start's wait for an event title is never met without
		// the server.
		Load ("ModeSelect");
		EventWindow ev = Find<EventWindow> ();
		// The event button hiding is the sign the failed request has been handled.
		Assert.True (RunUntil (() => !ev.event1Button.activeSelf));
		Frames (15);
		Assert.False (Find<LoginBonus> ().gameObject.activeSelf);
		Assert.False (ev.wednesdayButton.activeSelf);
		Assert.False (ev.eventWorldButton.activeSelf);
		Assert.Empty (Rows ());
		Assert.False (MainManager.instance.informationDialog.gameObject.activeSelf);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void GiftListShowsEachPresentGetGrantsItAndTheHistoryShowsIt () {
		StartServer ();
		Start ();
		// two stages of each stage mode already played
		SaveData save = SaveData.instance;
		save.data.stageStars.AddRange (new[] { 3, 3 });
		save.stageStarsData.difficult.AddRange (new[] { 3, 3 });
		save.stageStarsData.wednesday.AddRange (new[] { 1, 1 });
		GiftWinodw gift = Find<GiftWinodw> ();
		Click (gift.openButton);
		Assert.True (gift.transform.FindChild ("GiftWindow").gameObject.activeSelf);
		// Seven presents: six with a Get button and the last one unsupported.
		Assert.True (RunUntil (() => Rows ().Length == 7));
		GiftIndex[] rows = Rows ();
		Assert.Equal (new[] { "diamond", "ball", "add_life", "frame_6_1", "frame_6_6", "frame_6_7", "life" }, rows.Select (r => r.icon.spriteName));
		Assert.Equal (new[] { "3", "2", "1", "2", "1", "1", "1" }, rows.Select (r => r.getCountLabel.text));
		Assert.Equal ("Welcome gift: 3 diamonds", rows[0].textLabel.text);
		Assert.Equal ("2026/12/01 10:00", rows[0].insertTimeLabel.text);
		Assert.Equal ("Version not supported", rows[6].textLabel.text);
		Assert.True (rows.Take (6).All (r => r.getButton != null) && rows[6].getButton == null);
		Assert.True (gift.newLabel.gameObject.activeSelf && gift.openButton.activeSelf);

		// each Get grants its present; a stage unlock sets its stages and reloads the scene in its mode
		Func<List<int>, string> join = list => string.Join (",", list);
		// read[k] reads the value present k + 1 changes, and expected[k] is its value after the
		// claim; for present 4 the two normal stages go from 3,3 to "1,1".
		Func<string>[] read = { () => save.data.diamondPoint.ToString (), () => save.data.continuePoint.ToString (), () => save.data.chanceMax.ToString (),
			() => join (save.data.stageStars), () => join (save.stageStarsData.difficult), () => join (save.stageStarsData.wednesday) };
		string[] expected = { "3", "2", "6", "1,1", "2,3", "3,1" };
		WorldManager.Mode[] modes = { WorldManager.Mode.Normal, WorldManager.Mode.Normal, WorldManager.Mode.Normal, WorldManager.Mode.Normal, WorldManager.Mode.Difficult, WorldManager.Mode.Wednesday };
		// Before present id is claimed, 8 - id rows remain with id first: 7 rows for id 1, 5 rows
		// for id 3.
		for (int id = 1; id <= 6; id++) {
			// Found again on each pass because a stage-unlock present reloads the scene and
			// destroys the old window.
			gift = Find<GiftWinodw> ();
			Click (gift.openButton);
			Assert.True (RunUntil (() => Rows ().Length == 8 - id && Rows ()[0].id == id));
			GiftIndex row = Rows ()[0];
			Click (row.getButton.gameObject);
			bool reload = id >= 4;
			// For reloads, `!gift` turns true once the old component is destroyed; otherwise the
			// row losing its Get button marks the claim.
			Assert.True (RunUntil (() => ServerLines ("present " + id + " moved") == 1 && (reload ? !gift : row.getButton == null)));
			Assert.Equal (expected[id - 1], read[id - 1] ());
			Assert.Equal (modes[id - 1], WorldManager.worldMode);
			if (reload) {
				// The reloaded scene lists the remaining presents, starting at the next id.
				Assert.True (RunUntil (() => Rows ().Length == 7 - id && Rows ()[0].id == id + 1));
			} else {
				// A claimed row that stays on screen has its icon greyed to half brightness.
				Assert.Equal (new Color (0.5f, 0.5f, 0.5f, 1f), row.icon.color);
			}
		}

		gift = Find<GiftWinodw> ();
		// The history lists the six claimed presents, without the unsupported one.
		gift.SendMessage ("GetHistory");
		Assert.True (RunUntil (() => Rows ().Length == 6));
		GiftIndex claimed = Rows ()[0];
		Assert.Equal (1, claimed.id);
		// Claimed rows show no insert time but a get time as yyyy/MM/dd HH:mm.
		Assert.Equal ("", claimed.insertTimeLabel.text);
		Assert.Matches ("^[0-9]{4}/[0-9]{2}/[0-9]{2} [0-9]{2}:[0-9]{2}$", claimed.getTimeLabel.text);
		Assert.True (Rows ().All (r => r.getButton == null));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void EventButtonsFollowTheAdFlagTheServersEventAndClockAndAScoreIsPosted () {
		StartServer ();
		Start ("2026-12-16 10:00:00");
		EventWindow ev = Find<EventWindow> ();
		// the first scene reads ad flag 21 before loadAdStatus answers: the Wednesday button hides; the event shows
		Assert.False (ev.wednesdayButton.activeSelf);
		Assert.True (ev.eventWorldButton.activeSelf && ev.event1Button.activeSelf);
		// a Wednesday with no stages, then with 14 stages cleared a Thursday and a Friday, the event running into the new year
		string[] clocks = { "2026-12-16 10:00:00", "2026-12-31 10:00:00", "2027-01-01 10:00:00" }, wednesdayLeft = { "14 hours left", "", "" };
		int[] stages = { 0, 14, 14 };
		for (int i = 0; i < clocks.Length; i++) {
			SetClock (clocks[i]);
			SaveData.instance.data.stageStars = Enumerable.Repeat (3, stages[i]).ToList ();
			// The reload keeps the save and static state; only the clock and the cleared-stage
			// list change between passes.
			Load ("ModeSelect");
			ev = Find<EventWindow> ();
			Assert.True (RunUntil (() => ev.event1Button.transform.FindChild ("Title").GetComponent<UILabel> ().text == "Event Stage!"));
			Assert.True (ev.wednesdayButton.activeSelf);
			Assert.Equal ("Wednesday Stage!", ev.wednesdayButton.transform.FindChild ("Title").GetComponent<UILabel> ().text);
			// Fewer than 14 cleared stages show the lock and disable the collider; 14 or more show
			// the stage icon and enable it.
			Assert.Equal (stages[i] >= 14 ? "stage_icon_3" : "frame_9_2", ev.eventWorldButtonSprite.spriteName);
			Assert.Equal (stages[i] < 14, ev.lockSprite.activeSelf);
			Assert.Equal (stages[i] >= 14, ev.eventWorldButton.GetComponent<BoxCollider> ().enabled);

			// The click reaches OnClick even with the collider disabled, so the event window opens
			// on the zero-stage pass too.
			Click (ev.eventWorldButton);
			Assert.True (RunUntil (() => ev.eventWindow.gameObject.activeSelf));
			Assert.Equal (wednesdayLeft[i], ev.wednesdayButton.transform.FindChild ("Date").GetComponent<UILabel> ().text);
			Assert.Equal (wednesdayLeft[i] == "" ? "lock" : "frame_9_2", ev.wednesdayButton.transform.FindChild ("Icon").GetComponent<UISprite> ().spriteName);
			Assert.Equal (wednesdayLeft[i] != "", ev.wednesdayButton.GetComponent<BoxCollider> ().enabled);
			Assert.Equal ("6 days left", ev.event1Button.transform.FindChild ("Date").GetComponent<UILabel> ().text);
			Assert.Equal ("frame_9_2", ev.event1Button.transform.FindChild ("Icon").GetComponent<UISprite> ().spriteName);
			Assert.True (ev.event1Button.GetComponent<BoxCollider> ().enabled);
		}

		EventWindow.SaveUserEventData (7);
		// The score 7 is expected in user_value04 with the other values 0; the match ends at
		// login_datetime= because its value varies.
		Assert.True (RunUntil (() => ServerLines ("insertEventUserScore [device_id=" + Global.deviceId + "&user_value01=0&user_value02=0&user_value03=0&user_value04=7&user_value05=0&login_datetime=") == 1));
		Assert.Empty (EngineLoop.Exceptions);
	}

	// A start after stage 1 was cleared, waiting for the title's version check and the title-rate request it chains to.
	MainManager StartWithAClearedStage () {
		// StageSave marks normal stage 1 cleared with 3 stars, and Leave writes it for the next
		// start.
		SaveData.instance.StageSave ((int)WorldManager.Mode.Normal, 1, 3);
		Leave ();
		// Counted before starting because server lines accumulate across starts, so one more is
		// awaited.
		int titleRates = ServerLines ("disp_type=0]");
		Start ();
		Assert.True (RunUntil (() => ServerLines ("disp_type=0]") == titleRates + 1));
		// Ten frames give the dialog time to open after the answer arrives.
		Frames (10);
		return MainManager.instance;
	}

	[Fact]
	public void InformationDialogShowsItsButtonsOkGrantsAndMarksItAndFiveNosHideIt () {
		StartServer ();
		// This first start writes the first save; the start that follows is the one with a cleared
		// stage.
		Start ();
		// the version check, not shown (same version), chains to the title rate: an OK-only dialog
		MainManager main = StartWithAClearedStage ();
		// Each start makes one version check and one title-rate request, so two starts give two of
		// each.
		Assert.Equal (new[] { 2, 2 }, new[] { ServerLines ("disp_type=3]"), ServerLines ("disp_type=0]") });
		Assert.True (main.informationDialog.gameObject.activeSelf);
		Assert.Equal ("Thanks for playing!", main.informationDialogTitle.text);
		Assert.Equal ("Follow us and get a continue ticket.", main.informationDialog.text);
		Assert.True (main.informationDialogPositiveObject.activeSelf);
		Assert.Equal ("Follow", main.informationDialogPositiveLabel.text);
		// The single OK button sits centred at x = 0.
		Assert.Equal (0f, main.informationDialogPositiveObject.transform.localPosition.x);
		Assert.False (main.informationDialogNegativeObject.activeSelf);

		int continues = SaveData.instance.data.continuePoint;
		Click (main.informationDialogPositiveObject);
		Assert.False (main.informationDialog.gameObject.activeSelf);
		Assert.Equal (continues + 1, SaveData.instance.data.continuePoint);
		// GetDialogOkIdList(3) being true marks the entry as accepted, which keeps it hidden on
		// later starts.
		Assert.True (SaveData.instance.GetDialogOkIdList (3));
		Assert.Equal (100, SaveData.instance.incentiveParam);
		// The device writer captures the plug-in call that opens the link.
		Assert.Contains ("OpenURL: http://more.example/bubblebunny/follow\n", device.ToString ());

		// the result screen's dialog, at this and the next starts, has both buttons at their places until five Nos
		for (int i = 0; i <= SaveData.NoSumMax; i++) {
			if (i > 0) {
				main = StartWithAClearedStage ();
				// The two earlier starts plus i more give i + 2 of each request.
				Assert.Equal (new[] { i + 2, i + 2 }, new[] { ServerLines ("disp_type=3]"), ServerLines ("disp_type=0]") });
				// the once-only entry that was accepted stays hidden
				Assert.False (main.informationDialog.gameObject.activeSelf);
			}
			int results = ServerLines ("disp_type=2]");
			main.OpenInformationDialog ((int)MainManager.IncentiveParamsType.StageResultRate);
			Assert.True (RunUntil (() => ServerLines ("disp_type=2]") == results + 1));
			Frames (10);
			Assert.Equal (i < SaveData.NoSumMax, main.informationDialog.gameObject.activeSelf);
			if (i < SaveData.NoSumMax) {
				Assert.Equal ("Enjoying Bubble Bunny?", main.informationDialogTitle.text);
				Assert.True (main.informationDialogPositiveObject.activeSelf && main.informationDialogNegativeObject.activeSelf);
				Assert.Equal (new[] { "Rate", "Later" }, new[] { main.informationDialogPositiveLabel.text, main.informationDialogNegativeLabel.text });
				Assert.Equal (main.positivePos, main.informationDialogPositiveObject.transform.localPosition);
				Assert.Equal (main.negativePos, main.informationDialogNegativeObject.transform.localPosition);
				Click (main.informationDialogNegativeObject);
				// GetDialogNo(1) counts the Laters given so far.
				Assert.Equal (i + 1, SaveData.instance.GetDialogNo (1));
			}
		}
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void GearOpensAndClosesItsMenuMutesTheBgmAndSavesTheNotificationToggle () {
		Load ("ModeSelect");
		GearSetting gear = Find<GearSetting> ();
		Assert.True (MainManager.bgm.isPlaying);
		Assert.False (gear.SoundSprite.gameObject.activeSelf || gear.filter.activeSelf);
		Click (gear.GearSprite.gameObject);
		Assert.True (gear.openFlag && gear.filter.activeSelf && gear.SoundSprite.gameObject.activeSelf && gear.ShopSprite.gameObject.activeSelf);
		// Fifteen frames let the opening animation finish: the sound button fully visible and
		// moved to y = -90.
		EngineLoop.Run (15);
		Assert.Equal (1f, gear.SoundSprite.alpha);
		Assert.Equal (new Vector3 (0f, -90f, 0f), gear.SoundSprite.transform.parent.localPosition);

		// The button is the sprite's parent; the first click mutes and stops the BGM, the second
		// restores both.
		Click (gear.SoundSprite.transform.parent.gameObject);
		Assert.True (SaveData.instance.data.muteFlag);
		Assert.False (MainManager.bgm.isPlaying);
		Assert.Equal ("menu_sound_off", gear.SoundSprite.spriteName);
		Click (gear.SoundSprite.transform.parent.gameObject);
		Assert.True (MainManager.bgm.isPlaying);
		Assert.Equal ("menu_sound_on", gear.SoundSprite.spriteName);
		// The notification flag starts false, so this click sets it and shows the off sprite.
		Click (gear.NotificationSprite.transform.parent.gameObject);
		Assert.True (SaveData.instance.data.notificationFlag);
		Assert.Equal ("menu_life_off", gear.NotificationSprite.spriteName);

		// Clicking the filter closes the menu; after 15 more frames the buttons are hidden and
		// back at the origin.
		Click (gear.filter);
		Assert.False (gear.openFlag || gear.filter.activeSelf);
		EngineLoop.Run (15);
		Assert.False (gear.SoundSprite.gameObject.activeSelf || gear.NotificationSprite.gameObject.activeSelf);
		Assert.Equal (Vector3.zero, gear.SoundSprite.transform.parent.localPosition);

		// Leave saves, and Fresh with the same data folder makes the reload read the flag back
		// from disk.
		Leave ();
		Fresh (dataPath);
		Load ("ModeSelect");
		Assert.True (SaveData.instance.data.notificationFlag);
		Assert.Equal ("menu_life_off", Find<GearSetting> ().NotificationSprite.spriteName);
		Assert.Empty (EngineLoop.Exceptions);
	}
}

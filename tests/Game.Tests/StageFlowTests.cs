/*
 * Drives whole stage sessions and checks saved values, on-screen sprites and reports to the test
 * server. The sessions cover picking a stage on the select screen, clearing or losing with
 * scripted shots, and the continue, item, gear and plus windows. Table writes StageData.data with
 * one board per stage that a single colour-1 shot clears. Play loads that data into the Stage
 * scene and caches the managers, and Clear and Lose give each test a known ending. Save reads
 * SaveData.instance anew on each access, so it follows a reload after Fresh.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

// Stage select, the results and the buttons during play, on the host's "StageSelect000" and "Stage" scenes.
public class StageFlowTests : GameTest {

	StageModeManager stage;
	BubbleManager bm;

	// Every stage: two colour-1 bubbles in row 0 holding two diamonds (colour 0) in row 1.
	static void Table (int stages, int shots) {
		List<string> data = new List<string> ();
		// Entries alternate, shot count then an 80-cell board, one pair per stage; each board is
		// two eight-cell rows followed by 64 empty cells.
		for (int i = 0; i < stages; i++) {
			data.Add (shots.ToString ());
			data.Add ("---22---" + "--a-a---" + new string ('-', 64));
		}
		StageData.data = data.ToArray ();
	}

	void Play (int shots = 10) {
		Table (3, shots);
		// Three stages are written, so clearing stage 1 leaves a stage 2 to move to.
		Load ("Stage", 2);
		stage = EngineLoop.Objects.First (o => o.name == "GameManager").GetComponent<StageModeManager> ();
		// bm comes from the stage manager here, not from a search by name.
		bm = stage.bubbleManager;
	}

	static SaveData.Data Save { get { return SaveData.instance.data; } }

	/// <summary>
	/// FirstOrDefault gives null when no active object has the name; the tests use this to check
	/// that a window is closed.
	/// </summary>
	static GameObject Active (string name) {
		return EngineLoop.Objects.FirstOrDefault (o => o.activeInHierarchy && o.name == name);
	}

	void Shoot (int color, float x, float y) {
		bm.nextBubble.ChangeBubbleColor (color);
		Input.SetTouch (new Vector2 (x + 320f, y + 480f));
		EngineLoop.Frame ();
		Input.EndTouch ();
		// Forty frames follow each touch before the results are read.
		EngineLoop.Run (40);
	}

	// The shot pops the two 2s and drops both diamonds.
	void Clear () {
		Shoot (1, 0f, 200f);
	}

	// The last shot docks alone at the right end of row 0.
	void Lose () {
		// With one shot left and nothing popped, this shot ends the stage as a loss.
		stage.restTouch = 1;
		Shoot (0, 200f, 250f);
	}

	bool ServerSaw (params string[] parts) {
		// A line counts only if it contains every part. RunUntil polls under the serverLines lock
		// until such a line appears.
		return RunUntil (() => { lock (serverLines) return serverLines.Any (l => parts.All (l.Contains)); });
	}

	static string Sprite (string icon, string child) {
		GameObject o = EngineLoop.Objects.First (g => g.name == icon).transform.FindChild (child).gameObject;
		// An inactive child reads as 'hidden' instead of its sprite name, so lock and star icons
		// can be compared in one array. A missing icon makes First throw.
		return o.activeInHierarchy ? o.GetComponent<UISprite> ().spriteName : "hidden";
	}

	[Theory]
	[InlineData (WorldManager.Mode.Normal)]
	[InlineData (WorldManager.Mode.Difficult)]
	public void StageSelectShowsTheModesStarsAndTheReadyWindowsPlaySpendsALifeWithTheChosenItem (WorldManager.Mode mode) {
		// Five stages of 20 shots each. The stars are written after the scene loads and are
		// expected to show within the three frames run next.
		Table (5, 20);
		WorldManager.worldMode = mode;
		Load ("StageSelect000", 0);
		// Only the chosen mode's list holds { 3, 1 }. That gives stage 1 three stars, stage 2 one
		// star, stage 3 open but not cleared, and stage 4 locked.
		Save.stageStars = mode == WorldManager.Mode.Normal ? new List<int> { 3, 1 } : new List<int> ();
		SaveData.instance.stageStarsData.difficult = mode == WorldManager.Mode.Difficult ? new List<int> { 3, 1 } : new List<int> ();
		EngineLoop.Run (3);
		Save.chancePoint = 1;
		Save.bombBubblePoint = 2;
		Assert.Equal (new[] { "clear", "star_1", "star_1", "star_1", "hidden" }, new[] { "Clear", "Star1", "Star2", "Star3", "Lock" }.Select (c => Sprite ("1", c)));
		Assert.Equal (new[] { "clear", "star_1", "star_0", "hidden" }, new[] { "Clear", "Star1", "Star2", "Lock" }.Select (c => Sprite ("2", c)));
		Assert.Equal (new[] { "hidden", "star_0", "hidden" }, new[] { "Clear", "Star1", "Lock" }.Select (c => Sprite ("3", c)));
		// The Replace lets either lock sprite name, with or without the 2, pass.
		Assert.Equal (new[] { "hidden", "frame_6_lock" }, new[] { "Star1", "Lock" }.Select (c => Sprite ("4", c)).Select (s => s.Replace ("lock2", "lock")));
		// Clicking the locked stage 4 opens nothing, while clicking stage 3 opens the ready
		// window.
		Click ("4");
		Assert.Null (Active ("ReadyWindow"));
		Click ("3");
		Assert.Equal ("STAGE 3", Active ("ReadyWindow").GetComponent<MessageWindow> ().text);
		Assert.Equal ("x2", Active ("Bomb").GetComponentInChildren<UILabel> ().text);
		// After clicking Bomb and then AllColor, Bomb must be checked and AllColor unchecked.
		Click ("Bomb");
		Click ("AllColor");
		Assert.True (Active ("Bomb").transform.FindChild ("Check").gameObject.activeSelf);
		Assert.False (Active ("AllColor").transform.FindChild ("Check").gameObject.activeSelf);
		Click ("PlayButton");
		Assert.True (RunUntil (() => Application.loadedLevelName == "Stage"));
		EngineLoop.Run (3);
		// Play spends one life (1 to 0) and one bomb point (2 to 1), and the stage label shows 3.
		Assert.Equal (3, StageData.stageNumber);
		Assert.Equal (0, Save.chancePoint);
		Assert.Equal (1, Save.bombBubblePoint);
		Assert.Equal ("3", Active ("StageNumber").GetComponent<UILabel> ().text);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void WithNoLifeLeftThePlayButtonDoesNotStart () {
		Load ("StageSelect000");
		Save.chancePoint = 0;
		Click ("1");
		Click ("PlayButton");
		// Ninety frames give the button ample time to change scenes. The scene must stay put and
		// the window must show the no-life text.
		EngineLoop.Run (90);
		Assert.Equal ("StageSelect000", Application.loadedLevelName);
		Assert.Equal ("No life left", Active ("ReadyWindow").GetComponent<MessageWindow> ().text);
	}

	[Fact]
	public void AFirstClearGivesStarsAndALifeSavesAndReportsThemAndNextMovesTheStageSelectCursor () {
		StartServer ();
		Play ();
		// Four lives before the clear; the first clear adds one to make 5.
		Save.chancePoint = 4;
		Clear ();
		Assert.True (stage.resultFlag);
		Assert.Equal (3, stage.starTotal);
		Assert.Equal (5, Save.chancePoint);
		Assert.Equal (new[] { 3 }, Save.stageStars);
		// stageNumber already points at stage 2 while the result is showing.
		Assert.Equal (2, StageData.stageNumber);
		Assert.True (stage.resultWindow.retryButton.nextSceneSame);
		Assert.True (ServerSaw ("insertUserAction", "action_state01=1&action_state02=3", "action_category=4"));
		// After 120 frames the result window must show all three star objects.
		EngineLoop.Run (120);
		Assert.All (new[] { "star_1", "star_2", "star_3" }, s => Assert.NotNull (Active (s)));
		// From this result, RetryButton leads back to StageSelect000, not to the stage.
		Click ("RetryButton");
		Assert.True (RunUntil (() => Application.loadedLevelName == "StageSelect000"));
		EngineLoop.Run (1);
		Transform cursor = Active ("Cursor").transform;
		float from = Active ("1").transform.position.x, to = Active ("2").transform.position.x;
		// Just after the load the cursor is still nearer stage 1's icon. After 45 more frames it
		// must sit on stage 2's icon to three decimal places.
		Assert.True (System.Math.Abs (cursor.position.x - from) < System.Math.Abs (cursor.position.x - to));
		EngineLoop.Run (45);
		Assert.Equal (to, cursor.position.x, 3);
		// Five lives remain, so returning to the select screen spends none.
		Assert.Equal (5, Save.chancePoint);
		Assert.Empty (EngineLoop.Exceptions);
		// After Fresh on the data path and a new load, stage 1's three stars and the cursor on
		// stage 2 must come back.
		Fresh (dataPath);
		Load ("StageSelect000");
		Assert.Equal (new[] { "star_1", "star_1", "star_1" }, new[] { "Star1", "Star2", "Star3" }.Select (c => Sprite ("1", c)));
		Assert.Equal (Active ("2").transform.position.x, Active ("Cursor").transform.position.x, 3);
	}

	[Theory]
	[InlineData (8, 0, 3, 3, "StageSelect000")]
	[InlineData (5, 0, 2, 2, "StageSelect000")]
	[InlineData (4, 0, 1, 1, "StageSelect000")]
	[InlineData (4, 3, 1, 3, "Stage")]
	public void StarsFollowTheShotsLeftAndAReplayKeepsTheBestAndGoesNextToTheFollowingStage (int left, int before, int stars, int saved, string next) {
		Play ();
		// A saved 3 is kept over a replay that earns 1 star, and that replay's button goes
		// straight to the Stage scene.
		if (before > 0) Save.stageStars = new List<int> { before };
		// restTouch is left + 1, so left shots remain after the clearing shot: 8 gives 3 stars, 5
		// gives 2 and 4 gives 1.
		stage.restTouch = left + 1;
		Clear ();
		Assert.Equal (stars, stage.starTotal);
		Assert.Equal (new[] { saved }, Save.stageStars);
		EngineLoop.Run (40);
		Click ("RetryButton");
		Assert.True (RunUntil (() => Application.loadedLevelName == next));
		// In every case the next stage number is 2.
		Assert.Equal (2, StageData.stageNumber);
	}

	[Theory]
	[InlineData (true, "RetryButton", "Stage", 2)]
	[InlineData (false, "StageBackButton", "StageSelect000", 3)]
	public void ALossOpensTheContinueWindowWhoseNoOrCountdownEndOpensTheResult (bool clickNo, string button, string scene, int lives) {
		Play ();
		// Three lives: retrying from the result spends one to leave 2, while going back keeps 3.
		Save.chancePoint = 3;
		Lose ();
		Assert.True (stage.continueWindow.openFlag);
		Assert.Equal ("Do you want to continue?", stage.continueWindow.text);
		// The countdown starts at num_5, with the board stopped and the result hidden.
		Assert.Equal ("num_5", stage.countDown.numberSprite.spriteName);
		Assert.True (bm.stopFlag);
		Assert.False (stage.resultWindow.gameObject.activeSelf);
		// Clicking ContinueNo and letting 160 frames of countdown run out are the two routes to
		// the result window checked here.
		if (clickNo) Click ("ContinueNo");
		else EngineLoop.Run (160);
		Assert.False (stage.continueWindow.openFlag);
		Assert.True (stage.resultWindow.gameObject.activeSelf);
		Assert.Same (stage.gameOverLogo, stage.resultWindow.resultLogo);
		// A loss saves no stars.
		Assert.Equal (new int[0], Save.stageStars);
		EngineLoop.Run (30);
		Click (button);
		Assert.True (RunUntil (() => Application.loadedLevelName == scene));
		Assert.Equal (lives, Save.chancePoint);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void ContinueWithoutATicketAsksTheStoreAndWithOneAddsEightReportsItAndCountsDownAfresh () {
		StartServer ();
		Play ();
		string asked = null;
		// The purchase hook records the requested sku and answers null. The window then stays open
		// with 0 shots left.
		GoogleIAB.testPurchaseAnswer = (sku, payload) => { asked = sku; return null; };
		Lose ();
		// Sixty frames of countdown run before Yes is clicked.
		EngineLoop.Run (60);
		Click ("ContinueYes");
		Assert.Equal ("continueticket", asked);
		Assert.Equal (0, stage.restTouch);
		Assert.True (stage.continueWindow.openFlag);
		// With one ticket, the same button spends it, adds 8 shots to the 0 left, closes the
		// window and resumes play with both star gauges full.
		Save.continuePoint = 1;
		Click ("ContinueYes");
		Assert.Equal (8, stage.restTouch);
		Assert.Equal (0, Save.continuePoint);
		Assert.False (stage.continueWindow.openFlag || bm.stopFlag || stage.resultFlag);
		Assert.Equal (new[] { 1f, 1f }, new[] { stage.starGauge1.gauge.fillAmount, stage.starGauge2.gauge.fillAmount });
		Assert.True (ServerSaw ("insertUserItem", "item_code=3&kind=1&stage=1&value=0&item_before=1&item_after=0"));
		Lose ();
		// A second loss starts the countdown again from num_5 and, if left alone, ends in the
		// result.
		Assert.Equal ("num_5", stage.countDown.numberSprite.spriteName);
		EngineLoop.Run (160);
		Assert.True (stage.resultWindow.gameObject.activeSelf);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void ALossSometimesFindsADiamondWhoseOkButtonGivesIt (bool find) {
		StartServer ();
		Play ();
		Lose ();
		// The loop stops at the first seed whose first System.Random roll in 0 to 99 is below 2
		// exactly when find is true, and passes it to UnityEngine's Random. The test expects the
		// game's roll after ContinueNo to follow that sequence and to find a diamond when the roll
		// is below 2.
		int seed = 0;
		while ((new System.Random (seed).Next (0, 100) < 2) != find) seed++;
		Random.seed = seed;
		Click ("ContinueNo");
		Assert.Equal (find, stage.itemGetWindow.openFlag);
		if (!find) return;
		Click ("OkButton");
		// OK gives one diamond (0 to 1), reported with kind 2 and value 1.
		Assert.Equal (1, Save.diamondPoint);
		Assert.False (stage.itemGetWindow.openFlag);
		Assert.True (ServerSaw ("insertUserItem", "item_code=21&kind=2&stage=1&value=1&item_before=0&item_after=1"));
	}

	[Fact]
	public void TheBreakBubbleIsBoughtWithDiamondsThenUsedAndReported () {
		StartServer ();
		Play ();
		// Three diamonds buy the break bubbles: after Buy the points read 3 and the diamonds 0.
		Save.diamondPoint = 3;
		Click ("StarBubbleButton");
		Assert.Equal ("Use the break bubble?", stage.starBubbleWindow.text);
		Assert.True (bm.stopFlag);
		Click ("Yes");
		Click ("BuyButton");
		Assert.Equal (new[] { 3, 0 }, new[] { Save.starBubblePoint, Save.diamondPoint });
		// The second Yes uses one point (3 to 2), gives the next bubble the block_26_1 sprite and
		// lets the board run again.
		Click ("Yes");
		Assert.Equal (2, Save.starBubblePoint);
		Assert.True (bm.starBubbleFlag);
		Assert.Equal ("block_26_1", bm.nextBubble.sprite.spriteName);
		Assert.False (stage.starBubbleWindow.openFlag || bm.stopFlag);
		// While starBubbleFlag is set, the button opens no window.
		Click ("StarBubbleButton");
		Assert.False (stage.starBubbleWindow.openFlag);
		// Two reports are expected: the purchase, with kind 2 and diamond_used=3, then the use,
		// with kind 1, taking points from 3 to 2.
		Assert.True (ServerSaw ("insertUserItem", "item_code=11&kind=2&stage=1&value=3&item_before=0&item_after=3&diamond_used=3"));
		Assert.True (ServerSaw ("insertUserItem", "item_code=11&kind=1&stage=1&value=10&item_before=3&item_after=2"));
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (true, 18)]
	[InlineData (false, 10)]
	public void ThePlusButtonOffersEightBubblesAndALaterLossStillCountsDown (bool yes, int shots) {
		Play ();
		// One ticket on hand. The plus window shows without a countdown and with the logo_28 Yes
		// sprite.
		Save.continuePoint = 1;
		Click ("PlusButton");
		Assert.True (stage.continueWindow.openFlag && bm.stopFlag);
		Assert.Equal ("Do you increase 8 bubble?", stage.continueWindow.text);
		Assert.Equal ("logo_28", stage.continueYesButton.spriteName);
		Assert.False (stage.countDown.gameObject.activeSelf);
		Click (yes ? "ContinueYes" : "ContinueNo");
		// Yes adds 8 to the 10 shots to give 18; No keeps 10.
		Assert.Equal (shots, stage.restTouch);
		Assert.False (stage.continueWindow.openFlag || bm.stopFlag);
		Lose ();
		// The later loss window has the usual continue text, logo_1 and a countdown from num_5.
		Assert.Equal ("Do you want to continue?", stage.continueWindow.text);
		Assert.Equal ("logo_1", stage.continueYesButton.spriteName);
		Assert.Equal ("num_5", stage.countDown.numberSprite.spriteName);
		EngineLoop.Run (160);
		Assert.True (stage.resultWindow.gameObject.activeSelf);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TheGearMenuStopsTheBoardUntilItCloses () {
		Play ();
		Click ("GearButton");
		EngineLoop.Run (30);
		Assert.True (bm.stopGearFlag);
		// While the gear menu is open a shot spends nothing, so restTouch stays at 10; once the
		// menu closes it drops to 9.
		Shoot (0, 200f, 250f);
		Assert.Equal (10, stage.restTouch);
		Click ("GearButton");
		EngineLoop.Run (30);
		Assert.False (bm.stopGearFlag);
		Shoot (0, 200f, 250f);
		Assert.Equal (9, stage.restTouch);
	}

	[Fact]
	public void FiveShotsLeftShowsTheSignForAMoment () {
		Play ();
		// With 7 shots left, the first shot brings the count to 6 without the sign and the second
		// to 5 with it; 60 frames later the sign is hidden again.
		stage.restTouch = 7;
		Shoot (0, 200f, 250f);
		Assert.False (bm.Bubble5Left.activeSelf);
		// The two shots aim at x +200 and x −200, opposite sides of the board.
		Shoot (0, -200f, 250f);
		Assert.True (bm.Bubble5Left.activeSelf);
		EngineLoop.Run (60);
		Assert.False (bm.Bubble5Left.activeSelf);
		Assert.Empty (EngineLoop.Exceptions);
	}
}

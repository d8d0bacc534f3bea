using System.Linq;
using UnityEngine;
using Xunit;

// Stage play on the host's "Stage" scene with a board of the test's own: aiming, shooting, docking, popping, dropping.
public class BoardTests : GameTest {

	BubbleManager bm;
	StageModeManager stage;

	const string Empty = "--------";

	// Loads "Stage" on a one-stage table: shots left and the board rows (the rest empty).
	void Play (int shots, params string[] rows) {
		// The table is [shots, board], and the board is always 10 rows of 8 cells. Three given
		// rows make 24 characters plus 7 empty rows of 8, so 80 in all. More than 10 rows makes
		// the repeat count negative, and Enumerable.Repeat throws.
		StageData.data = new string[] { shots.ToString (), string.Concat (rows) + string.Concat (Enumerable.Repeat (Empty, 10 - rows.Length)) };
		Load ("Stage", 2);
		bm = EngineLoop.Objects.First (o => o.name == "BubbleManager").GetComponent<BubbleManager> ();
		stage = EngineLoop.Objects.First (o => o.name == "GameManager").GetComponent<StageModeManager> ();
	}

	// A touch at the board point (x, y) held for a frame and released: the shot, then its flight and landing.
	void Shoot (float x, float y, int frames = 26) {
		// Board point (0, 0) is screen point (320, 480). The touch is given in screen coordinates.
		Input.SetTouch (new Vector2 (x + 320f, y + 480f));
		// The touch must be held for one frame before the release. The release is what shoots;
		// holding alone spends no shot.
		EngineLoop.Frame ();
		Input.EndTouch ();
		// 26 frames cover the flight and landing on short boards. Longer flights pass a larger
		// count.
		EngineLoop.Run (frames);
	}

	bool Live (int y, int x) {
		// Row first, then column, as the bubbles array is indexed.
		return bm.bubbles[y, x].gameObject.activeSelf;
	}

	int LiveCount () {
		return bm.bubbles.Cast<Bubble> ().Count (b => b.gameObject.activeSelf);
	}

	[Fact]
	public void AShotAtAGroupOfTwoPopsTheThreeAndDropsWhatHungFromThem () {
		Play (10,
			"a--22---",
			"--a-a---",
			"--1-----");
		// Colour 1 matches the bubble at (2, 2), so the shot joins that group.
		bm.nextBubble.ChangeBubbleColor (1);
		Shoot (0f, 200f);
		Assert.Empty (EngineLoop.Exceptions);
		// 3 popped at 10 each plus 3 dropped at 30 each: 30 + 90 = 120.
		Assert.Equal (3 * 10 + 3 * 30, stage.score.currentValue);
		Assert.Equal (1, LiveCount ());
		Assert.True (Live (0, 0));
		// The diamond comes with the dropped bubble at (1, 2).
		Assert.Equal (1, bm.diamondNum);
		Assert.Equal (9, stage.restTouch);
		Assert.Equal ("9", stage.restTouchLabel.text);
		Assert.Equal (0.5f, stage.starGauge3.gauge.fillAmount);
		Assert.True (bm.fallBubbles[1, 2].gameObject.activeSelf && bm.fallBubbles[1, 2].diamondSprite.gameObject.activeSelf);
		// The falling copy has moved below where it started.
		Assert.True (bm.fallBubbles[1, 2].sprite.transform.localPosition.y < 0f);
	}

	// A falling bubble whose diamond was deleted before still falls when what it hung from pops.
	[Fact]
	public void ABubbleWhoseDiamondWasDeletedFallsWithoutIt () {
		Play (10,
			"a--22---",
			"--a-a---",
			"--1-----");
		bm.fallBubbles[1, 2].deleteDiamond ();
		// One frame for the deletion to take effect before the shot.
		EngineLoop.Run (1);
		bm.nextBubble.ChangeBubbleColor (1);
		Shoot (0f, 200f);
		Assert.Empty (EngineLoop.Exceptions);
		Assert.Equal (1, LiveCount ());
		Assert.True (bm.fallBubbles[1, 2].gameObject.activeSelf);
	}

	[Theory]
	[InlineData (-170f, 3, 0)]
	[InlineData (50f, 3, 4)]
	public void AShotDocksOnceInTheCellUnderWhatItHitAndStops (float x, int row, int column) {
		Play (20,
			"a*******",
			"********",
			"********");
		int before = LiveCount ();
		Shoot (x, 150f);
		Assert.Equal (before + 1, LiveCount ());
		Assert.True (Live (row, column));
		Assert.Equal (0, bm.bubbles[row, column].bubbleColor);
		// Once docked, the shot carries no Rigidbody and is back at its waiting spot, so it cannot
		// dock a second time.
		Assert.Null (bm.nextBubble.GetComponent<Rigidbody> ());
		Assert.Equal (bm.nextBubblePos, bm.nextBubble.transform.localPosition);
		// The mirrored shot must add exactly one more bubble, not move the first.
		Shoot (-x, 150f);
		Assert.Equal (before + 2, LiveCount ());
		Assert.Empty (EngineLoop.Exceptions);
	}

	// A board filled to its last row: the shot that docks under it is game over.
	[Fact]
	public void AShotThatDocksUnderTheLastRowEndsTheStage () {
		// Ten full rows, so a shot can only dock below the last one.
		Play (10, new[] { "1*******" }.Concat (Enumerable.Repeat ("********", 9)).ToArray ());
		int before = LiveCount ();
		Shoot (0f, 200f, 60);
		Assert.Empty (EngineLoop.Exceptions);
		Assert.True (bm.ballUnderMaxFlag);
		Assert.True (stage.resultWindow.gameObject.activeSelf);
		// The shot that would dock below the last row is not added to the board.
		Assert.Equal (before, LiveCount ());
	}

	// The shot (colour 1) hits (0,4) and docks at (1,3), beside (0,3) and (0,4).
	[Theory]
	[InlineData ("22-", 3)]
	[InlineData ("222", 4)]
	[InlineData ("v2-", 3)]
	[InlineData ("-2-", 0)]
	public void AGroupOfThreeOrMoreWithWildcardsPopsForTenEach (string top, int popped) {
		// The top row's columns 3 to 5 take the case's cells. In "-2-" only (0, 4) and the shot
		// match, so two bubbles do not pop and the shot stays.
		Play (10, "a--" + top + "--");
		bm.nextBubble.ChangeBubbleColor (1);
		int before = LiveCount ();
		Shoot (0f, 200f);
		Assert.Equal (popped * 10, stage.score.currentValue);
		Assert.Equal (before + 1 - popped, LiveCount ());
		Assert.Equal (popped == 0, Live (1, 3));
	}

	// After the pop at (0,3), (0,4), (1,3), the bubble at (1,4) hangs only from its neighbour (1,5).
	[Theory]
	[InlineData ('+', 30 + 0)]
	[InlineData ('1', 30 + 2 * 30)]
	public void WhatNoLongerHangsFromRowZeroOrAStoneFallsForThirtyEach (char neighbour, int score) {
		Play (10,
			"a--22---",
			"----1" + neighbour + "--");
		bm.nextBubble.ChangeBubbleColor (1);
		Shoot (0f, 200f);
		Assert.Equal (score, stage.score.currentValue);
		Assert.Equal (neighbour == '+', Live (1, 4) && Live (1, 5));
		Assert.Equal (neighbour != '+', bm.fallBubbles[1, 4].gameObject.activeSelf && bm.fallBubbles[1, 5].gameObject.activeSelf);
	}

	// The last colour-1 group pops: the waiting and the next bubble (both 1) keep 1 only while 1 is on the board.
	[Theory]
	[InlineData ("a--22---", 0)]
	[InlineData ("a--22--2", 1)]
	public void TheNextBubblesTakeOnlyColoursStillOnTheBoard (string top, int color) {
		Play (10, top);
		bm.nextBubble.ChangeBubbleColor (1);
		bm.nextNextBubble.ChangeBubbleColor (1);
		Shoot (0f, 200f);
		Assert.Equal (30, stage.score.currentValue);
		Assert.Equal (color, bm.nextBubble.bubbleColor);
		// The waiting bubble is checked only in the case where colour 1 has left the board.
		if (color == 0) Assert.Equal (0, bm.nextNextBubble.bubbleColor);
	}

	// Held towards the left wall: the dots stop at the wall, or with the reflection item bounce back to the right.
	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void HoldingShowsTheAimDotsBouncingOffTheWallOnlyWithTheReflectionItem (bool reflection) {
		// A static flag, read when the scene loads, so it must be set before Play. Fresh clears it
		// for the next test.
		BubbleManager.SetItemUseFlag ((int)BubbleManager.Item.Reflection, reflection);
		Play (10, "a1111111");
		Input.SetTouch (new Vector2 (-270f + 320f, -180f + 480f));
		// Two frames while held, for the aim dots to be placed.
		EngineLoop.Run (2);
		float[] xs = bm.rayBubbles.Where (b => b.gameObject.activeSelf).Select (b => b.transform.localPosition.x).ToArray ();
		Assert.NotEmpty (xs);
		Assert.All (xs, x => Assert.InRange (x, -240f, 240f));
		// A dot to the right of the one before means the path turned back off the wall.
		Assert.Equal (reflection, xs.Zip (xs.Skip (1), (a, b) => b > a).Any (right => right));
		// Holding alone spends no shot; only the release further down does.
		Assert.Equal (10, stage.restTouch);
		Input.EndTouch ();
		EngineLoop.Run (26);
		Assert.Equal (9, stage.restTouch);
		Assert.DoesNotContain (bm.rayBubbles, b => b.gameObject.activeSelf);
	}

	// A release too flat or above the board does not shoot.
	[Theory]
	[InlineData (-300f, -325f)]
	[InlineData (0f, 330f)]
	public void AReleaseOutsideTheAimDoesNotShoot (float x, float y) {
		Play (10, "a1111111");
		int before = LiveCount ();
		Shoot (x, y);
		Assert.Equal (10, stage.restTouch);
		Assert.Equal (before, LiveCount ());
		Assert.Equal (bm.nextBubblePos, bm.nextBubble.transform.localPosition);
	}
}

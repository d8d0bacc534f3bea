/*
 * Loads hand-written boards into the Stage scene, fires shots by simulated touches, and compares
 * the board, score and over flag with the expected values. Play writes StageData.data and caches
 * the BubbleManager and StageModeManager, which it finds by object name. Shoot drives the input
 * and the frames. Board and AssertBoard turn the grid back into characters and match it against a
 * pattern. Each test must call Play, or load the scene and set bm itself, before Shoot or Board,
 * because both read the cached bm.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Special bubbles and start items on boards of StageData.data, played in the host's "Stage" scene.
public class SpecialBubbleTests : GameTest {

	/// <summary>
	/// bm and stage are set again by each Play and are null until then.
	/// </summary>
	BubbleManager bm;
	StageModeManager stage;

	void Play (string board) {
		// The first entry is the shot count, as in StageFlowTests.Table. The board loses its '/'
		// separators and is padded with '-' to 80 cells, which is ten of the eight-cell rows these
		// boards use.
		StageData.data = new string[] { "20", board.Replace ("/", "").PadRight (80, '-') };
		Load ("Stage", 10);
		// First throws if the scene has no object of that name, so a missing manager fails the
		// test here.
		bm = EngineLoop.Objects.First (o => o.name == "BubbleManager").GetComponent<BubbleManager> ();
		stage = EngineLoop.Objects.First (o => o.name == "GameManager").GetComponent<StageModeManager> ();
	}

	// a tap at a board point (straight up by default) with the shooter holding the given colour
	void Shoot (int color, float bx = 0f, float by = 220f) {
		bm.nextBubble.ChangeBubbleColor (color);
		// Board points are shifted by (320, 480) into touch coordinates, so the default (0, 220)
		// becomes (320, 700).
		Input.SetTouch (new Vector2 (bx + 320f, by + 480f));
		// The touch is held for exactly one frame and then released, and the 30 frames after it
		// run before the caller reads the board.
		EngineLoop.Frame ();
		Input.EndTouch ();
		EngineLoop.Run (30);
	}

	// the board back in stage characters, rows joined by '/', without the empty rows below
	string Board () {
		string rows = "";
		for (int y = 0; y < bm.bubbleTotalY; y++) {
			rows += "/";
			for (int x = 0; x < bm.bubbleTotalX; x++) {
				// The checks run in order. A hidden cell is '-' whatever its colour, and a diamond
				// is 'a' plus its colour, so colour 1 gives 'b'. Colours 6 to 11 with stoneLife 1
				// take 'xklmno', and colour 15 with a timeLimit above 0 is 's'. Any other colour
				// indexes the 29-character table, which throws for a colour past 28.
				Bubble b = bm.bubbles[y, x];
				int c = b.bubbleColor;
				rows += !b.gameObject.activeSelf ? '-' : b.diamondFlag ? (char)('a' + c) : c >= 6 && c <= 11 && b.stoneLife == 1 ? "xklmno"[c - 6]
					: c == 15 && b.timeLimit > 0 ? 's' : "12345*+fghij0zywv~|=&%trqp;<>"[c];
			}
		}
		return rows.Substring (1).TrimEnd ('-', '/');
	}

	// T: a treasure's outcome, B: a "bother" kind, C: a normal colour
	void AssertBoard (string pattern) {
		string re = string.Concat (pattern.Select (c => c == 'T' ? "[wv~|=s]" : c == 'B' ? "[0z&%;<>]" : c == 'C' ? "[1-5]" : Regex.Escape (c.ToString ())));
		// The anchors force the whole board to match, so an extra occupied cell or row fails.
		Assert.Matches ("^" + re + "$", Board ());
	}

	// One colour-0 shot straight up docks under row 1 at (2,4): beside (1,3), (1,4) and (2,5).
	[Theory]
	[InlineData ("a*******/**+11***", "a*******/**x--***", 40, false)]
	[InlineData ("a*******/**x11***", "a*******/**---***", 70, false)]
	[InlineData ("a*******/**f11***", "a*******/**k--***", 40, false)]
	[InlineData ("a*******/**g11***", "a*******/**g--***", 30, false)]
	[InlineData ("a*******/**011***", "a*******/**1--***", 40, false)]
	[InlineData ("a*******/**w11***", "a*--****/*----***", 70, false)]
	[InlineData ("a*******/**~11***", "a*******", 90, false)]
	[InlineData ("a*******/**|11***", "a*-*****/**---***", 50, false)]
	[InlineData ("a*******/**=11***", "-*******/**---***", 50, false)]
	[InlineData ("a*******/**t11***", "a*******/**T--***", 30, false)]
	[InlineData ("a*******/***11***/-----y", "a*******/***--***/-----1", 30, false)]
	[InlineData ("a*******/***11***/-----u", "a*******/***--***/-----1", 30, false)]
	[InlineData ("a*******/***1v***", "a*******/***--***", 30, false)]
	[InlineData ("a*******/**1z1***", "a*******/**---***", 30, false)]
	[InlineData ("a*******/***&11**", "a*******/***&11**/----&", 0, false)]
	[InlineData ("a*******/***%****", "a*******/***%****/---11", 0, false)]
	[InlineData ("a*******/*-*<-***", "a*******/*1*<1***/----1", 0, false)]
	[InlineData ("a**-****/***>****", "a**1****/***>****/----1", 0, false)]
	[InlineData ("a*******/***;****", "a*******/***;****/----1", 0, true)]
	public void AShotBesideASpecialBubbleWorksItsKind (string board, string after, int score, bool over) {
		Play (board);
		Shoot (0);
		AssertBoard (after);
		Assert.Equal (score, stage.score.currentValue);
		Assert.Equal (over, bm.ballUnderMaxFlag);
		// Besides the board, score and flag, the engine loop must have recorded no exception while
		// the shot ran.
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Five shots that pop nothing, stacked under row 1 at x = 0; the timer at (1,6) has one empty neighbour, (2,6).
	[Theory]
	[InlineData ('s', "a*****--/*****---/----1---/---2----/----1---/---2----/----1", 50, false)]
	[InlineData ('r', "a*******/******-*/----1--*/---2----/----1---/---2----/----1", 0, true)]
	[InlineData ('q', "a*******/******q*/----1-B*/---2----/----1---/---2----/----1", 0, false)]
	[InlineData ('p', "a*******/******p*/----1-C*/---2----/----1---/---2----/----1", 0, false)]
	public void TimerBubblesCountDownOncePerShot (char kind, string after, int score, bool over) {
		// Row 2 is empty up to column 6, so the shots stack from x = 0 while the timer at (1,6)
		// keeps only (2,6) free; column 7 of row 2 holds a '*'.
		Play ("a*******/******" + kind + "*/-------*");
		for (int i = 0; i < 4; i++) {
			// The colours alternate 0, 1, 0, 1, matching the 1 and 2 characters stacked in the
			// expected boards.
			Shoot (i % 2);
		}
		// After four shots the counter must read num_1 with (2,6) still empty, so the fifth shot
		// is the one that ends the count. This check is skipped for 'p'.
		if (kind != 'p') {
			Assert.Equal ("num_1", bm.bubbles[1, 6].diamondSprite.spriteName);
			Assert.False (bm.bubbles[2, 6].gameObject.activeSelf);
		}
		Shoot (0);
		AssertBoard (after);
		Assert.Equal (score, stage.score.currentValue);
		Assert.Equal (over, bm.ballUnderMaxFlag);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void RandomBubblesRollAgainAfterEveryShotFromTheirKinds () {
		Play ("b*******/**?**!**");
		// only colour 1 is on the board: '?' and the shooter take it, nothing counts a colour 0
		Assert.Equal (1, bm.bubbles[1, 2].bubbleColor);
		Assert.Equal (new[] { 1, 1 }, new[] { bm.nextBubble.bubbleColor, bm.nextNextBubble.bubbleColor });
		HashSet<char> random = new HashSet<char> (), bother = new HashSet<char> ();
		for (int i = 0; i < 5; i++) {
			Shoot (i % 2);
			// Row 0 and its '/' take indexes 0 to 8, so index 11 is row 1, column 2 (the '?' cell)
			// and index 14 is the '!' cell at column 5.
			random.Add (Board ()[11]);
			bother.Add (Board ()[14]);
			// The '!' cell keeps its block_25_1 sprite on every turn while its kind changes.
			Assert.Equal ("block_25_1", bm.bubbles[1, 5].diamondSprite.spriteName);
		}
		// The characters '1' and '2' are colours 0 and 1, the two colours the shots put on the
		// board. Over the five shots the '?' cell must show both of them and nothing else.
		Assert.Equal ("12", string.Concat (random.OrderBy (c => c)));
		// The second argument is the failure message and lists the kinds the '!' cell showed.
		Assert.True (bother.Count > 1 && bother.All (c => "0z&%;<>".Contains (c)), string.Concat (bother));
	}

	[Fact]
	public void AnAbsorberMatchesAfterAShotOnAnInfection () {
		Play ("a*******/*1z1*&**");
		Shoot (1, 98f, 218f);
		Shoot (0, -70f, 218f);
		AssertBoard ("a*******/*---*&**/-----&");
		Assert.Equal (30, stage.score.currentValue);
	}

	[Fact]
	public void ARefilledDiamondCellDoesNotCountTheDiamondAgain () {
		Play ("********/*1a1<**b");
		// The first shot, colour 0, counts the diamond once. The second, colour 1, fills the cell
		// the diamond left, and diamondNum must still be 1 with the stage not ended.
		Shoot (0, -70f, 218f);
		Assert.Equal (1, bm.diamondNum);
		Shoot (1, 42f, 218f);
		AssertBoard ("********/*---<**b");
		Assert.Equal (1, bm.diamondNum);
		Assert.False (stage.resultFlag);
	}

	[Theory]
	[InlineData (BubbleManager.Item.Bomb, 'w', 14)]
	[InlineData (BubbleManager.Item.AllColor, 'v', 15)]
	[InlineData (BubbleManager.Item.SameColor, '=', 16)]
	[InlineData (BubbleManager.Item.Reflection, '1', 17)]
	public void AStartItemIsPlacedSpentAndReported (BubbleManager.Item item, char placed, int code) {
		// This test builds the stage by hand instead of through Play, so the four item points and
		// the use flag can be set after the scene loads and before its ten frames run. The server
		// receives the item report.
		StartServer ();
		string board = "a1111111/11111111";
		StageData.data = new string[] { "20", board.Replace ("/", "").PadRight (80, '-') };
		Scenes.Register ();
		EngineLoop.LoadLevel ("Stage");
		SaveData.Data data = SaveData.instance.data;
		// Every item starts with 3 points, so the spent one drops to 2 while the others stay at 3.
		data.bombBubblePoint = data.allColorBubblePoint = data.sameColorBubblePoint = data.reflectionPoint = 3;
		BubbleManager.SetItemUseFlag ((int)item, true);
		EngineLoop.Run (10);
		bm = EngineLoop.Objects.First (o => o.name == "BubbleManager").GetComponent<BubbleManager> ();
		stage = EngineLoop.Objects.First (o => o.name == "GameManager").GetComponent<StageModeManager> ();
		bool reflection = item == BubbleManager.Item.Reflection;
		// Replacing the placed character with '1' must give back the original board, so the item
		// only turned '1' cells into that character. For Reflection, placed is '1', so both checks
		// expect no such cell.
		Assert.Equal (board, Board ().Replace (placed, '1'));
		Assert.Equal (reflection ? 0 : 1, Board ().Count (c => c == placed && c != '1'));
		Assert.Equal (reflection, bm.reflectFlag);
		// Reflection is expected to lengthen the aiming ray from 20 bubbles to 30.
		Assert.Equal (reflection ? 30 : 20, bm.rayBubbles.Length);
		int[] counts = { 3, 3, 3, 3 };
		// Indexing by (int)item relies on Bomb, AllColor, SameColor and Reflection being 0 to 3,
		// in the order of the point fields read below.
		counts[(int)item] = 2;
		Assert.Equal (counts, new[] { data.bombBubblePoint, data.allColorBubblePoint, data.sameColorBubblePoint, data.reflectionPoint });
		Assert.False (BubbleManager.itemUseFlag[(int)item]);
		// item_before 3 and item_after 2 repeat the point change checked above; each case supplies
		// its own item code.
		string expected = "item_code=" + code + "&kind=1&stage=1&value=0&item_before=3&item_after=2";
		// serverLines is shared with the test server, so every poll reads it under its lock.
		Assert.True (RunUntil (() => { lock (serverLines) return serverLines.Any (l => l.Contains ("/shop/insertUserItem") && l.Contains (expected)); }));
	}
}

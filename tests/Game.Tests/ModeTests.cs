/*
 * Drives the endless stage mode and the two timed modes through the running engine loop, entered
 * as a player would. Each test loads the mode-select scene, clicks a mode button, then taps screen
 * points and advances frames, checking manager fields, scores, the ranking list and saved scores.
 * Find returns the first active component of a type. Ranking hands back the saved local score list
 * itself, so ranks the game adds later show up in the returned list. The two tests that replace
 * StageData.data do so before Enter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Endless (StageModeManager with endlessFlag) and the time modes (ClassicModeManager, EndlessModeManager, TimeGauge),
// entered from the host's ModeSelect with their buttons as the player does.
public class ModeTests : GameTest {

	static T Find<T> () where T : Component {
		// Calls GetComponent<T> on every engine object and keeps the first non-null one whose
		// object is active in the hierarchy. First throws when there is none, so a lookup made
		// before the scene is up fails loudly instead of returning null.
		return EngineLoop.Objects.Select (o => o.GetComponent<T> ()).First (c => c != null && c.gameObject.activeInHierarchy);
	}

	// A touch at a screen point, released the next frame: the shot, its flight and landing.
	static void Tap (float x, float y, int frames = 60) {
		Input.SetTouch (new Vector2 (x, y));
		// The touch is held for exactly one frame before it is released.
		EngineLoop.Frame ();
		Input.EndTouch ();
		// Callers that measure the clock pass 30, which makes a whole tap 31 frames long.
		EngineLoop.Run (frames);
	}

	static void Enter (string button, string scene) {
		// RunUntil waits up to 200 frames for the named level, and the 30 frames after it let the
		// new scene settle.
		Load ("ModeSelect", 30);
		Click (button);
		Assert.True (RunUntil (() => Application.loadedLevelName == scene, 200));
		EngineLoop.Run (30);
	}

	static List<RankingManager.RankList.Rank> Ranking (params int[] points) {
		// The seeded points go onto the live saved list, not a copy, and in the order given. The
		// game's own rank then lands by value, for example 100, 50 plus 80 gives 100, 80, 50.
		List<RankingManager.RankList.Rank> list = SaveData.instance.data.localScoreList;
		list.AddRange (points.Select (p => new RankingManager.RankList.Rank { point = p }));
		return list;
	}

	/// <summary>
	/// Clearing stage 1 with one tap yields 80 points and already moves StageData.stageNumber to 2.
	/// Nothing is ranked because the run goes on. Retry is detected by Find returning a different
	/// StageModeManager. The new one shows stage 2 and carries the 80 points.
	/// </summary>
	[Fact]
	public void EndlessStartsAtStageOneAndGoesOnToTheNextStageWithTheRunningTotal () {
		Enter ("EndlessButton", "Endless");
		StageModeManager stage = Find<StageModeManager> ();
		Assert.True (stage.endlessFlag);
		Assert.Equal (1, StageData.stageNumber);
		Assert.Equal ("Stage001", stage.analyticsPageView.page);
		Assert.Equal ("1", stage.stageNumberText.text);
		Tap (320f, 700f);
		Assert.True (stage.resultFlag);
		Assert.Equal (80, Score.currentValueTotal);
		Assert.Equal (2, StageData.stageNumber);
		Assert.Empty (SaveData.instance.data.localScoreList);
		Click ("RetryButton");
		Assert.True (RunUntil (() => Find<StageModeManager> () != stage, 200));
		EngineLoop.Run (10);
		stage = Find<StageModeManager> ();
		Assert.Equal ("2", stage.stageNumberText.text);
		Assert.Equal (22, stage.restTouch);
		Assert.Equal (80, stage.score.currentValue);
		Assert.Equal (3, stage.bubbleManager.diamondNum);
		Assert.Empty (EngineLoop.Exceptions);
	}

	// The last stage's clear ranks the total in order, saves it, and Retry starts again at stage 1 from 0.
	[Fact]
	public void EndlessLastClearRanksAndSavesTheTotalAndRetryWrapsToStageOne () {
		// Keeps only the first two entries of the stage data, so the stage entered here is the
		// last one.
		StageData.data = new string[] { StageData.data[0], StageData.data[1] };
		Enter ("EndlessButton", "Endless");
		List<RankingManager.RankList.Rank> ranking = Ranking (100, 50);
		Tap (320f, 700f);
		// The total of 80 is inserted between the seeded 100 and 50.
		Assert.Equal (new int[] { 100, 80, 50 }, ranking.Select (r => r.point));
		Assert.Equal (80, SaveData.instance.GetScore ().Single ().Score);
		Assert.Equal (2, StageData.stageNumber);
		Click ("RetryButton");
		Assert.True (RunUntil (() => Application.loadedLevelName == "Endless" && Find<StageModeManager> ().stageNumberText.text == "1", 200));
		Assert.Equal (0, Score.currentValueTotal);
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Shots running out ranks the score at once (while the continue window asks), and only once.
	[Fact]
	public void EndlessGameOverRanksTheScoreOnce () {
		Enter ("EndlessButton", "Endless");
		StageModeManager stage = Find<StageModeManager> ();
		List<RankingManager.RankList.Rank> ranking = Ranking (100);
		// With two shots left, the two taps below use them up.
		stage.restTouch = 2;
		Tap (110f, 650f);
		// After the first of the two shots only the seeded rank is there.
		Assert.Single (ranking);
		Tap (110f, 650f, 30);
		Assert.True (stage.continueWindow.openFlag);
		Assert.Equal (new int[] { 100, stage.score.currentValue }, ranking.Select (r => r.point));
		Assert.Single (SaveData.instance.GetScore ());
		// After 200 more frames the result window is up and the list still holds two ranks, so the
		// score was not ranked a second time.
		EngineLoop.Run (200);
		Assert.True (stage.resultWindow.gameObject.activeSelf);
		Assert.Equal (2, ranking.Count);
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>
	/// Both scenes share GameManager and TimeGauge. Only TimeEndless ranks the score; in Classic
	/// the seeded list stays 1000, 10.
	/// </summary>
	[Theory]
	[InlineData ("ClassicButton", "Classic")]
	[InlineData ("TimeEndlessButton", "TimeEndless")]
	public void TheClockStartsOnTheFirstTapAndTheResultOpensWhenTimeIsOut (string button, string scene) {
		Enter (button, scene);
		GameManager manager = Find<GameManager> ();
		TimeGauge gauge = manager.timeGauge;
		List<RankingManager.RankList.Rank> ranking = Ranking (1000, 10);
		// Sixty idle frames leave restTime at maxTime, since the clock waits for the first tap.
		EngineLoop.Run (60);
		Assert.Equal (gauge.maxTime, gauge.restTime);
		Tap (320f, 700f, 30);
		Assert.Equal (80, manager.score.currentValue);
		// The window allows a drop of 29/30 to 31/30 of a second, about 30 frames at 1/30 s. The
		// 31-frame tap therefore counts from around its own frame, not from the 60 idle frames
		// before it.
		Assert.InRange (gauge.restTime, gauge.maxTime - 31f / 30f, gauge.maxTime - 29f / 30f);
		Assert.False (manager.resultWindow.gameObject.activeSelf);
		// Half a second left runs out within the next 30 frames.
		gauge.restTime = 0.5f;
		EngineLoop.Run (30);
		Assert.True (manager.resultWindow.gameObject.activeSelf);
		Assert.True (manager.bubbleManager.stopFlag);
		Assert.False (manager.resultWindow.starBase.activeSelf);
		Assert.Equal (scene == "TimeEndless" ? new int[] { 1000, 80, 10 } : new int[] { 1000, 10 }, ranking.Select (r => r.point));
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Once the last normal colours have popped, the next shot still flies with the colour it holds and docks.
	[Fact]
	public void AShotAfterTheLastNormalColourPoppedStillDocks () {
		// A single stage whose board line is padded to 80 characters with '-'.
		StageData.data = new string[] { "20", "***11***".PadRight (80, '-') };
		Enter ("ClassicButton", "Classic");
		BubbleManager bm = Find<BubbleManager> ();
		bm.nextBubble.ChangeBubbleColor (0);
		Tap (320f, 700f, 30);
		// The first shot scores 30 points.
		Assert.Equal (30, Find<GameManager> ().score.currentValue);
		Tap (320f, 700f, 30);
		Assert.Empty (EngineLoop.Exceptions);
		// After the second shot docks, seven bubbles are active.
		Assert.Equal (7, bm.bubbles.Cast<Bubble> ().Count (b => b.gameObject.activeSelf));
	}

	// Passing the first threshold (100): the board goes off and back, one level up, a full and faster clock that
	// waits for the next tap.
	[Fact]
	public void ClassicLevelsUpOnceOnTheScoreThresholdWithAFasterClock () {
		Enter ("ClassicButton", "Classic");
		ClassicModeManager classic = Find<ClassicModeManager> ();
		TimeGauge gauge = classic.timeGauge;
		Tap (320f, 700f, 30);
		Tap (194f, 700f, 30);
		// The taps at x 320 and then 194 push the score past the first threshold of 100.
		Assert.True (classic.score.currentValue >= 100);
		Assert.True (classic.bubbleManager.stopFlag);
		Assert.True (gauge.stop);
		// Sixty frames in, the board has moved below y -100 and the clear logo sits at y 0.
		EngineLoop.Run (60);
		Assert.True (classic.bubbleManager.transform.localPosition.y < -100f);
		Assert.Equal (0f, classic.ClearLogo.transform.localPosition.y);
		EngineLoop.Run (120);
		Assert.Equal ("2", classic.levelLabel.text);
		// After the level up, the gauge speed is 1.1 (checked to three decimals).
		Assert.Equal (1.1f, gauge.speed, 3);
		Assert.Equal (gauge.maxTime, gauge.restTime);
		Assert.Equal (0f, classic.bubbleManager.transform.localPosition.y);
		Assert.Equal (800f, classic.ClearLogo.transform.localPosition.y);
		Assert.False (classic.bubbleManager.stopFlag);
		// Thirty more frames leave the gauge full until the next tap. After that tap it drops, and
		// the level stays at 2.
		EngineLoop.Run (30);
		Assert.Equal (gauge.maxTime, gauge.restTime);
		Tap (320f, 700f, 30);
		Assert.True (gauge.restTime < gauge.maxTime);
		Assert.Equal ("2", classic.levelLabel.text);
		Assert.Empty (EngineLoop.Exceptions);
	}
}

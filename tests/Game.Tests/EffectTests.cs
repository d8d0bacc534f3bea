/*
 * Builds small effect objects by hand, including a combo label, a swaying cloud, a bow animation
 * and a countdown, and steps the engine frame by frame to check their sprite names, transforms and
 * messages. The builders set each component's fields right after attaching it, and most tests run
 * a frame before acting so its start-up code has run. CountDown reports to a Receiver, which
 * records each TimeUp it gets, and a hidden front window or a CountDownStop message hold the
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest {

	/// <summary>
	/// CountDown sends methodName TimeUp with its stringParam to this object; each call is stored
	/// in order.
	/// </summary>
	public class Receiver : MonoBehaviour {
		public List<string> received = new List<string> ();
		void TimeUp (string value) { received.Add (value); }
	}

	static Effect ComboEffect () {
		GameObject root = new GameObject ("Effect");
		GameObject child = new GameObject ("Sprite");
		child.transform.parent = root.transform;
		UISprite sprite = child.AddComponent<UISprite> ();
		sprite.spriteName = "none";
		// A 256 x 128 texture with outer UV 0.5 x 0.25 gives a 128 x 32 pixel area, the sprite
		// scale the test expects.
		sprite.mainTexture = new Texture2D (256, 128);
		sprite.outerUV = new Rect (0f, 0f, 0.5f, 0.25f);
		TweenColor color = child.AddComponent<TweenColor> ();
		color.from = Color.white;
		color.to = new Color (1f, 1f, 1f, 0f);
		// The fade starts disabled and is expected to switch on only once the scale-in has
		// finished.
		color.enabled = false;
		Effect effect = root.AddComponent<Effect> ();
		effect.sprite = sprite;
		effect.color = color;
		effect.effectLevel = new List<Effect.EffectLevel> ();
		// Thresholds 3, 6 and 10: a combo of 5 shows combo_good, 7 combo_great, 10 combo_max, and
		// 2 is below all of them.
		foreach (var level in new[] { (3, "combo_good"), (6, "combo_great"), (10, "combo_max") }) {
			effect.effectLevel.Add (new Effect.EffectLevel { combo = level.Item1, spriteName = level.Item2 });
		}
		EngineLoop.Run (1);
		return effect;
	}

	[Theory]
	[InlineData (3, "combo_good")]
	[InlineData (5, "combo_good")]
	[InlineData (7, "combo_great")]
	[InlineData (10, "combo_max")]
	public void TweenEffectShowsTheComboLevelAndScalesIn (int combo, string spriteName) {
		Effect effect = ComboEffect ();
		// Alpha is zeroed first to check that TweenEffect makes the sprite fully visible again.
		effect.sprite.alpha = 0f;
		effect.TweenEffect (combo);
		Assert.Equal (spriteName, effect.sprite.spriteName);
		Assert.Equal (new Vector3 (128f, 32f, 1f), effect.sprite.transform.localScale);
		Assert.Equal (1f, effect.sprite.alpha);
		// The root scale starts near 0, is partway after 10 frames and reaches 1 after 20, when
		// the fade starts; 40 frames later alpha is 0.
		Assert.True (effect.transform.localScale.x < 0.001f);
		Assert.False (effect.color.enabled);
		EngineLoop.Run (10);
		Assert.InRange (effect.transform.localScale.x, 0.01f, 0.999f);
		EngineLoop.Run (10);
		Assert.Equal (Vector3.one, effect.transform.localScale);
		Assert.True (effect.color.enabled);
		EngineLoop.Run (40);
		Assert.Equal (0f, effect.sprite.alpha);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TweenEffectBelowTheFirstLevelShowsNothing () {
		Effect effect = ComboEffect ();
		effect.TweenEffect (2);
		EngineLoop.Run (20);
		Assert.Equal ("none", effect.sprite.spriteName);
		Assert.Equal (Vector3.one, effect.transform.localScale);
		Assert.False (effect.color.enabled);
	}

	static BreathMove Breath (float startTime) {
		GameObject go = new GameObject ("Cloud");
		go.transform.localPosition = new Vector3 (10f, 20f, 0f);
		BreathMove breath = go.AddComponent<BreathMove> ();
		breath.startTime = startTime;
		breath.posMoveRadius = new Vector3 (5f, 0f, 0f);
		breath.posMoveSpeed = new Vector3 (1f, 0f, 0f);
		breath.sclMoveRadius = new Vector3 (0f, 0.5f, 0f);
		breath.sclMoveSpeed = new Vector3 (0f, 2f, 0f);
		breath.rotMoveRadius = new Vector3 (0f, 0f, 30f);
		breath.rotMoveSpeed = new Vector3 (0f, 0f, 1f);
		return breath;
	}

	[Fact]
	public void BreathMoveSwingsPositionScaleAndRotationAroundTheStart () {
		Transform t = Breath (0f).transform;
		EngineLoop.Run (15);
		// curve is the elapsed time after 15 frames; with radius 5 and speed 1, x is 10 +
		// sin(curve) × 5, and the zero radii leave y and scale x unchanged.
		float curve = 15 * EngineLoop.step;
		Assert.Equal (10f + Mathf.Sin (curve) * 5f, t.localPosition.x, 3);
		Assert.Equal (20f, t.localPosition.y);
		Assert.Equal (1f, t.localScale.x);
		// Scale y swings at speed 2 with radius 0.5 around 1, and rotation z at speed 1 with
		// radius 30 degrees.
		Assert.Equal (1f + Mathf.Sin (curve * 2f) * 0.5f, t.localScale.y, 3);
		Assert.Equal (Mathf.Sin (curve) * 30f, t.localEulerAngles.z, 2);
		EngineLoop.Run (45);
		Assert.Equal (10f + Mathf.Sin (60 * EngineLoop.step) * 5f, t.localPosition.x, 3);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void BreathMoveWaitsForItsStartTime () {
		Transform t = Breath (1f).transform;
		EngineLoop.Run (29);
		// With startTime 1 the object is still at its start after 29 frames and has moved past x =
		// 10.5 ten frames later.
		Assert.Equal (new Vector3 (10f, 20f, 0f), t.localPosition);
		EngineLoop.Run (10);
		Assert.True (t.localPosition.x > 10.5f);
	}

	[Fact]
	public void ArcheryStepsTheBowAndStockSprites () {
		GameObject go = new GameObject ("Archery");
		UISprite bow = new GameObject ("Bow").AddComponent<UISprite> ();
		UISprite stock = new GameObject ("Stock").AddComponent<UISprite> ();
		bow.transform.parent = stock.transform.parent = go.transform;
		Archery archery = go.AddComponent<Archery> ();
		archery.sprite = bow;
		archery.stockSprite = stock;
		archery.stockAnimeSpriteNoArray = new[] { 1, 2, 3 };
		EngineLoop.Run (1);
		archery.StartAnimation ();
		archery.StartstockAnimation ();
		List<string> bowNames = new List<string> { bow.spriteName };
		List<string> stockNames = new List<string> { stock.spriteName };
		// Only changes of sprite name are recorded, so a frame repeated many times appears once.
		for (int i = 0; i < 30; i++) {
			EngineLoop.Frame ();
			if (bowNames[bowNames.Count - 1] != bow.spriteName) bowNames.Add (bow.spriteName);
			if (stockNames[stockNames.Count - 1] != stock.spriteName) stockNames.Add (stock.spriteName);
		}
		// Both animations end back on their first frame with their flags cleared within the 30
		// frames.
		Assert.Equal (new[] { "archery1", "archery2", "archery3", "archery4", "archery5", "archery6", "archery3", "archery1" }, bowNames);
		Assert.Equal (new[] { "stock1", "stock2", "stock3", "stock1" }, stockNames);
		Assert.False (archery.animeFlag);
		Assert.False (archery.stockAnimeFlag);
	}

	static CountDown Counter (out Receiver receiver, out GameObject front) {
		GameObject go = new GameObject ("Continue");
		UIFilledSprite back = new GameObject ("Back").AddComponent<UIFilledSprite> ();
		UISprite number = new GameObject ("Number").AddComponent<UISprite> ();
		// The front window starts hidden; while it is active the countdown is expected to hold.
		front = new GameObject ("ShopWindow");
		front.SetActive (false);
		back.transform.parent = number.transform.parent = go.transform;
		receiver = new GameObject ("StageManager").AddComponent<Receiver> ();
		CountDown countDown = go.AddComponent<CountDown> ();
		countDown.backSprite = back;
		countDown.numberSprite = number;
		countDown.numberStart = 3;
		countDown.frontObject = front;
		countDown.sendObjects = new List<CountDown.SendObject> {
			new CountDown.SendObject { sendObject = receiver.gameObject, methodName = "TimeUp", stringParam = "continue" }
		};
		return countDown;
	}

	[Fact]
	public void CountDownCountsToZeroAndSendsItsMessages () {
		Receiver receiver;
		GameObject front;
		CountDown countDown = Counter (out receiver, out front);
		EngineLoop.Run (1);
		// After 1 frame num_3, after 46 num_2, after 101 num_0, and the single message is sent
		// only at zero.
		Assert.Equal ("num_3", countDown.numberSprite.spriteName);
		EngineLoop.Run (45);
		Assert.Equal ("num_2", countDown.numberSprite.spriteName);
		Assert.Empty (receiver.received);
		EngineLoop.Run (55);
		Assert.Equal ("num_0", countDown.numberSprite.spriteName);
		Assert.Equal (new[] { "continue" }, receiver.received);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Theory]
	[InlineData (true)]
	[InlineData (false)]
	public void CountDownHoldsWhileItsFrontWindowIsOpenOrItIsStopped (bool frontOpen) {
		Receiver receiver;
		GameObject front;
		CountDown countDown = Counter (out receiver, out front);
		EngineLoop.Run (1);
		// Two ways to hold the count: opening the front window or sending CountDownStop; 200
		// frames later it still shows 3.
		if (frontOpen) front.SetActive (true);
		else countDown.SendMessage ("CountDownStop");
		EngineLoop.Run (200);
		Assert.Equal ("num_3", countDown.numberSprite.spriteName);
		Assert.Empty (receiver.received);
		if (frontOpen) {
			// Closing the window resumes from 3, so 45 frames later it shows 2, matching the
			// free-running count.
			front.SetActive (false);
			EngineLoop.Run (45);
			Assert.Equal ("num_2", countDown.numberSprite.spriteName);
		}
	}
}

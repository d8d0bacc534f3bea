/*
 * Tests the shop paths. DiamondShop price labels are checked per country. Store buttons based on
 * BillingControllerCustom are driven by GoogleIAB.testPurchaseAnswer. BillingSample's text log is
 * checked, and so is buying items with diamonds inside a stage. StartServer records the requests
 * in serverLines, and ServerLine finds them. Saved results are checked only after Fresh(dataPath)
 * and a new Persistent SaveData, which shows they reached disk. Leaving testPurchaseAnswer unset
 * makes the store act unpaid.
 */
using System;
using System.Collections.Generic;
using Cross.Android;
using ObveZa.Android.Billing;
using ObveZa.MonoBehaviour.WWW.Json;
using Prime31;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest {

	// A buy button of the scene that also notes which of its store answers ran.
	class RecordingBuyButton : BillingControllerCustom {
		public List<string> calls = new List<string> ();
		public JsonOperation lastOperation;
		public override void Success (JsonOperation jo) { calls.Add ("Success"); lastOperation = jo; base.Success (jo); }
		public override void Failure (JsonOperation jo) { calls.Add ("Failure"); lastOperation = jo; base.Failure (jo); }
		public override void Finally (JsonOperation jo) { calls.Add ("Finally"); base.Finally (jo); }
	}

	static UILabel Label (string name) {
		return new GameObject (name).AddComponent<UILabel> ();
	}

	string ServerLine (string path) {
		// Locked because the server side appends to serverLines. Returns the first line that
		// contains path, or null.
		lock (serverLines) return serverLines.Find (l => l.Contains (path));
	}

	/// <summary>
	/// With no arguments the answer echoes the requested sku and developer payload, so the purchase
	/// matches. Passing either value makes it mismatch. The fixed order id, token and signature
	/// reappear in the insertBillingRecord request.
	/// </summary>
	static Func<string, string, GooglePurchase> Pays (string productId = null, string payload = null) {
		return (sku, developerPayload) => new GooglePurchase {
			packageName = "com.example.bubble", orderId = "GPA.0001", productId = productId ?? sku,
			developerPayload = payload ?? developerPayload, purchaseTime = 1700000000000, purchaseToken = "token-1",
			signature = "sig-1", originalJson = "{}"
		};
	}

	[Theory]
	[InlineData ("JP", "￥99", "￥460", "￥850", "￥2000", "￥3800", "￥5200")]
	[InlineData ("US", "＄0.99", "＄4.59", "＄8.49", "＄19.99", "＄37.99", "＄51.99")]
	public void DiamondShopShowsSixPricesInTheCountrysCurrency (string country, params string[] prices) {
		MainManager main = new GameObject ("MainManager").AddComponent<MainManager> ();
		// MainManager is disabled, so its frame updates do not run; only the translation step is
		// called directly.
		main.enabled = false;
		// The country is set before DiamondShop is created, and its labels are read after a single
		// frame.
		Global.country = country;
		MainManager.instance.AllSpriteTranslationJapanese ();
		DiamondShop shop = new GameObject ("DiamondShop").AddComponent<DiamondShop> ();
		shop.velue1 = Label ("Value1"); shop.velue2 = Label ("Value2"); shop.velue3 = Label ("Value3");
		shop.velue4 = Label ("Value4"); shop.velue5 = Label ("Value5"); shop.velue6 = Label ("Value6");
		EngineLoop.Frame ();
		Assert.Equal (prices, new[] { shop.velue1.text, shop.velue2.text, shop.velue3.text, shop.velue4.text, shop.velue5.text, shop.velue6.text });
		Assert.Empty (EngineLoop.Exceptions);
	}

	static RecordingBuyButton StoreButton (BillingProductId product) {
		RecordingBuyButton button = new GameObject ("BuyButton").AddComponent<RecordingBuyButton> ();
		button.billingProductId = product;
		button.publicKey = "key";
		return button;
	}

	[Fact]
	public void UnpaidStoreGrantsNothingAndRunsFailureThenFinally () {
		SaveData save = Persistent ();
		RecordingBuyButton button = StoreButton (BillingProductId.diamond6);
		button.gameObject.SendMessage ("OnClick");
		// With no purchase answer the store fails at once, with a null operation and no diamonds
		// granted.
		Assert.True (RunUntil (() => button.calls.Count >= 2, 30));
		Assert.Equal (new[] { "Failure", "Finally" }, button.calls);
		Assert.Null (button.lastOperation);
		Assert.Equal (0, save.data.diamondPoint);
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>
	/// Each product maps to what the reload must show. For example, diamond6 gives 90 diamonds, and
	/// lifepoint gives chancePoint 5 starting from 0.
	/// </summary>
	[Theory]
	[InlineData (BillingProductId.diamond1, 1, 0, 0)]
	[InlineData (BillingProductId.diamond2, 6, 0, 0)]
	[InlineData (BillingProductId.diamond3, 12, 0, 0)]
	[InlineData (BillingProductId.diamond4, 30, 0, 0)]
	[InlineData (BillingProductId.diamond5, 60, 0, 0)]
	[InlineData (BillingProductId.diamond6, 90, 0, 0)]
	[InlineData (BillingProductId.continueticket, 0, 1, 0)]
	[InlineData (BillingProductId.lifepoint, 0, 0, 5)]
	public void PaidPurchaseIsConsumedRecordedGrantedAndSaved (BillingProductId product, int diamonds, int tickets, int lives) {
		StartServer ();
		SaveData save = Persistent ();
		save.data.user_id = 42;
		save.data.chancePoint = 0;
		Global.deviceId = "device-1";
		GoogleIAB.testPurchaseAnswer = Pays ();
		List<string> consumed = new List<string> ();
		Action<GooglePurchase> onConsumed = p => consumed.Add (p.productId);
		// The consume event is static, so the handler is removed in finally to keep it from
		// leaking into later tests.
		GoogleIABManager.consumePurchaseSucceededEvent += onConsumed;
		try {
			RecordingBuyButton button = StoreButton (product);
			button.gameObject.SendMessage ("OnClick");
			Assert.True (RunUntil (() => button.calls.Contains ("Finally")));
			Assert.Equal (new[] { product.ToString () }, consumed);
			Assert.Equal (new[] { "Success", "Finally" }, button.calls);
			Assert.NotNull (button.lastOperation);
		} finally {
			GoogleIABManager.consumePurchaseSucceededEvent -= onConsumed;
		}
		// developer_payload is 42 because Pays() echoes the user_id sent as the payload.
		Assert.Contains ("insertBillingRecord [device_id=device-1&user_id=42&product_id=" + product + "&order_id=GPA.0001&purchase_token=token-1&signature=sig-1&developer_payload=42]", ServerLine ("insertBillingRecord"));
		Fresh (dataPath);
		save = Persistent ();
		Assert.Equal (new[] { diamonds, tickets, lives }, new[] { save.data.diamondPoint, save.data.continuePoint, save.data.chancePoint });
		Assert.Empty (EngineLoop.Exceptions);
	}

	// A purchase the store reports for another product or user, or one the server cannot record, grants nothing.
	[Theory]
	[InlineData ("diamond2", null, true)]
	[InlineData (null, "7", true)]
	[InlineData (null, null, false)]
	public void PurchaseNotMatchingOrNotRecordedGrantsNothing (string productId, string payload, bool serverUp) {
		if (serverUp) StartServer ();
		SaveData save = Persistent ();
		save.data.user_id = 42;
		GoogleIAB.testPurchaseAnswer = Pays (productId, payload);
		RecordingBuyButton button = StoreButton (BillingProductId.diamond6);
		button.gameObject.SendMessage ("OnClick");
		Assert.True (RunUntil (() => button.calls.Contains ("Finally")));
		Assert.Equal (new[] { "Failure", "Finally" }, button.calls);
		Assert.Equal (serverUp, button.lastOperation == null);
		Assert.Equal (0, save.data.diamondPoint);
	}

	[Theory]
	[InlineData ("Item1")]
	[InlineData ("Item2")]
	[InlineData ("Item3")]
	public void BillingSampleWithTheUnpaidStoreShowsTheFailure (string item) {
		BillingSample sample = new GameObject ("BillingSample").AddComponent<BillingSample> ();
		sample.text = Label ("Text");
		sample.gameObject.SendMessage (item);
		// An unpaid store yields exactly these two log lines.
		Assert.Equal ("InitializeSuccess 初期化が成功したので購入フェーズに移ります。\nPurchaseProductFailure 購入が失敗しました。\n", sample.text.text);
	}

	/// <summary>
	/// A matching purchase fills 12 lines ending in originalJson. A product or payload mismatch
	/// stops after 2 lines with the matching message.
	/// </summary>
	[Theory]
	[InlineData (null, null, 12, "PurchaseProductSuccess originalJson : {}")]
	[InlineData ("sampleproductid3", null, 2, "PurchaseProductSuccess productIdの不一致")]
	[InlineData (null, "other", 2, "PurchaseProductSuccess developerPayloadの不一致")]
	public void BillingSampleChecksAndShowsThePurchase (string productId, string payload, int lineCount, string lastLine) {
		GoogleIAB.testPurchaseAnswer = Pays (productId, payload);
		BillingSample sample = new GameObject ("BillingSample").AddComponent<BillingSample> ();
		sample.text = Label ("Text");
		sample.gameObject.SendMessage ("Item2");
		// The trailing newline is trimmed first so Split does not add an empty last line.
		string[] lines = sample.text.text.TrimEnd ('\n').Split ('\n');
		Assert.Equal (lineCount, lines.Length);
		Assert.Equal (lastLine, lines[lines.Length - 1]);
		Assert.Empty (EngineLoop.Exceptions);
	}

	/// <summary>
	/// Each part's object stays inactive, so its component is only referenced and never activated.
	/// </summary>
	static T Part<T> (string name) where T : Component {
		GameObject part = new GameObject (name);
		part.SetActive (false);
		return part.AddComponent<T> ();
	}

	static BuyDiamondButton DiamondButton (BuyDiamondWindow window, GameObject target, BuyButton.Category category, string success, int price) {
		BuyDiamondButton button = new GameObject (category + "BuyButton").AddComponent<BuyDiamondButton> ();
		button.buyDiamondWindow = window;
		button.target = target;
		button.category = category;
		button.successMethodName = success;
		// The sprite name is "shop_" plus the category, which BuyDiamondWindow shows, for example
		// shop_LifeUp.
		button.spriteName = "shop_" + category;
		button.itemName = category.ToString ();
		button.price = price;
		return button;
	}

	// The shop's part of the Stage scene: the stage manager (its stage start not run) with its windows and buy buttons.
	static StageModeManager Stage () {
		new GameObject ("MainManager").AddComponent<MainManager> ().enabled = false;
		GameObject go = new GameObject ("StageModeManager");
		go.SetActive (false);
		StageModeManager stage = go.AddComponent<StageModeManager> ();
		stage.enabled = false;
		stage.analyticsPageView = Part<Cross.Android.Analytics.AnalyticsPageView> ("AnalyticsPageView");
		stage.bubbleManager = Part<BubbleManager> ("BubbleManager");
		stage.bubbleManager.nextBubble = Part<Bubble> ("NextBubble");
		stage.bubbleManager.nextBubble.sprite = Part<UISprite> ("Sprite");
		stage.restTouchLabel = Label ("RestTouch");
		stage.resultWindow = Part<ResultWindow> ("ResultWindow");
		stage.resultWindow.resultLogo = Part<UISprite> ("ResultLogo");
		stage.resultWindow.window = Part<Window> ("Window");
		stage.starGauge1 = Part<StarGauge> ("StarGauge1");
		stage.starGauge2 = Part<StarGauge> ("StarGauge2");
		stage.starGauge3 = Part<StarGauge> ("StarGauge3");
		// All three star gauges share one gauge sprite.
		stage.starGauge1.gauge = stage.starGauge2.gauge = stage.starGauge3.gauge = Part<UISprite> ("Gauge");
		stage.continueWindow = Part<MessageWindow> ("ContinueWindow");
		stage.continueWindow.label = Label ("ContinueText");
		stage.starBubbleWindow = Part<MessageWindow> ("StarBubbleWindow");
		stage.diamondShopWindow = Part<MessageWindow> ("DiamondShopWindow");
		BuyDiamondWindow window = Part<BuyDiamondWindow> ("BuyDiamondWindow");
		window.itemSprite = Part<UISprite> ("ItemSprite");
		window.itemLabel = Label ("ItemName");
		window.priceLabel = Label ("Price");
		stage.lifePointBuyButton = DiamondButton (window, go, BuyButton.Category.LifeUp, "BuySuccessLifePoint", 3);
		stage.starBubbleBuyButton = DiamondButton (window, go, BuyButton.Category.StarBubble, "BuySuccessStarBubble", 2);
		stage.continueTicketBuyButton = StoreButton (BillingProductId.continueticket);
		// Activated only after every field is wired.
		go.SetActive (true);
		return stage;
	}

	// Retry without lives offers lives, a star bubble without one offers star bubbles; enough diamonds buy it.
	[Theory]
	[InlineData ("Retry", 1, "shop_LifeUp", "3", 5, "item_code=1&kind=2&stage=7&value=5&item_before=0&item_after=5&diamond_used=3&diamond_before=10&diamond_after=7")]
	[InlineData ("UseStarBubble", 11, "shop_StarBubble", "2", 3, "item_code=11&kind=2&stage=7&value=3&item_before=0&item_after=3&diamond_used=2&diamond_before=10&diamond_after=8")]
	public void DiamondsBuyTheOfferedItemAndTheChangeIsReported (string stageMethod, int itemCode, string sprite, string price, int items, string report) {
		StartServer ();
		SaveData save = Persistent ();
		Global.deviceId = "device-1";
		StageData.stageNumber = 7;
		save.data.chancePoint = 0;
		save.data.diamondPoint = 10;
		StageModeManager stage = Stage ();
		// Play is stopped before the offer; a completed purchase must clear stopFlag.
		stage.bubbleManager.stopFlag = true;
		stage.gameObject.SendMessage (stageMethod);
		BuyDiamondWindow window = stage.lifePointBuyButton.buyDiamondWindow;
		Assert.True (window.gameObject.activeSelf);
		Assert.Equal (new[] { sprite, price }, new[] { window.itemSprite.spriteName, window.priceLabel.text });
		window.gameObject.SendMessage ("Buy");
		Assert.False (window.gameObject.activeSelf);
		Assert.False (stage.bubbleManager.stopFlag);
		Assert.True (RunUntil (() => ServerLine ("insertUserItem") != null));
		Assert.Contains ("[device_id=device-1&" + report + "]", ServerLine ("insertUserItem"));
		Fresh (dataPath);
		save = Persistent ();
		// Item code 1 is checked against chancePoint, and any other code against starBubblePoint.
		Assert.Equal (items, itemCode == 1 ? save.data.chancePoint : save.data.starBubblePoint);
		Assert.Equal (10 - int.Parse (price), save.data.diamondPoint);
		Assert.Empty (EngineLoop.Exceptions);
	}

	[Fact]
	public void TooFewDiamondsOpenTheDiamondShopAndClosingResumesPlay () {
		SaveData save = Persistent ();
		save.data.chancePoint = 0;
		save.data.diamondPoint = 2;
		StageModeManager stage = Stage ();
		stage.gameObject.SendMessage ("Retry");
		BuyDiamondWindow window = stage.lifePointBuyButton.buyDiamondWindow;
		window.gameObject.SendMessage ("Buy");
		Assert.True (stage.diamondShopWindow.openFlag);
		Assert.False (window.gameObject.activeSelf);
		Assert.Equal (new[] { 2, 0 }, new[] { save.data.diamondPoint, save.data.chancePoint });
		stage.bubbleManager.stopFlag = true;
		stage.gameObject.SendMessage ("Retry");
		window.gameObject.SendMessage ("Close");
		Assert.False (window.gameObject.activeSelf);
		Assert.False (stage.bubbleManager.stopFlag);
		Assert.True (stage.bubbleManager.continueFlag);
		Assert.Equal (new[] { 2, 0 }, new[] { save.data.diamondPoint, save.data.chancePoint });
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Continuing without a ticket buys one through the store.
	[Theory]
	[InlineData (false, 0)]
	[InlineData (true, 1)]
	public void ContinueWithoutTicketBuysOneFromTheStore (bool paid, int tickets) {
		StartServer ();
		SaveData save = Persistent ();
		if (paid) GoogleIAB.testPurchaseAnswer = Pays ();
		StageModeManager stage = Stage ();
		stage.gameObject.SendMessage ("Continue");
		RecordingBuyButton button = (RecordingBuyButton)stage.continueTicketBuyButton;
		Assert.True (RunUntil (() => button.calls.Contains ("Finally")));
		Assert.Equal (paid ? "Success" : "Failure", button.calls[0]);
		Assert.Equal (tickets, save.data.continuePoint);
		Assert.Empty (EngineLoop.Exceptions);
	}

	// Every item change the stage makes reaches the server with its nine values.
	[Theory]
	[InlineData ("GetDiamond", "item_code=21&kind=2&stage=10007&value=1&item_before=4&item_after=5&diamond_used=0&diamond_before=0&diamond_after=0")]
	[InlineData ("UseStarBubble", "item_code=11&kind=1&stage=10007&value=2&item_before=1&item_after=0&diamond_used=0&diamond_before=4&diamond_after=4")]
	[InlineData ("Continue", "item_code=3&kind=1&stage=10007&value=2&item_before=1&item_after=0&diamond_used=0&diamond_before=4&diamond_after=4")]
	public void StageItemChangesReachTheServerWithNineValues (string stageMethod, string report) {
		StartServer ();
		SaveData save = Persistent ();
		Global.deviceId = "device-1";
		WorldManager.worldMode = WorldManager.Mode.Difficult;
		StageData.stageNumber = 7;
		save.data.diamondPoint = 4;
		save.data.starBubblePoint = 1;
		save.data.continuePoint = 1;
		StageModeManager stage = Stage ();
		stage.restTouch = 2;
		stage.gameObject.SendMessage (stageMethod);
		Assert.True (RunUntil (() => ServerLine ("insertUserItem") != null));
		Assert.Contains ("[device_id=device-1&" + report + "]", ServerLine ("insertUserItem"));
		Assert.Empty (EngineLoop.Exceptions);
	}
}

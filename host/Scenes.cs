/*
 * Maps six scene names to builder methods and limits what the NextBubble physics layer collides
 * with. Every builder starts with Common, which adds a fresh Manager object and a UI root holding
 * the main camera, then creates its objects and wires them by assigning component fields. Buttons
 * are sprites with a BoxCollider and a TouchMessage; its list of target and method-name pairs,
 * plus an optional scene name, says what a tap does. Stage and Endless share Stage, Classic and
 * TimeEndless share TimeMode, and both call Play for the board, shooter, score, result and menu
 * windows before adding their own parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cross;
using Cross.Android;
using Cross.Android.Ad;
using Cross.Android.Analytics;

// The host's scene builders: each creates the objects, components and field values its Unity scene held.
// Positions are NGUI pixels under a root scaled 2/Screen.height (the camera sees 2 world units high); art is sprite names only.
public static class Scenes {

	/// <summary>
	/// These are the names Program loads first (ModeSelect) and the names the buttons below carry
	/// as scene names, so a change here must match both.
	/// </summary>
	public static void Register () {
		EngineLoop.RegisterScene ("ModeSelect", ModeSelect);
		EngineLoop.RegisterScene ("StageSelect000", StageSelect);
		EngineLoop.RegisterScene ("Stage", () => Stage (false));
		EngineLoop.RegisterScene ("Endless", () => Stage (true));
		EngineLoop.RegisterScene ("Classic", () => TimeMode (true));
		EngineLoop.RegisterScene ("TimeEndless", () => TimeMode (false));
		// NextBubble first ignores all 32 layers, itself included, and the loop below turns
		// collisions back on for the three bubble layers only; in the other order the blanket
		// ignore would undo them.
		int next = LayerMask.NameToLayer ("NextBubble");
		for (int i = 0; i < 32; i++) {
			Physics.IgnoreLayerCollision (next, i, true);
		}
		foreach (string layer in new string[] { "Bubble", "TargetBubble", "TransparentBubble" }) {
			Physics.IgnoreLayerCollision (next, LayerMask.NameToLayer (layer), false);
		}
	}

	// ---- helpers ----
	static GameObject Obj (string name, Transform parent, float x = 0f, float y = 0f, bool active = true) {
		// A root object gets scale 2/Screen.height, so one local unit of its children is one
		// screen pixel: on a 960-pixel screen the scale is 1/480, a child at y 440 sits about 0.92
		// world units up, and the camera's size of 1 shows y from -480 to 480. Children keep scale
		// one, so every x and y in this file is in those pixels. Activation is set last, after
		// parenting and placement.
		GameObject go = new GameObject (name);
		go.transform.parent = parent;
		go.transform.localPosition = new Vector3 (x, y, 0f);
		go.transform.localScale = parent == null ? Vector3.one * (2f / Screen.height) : Vector3.one;
		go.SetActive (active);
		return go;
	}

	/// <summary>
	/// Lets send lists hold either a component or an object: any component, Transform included,
	/// resolves to its GameObject, null passes through as null, and any other type throws on the
	/// cast.
	/// </summary>
	static GameObject Go (object o) {
		return o is Component ? ((Component)o).gameObject : (GameObject)o;
	}

	static UISprite Sprite (string name, Transform parent, string sprite, float x = 0f, float y = 0f, bool active = true) {
		UISprite s = Obj (name, parent, x, y, active).AddComponent<UISprite> ();
		s.spriteName = sprite;
		return s;
	}

	/// <summary>
	/// Same as Sprite but adds a UIFilledSprite, which the screen command prints with its fill
	/// amount; it is always active at the parent's origin.
	/// </summary>
	static UISprite Filled (string name, Transform parent, string sprite) {
		UISprite s = Obj (name, parent).AddComponent<UIFilledSprite> ();
		s.spriteName = sprite;
		return s;
	}

	static UILabel Label (string name, Transform parent, string text = "", float x = 0f, float y = 0f) {
		UILabel l = Obj (name, parent, x, y).AddComponent<UILabel> ();
		l.text = text;
		return l;
	}

	// sends: target, method, target, method...
	static TouchMessage Button (string name, Transform parent, string sprite, float x, float y, string scene, params object[] sends) {
		// Pairs are read two at a time, so passing go, 'Play' adds one send and a trailing
		// unpaired item is ignored; a method entry that is not a string throws on the cast. The
		// BoxCollider is what the host's click command looks for, and a null scene means the tap
		// only sends messages.
		UISprite s = Sprite (name, parent, sprite, x, y);
		s.gameObject.AddComponent<BoxCollider> ();
		TouchMessage t = s.gameObject.AddComponent<TouchMessage> ();
		t.nextSceneName = scene;
		for (int i = 0; i + 1 < sends.Length; i += 2) {
			t.sendObjects.Add (new TouchMessage.SendObject { sendObject = Go (sends[i]), methodName = (string)sends[i + 1] });
		}
		return t;
	}

	/// <summary>
	/// Returns the same button so calls can nest, as in Opens (Button (...), window).
	/// </summary>
	static TouchMessage Opens (TouchMessage button, Component window) {
		button.gameObject.AddComponent<UIButtonActivate> ().target = window.gameObject;
		return button;
	}

	/// <summary>
	/// Reads pairs as Button does; with no arguments it returns an empty list, not null.
	/// </summary>
	static List<CallMethod> Calls (params object[] calls) {
		List<CallMethod> list = new List<CallMethod> ();
		for (int i = 0; i + 1 < calls.Length; i += 2) {
			list.Add (new CallMethod { target = Go (calls[i]), methodName = (string)calls[i + 1] });
		}
		return list;
	}

	/// <summary>
	/// The window is deactivated only after its Back sprite and Label are added, so those children
	/// stay active themselves and appear once the window is activated.
	/// </summary>
	static MessageWindow Dialog (string name, Transform parent) {
		GameObject go = Obj (name, parent);
		MessageWindow w = go.AddComponent<MessageWindow> ();
		Sprite ("Back", go.transform, "window");
		w.label = Label ("Label", go.transform, "", 0f, 60f);
		go.SetActive (false);
		return w;
	}

	// ---- in every scene ----
	static Transform Common () {
		// Persistent runs on every scene build, so each scene gets its own Manager object as a
		// second root beside UI Root. The MainCamera tag is what Camera.main finds, which the
		// ModeSelect banner uses.
		Persistent ();
		GameObject root = Obj ("UI Root", null);
		GameObject cam = Obj ("Camera", root.transform);
		cam.tag = "MainCamera";
		Camera camera = cam.AddComponent<Camera> ();
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		return root.transform;
	}

	/// <summary>
	/// Fills the Manager's components directly: SaveData gets an empty stageStars list, and the
	/// information dialog gets OK and Cancel buttons that first send their handler to the Manager
	/// and then Close to the dialog.
	/// </summary>
	static void Persistent () {
		GameObject go = Obj ("Manager", null);
		go.AddComponent<UniqueGameobject> ();
		SaveData save = go.AddComponent<SaveData> ();
		save.oRMAccess = go.AddComponent<ORMAccess> ();
		save.data = new SaveData.Data { stageStars = new List<int> () };
		save.stageStarsData = new SaveData.StageStarsData ();
		go.AddComponent<AudioSource> ();
		MainManager main = go.AddComponent<MainManager> ();
		main.touchSound = Obj ("TouchSound", go.transform).AddComponent<AudioSource> ();
		main.initTitleCallMethodList = new List<CallMethod> ();
		MessageWindow info = Dialog ("InformationDialog", go.transform);
		main.informationDialog = info;
		main.informationDialogTitle = Label ("Title", info.transform, "", 0f, 150f);
		main.positiveMessage = Button ("Positive", info.transform, "button", -120f, -120f, null, go, "InformationDialogPositive", info, "Close");
		// The second TouchMessage on the OK button is given the same sendObjects list object, not
		// a copy, so a send added to either appears on both; its onClickFlag is set false.
		main.positiveMessageVerCheck = main.positiveMessage.gameObject.AddComponent<TouchMessage> ();
		main.positiveMessageVerCheck.sendObjects = main.positiveMessage.sendObjects;
		main.positiveMessageVerCheck.onClickFlag = false;
		main.informationDialogPositiveObject = main.positiveMessage.gameObject;
		main.informationDialogPositiveLabel = Label ("Label", main.positiveMessage.transform, "OK");
		main.informationDialogNegativeObject = Button ("Negative", info.transform, "button", 120f, -120f, null, go, "InformationDialogNegative", info, "Close").gameObject;
		main.informationDialogNegativeLabel = Label ("Label", main.informationDialogNegativeObject.transform, "Cancel");
		SceneManager2 scene = go.AddComponent<SceneManager2> ();
		scene.fadeSprite = Sprite ("Fade", go.transform, "black");
		scene.fillterSprite = Sprite ("Filter", go.transform, "filter");
		scene.fadeTime = 0.5f;
		go.AddComponent<AndroidManager> ();
		go.AddComponent<AndroidBackButton> ();
		AdManager ad = go.AddComponent<AdManager> ();
		ad.adTable.adList = new AdTable.Ad[] { new AdTable.Ad { adSetting = AdSetting.Banner, company = 1, percentage = 100 } };
		ad.adTable.statusList = new AdTable.Status[] { new AdTable.Status { adSetting = AdSetting.Exit, string01 = "http://more.example/", string02 = "More" } };
		// The two unit-based sections share this one Unit instance and all three Nend slots share
		// one Spot, so changing a field on one slot changes the others.
		AdManager.InfomationData.Unit unit = new AdManager.InfomationData.Unit { adUnitId = "ca-app-pub-0000000000000000/0000000000" };
		AdManager.InfomationData.Spot spot = new AdManager.InfomationData.Spot { spotID = "0", apiKey = "0" };
		ad.adInfomationData = new AdManager.InfomationData {
			mediation = new AdManager.InfomationData.Mediation { banner = unit, interstitial = unit },
			adMob = new AdManager.InfomationData.AdMob { interstitial = unit, dialog = unit },
			nend = new AdManager.InfomationData.Nend { interstitial = spot, icon = spot, dialog = spot },
			aster = new AdManager.InfomationData.Aster { icon = new AdManager.InfomationData.AsterIcon { mediaCode = "0" } },
			gameFeat = new AdManager.InfomationData.GameFeat { icon = new AdManager.InfomationData.GameFeatIcon { span = "0" } },
			directTap = new AdManager.InfomationData.DirectTap { icon = new AdManager.InfomationData.DirectTapIcon { appCode = "0" } },
			appliPromotion = new AdManager.InfomationData.AppliPromotion { interstitial = new AdManager.InfomationData.AppliPromotionInterstitial { androidAppKey = "0" } },
		};
	}

	/// <summary>
	/// The heart group sits at top left (-200, 420) and only its filter starts inactive. Base and
	/// frame are scaled to 40 pixels, and fallTarget is created at the parent's origin, not under
	/// the heart.
	/// </summary>
	static Heart Hearts (Transform parent) {
		GameObject go = Obj ("Heart", parent, -200f, 420f);
		Heart heart = go.AddComponent<Heart> ();
		heart.animeFilter = Sprite ("HeartFilter", go.transform, "filter", 0f, 0f, false).gameObject;
		heart.heartBase = Sprite ("HeartBase", go.transform, "life").gameObject;
		heart.heartFrame = Sprite ("HeartFrame", go.transform, "life_frame").gameObject;
		heart.heartBase.transform.localScale = heart.heartFrame.transform.localScale = new Vector3 (40f, 40f, 1f);
		heart.fallTarget = Obj ("HeartTarget", parent);
		heart.heartParticle = Obj ("HeartParticle", go.transform).AddComponent<ParticleSystem> ();
		heart.heartLoopParticle = Obj ("HeartLoopParticle", go.transform).AddComponent<ParticleSystem> ();
		heart.heartSound = go.AddComponent<AudioSource> ();
		return heart;
	}

	/// <summary>
	/// A null target makes the filter and gear buttons send the method to the gear object itself,
	/// which is how ModeSelect passes Open. The sound, notification and shop buttons stack downward
	/// at y -90, -180 and -270 under the gear.
	/// </summary>
	static GearSetting Gear (Transform parent, GameObject target, string method, GameObject shop, string shopMethod) {
		GameObject go = Obj ("Gear", parent, 250f, 420f);
		GearSetting gear = go.AddComponent<GearSetting> ();
		target = target ?? go;
		gear.alphaSpeed = 0.1f;
		gear.filter = Button ("GearFilter", go.transform, "filter", 0f, 0f, null, target, method).gameObject;
		gear.filter.SetActive (false);
		gear.GearSprite = Button ("GearButton", go.transform, "setting", 0f, 0f, null, target, method).GetComponent<UISprite> ();
		gear.GearSprite.transform.localEulerAngles = new Vector3 (0f, 0f, 180f);
		gear.SoundSprite = Sprite ("Sprite", Button ("SoundButton", go.transform, "menu_button", 0f, -90f, null, go, "ToggleMute").transform, "menu_sound_on");
		gear.NotificationSprite = Sprite ("Sprite", Button ("NotificationButton", go.transform, "menu_button", 0f, -180f, null, go, "ToggleNotification").transform, "menu_life_on");
		// With no shopMethod the shop button opens the shop window through UIButtonActivate, so
		// shop must not be null; with one, as in Stage, it sends that method to shop instead.
		TouchMessage shopButton = shopMethod == null ? Opens (Button ("ShopButton", go.transform, "menu_button", 0f, -270f, null), shop.transform)
			: Button ("ShopButton", go.transform, "menu_button", 0f, -270f, null, shop, shopMethod);
		gear.ShopSprite = Sprite ("Sprite", shopButton.transform, "menu_shop");
		return gear;
	}

	/// <summary>
	/// Six product buttons run down from y 200 in steps of 70, so Diamond1 is at 200 and Diamond6
	/// at -150, each with BillingProductId i for i from 0 to 5 and a Price label 150 pixels to its
	/// right.
	/// </summary>
	static MessageWindow DiamondShopWindow (Transform parent, params object[] closeSends) {
		MessageWindow w = Dialog ("DiamondShopWindow", parent);
		DiamondShop shop = w.gameObject.AddComponent<DiamondShop> ();
		UILabel[] values = new UILabel[6];
		for (int i = 0; i < 6; i++) {
			GameObject b = Button ("Diamond" + (i + 1), w.transform, "diamond_" + (i + 1), 0f, 200f - 70f * i, null).gameObject;
			BillingControllerCustom billing = b.AddComponent<BillingControllerCustom> ();
			billing.billingProductId = (BillingProductId)i;
			billing.publicKey = "BASE64_PUBLIC_KEY";
			values[i] = Label ("Price", b.transform, "", 150f, 0f);
		}
		shop.velue1 = values[0];
		shop.velue2 = values[1];
		shop.velue3 = values[2];
		shop.velue4 = values[3];
		shop.velue5 = values[4];
		shop.velue6 = values[5];
		// Close on the window comes first in the list, followed by the caller's pairs, such as
		// Stage's go and BuyStop.
		List<object> sends = new List<object> { w, "Close" };
		sends.AddRange (closeSends);
		Button ("CloseButton", w.transform, "back", 0f, -300f, null, sends.ToArray ());
		return w;
	}

	// ---- ModeSelect ----
	static void ModeSelect () {
		// Only the stage button has no scene name and sends SetStageSelect; the Endless, Classic
		// and TimeEndless buttons each carry their scene and all send the same SetEndless to the
		// manager.
		Transform ui = Common ();
		GameObject go = Obj ("ModeSelectManager", ui);
		go.AddComponent<ModeSelectManager> ().stageButton = Button ("StageButton", ui, "mode_stage", 0f, 150f, null, go, "SetStageSelect");
		Button ("EndlessButton", ui, "mode_endless", 0f, 50f, "Endless", go, "SetEndless");
		Button ("ClassicButton", ui, "mode_classic", 0f, -50f, "Classic", go, "SetEndless");
		Button ("TimeEndlessButton", ui, "mode_time_endless", 0f, -150f, "TimeEndless", go, "SetEndless");
		Button ("MoreButton", ui, "more", -200f, -400f, null).gameObject.AddComponent<MoreButton2> ();
		Button ("GameFeatButton", ui, "gamefeat", 200f, -400f, null).gameObject.AddComponent<GameFeatButton> ();
		Hearts (ui);
		MessageWindow shop = DiamondShopWindow (ui);
		// Passing null for target and shopMethod makes the gear buttons send Open to the gear
		// itself and makes its shop button open this diamond shop window.
		Gear (ui, null, "Open", shop.gameObject, null);
		LoginBonusWindow (ui);
		GiftWindow (ui);
		EventWindows (ui);
		AdController banner = Obj ("Banner", ui, 0f, -440f).AddComponent<AdController> ();
		banner.transform.localScale = AdController.Scale.Banner;
		banner.adType = AdController.AdType.Banner;
		banner.adSetting = AdSetting.Banner;
		banner.target = banner.gameObject;
		// Camera.main finds the camera Common tagged MainCamera.
		banner.camera = Camera.main;
	}

	/// <summary>
	/// Builds one bonus cell as bonusBase, made of frame, breathing icon, filter and check, and
	/// stores an eight-entry items list that repeats Heart, Continue, Heart, Diamond twice.
	/// BonusParticle starts inactive and is set on no field.
	/// </summary>
	static void LoginBonusWindow (Transform ui) {
		GameObject go = Obj ("LoginBonus", ui);
		LoginBonus bonus = go.AddComponent<LoginBonus> ();
		bonus.Filter = Sprite ("Filter", go.transform, "filter").gameObject;
		bonus.loginBonusLogo = Sprite ("Logo", go.transform, "login_bonus", 0f, 330f);
		bonus.window = Obj ("Window", go.transform).AddComponent<Window> ();
		Transform window = bonus.window.transform;
		Obj ("BonusParticle", window, 0f, 0f, false).AddComponent<ParticleSystem> ();
		bonus.totalLabel = Label ("TotalLabel", window, "", 0f, 250f);
		bonus.continueLabel = Label ("ContinueLabel", window, "", 0f, 200f);
		GameObject b = Obj ("Bonus", window, 0f, 30f);
		Sprite ("BonusFrame", b.transform, "login_bonus_frame_1");
		BreathMove breath = Sprite ("BonusIcon", b.transform, "life").gameObject.AddComponent<BreathMove> ();
		breath.sclMoveRadius = new Vector3 (0.1f, 0.1f, 0f);
		breath.sclMoveSpeed = new Vector3 (2f, 2f, 0f);
		Sprite ("BonusFilter", b.transform, "login_bonus_filter");
		Sprite ("BonusCheck", b.transform, "login_bonus_check");
		bonus.bonusBase = b;
		bonus.offsetPos = new Vector3 (120f, 130f, 0f);
		bonus.bonusTotalY = 2;
		bonus.items = new List<LoginBonus.Items> { LoginBonus.Items.Heart, LoginBonus.Items.Continue, LoginBonus.Items.Heart, LoginBonus.Items.Diamond,
			LoginBonus.Items.Heart, LoginBonus.Items.Continue, LoginBonus.Items.Heart, LoginBonus.Items.Diamond };
		// The close button sends lowercase close to the LoginBonus object.
		Button ("CloseButton", window, "close", 0f, -250f, null, go, "close");
	}

	/// <summary>
	/// The gift window starts inactive; the gift button both sends ClickOpenButton and activates
	/// the window through Opens.
	/// </summary>
	static void GiftWindow (Transform ui) {
		GameObject go = Obj ("Gift", ui);
		GiftWinodw gift = go.AddComponent<GiftWinodw> ();
		Window window = Obj ("GiftWindow", go.transform, 0f, 0f, false).AddComponent<Window> ();
		gift.openButton = Opens (Button ("GiftButton", go.transform, "gift", -250f, 300f, null, go, "ClickOpenButton"), window).gameObject;
		gift.newLabel = Label ("NewLabel", gift.openButton.transform, "NEW", 0f, 40f);
		gift.giftTabLabel = Label ("Label", Button ("GiftTab", window.transform, "tab", -100f, 300f, null, go, "GetList").transform);
		gift.recordTabLabel = Label ("Label", Button ("RecordTab", window.transform, "tab", 100f, 300f, null, go, "GetHistory").transform);
		gift.draggablePanel = Obj ("Panel", window.transform).AddComponent<UIPanel> ();
		// The clipped area is 560 by 500 pixels centred on the panel.
		gift.draggablePanel.clipRange = new Vector4 (0f, 0f, 560f, 500f);
		gift.dragCollider = Obj ("DragCollider", window.transform).AddComponent<UIDragPanelContents> ();
		// The single GiftIndex row built here at y 200 is stored as indexOriginal; its insert-time
		// and get-time labels share one position, and its Get button sends OnClick to the row
		// itself.
		GiftIndex index = Obj ("GiftIndex", gift.draggablePanel.transform, 0f, 200f).AddComponent<GiftIndex> ();
		index.background = Sprite ("Background", index.transform, "gift_frame");
		index.icon = Sprite ("Icon", index.transform, "life", -220f, 0f);
		index.textLabel = Label ("Text", index.transform, "", -40f, 20f);
		index.insertTimeLabel = Label ("InsertTime", index.transform, "", -40f, -20f);
		index.getTimeLabel = Label ("GetTime", index.transform, "", -40f, -20f);
		index.getCountLabel = Label ("Count", index.transform, "", -180f, -30f);
		index.getButton = Button ("GetButton", index.transform, "button", 210f, 0f, null, index, "OnClick");
		Label ("Label", index.getButton.transform, "Get");
		gift.indexOriginal = index;
		Button ("CloseButton", window.transform, "close", 0f, -320f, null, window, "Close");
	}

	static void EventWindows (Transform ui) {
		GameObject go = Obj ("Event", ui);
		EventWindow ev = go.AddComponent<EventWindow> ();
		// The event dialog is parented to the UI root, not to the Event object, while the world
		// button that sends OpenEventWindow sits under Event with an inactive lock sprite.
		ev.eventWindow = Dialog ("EventWindow", ui);
		Transform w = ev.eventWindow.transform;
		ev.eventWindowLogoSprite = Sprite ("Logo", w, "event", 0f, 300f);
		TouchMessage world = Button ("EventWorldButton", go.transform, "stage_icon_3", 220f, 250f, null, go, "OpenEventWindow");
		ev.eventWorldButton = world.gameObject;
		ev.eventWorldButtonSprite = world.GetComponent<UISprite> ();
		ev.lockSprite = Sprite ("Lock", world.transform, "lock", 0f, 0f, false).gameObject;
		ev.wednesdayButton = EventButton ("WednesdayButton", w, 120f);
		ev.event1Button = EventButton ("Event1Button", w, -60f);
		// Passing the Transform w works because Go resolves any component to its object.
		Button ("CloseButton", w, "close", 0f, -300f, null, w, "Close");
	}

	/// <summary>
	/// The button has no sends, and its Title, Icon and Date children are stored on no field;
	/// callers keep only the returned object.
	/// </summary>
	static GameObject EventButton (string name, Transform parent, float y) {
		GameObject b = Button (name, parent, "frame_9_1", 0f, y, null).gameObject;
		Label ("Title", b.transform, "", 0f, 40f);
		Sprite ("Icon", b.transform, "lock", -180f, 0f);
		Label ("Date", b.transform, "", 100f, -30f);
		return b;
	}

	// ---- StageSelect000 ----
	static void StageSelect () {
		// One StageIcon is built per stage number from 1 to StageData.stageTotal and kept in that
		// order in stageIcons.
		Transform ui = Common ();
		GameObject go = Obj ("StageSelectManager", ui);
		StageSelectManager manager = go.AddComponent<StageSelectManager> ();
		manager.stageIcons = new List<StageIcon> ();
		for (int i = 1; i <= StageData.stageTotal; i++) {
			manager.stageIcons.Add (Icon (ui, i));
		}
		manager.cursor = Sprite ("Cursor", ui, "cursor").gameObject;
		MessageWindow ready = Dialog ("ReadyWindow", ui);
		manager.readyWindow = ready;
		manager.itemCountLabels = new List<UILabel> ();
		manager.itemCheckObjects = new List<GameObject> ();
		string[] items = { "Bomb", "AllColor", "SameColor", "Reflection" };
		string[] sprites = { "block_18_1", "block_19_1", "block_22_1", "item_reflection" };
		for (int i = 0; i < items.Length; i++) {
			// Items sit at x -180, -60, 60 and 180, each sending Toggle plus its name, such as
			// ToggleBomb; count labels and check sprites are added in the same order, so index i
			// of both lists belongs to items[i].
			TouchMessage b = Button (items[i], ready.transform, sprites[i], -180f + 120f * i, -40f, null, go, "Toggle" + items[i]);
			manager.itemCountLabels.Add (Label ("Count", b.transform, "", 0f, -50f));
			manager.itemCheckObjects.Add (Sprite ("Check", b.transform, "check", 0f, 0f, false).gameObject);
		}
		Button ("PlayButton", ready.transform, "play", 0f, -180f, null, go, "Play");
		Button ("CloseButton", ready.transform, "close", 0f, -280f, null, ready, "Close");
		manager.heart = Hearts (ui);
		Button ("BackButton", ui, "back", -240f, -420f, "ModeSelect");
	}

	/// <summary>
	/// Icons fill four columns from the top left: for stage 6, (6-1)%4 and (6-1)/4 are both 1,
	/// giving x -65 and y 90. All three digit sprites start as num_0; lockIcon holds the Lock
	/// sprite and lockObject the inactive Clear sprite.
	/// </summary>
	static StageIcon Icon (Transform parent, int number) {
		TouchMessage button = Button (number.ToString (), parent, "frame_6_1", -195f + 130f * ((number - 1) % 4), 250f - 160f * ((number - 1) / 4), null);
		StageIcon icon = button.gameObject.AddComponent<StageIcon> ();
		Transform t = icon.transform;
		icon.sprite = button.GetComponent<UISprite> ();
		icon.num3 = Sprite ("Num3", t, "num_0", -35f, 10f);
		icon.num2 = Sprite ("Num2", t, "num_0", -14f, 10f);
		icon.num1 = Sprite ("Num1", t, "num_0", 7f, 10f);
		icon.lockIcon = Sprite ("Lock", t, "frame_6_lock").gameObject;
		icon.lockObject = Sprite ("Clear", t, "clear", 0f, 40f, false).gameObject;
		icon.star1 = Sprite ("Star1", t, "star_0", -30f, -40f);
		icon.star2 = Sprite ("Star2", t, "star_0", 0f, -45f);
		icon.star3 = Sprite ("Star3", t, "star_0", 30f, -40f);
		return icon;
	}

	// ---- Stage / Endless ----
	static void Stage (bool endless) {
		Transform ui = Common ();
		GameObject go = Obj ("GameManager", ui);
		StageModeManager stage = go.AddComponent<StageModeManager> ();
		stage.endlessFlag = endless;
		stage.analyticsPageView = go.AddComponent<AnalyticsPageView> ();
		Play (ui, stage, stage, true);
		// The three star gauges share y -420 from Gauge and sit at x -150, -50 and 100.
		stage.starGauge1 = Gauge ("StarGauge1", ui, -150f);
		stage.starGauge2 = Gauge ("StarGauge2", ui, -50f);
		stage.starGauge3 = Gauge ("StarGauge3", ui, 100f);
		stage.clearBubbleA = Sprite ("ClearBubble", ui, "diamond", -250f, 330f, false).gameObject;
		stage.clearBubbleARestLabel = Label ("Rest", stage.clearBubbleA.transform, "", 30f, 0f);
		stage.restTouchLabel = Label ("RestTouch", ui, "", 120f, -330f);
		stage.stageNumberText = Label ("StageNumber", ui, "", -250f, 440f);
		// This reads stage.menuWindow, which Play created above, so Play must run before this
		// line.
		stage.backButtons = new List<TouchMessage> { Button ("BackButton", stage.menuWindow.transform, "back", 0f, -100f, null) };
		Button ("PlusButton", ui, "plus", 250f, -330f, null, go, "OnClickBubblePlusButton");
		Button ("StarBubbleButton", ui, "block_26_1", 250f, -420f, null, go, "OnClickStarBubbleButton");
		Button ("ShopButton", ui, "menu_shop", 250f, -240f, null, go, "OnClickShopButton");

		// The buy window starts inactive; both BuyDiamondButton entries point at it, and it is
		// also the CountDown's frontObject.
		BuyDiamondWindow buy = Obj ("BuyDiamondWindow", ui, 0f, 0f, false).AddComponent<BuyDiamondWindow> ();
		buy.itemSprite = Sprite ("Item", buy.transform, "life", 0f, 100f);
		buy.itemLabel = Label ("ItemName", buy.transform, "", 0f, 40f);
		buy.priceLabel = Label ("Price", buy.transform, "", 0f, 0f);
		Button ("BuyButton", buy.transform, "buy", -100f, -150f, null, buy, "Buy");
		Button ("CloseButton", buy.transform, "close", 100f, -150f, null, buy, "Close");

		stage.shopWindow = Dialog ("ShopWindow", ui);
		Transform shop = stage.shopWindow.transform;
		stage.continueTicketBuyButton = Button ("ContinueTicketBuyButton", shop, "ball", 0f, 100f, null).gameObject.AddComponent<BillingControllerCustom> ();
		stage.continueTicketBuyButton.billingProductId = BillingProductId.continueticket;
		stage.continueTicketBuyButton.publicKey = "BASE64_PUBLIC_KEY";
		// Life and star-bubble purchases go through the buy window with price 5 and 3, naming the
		// manager as target with BuySuccessLifePoint or BuySuccessStarBubble, while the continue
		// ticket uses its billing component directly.
		stage.lifePointBuyButton = ShopButton ("LifePointBuyButton", shop, 0f, buy, go, BuyButton.Category.LifeUp, "BuySuccessLifePoint", "life", "Life x5", 5);
		stage.starBubbleBuyButton = ShopButton ("StarBubbleBuyButton", shop, -100f, buy, go, BuyButton.Category.StarBubble, "BuySuccessStarBubble", "block_26_1", "Break bubble x3", 3);
		stage.shopLifeList = new List<UILabel> { Label ("Count", stage.lifePointBuyButton.transform, "", 100f, 0f) };
		stage.shopContinueList = new List<UILabel> { Label ("Count", stage.continueTicketBuyButton.transform, "", 100f, 0f) };
		stage.shopStarBubbleList = new List<UILabel> { Label ("Count", stage.starBubbleBuyButton.transform, "", 100f, 0f) };
		stage.shopLifeLimitPlusList = new List<UILabel> { Label ("LifeMax", shop, "", 0f, -180f) };
		stage.shopDiamondList = new List<UILabel> { Label ("Diamond", Button ("DiamondButton", shop, "diamond", 0f, -240f, null, go, "OpenDiamondShopWindow").transform, "", 100f, 0f) };
		// Closing the shop sends Close to it and then BuyStop to the manager; the diamond shop
		// window below gets the same BuyStop pair through closeSends.
		Button ("CloseButton", shop, "close", 0f, -320f, null, stage.shopWindow, "Close", go, "BuyStop");
		stage.diamondShopWindow = DiamondShopWindow (ui, go, "BuyStop");
		// Both target and shopMethod are given, so the gear's shop button sends OpenShopWindow to
		// the manager instead of activating a window.
		stage.gearSetting = Gear (ui, go, "OpenGearSetting", go, "OpenShopWindow");

		stage.continueWindow = Dialog ("ContinueWindow", ui);
		Transform cont = stage.continueWindow.transform;
		stage.continueYesButton = Button ("ContinueYes", cont, "logo_1", -120f, -120f, null, go, "Continue").GetComponent<UISprite> ();
		stage.continueNoButton = Button ("ContinueNo", cont, "logo_31", 120f, -120f, null, go, "OpenGameOver").GetComponent<UISprite> ();
		GameObject count = Obj ("CountDown", cont, 0f, 0f);
		// The countdown starts at 5 and, like the No button, sends OpenGameOver to the manager.
		stage.countDown = count.AddComponent<CountDown> ();
		stage.countDown.backSprite = Filled ("Back", count.transform, "count_back");
		stage.countDown.numberSprite = Sprite ("Number", count.transform, "num_5");
		stage.countDown.numberStart = 5;
		stage.countDown.frontObject = buy.gameObject;
		stage.countDown.sendObjects = new List<CountDown.SendObject> { new CountDown.SendObject { sendObject = go, methodName = "OpenGameOver" } };

		stage.starBubbleWindow = Dialog ("StarBubbleWindow", ui);
		Button ("Yes", stage.starBubbleWindow.transform, "logo_1", -120f, -120f, null, go, "UseStarBubble");
		Button ("No", stage.starBubbleWindow.transform, "logo_31", 120f, -120f, null, go, "CloseStarBubbleWindow");

		stage.itemGetWindow = Dialog ("ItemGetWindow", ui);
		Transform get = stage.itemGetWindow.transform;
		stage.itemGetLogo = Sprite ("Logo", get, "logo_33", 0f, 250f);
		Sprite ("GetItemSprite", get, "diamond", 0f, 120f);
		Label ("GetItemName", get, "", 0f, 40f);
		Label ("GetPowerText", get, "", 0f, 0f);
		// OK sends GetDiamond to the manager before Close to the window.
		Button ("OkButton", get, "ok", 0f, -150f, null, go, "GetDiamond", stage.itemGetWindow, "Close");
	}

	static StarGauge Gauge (string name, Transform parent, float x) {
		StarGauge gauge = Obj (name, parent, x, -420f).AddComponent<StarGauge> ();
		gauge.gauge = Filled ("Gauge", gauge.transform, "gauge_star");
		return gauge;
	}

	/// <summary>
	/// The sprite name is used both for the button's own sprite and as the component's spriteName
	/// field.
	/// </summary>
	static BuyDiamondButton ShopButton (string name, Transform parent, float y, BuyDiamondWindow window, GameObject target, BuyButton.Category category, string success, string sprite, string item, int price) {
		BuyDiamondButton b = Button (name, parent, sprite, 0f, y, null).gameObject.AddComponent<BuyDiamondButton> ();
		b.buyDiamondWindow = window;
		b.target = target;
		b.category = category;
		b.successMethodName = success;
		b.spriteName = sprite;
		b.itemName = item;
		b.price = price;
		return b;
	}

	// ---- Classic / TimeEndless (ClassicModeManager, EndlessModeManager) ----
	static void TimeMode (bool classic) {
		// Classic gets ClassicModeManager and TimeEndless gets EndlessModeManager; casting one arm
		// to GameManager gives the conditional a common type.
		Transform ui = Common ();
		GameObject go = Obj ("GameManager", ui);
		GameManager manager = classic ? (GameManager)go.AddComponent<ClassicModeManager> () : go.AddComponent<EndlessModeManager> ();
		// the timed scenes have no StageModeManager in play: Score and ResultWindow read this one's endlessFlag and starTotal
		StageModeManager none = Obj ("StageModeManager", ui, 0f, 0f, false).AddComponent<StageModeManager> ();
		// With stageMode false the board's diamond-end and shoot-success lists stay empty, and
		// retry and back in the result window work by scene instead of sends.
		Play (ui, manager, none, false);
		GameObject gauge = Obj ("TimeGauge", ui, 0f, 440f);
		manager.timeGauge = gauge.AddComponent<TimeGauge> ();
		manager.timeGauge.gauge = Filled ("Gauge", gauge.transform, "gauge_time");
		// Placed after Play because Play creates menuWindow; this back button loads ModeSelect
		// directly.
		Button ("BackButton", manager.menuWindow.transform, "back", 0f, -100f, "ModeSelect");
		if (classic) {
			ClassicModeManager c = (ClassicModeManager)manager;
			c.levelLabel = Obj ("Level", ui, -250f, 440f).AddComponent<TextMesh> ();
			c.levelLabel.text = "1";
			// A y of 800 lies above the visible top, which is at y Screen.height/2, on any screen
			// under 1600 pixels high.
			c.ClearLogo = Sprite ("LevelClearLogo", ui, "logo_level_up", 0f, 800f).gameObject;
			c.levelUpScore = new int[] { 100, 200, 300, 400, 500 };
			c.levelUpAddTimerSpeed = 0.1f;
			c.maxTimerSpeed = 2f;
		}
	}

	// ---- the play field shared by every game scene: board, shooter, score, result and menu windows ----
	static void Play (Transform ui, GameManager manager, StageModeManager stage, bool stageMode) {
		// go is the manager's own object, the target of the stage-mode call lists and of the
		// retry, back and menu sends.
		GameObject go = manager.gameObject;
		GameObject board = Obj ("BubbleManager", ui);
		BubbleManager bm = board.AddComponent<BubbleManager> ();
		manager.bubbleManager = bm;
		bm.bubbleTotalX = 8;
		bm.bubbleTotalY = 10;
		bm.bubbleUseY = 5;
		bm.bubbleReleaseCount = 3;
		bm.bubbleOffsetX = 56f;
		bm.bubbleOffsetY = 48f;
		bm.nextBubbleRadius = 20f;
		bm.rayBubbleTotal = 20;
		bm.rayBubbleStageAndReduce = new List<int> { 1, 20, 4, 15 };
		bm.rayBubbleTotalDifficult = 10;
		bm.rayBubbleTotalWednesday = 15;
		bm.shootBubbleRadiusCollision = 20f;
		bm.rayBubbleOffset = 28f;
		bm.rayBubbleScaleMax_Min = 0.2f;
		bm.rayBubbleScaleMin = 0.3f;
		bm.rayBubblerayBubbleTotalReflection = 30;
		bm.unforgiveAngle = 0.05f;
		bm.bubbleSpeed = 900f;
		bm.nextBubblePos = new Vector3 (0f, -330f, 0f);
		bm.nextNextBubblePos = new Vector3 (-100f, -380f, 0f);
		// The single template bubble sits at (-210, 266) on the Bubble layer, one of the three
		// NextBubble still collides with; its collider radius of 20 equals nextBubbleRadius and
		// shootBubbleRadiusCollision, and its sprite is 52 pixels wide.
		Bubble bubble = Obj ("BubbleBase", board.transform, -210f, 266f).AddComponent<Bubble> ();
		bubble.gameObject.layer = LayerMask.NameToLayer ("Bubble");
		bubble.gameObject.AddComponent<SphereCollider> ().radius = 20f;
		bubble.bubbleManager = bm;
		bubble.sprite = Sprite ("Sprite", bubble.transform, "block_1_1");
		bubble.sprite.transform.localScale = new Vector3 (52f, 52f, 1f);
		bubble.diamondSprite = Sprite ("Diamond", bubble.transform, "diamond", 0f, 0f, false);
		bubble.diamondSprite.transform.localScale = new Vector3 (30f, 30f, 1f);
		bm.bubbleBase = bubble;
		GameObject particle = Obj ("ParticleBase", board.transform);
		bm.particleBase = particle.AddComponent<ParticleSystem> ();
		particle.AddComponent<ParticleSystemRenderer> ();
		bm.particleMaterials = new List<Material> ();
		// Creates 29 additive materials named particle_1 to particle_29, plus particle_star below,
		// all using the shader looked up by name.
		for (int i = 0; i < 29; i++) {
			bm.particleMaterials.Add (new Material (Shader.Find ("Particles/Additive")) { name = "particle_" + (i + 1) });
		}
		bm.starBubbleParticleMaterial = new Material (Shader.Find ("Particles/Additive")) { name = "particle_star" };
		bm.fallFinishSound = Obj ("FallSound", board.transform).AddComponent<AudioSource> ();
		bm.crashSound = Obj ("CrashSound", board.transform).AddComponent<AudioSource> ();
		// Only stage mode fills these two, diamond-end with CheckResult and shoot-success with
		// RestTouchDecrement; the collect-finish and tutorial lists are empty in every mode.
		bm.diamondEndCallMethodList = stageMode ? Calls (go, "CheckResult") : Calls ();
		bm.shootSuccessCallMethodList = stageMode ? Calls (go, "RestTouchDecrement") : Calls ();
		bm.collectFinishCallMethodList = Calls ();
		bm.initTutorialCallMethodList = Calls ();
		// The side walls are 800 high centred at y -100, so they span y -500 to 300 and reach the
		// roof's height.
		Wall ("Roof", board.transform, 0f, 300f, 600f, 20f);
		Wall ("WallLeft", board.transform, -250f, -100f, 20f, 800f);
		Wall ("WallRight", board.transform, 250f, -100f, 20f, 800f);
		GameObject archery = Obj ("Archery", ui, 0f, -350f);
		bm.archery = archery.AddComponent<Archery> ();
		bm.archery.bubbleManager = bm;
		bm.archery.sprite = Sprite ("Bow", archery.transform, "archery1");
		// The stock at (-100, -30) from the archery at (0, -350) lands at (-100, -380), the same
		// point as nextNextBubblePos and the swap button, because the board shares the UI root's
		// origin.
		bm.archery.stockSprite = Sprite ("Stock", archery.transform, "stock1", -100f, -30f);
		Button ("SwapButton", ui, "swap", -100f, -380f, null, board, "SwapNextBubble");
		// The 5-left logo starts inactive with both tweens disabled; when the 1.5-second fade to
		// alpha 0 finishes it calls FinishBubble5Left on the board.
		UISprite left = Sprite ("Bubble5Left", ui, "logo_5left", 0f, 0f, false);
		TweenScale scale = left.gameObject.AddComponent<TweenScale> ();
		scale.from = Vector3.one * 0.5f;
		scale.duration = 0.5f;
		scale.enabled = false;
		TweenAlpha alpha = left.gameObject.AddComponent<TweenAlpha> ();
		alpha.to = 0f;
		alpha.duration = 1.5f;
		alpha.eventReceiver = board;
		alpha.callWhenFinished = "FinishBubble5Left";
		alpha.enabled = false;
		bm.Bubble5Left = left.gameObject;

		manager.score = Obj ("Score", ui, 150f, 440f).AddComponent<Score> ();
		manager.score.numberLabel = Label ("Number", manager.score.transform, "0");
		// In the timed scenes this is the hidden StageModeManager built by TimeMode.
		manager.score.stageModeManager = stage;

		GameObject result = Obj ("ResultWindow", ui);
		ResultWindow rw = result.AddComponent<ResultWindow> ();
		manager.resultWindow = rw;
		rw.score = manager.score;
		rw.stageManager = stage;
		// The result filter is parented to the UI root, not to the result object, and the manager
		// and window share one ResultLogo sprite below.
		rw.Filter = Sprite ("ResultFilter", ui, "filter", 0f, 0f, false).gameObject;
		manager.resultLogo = rw.resultLogo = Sprite ("ResultLogo", result.transform, "logo_result", 0f, 300f);
		manager.clearLogo = Sprite ("ClearLogo", result.transform, "logo_clear", 0f, 300f);
		manager.gameOverLogo = Sprite ("GameOverLogo", result.transform, "logo_gameover", 0f, 300f);
		rw.window = Obj ("Window", result.transform).AddComponent<Window> ();
		rw.retryButton = Button ("RetryButton", rw.window.transform, "logo_20", 0f, -100f, null);
		rw.retryLogo = rw.retryButton.GetComponent<UISprite> ();
		// Stage mode retries and goes back by sending Retry and StageBack to the manager; the
		// other modes set nextSceneSame on retry and load ModeSelect on back.
		if (stageMode) {
			rw.retryButton.sendObjects.Add (new TouchMessage.SendObject { sendObject = go, methodName = "Retry" });
			Button ("StageBackButton", rw.window.transform, "back", 0f, -200f, null, go, "StageBack");
		} else {
			rw.retryButton.nextSceneSame = true;
			Button ("StageBackButton", rw.window.transform, "back", 0f, -200f, "ModeSelect");
		}
		rw.starBase = Sprite ("StarBase", rw.window.transform, "star_1", 100f, 150f, stageMode).gameObject;
		Obj ("StarSound", rw.starBase.transform).AddComponent<AudioSource> ();
		rw.starWaku = Sprite ("StarWaku", rw.window.transform, "star_frame", 0f, 150f).gameObject;

		manager.menuWindow = Dialog ("MenuWindow", ui);
		// The menu button sends Stop and activates the menu window; the close button sends Close
		// and then StopFinish.
		Opens (Button ("MenuButton", ui, "menu", -250f, -420f, null, go, "Stop"), manager.menuWindow);
		Button ("CloseButton", manager.menuWindow.transform, "close", 0f, -200f, null, manager.menuWindow, "Close", go, "StopFinish");
	}

	/// <summary>
	/// The collider size is in pixel units, since every wall inherits the root's scale.
	/// </summary>
	static void Wall (string name, Transform parent, float x, float y, float width, float height) {
		GameObject wall = Obj (name, parent, x, y);
		wall.layer = LayerMask.NameToLayer ("Wall");
		wall.AddComponent<BoxCollider> ().size = new Vector3 (width, height, 100f);
	}
}

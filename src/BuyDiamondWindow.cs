/*
 * Confirms a purchase paid in diamonds. Open copies a BuyDiamondButton's sprite, name and price
 * into the window, keeps the button and shows the window. Buy then acts on one of two cases. If
 * the balance is short, it hands off to the target's OpenDiamondShopWindow. Otherwise it deducts
 * the price, lets the target's success method grant the item, saves, and reports the before and
 * after counts to the shop server. Close hides the window and sends BuyStop. Open must run before
 * Buy or Close, because both read the stored button.
 */
using UnityEngine;
using ObveZa.MonoBehaviour.WWW.Json;

public class BuyDiamondWindow : MonoBehaviour {
	public const string UserItemsUrl = "https://api.example/bubble6web/rest/shop/insertUserItem";
	const string shortageMethodName = "OpenDiamondShopWindow";
	const string closeMethodName = "BuyStop";

	public UISprite itemSprite;
	public UILabel itemLabel;
	public UILabel priceLabel;
	private BuyDiamondButton button;

	public void Open (BuyDiamondButton button) {
		this.button = button;
		itemSprite.spriteName = button.spriteName;
		itemLabel.text = button.itemName;
		priceLabel.text = button.price.ToString ();
		gameObject.SetActive (true);
	}

	public void Buy () {
		SaveData.Data data = SaveData.instance.data;
		// A balance equal to the price is enough: 50 diamonds buy a 50-diamond item and leave 0.
		if (data.diamondPoint < button.price) {
			// On a shortage the window hides without calling Close, so BuyStop is not sent.
			gameObject.SetActive (false);
			button.target.SendMessage (shortageMethodName);
			return;
		}
		int diamondBefore = data.diamondPoint;
		// This count is read before the deduction and the success method. Value is therefore what
		// that method changed, less the price for Diamond_1.
		int itemBefore = ItemCount (button.category);
		data.diamondPoint -= button.price;
		button.target.SendMessage (button.successMethodName);
		// Saving after the success method stores the deduction and the granted item together.
		SaveData.instance.Save ();

		//ユーザアイテムの更新があったらShopapiに必ず送る
		int itemAfter = ItemCount (button.category);
		// Kind is 2 and value is itemAfter - itemBefore. For example, 3 star bubbles before and 5
		// after send value 2.
		SendUserItemsData ((int)button.category, 2, WorldManager.GetStageNumberAsServer (), itemAfter - itemBefore, itemBefore, itemAfter, button.price, diamondBefore, data.diamondPoint);
		Close ();
	}

	public void Close () {
		gameObject.SetActive (false);
		button.target.SendMessage (closeMethodName);
	}

	/// <summary>
	/// The stage-unlock categories have no counter here and give 0, so their reported value is 0.
	/// </summary>
	static int ItemCount (BuyButton.Category category) {
		SaveData.Data data = SaveData.instance.data;
		switch (category) {
		case BuyButton.Category.LifeUp:
			return data.chancePoint;
		case BuyButton.Category.LifeLimitPlus:
			return data.chanceMax;
		case BuyButton.Category.ContinueTicket:
			return data.continuePoint;
		case BuyButton.Category.StarBubble:
			return data.starBubblePoint;
		case BuyButton.Category.BombBubble:
			return data.bombBubblePoint;
		case BuyButton.Category.AllColorBubble:
			return data.allColorBubblePoint;
		case BuyButton.Category.SameColorBubble:
			return data.sameColorBubblePoint;
		case BuyButton.Category.Diamond_1:
			return data.diamondPoint;
		}
		return 0;
	}

	/// <summary>
	/// Posts every argument as a string, together with the device id, to UserItemsUrl. The request
	/// is started and not kept.
	/// </summary>
	public static void SendUserItemsData (int itemCode, int kind, int stage, int value, int itemBefore, int itemAfter, int diamondUsed, int diamondBefore, int diamondAfter) {
		JsonManager.Create (UserItemsUrl,
			"device_id", Global.deviceId,
			"item_code", itemCode.ToString (),
			"kind", kind.ToString (),
			"stage", stage.ToString (),
			"value", value.ToString (),
			"item_before", itemBefore.ToString (),
			"item_after", itemAfter.ToString (),
			"diamond_used", diamondUsed.ToString (),
			"diamond_before", diamondBefore.ToString (),
			"diamond_after", diamondAfter.ToString ()).Start ();
	}
}

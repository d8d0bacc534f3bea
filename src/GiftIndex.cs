/*
 * One row in the gift list. It holds a present's id, type, element id and volume. Tapping it sends
 * a claim request for that present id, then applies the reward to the saved data and greys the row
 * out. GiftWinodw creates these rows and fills the fields; Hide is also used for history rows.
 */
using UnityEngine;
using System;
using ObveZa.MonoBehaviour.WWW.Json;

public class GiftIndex : MonoBehaviour {

	/// <summary>text label</summary>
	public UILabel textLabel;

	/// <summary>insert time label</summary>
	public UILabel insertTimeLabel;

	/// <summary>get time label</summary>
	public UILabel getTimeLabel;

	/// <summary>get count label</summary>
	public UILabel getCountLabel;

	/// <summary>icon sprite</summary>
	public UISprite icon;

	/// <summary>icon background sprite</summary>
	public UISprite background;

	/// <summary>get button</summary>
	public TouchMessage getButton;

	/// <summary>reward id</summary>
	public int id;
	
	/// <summary>reward type</summary>
	public int presentType;
	
	/// <summary>element id</summary>
	public int elementId;
	
	/// <summary>element volume</summary>
	public int elementVolume;
	
	/// <summary>is pending</summary>
	public int isPending;
	
	/// <summary>json operation</summary>
	private ObveZa.MonoBehaviour.WWW.Json.JsonOperation jsonOperation;

	/// <summary>present</summary>
	private bool present = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		UILabel label = null;
		// getButton is optional here; without a button or a label under it, the text is left
		// unset.
		if (getButton != null) label = getButton.GetComponentInChildren<UILabel>();
		if (label != null) {
			label.text = MainManager.instance.GetLanguageIsJapanese()? "もらう" : "Get";
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	}

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick() {
		GetGift();
	}

	/// <summary>
	/// get gift
	/// </summary>
	private void GetGift() {
		// The flag blocks repeat taps while a claim is in flight; it is cleared only in the
		// success callback.
		if (present) return;
		present = true;
		// The reward is applied locally only after the server answers. The callback applies it,
		// then hides the row, then allows clicks again.
		jsonOperation = JsonManager.Create("https://game-api.example/bubble6web/rest/user/requestPresentItem", () => {
				GetItem();
				Hide();
				present = false;
			}, 
			"device_id", Global.deviceId
			, "present_id", id.ToString()
		);
		jsonOperation.Start();
	}

	/// <summary>
	/// get item
	/// </summary>
	private void GetItem() {
		// presentType is cast to the shop category enum; a type with no matching case grants
		// nothing, but the row is still hidden.
		switch ((BuyButton.Category)presentType) {
		case BuyButton.Category.ContinueTicket:
			//コンティニュー追加
			SaveData.instance.data.continuePoint += elementVolume;
			break;

		case BuyButton.Category.LifeUp:
			//ライフ追加
			SaveData.instance.data.chancePoint += elementVolume;
			break;
		
		case BuyButton.Category.StarBubble:
			//スターバブル追加
			SaveData.instance.data.starBubblePoint += elementVolume;
			break;

		case BuyButton.Category.LifeLimitPlus:
			//ライフを増やす
			SaveData.instance.data.chanceMax += elementVolume;
			// Raising the life limit also adds the same amount to the current lives, so the new
			// slots start filled.
			SaveData.instance.data.chancePoint += elementVolume;
			break;

		case BuyButton.Category.BombBubble:
			//爆発バブル追加
			SaveData.instance.data.bombBubblePoint += elementVolume;
			break;

		case BuyButton.Category.AllColorBubble:
			//全色バブル追加
			SaveData.instance.data.allColorBubblePoint += elementVolume;
			break;

		case BuyButton.Category.SameColorBubble:
			//replace color bubble add
			SaveData.instance.data.sameColorBubblePoint += elementVolume;
			break;

		case BuyButton.Category.Diamond_1:
			//ダイヤ1個追加
			SaveData.instance.data.diamondPoint += elementVolume;
			break;

		case BuyButton.Category.StageUnlock:
			//ステージ解放
			for(int i = 1; i <= elementVolume; i++) {
				SaveData.instance.StageSave((int)WorldManager.Mode.Normal, i, elementId);
				if(SaveData.instance.data.stageStars.Count < i) {
					SaveData.instance.data.stageStars.Add(elementId);
				} else {
					SaveData.instance.data.stageStars[i - 1] = elementId;
				}
			}
			// The world mode is set before the current scene reloads, so the reload opens the
			// unlocked mode.
			WorldManager.worldMode = WorldManager.Mode.Normal;
			SceneManager2.instance.Load(Application.loadedLevelName);
			break;

		case BuyButton.Category.DifficultStageUnlock:
			//難しいステージ解放
			for(int i = 1; i <= elementVolume; i++) {
				SaveData.instance.StageSave((int)WorldManager.Mode.Difficult, i, elementId);
				if(SaveData.instance.stageStarsData.difficult.Count < i) {
					SaveData.instance.stageStarsData.difficult.Add(elementId);
				} else {
					SaveData.instance.stageStarsData.difficult[i - 1] = elementId;
				}
			}
			WorldManager.worldMode = WorldManager.Mode.Difficult;
			SceneManager2.instance.Load(Application.loadedLevelName);
			break;

		case BuyButton.Category.WednesdayEventStageUnlock:
			//水曜限定ステージ解放
			for(int i = 1; i <= elementVolume; i++) {
				// Same loop as the difficult unlock, writing to the Wednesday star list.
				SaveData.instance.StageSave((int)WorldManager.Mode.Wednesday, i, elementId);
				if(SaveData.instance.stageStarsData.wednesday.Count < i) {
					SaveData.instance.stageStarsData.wednesday.Add(elementId);
				} else {
					SaveData.instance.stageStarsData.wednesday[i - 1] = elementId;
				}
			}
			WorldManager.worldMode = WorldManager.Mode.Wednesday;
			SceneManager2.instance.Load(Application.loadedLevelName);
			break;
		}
	}
	
	/// <summary>
	/// Hide this instance.
	/// </summary>
	public void Hide() {
		// The icon and background are set to half grey at full alpha to mark the row as claimed.
		icon.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		background.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		// The get button is destroyed rather than disabled, so a hidden row can never send another
		// claim.
		Destroy(getButton.gameObject);
	}

}

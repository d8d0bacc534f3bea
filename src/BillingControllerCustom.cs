/*
 * Applies in-app purchase results to the player's save data: when a purchase succeeds, it adds the
 * amount tied to the product to the saved counters and writes the save.
 */
using UnityEngine;
using Cross;

using Cross.Android;
using ObveZa.MonoBehaviour.WWW.Json;

public class BillingControllerCustom : BillingController {
	public override void Success (JsonOperation jo) {
		switch (billingProductId) {
		case BillingProductId.diamond1:
			// Each diamond product adds a fixed amount to the same counter, from 1 up to 90.
			SaveData.instance.data.diamondPoint += 1;
			break;
		case BillingProductId.diamond2:
			SaveData.instance.data.diamondPoint += 6;
			break;
		case BillingProductId.diamond3:
			SaveData.instance.data.diamondPoint += 12;
			break;
		case BillingProductId.diamond4:
			SaveData.instance.data.diamondPoint += 30;
			break;
		case BillingProductId.diamond5:
			SaveData.instance.data.diamondPoint += 60;
			break;
		case BillingProductId.diamond6:
			SaveData.instance.data.diamondPoint += 90;
			break;
		case BillingProductId.continueticket:
			SaveData.instance.data.continuePoint += 1;
			break;
		case BillingProductId.lifepoint:
			// This refill adds a full chanceMax to the current points, so the total can end up
			// above chanceMax.
			SaveData.instance.data.chancePoint += SaveData.instance.data.chanceMax;
			break;
		}
		
		// The save runs after whichever case matched, including a product id with no case.
		SaveData.instance.Save ();
	}

	public void OnClickExecuteOnCode () {
		OnClickExecute ();
	}
	public override void Failure (JsonOperation jo) {

	}
	public override void Finally (JsonOperation jo) {
		
	}
	
	protected override void OnClickExecute () {
		// Initialize runs with the saved user id before the base purchase flow starts, on every
		// click.
		BillingController.Initialize (SaveData.instance.data.user_id);
		base.OnClickExecute ();
	}
}

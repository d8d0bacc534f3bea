/*
 * Base for shop buttons. It holds only a Category, whose number BuyDiamondWindow sends to the
 * server as item_code.
 */
using UnityEngine;

public class BuyButton : MonoBehaviour {
	public enum Category {
		LifeUp = 1,
		LifeLimitPlus = 2,
		ContinueTicket = 3,
		StarBubble = 11,
		BombBubble = 14,
		AllColorBubble = 15,
		SameColorBubble = 16,
		Diamond_1 = 21,
		StageUnlock = 31,
		DifficultStageUnlock = 32,
		WednesdayEventStageUnlock = 33,
	}

	public Category category;
}

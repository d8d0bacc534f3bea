/*
 * A shop button that opens its BuyDiamondWindow on click and hands itself over as the item, price
 * and callback target.
 */
using UnityEngine;

public class BuyDiamondButton : BuyButton {
	public BuyDiamondWindow buyDiamondWindow;
	public GameObject target;
	public string successMethodName;
	public string spriteName;
	public string itemName;
	public int price;

	void OnClick () {
		OpenBuyWindow ();
	}

	public void OpenBuyWindow () {
		buyDiamondWindow.Open (this);
	}
}

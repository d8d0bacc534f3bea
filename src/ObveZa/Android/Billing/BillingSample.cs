/*
 * Buys one of three sample products on Android. Each Item method records the chosen product id and
 * payload in fields, then calls BillingManager.Initialize. Once billing is supported,
 * InitializeSuccess starts the purchase with those fields. PurchaseProductSuccess checks the
 * returned purchase against them before logging its contents. Every message goes both to the Unity
 * log and to the UILabel through AddDebugText.
 */
using UnityEngine;

namespace ObveZa.Android.Billing {
	public class BillingSample : UnityEngine.MonoBehaviour {
		public UILabel text;
		/// <summary>
		/// Set by an Item method and read later by InitializeSuccess and PurchaseProductSuccess, so
		/// a second Item call during a purchase changes what the result is checked against.
		/// </summary>
		string productId;
		string developerPayload;
		// NOTE : 標準の用意しているIAPのライセンスキー
		string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
		string productId1 = "sampleproductid1";
		string developerPayload1 = "sampledeveloperPayload1";
		string productId2 = "sampleproductid2";
		string developerPayload2 = "sampledeveloperPayload2";
		string productId3 = "sampleproductid3";
		string developerPayload3 = "sampledeveloperPayload3";
		void Item1() {
			// Clears the label so that only this attempt's messages are shown.
			text.text = string.Empty;
			if(Application.platform != RuntimePlatform.Android) {
				AddDebugText("Androidじゃないとできないよ");
				return;
			}
			productId = productId1;
			developerPayload = developerPayload1;
			// Initialization runs before every purchase, and the purchase itself starts only from
			// the success callback.
			BillingManager.Initialize(publicKey, InitializeSuccess, InitializeFailure);
		}
		void Item2() {
			text.text = string.Empty;
			if(Application.platform != RuntimePlatform.Android) {
				AddDebugText("Androidじゃないとできないよ");
				return;
			}
			productId = productId2;
			developerPayload = developerPayload2;
			BillingManager.Initialize(publicKey, InitializeSuccess, InitializeFailure);
		}
		void Item3() {
			text.text = string.Empty;
			if(Application.platform != RuntimePlatform.Android) {
				AddDebugText("Androidじゃないとできないよ");
				return;
			}
			productId = productId3;
			developerPayload = developerPayload3;
			BillingManager.Initialize(publicKey, InitializeSuccess, InitializeFailure);
		}
		void InitializeSuccess() {
			AddDebugText("InitializeSuccess 初期化が成功したので購入フェーズに移ります。");
			// Uses the productId and developerPayload that the Item method set before
			// initialization.
			BillingManager.PurchaseProduct(productId, developerPayload, PurchaseProductSuccess, PurchaseProductFailure);
		}
		void InitializeFailure() {
			AddDebugText("InitializeFailure 初期化が失敗しました。");
		}
		void PurchaseProductSuccess(Prime31.GooglePurchase purchase) {
			if(purchase == null) {
				AddDebugText("PurchaseProductSuccess 購入が失敗しました。");
				return;
			}
			// Rejects a purchase for another product. For example, sampleproductid2 is rejected if
			// Item1 chose sampleproductid1.
			if(purchase.productId != productId) {
				AddDebugText("PurchaseProductSuccess productIdの不一致");
				return;
			}
			// The payload sent with the request must come back unchanged before the purchase is
			// accepted.
			if(purchase.developerPayload != developerPayload) {
				AddDebugText("PurchaseProductSuccess developerPayloadの不一致");
				return;
			}
			// NOTE : ここを抜けた時点で購入が正常に行われたので反映処理を記述してください。
			AddDebugText("PurchaseProductSuccess 購入が成功したので反映フェーズに移ります。");

			// NOTE : 以下に購入した情報のPurchaseクラスの中身を記述しました。
			AddDebugText("PurchaseProductSuccess packageName : " + purchase.packageName.ToString());
			AddDebugText("PurchaseProductSuccess orderId : " + purchase.orderId.ToString());
			AddDebugText("PurchaseProductSuccess productId : " + purchase.productId.ToString());
			AddDebugText("PurchaseProductSuccess developerPayload : " + purchase.developerPayload.ToString());
			AddDebugText("PurchaseProductSuccess type : " + purchase.type.ToString());
			AddDebugText("PurchaseProductSuccess purchaseTime : " + purchase.purchaseTime.ToString());
			AddDebugText("PurchaseProductSuccess purchaseState : " + purchase.purchaseState.ToString());
			AddDebugText("PurchaseProductSuccess purchaseToken : " + purchase.purchaseToken.ToString());
			AddDebugText("PurchaseProductSuccess signature : " + purchase.signature.ToString());
			AddDebugText("PurchaseProductSuccess originalJson : " + purchase.originalJson.ToString());
		}
		void PurchaseProductFailure() {
			AddDebugText("PurchaseProductFailure 購入が失敗しました。");
		}
		/// <summary>
		/// Also unbinds here in case the app closes before a purchase outcome has unbound the
		/// service.
		/// </summary>
		void OnApplicationQuit() {
			// NOTE : 最後にアプリが閉じる時には、BillingSupportedEventと対になる形で
			// NOTE : Prime31.GoogleIABをunbindService()してください
			BillingManager.UnbindService();
		}
		/// <summary>
		/// Appends with a newline, so messages pile up in the label until the next Item call clears
		/// it.
		/// </summary>
		void AddDebugText(string text) {
			Debug.Log(text);
			this.text.text += text + "\n";
		}
	}
}

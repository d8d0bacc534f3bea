/*
 * Abstract button that buys one Google Play product and then records the purchase on a web server.
 * A click initializes billing with publicKey; Purchase then buys billingProductId with the user id
 * as developer payload. Record checks the returned purchase and posts its details to
 * BillingRecordUrl. Subclasses get Success or Failure, then Finally, with the request, or with
 * null when the purchase is cancelled or rejected.
 */
using UnityEngine;
using Prime31;
using ObveZa.Android.Billing;
using ObveZa.MonoBehaviour.WWW.Json;

namespace Cross.Android {
	public abstract class BillingController : MonoBehaviour {
		public const string BillingRecordUrl = "https://api.example/bubble6web/rest/shop/insertBillingRecord";

		/// <summary>
		/// Static, so all billing buttons share it; without an earlier Initialize call, 0 is used
		/// as the payload.
		/// </summary>
		private static int userId;
		public string publicKey;
		public BillingProductId billingProductId;

		public static void Initialize (int userId) {
			BillingController.userId = userId;
		}

		void OnClick () {
			OnClickExecute ();
		}

		protected virtual void OnClickExecute () {
			BillingManager.Initialize (publicKey, Purchase, Cancel);
		}

		void Purchase () {
			BillingManager.PurchaseProduct (billingProductId.ToString (), userId.ToString (), Record, Cancel);
		}

		void Cancel () {
			Failure (null);
			Finally (null);
		}

		void Record (GooglePurchase purchase) {
			// A missing purchase, another product or a payload other than this user's id is
			// handled exactly like a cancel.
			if (purchase == null || purchase.productId != billingProductId.ToString () || purchase.developerPayload != userId.ToString ()) {
				Cancel ();
				return;
			}
			// Declared before assignment so the callbacks can capture jo; they run after Start,
			// when it is already set.
			JsonOperation jo = null;
			jo = JsonManager.Create (BillingRecordUrl,
				() => { Success (jo); Finally (jo); },
				() => { Failure (jo); Finally (jo); },
				"device_id", Global.deviceId,
				"user_id", userId.ToString (),
				"product_id", purchase.productId,
				"order_id", purchase.orderId,
				"purchase_token", purchase.purchaseToken,
				"signature", purchase.signature,
				"developer_payload", purchase.developerPayload);
			jo.Start ();
		}

		public abstract void Success (JsonOperation jo);
		public abstract void Failure (JsonOperation jo);
		public abstract void Finally (JsonOperation jo);
	}
}

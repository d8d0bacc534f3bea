// Stand-in for Prime31 Google IAB (Android): GoogleIAB, the store. It answers at once through GoogleIABManager's events
// and unpaid: a purchase fails unless testPurchaseAnswer (only a test sets it) returns a purchase for it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31 {
	public static class GoogleIAB {
		internal static Func<string, string, GooglePurchase> testPurchaseAnswer;
		static List<GooglePurchase> owned = new List<GooglePurchase> ();

		public static void init (string publicKey) {
			Debug.Log ("GoogleIAB: init");
			GoogleIABManager.BillingSupported ();
		}

		public static void enableLogging (bool shouldEnable) {
			Debug.Log ("GoogleIAB: enableLogging " + shouldEnable);
		}

		public static void setAutoVerifySignatures (bool shouldVerify) {
			Debug.Log ("GoogleIAB: setAutoVerifySignatures " + shouldVerify);
		}

		public static void purchaseProduct (string sku) {
			purchaseProduct (sku, string.Empty);
		}

		public static void purchaseProduct (string sku, string developerPayload) {
			Debug.Log ("GoogleIAB: purchaseProduct " + sku);
			GooglePurchase purchase = testPurchaseAnswer != null ? testPurchaseAnswer (sku, developerPayload) : null;
			if (purchase == null) {
				GoogleIABManager.PurchaseFailed ("User canceled (unpaid stand-in store)");
				return;
			}
			owned.Add (purchase);
			GoogleIABManager.PurchaseSucceeded (purchase);
		}

		public static void consumeProduct (string sku) {
			Debug.Log ("GoogleIAB: consumeProduct " + sku);
			GooglePurchase purchase = owned.Find (p => p.productId == sku);
			if (purchase != null) {
				owned.Remove (purchase);
				GoogleIABManager.ConsumePurchaseSucceeded (purchase);
			}
		}

		public static void unbindService () {
			Debug.Log ("GoogleIAB: unbindService");
		}
	}
}

// Stand-in for Prime31 Google IAB (Android): GoogleIABManager, the store's answers as static events.
using System;

namespace Prime31 {
	/// <summary>
	/// A static class here. Prime31's manager is a MonoBehaviour that receives the plug-in's
	/// messages.
	/// </summary>
	public static class GoogleIABManager {
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

		internal static void BillingSupported () {
			billingSupportedEvent?.Invoke ();
		}

		internal static void PurchaseSucceeded (GooglePurchase purchase) {
			purchaseSucceededEvent?.Invoke (purchase);
		}

		internal static void PurchaseFailed (string error) {
			purchaseFailedEvent?.Invoke (error);
		}

		internal static void ConsumePurchaseSucceeded (GooglePurchase purchase) {
			consumePurchaseSucceededEvent?.Invoke (purchase);
		}
	}
}

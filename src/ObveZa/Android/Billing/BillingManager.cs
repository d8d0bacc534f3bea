/*
 * Wraps the Prime31 Google in-app billing plugin behind static callbacks. Initialize subscribes to
 * the plugin's events once, stores the caller's success and failure actions, and starts the plugin
 * with the public key. The plugin's events reach the handlers below, which forward to whichever
 * actions were stored last, so each new Initialize or PurchaseProduct call replaces the previous
 * caller's callbacks. Both purchase outcomes end by unbinding the service.
 */
using UnityEngine;

namespace ObveZa.Android.Billing {
	public static class BillingManager {
		static System.Action billingSupportedEvent;
		static System.Action billingNotSupportedEvent;
		static System.Action<Prime31.GooglePurchase> purchaseSucceededEvent;
		static System.Action purchaseFailedEvent;
		static bool listening;
		public static void Initialize(string publicKey, System.Action success, System.Action failure) {
			// The listening flag keeps repeated Initialize calls from adding the same handlers
			// again, which would run each stored callback several times per event.
			if(!listening) {
				listening = true;
				Prime31.GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
				Prime31.GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
				Prime31.GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
				Prime31.GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
			}
			billingSupportedEvent = success;
			billingNotSupportedEvent = failure;
			Prime31.GoogleIAB.init(publicKey);
		}
		public static void BillingSupportedEvent() {
			if(Debug.isDebugBuild){
				Prime31.GoogleIAB.enableLogging(true);
			}
			Prime31.GoogleIAB.setAutoVerifySignatures(true);
			if(billingSupportedEvent != null) {
				billingSupportedEvent();
			}
		}
		public static void BillingNotSupportedEvent(string error) {
			Debug.Log("Unity Prime31 GoogleIABEventListener.billingNotSupportedEvent : " + error);
			if(billingNotSupportedEvent != null) {
				billingNotSupportedEvent();
			}
		}
		public static void PurchaseProduct(string productId, string developerPayload, System.Action<Prime31.GooglePurchase> success, System.Action failure) {
			purchaseSucceededEvent = success;
			purchaseFailedEvent = failure;
			Prime31.GoogleIAB.purchaseProduct(productId, developerPayload);
		}
		public static void PurchaseProduct(string productId, System.Action<Prime31.GooglePurchase> success, System.Action failure) {
			purchaseSucceededEvent = success;
			purchaseFailedEvent = failure;
			Prime31.GoogleIAB.purchaseProduct(productId);
		}
		public static void PurchaseSucceededEvent(Prime31.GooglePurchase purchase) {
			if(purchaseSucceededEvent != null) {
				// The product is consumed only when a success callback is stored, which lets it be
				// bought again. With no callback it is left unconsumed.
				Prime31.GoogleIAB.consumeProduct(purchase.productId);
				purchaseSucceededEvent(purchase);
			}
			UnbindService();
		}
		public static void PurchaseFailedEvent(string error) {
			Debug.Log("Unity Prime31 GoogleIABEventListener.purchaseFailedEvent : " + error);
			if(purchaseFailedEvent != null) {
				purchaseFailedEvent();
			}
			UnbindService();
		}
		public static void UnbindService() {
			Prime31.GoogleIAB.unbindService();
		}
	}
}

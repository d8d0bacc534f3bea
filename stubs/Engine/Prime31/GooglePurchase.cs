// Stand-in for Prime31 Google IAB (Android): GooglePurchase, a purchase the store reports.
namespace Prime31 {
	public enum GooglePurchaseState { Purchased, Canceled, Refunded }

	public class GooglePurchase {
		public string packageName { get; set; } = string.Empty;
		public string orderId { get; set; } = string.Empty;
		public string productId { get; set; } = string.Empty;
		public string developerPayload { get; set; } = string.Empty;
		public string type { get; set; } = "inapp";
		public long purchaseTime { get; set; }
		public GooglePurchaseState purchaseState { get; set; }
		public string purchaseToken { get; set; } = string.Empty;
		public string signature { get; set; } = string.Empty;
		public string originalJson { get; set; } = string.Empty;
	}
}

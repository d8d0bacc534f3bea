/*
 * In-app billing products: six diamond packs, a continue ticket and life points.
 */
namespace Cross.Android {
	public enum BillingProductId {
		diamond1,
		diamond2,
		diamond3,
		diamond4,
		diamond5,
		diamond6,
		continueticket,
		lifepoint,
	}
}

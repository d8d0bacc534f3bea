/*
 * Holds the alert icon resource number that the back-button dialog passes as an int.
 */
namespace Cross.Android {
	public static class R {
		public enum drawable {
			ic_dialog_alert = 0x01080027,
		}
	}
}

namespace Cross.Android.Ad {
	// One ad slot; AdManager's table says which network serves it.
	public enum AdSetting {
		None,
		Exit,
		Banner,
		Icon,
		Interstitial,
	}
}

using System;

namespace Cross.Android.Ad {
	[Serializable]
	public class AdTable {
		
		// company: the network's number in AdController's enum of the slot's AdType, plus 1 (0: no ad)
		[Serializable]
		public class Ad {
			public AdSetting adSetting;
			public int company;
			public int percentage;
		}
		
		// string01: url, string02: neutral button text, string03: positive text, string04: negative text
		[Serializable]
		public class Status {
			public AdSetting adSetting;
			public string string01 = "";
			public string string02 = "";
			public string string03 = "";
			public string string04 = "";
		}
		
		public Ad[] adList = new Ad[0];
		
		public Status[] statusList = new Status[0];
	}
}

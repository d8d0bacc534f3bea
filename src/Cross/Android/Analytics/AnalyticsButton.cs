/*
 * On click, sends an analytics event to the Java class, passing category, action and label in that
 * order.
 */
using UnityEngine;

namespace Cross.Android.Analytics {
	public class AnalyticsButton : MonoBehaviour {
		public const string ClassName = "com.obveza.cross.Analytics";

		public string label;
		public string category;
		public string action;

		void OnClick () {
			new AndroidJavaClass (ClassName).CallStatic ("sendEvent", category, action, label);
		}
	}
}

/*
 * When the object starts, reports one page view with the configured page name to the Java
 * analytics class.
 */
using UnityEngine;

namespace Cross.Android.Analytics {
	public class AnalyticsPageView : MonoBehaviour {
		public string page;

		void Start () {
			new AndroidJavaClass (AnalyticsButton.ClassName).CallStatic ("sendPageView", page);
		}
	}
}

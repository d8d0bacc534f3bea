/*
 * On the back key, shows a native alert dialog asking whether to quit; choosing the positive
 * button quits the game.
 */
using UnityEngine;

namespace Cross.Android {
	public class AndroidBackButton : AndroidButton {
		public const string ClassName = "com.obveza.cross.AlertDialog";

		public string title = "BubbleBunny";
		public string message = "Quit the game?";
		public string positiveText = "Yes";
		public string neutralText = string.Empty;
		public string negativeText = "No";

		protected override void Execute () {
			// Each button gets its text, then a receiver object name, a method name and a value;
			// the positive button names this object and its Positive method, and the negative
			// names no receiver.
			new AndroidJavaClass (ClassName).CallStatic ("show", (int)R.drawable.ic_dialog_alert, title, message,
				positiveText, gameObject.name, "Positive", string.Empty,
				neutralText, gameObject.name, "AndroidBackButtonNeutral", string.Empty,
				negativeText, string.Empty, string.Empty, string.Empty);
		}

		/// <summary>
		/// Quits through MainManager whatever the value passed.
		/// </summary>
		void Positive (string value) {
			MainManager.instance.ApplicationQuit ();
		}
	}
}

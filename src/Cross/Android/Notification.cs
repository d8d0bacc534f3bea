/*
 * Schedules and cancels Android local notifications by static calls into a Java class; each call
 * creates a new AndroidJavaClass.
 */
using UnityEngine;

namespace Cross.Android {
	public static class Notification {
		public const string ClassName = "com.obveza.cross.Notification";

		/// <summary>
		/// Holds one notification's fields; the constructor leaves time at 0.
		/// </summary>
		public class Parameter {
			public int id;
			public string ticker;
			public string title;
			public string text;
			public long when;
			public long time;

			public Parameter (int id, string ticker, string title, string text, long when) {
				this.id = id;
				this.ticker = ticker;
				this.title = title;
				this.text = text;
				this.when = when;
			}
		}

		/// <summary>
		/// Passes time as 0.
		/// </summary>
		public static void SetNotificationSchedule (int id, string ticker, string title, string text, long when) {
			SetNotificationSchedule (id, ticker, title, text, when, 0);
		}

		public static void SetNotificationSchedule (int id, string ticker, string title, string text, long when, long time) {
			// Arguments reach Java in this order: id, ticker, title, text, when, time; the same id
			// later cancels this schedule.
			new AndroidJavaClass (ClassName).CallStatic ("setNotificationSchedule", id, ticker, title, text, when, time);
		}

		public static void CancelNotificationAll () {
			new AndroidJavaClass (ClassName).CallStatic ("cancelNotificationAll");
		}

		public static void CancelNotificationSchedule (int id) {
			new AndroidJavaClass (ClassName).CallStatic ("cancelNotificationSchedule", id);
		}
	}
}

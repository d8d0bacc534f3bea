// Stand-in for UnityEngine (Unity 4): AndroidJavaObject/AndroidJavaClass, the Android device and its plug-ins; the com.obveza plug-ins answer as UnitySendMessage would, on the next frame.
// The device keeps the alert dialog last shown; PressDialogButton is its user pressing one of the dialog's buttons.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		protected string className;
		string manager, id;
		internal static object[] dialog;

		protected AndroidJavaObject () {
		}

		/// <summary>
		/// Only logs here. Unity's constructor creates the Java object and throws if the class is
		/// missing.
		/// </summary>
		public AndroidJavaObject (string className, params object[] args) {
			this.className = className;
			Console.WriteLine ("AndroidJava: new " + className + "(" + Format (args) + ")");
		}

		/// <summary>
		/// Calls no Java code. It logs, and it feeds this stub's simulated dialog and plug-ins.
		/// </summary>
		public void Call (string methodName, params object[] args) {
			Invoke (methodName, args);
		}

		public void CallStatic (string methodName, params object[] args) {
			Invoke (methodName, args);
		}

		public T CallStatic<T> (string methodName, params object[] args) {
			Invoke (methodName, args);
			return Answer<T> (methodName);
		}

		/// <summary>
		/// Reads no field. It gives a child AndroidJavaObject, a canned answer or the default.
		/// </summary>
		public T GetStatic<T> (string fieldName) {
			return Answer<T> (fieldName);
		}

		public override string ToString () {
			return className;
		}

		/// <summary>
		/// Does nothing here, while Unity's Dispose releases the Java reference.
		/// </summary>
		public void Dispose () {
		}

		/// <summary>
		/// Only four names have canned answers. Any other name gives the type's default, where
		/// Unity would call the Java method.
		/// </summary>
		T Answer<T> (string name) {
			if (typeof (T) == typeof (AndroidJavaObject))
				return (T)(object)new AndroidJavaObject { className = className + "." + name };
			object value = null;
			switch (name) {
			case "getCountry": value = SystemInfo.country; break;
			case "getSimCountryIso": value = SystemInfo.country.ToLowerInvariant (); break;
			case "getVersionCode": value = 25; break;
			case "getVersionName": value = "2"; break;
			}
			return value is T ? (T)value : default (T);
		}

		void Invoke (string methodName, object[] args) {
			Console.WriteLine ("AndroidJava: " + className + "." + methodName + "(" + Format (args) + ")");
			if (methodName == "show" && className.Contains ("Dialog"))
				dialog = args;
			if (className == "com.obveza.runtimepermissions.RuntimePermissions" && methodName == "requestPermissions") {
				string[] permissions = (string[])args[5];
				if (permissions.Length == 0)
					AndroidMessages.Send ((string)args[1], "OnNoPermissionsRoot", null);
				else
					AndroidMessages.Send ((string)args[1], "OnRequestPermissionsResultRoot", string.Join (";", permissions.Select (p => p + ",0")));
			} else if (className.StartsWith ("com.obveza.ad.")) {
				if (methodName == "load") {
					manager = (string)args[0];
					id = (string)args[1];
					AndroidMessages.Send (manager, "OnLoadSuccess", id);
					if (args[2] is bool && (bool)args[2])
						methodName = "show";
				}
				if (methodName == "show") {
					AndroidMessages.Send (manager, "OnShowSuccess", id);
					if (className.Contains ("Interstitial"))
						methodName = "close";
				}
				if (methodName == "close")
					AndroidMessages.Send (manager, "OnCloseSuccess", id);
			}
		}

		// button: 0 positive, 1 neutral, 2 negative; each is text, object name, method, value after the icon, title and message.
		// A button without text is not on the dialog.
		public static bool PressDialogButton (int button) {
			if (dialog == null || button < 0 || string.IsNullOrEmpty ((string)dialog[3 + 4 * button]))
				return false;
			Console.WriteLine ("AndroidJava: dialog button " + dialog[3 + 4 * button]);
			AndroidMessages.Send ((string)dialog[4 + 4 * button], (string)dialog[5 + 4 * button], (string)dialog[6 + 4 * button]);
			dialog = null;
			return true;
		}

		static string Format (object[] args) {
			return string.Join (", ", args.Select (a => a == null ? "null" : a is string[] ? "[" + string.Join (", ", (string[])a) + "]" : a.ToString ()));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) {
			this.className = className;
		}
	}

	class AndroidMessages : MonoBehaviour {
		const string Name = "AndroidJavaMessages";
		static AndroidMessages current;
		List<string[]> pending = new List<string[]> ();

		public static void Send (string gameObjectName, string methodName, string value) {
			if (gameObjectName == null)
				return;
			if (current == null) {
				GameObject gameObject = new GameObject (Name);
				DontDestroyOnLoad (gameObject);
				current = gameObject.AddComponent<AndroidMessages> ();
			}
			current.pending.Add (new string[] { gameObjectName, methodName, value });
		}

		void Update () {
			List<string[]> messages = pending;
			pending = new List<string[]> ();
			foreach (string[] message in messages) {
				GameObject target = GameObject.Find (message[0]);
				if (target != null)
					target.SendMessage (message[1], message[2], SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}

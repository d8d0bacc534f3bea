// Stand-in for UnityEngine (Unity 4): Application, as the Android device the game runs on; scenes load through EngineLoop.
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English = 10, Japanese = 22 }

	public static class Application {
		static string dataFolder;

		public static int quitCount;

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static SystemLanguage systemLanguage {
			get { return SystemInfo.language == "ja" ? SystemLanguage.Japanese : SystemLanguage.English; }
		}

		public static string persistentDataPath {
			get {
				if (dataFolder == null)
					persistentDataPath = Path.Combine (Path.GetTempPath (), "BubbleBunny");
				return dataFolder;
			}
			set {
				dataFolder = value;
				Directory.CreateDirectory (value);
				PlayerPrefs.Reload ();
			}
		}

		public static string dataPath { get { return AppContext.BaseDirectory; } }

		public static string loadedLevelName { get { return EngineLoop.loadedLevelName; } }

		public static void LoadLevel (string name) {
			EngineLoop.LoadLevel (name);
		}

		public static AsyncOperation LoadLevelAsync (string name) {
			return EngineLoop.LoadLevelAsync (name);
		}

		/// <summary>
		/// Only prints the URL, where Unity opens it on the device.
		/// </summary>
		public static void OpenURL (string url) {
			Console.WriteLine ("OpenURL: " + url);
		}

		/// <summary>
		/// Counts and prints the call, where Unity quits the app on a device.
		/// </summary>
		public static void Quit () {
			quitCount++;
			Console.WriteLine ("Quit");
		}
	}
}

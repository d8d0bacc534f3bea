// Stand-in for UnityEngine (Unity 4): Application, as the Android device the game runs on; scenes load through EngineLoop.
using System;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Spanish = 34, Unknown = 42 }

	public static class Application {
		static string dataFolder;

		public static int quitCount;
		public static bool isQuit { get { return quitCount > 0; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static SystemLanguage systemLanguage {
			get {
				switch (SystemInfo.language) {
				case "ja": return SystemLanguage.Japanese;
				case "zh": return SystemLanguage.Chinese;
				case "fr": return SystemLanguage.French;
				case "de": return SystemLanguage.German;
				case "ko": return SystemLanguage.Korean;
				case "es": return SystemLanguage.Spanish;
				default: return SystemLanguage.English;
				}
			}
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

		public static void OpenURL (string url) {
			Console.WriteLine ("OpenURL: " + url);
		}

		public static void Quit () {
			quitCount++;
			Console.WriteLine ("Quit");
		}
	}
}

// Stand-in for UnityEngine (Unity 4): SystemInfo, the Android device; its locale comes from the machine's LANG.
using System;
using System.IO;

namespace UnityEngine {
	public static class SystemInfo {
		/// <summary>
		/// Always this fixed text, where Unity reports the model of the device it runs on.
		/// </summary>
		public static string deviceModel { get { return "Android Stand-in"; } }

		public static string deviceUniqueIdentifier {
			get {
				string file = Path.Combine (Application.persistentDataPath, "deviceid.txt");
				if (!File.Exists (file))
					File.WriteAllText (file, Guid.NewGuid ().ToString ("N"));
				return File.ReadAllText (file).Trim ();
			}
		}

		static string locale { get { return Environment.GetEnvironmentVariable ("LC_ALL") ?? Environment.GetEnvironmentVariable ("LANG") ?? ""; } }

		internal static string language {
			get {
				string l = locale.Split ('_', '.', '-')[0].ToLowerInvariant ();
				return l.Length == 2 ? l : "en";
			}
		}

		internal static string country {
			get {
				string[] parts = locale.Split ('.')[0].Split ('_', '-');
				return parts.Length > 1 && parts[1].Length == 2 ? parts[1].ToUpperInvariant () : (language == "ja" ? "JP" : "US");
			}
		}
	}
}

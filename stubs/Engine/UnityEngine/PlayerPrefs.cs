// Stand-in for UnityEngine (Unity 4): PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int> ();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string> ();
		}

		static Store store;

		static string file { get { return Path.Combine (Application.persistentDataPath, "playerprefs.json"); } }

		static Store prefs {
			get {
				if (store == null)
					Reload ();
				return store;
			}
		}

		internal static void Reload () {
			store = File.Exists (file) ? JsonSerializer.Deserialize<Store> (File.ReadAllText (file)) : new Store ();
		}

		public static void Save () {
			File.WriteAllText (file, JsonSerializer.Serialize (prefs));
		}

		public static bool HasKey (string key) {
			return prefs.ints.ContainsKey (key) || prefs.strings.ContainsKey (key);
		}

		static void Remove (string key) {
			prefs.ints.Remove (key);
			prefs.strings.Remove (key);
		}

		public static int GetInt (string key, int defaultValue = 0) {
			int value;
			return prefs.ints.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static string GetString (string key, string defaultValue = "") {
			string value;
			return prefs.strings.TryGetValue (key, out value) ? value : defaultValue;
		}

		public static void SetInt (string key, int value) {
			Remove (key);
			prefs.ints[key] = value;
			// Writes the whole file on every set, unlike Unity, which keeps changes in memory
			// until Save is called or the application quits.
			Save ();
		}

		public static void SetString (string key, string value) {
			Remove (key);
			prefs.strings[key] = value;
			Save ();
		}
	}
}

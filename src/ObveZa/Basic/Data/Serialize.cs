/*
 * Commit writes PlayerPrefs to disk through PlayerPrefs.Save.
 */
using UnityEngine;

namespace ObveZa.Basic.Data {
	public static class Serialize {
		public static void Commit() {
			PlayerPrefs.Save();
		}
	}
}

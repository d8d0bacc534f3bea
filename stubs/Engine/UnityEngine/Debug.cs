// Stand-in for UnityEngine (Unity 4): Debug, the log prints one line to standard output.
using System;

namespace UnityEngine {
	public static class Debug {
		public static bool isDebugBuild { get { return true; } }

		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.WriteLine ("Error: " + message);
		}
	}
}

/*
 * Builds a JsonOperation that posts the given key and value strings to a URL, without starting it,
 * and adds whichever callbacks are not null. The caller must call Start on the result.
 */
using System;

namespace ObveZa.MonoBehaviour.WWW.Json {
	public static class JsonManager {
		public static JsonOperation Create (string url, params string[] keyValuePairs) {
			return Create (url, null, null, keyValuePairs);
		}

		public static JsonOperation Create (string url, Action success, params string[] keyValuePairs) {
			return Create (url, success, null, keyValuePairs);
		}

		public static JsonOperation Create (string url, Action success, Action failure, params string[] keyValuePairs) {
			JsonOperation operation = new JsonOperation (url, keyValuePairs);
			if (success != null) {
				operation.success.Add (success);
			}
			if (failure != null) {
				operation.failure.Add (failure);
			}
			return operation;
		}
	}
}

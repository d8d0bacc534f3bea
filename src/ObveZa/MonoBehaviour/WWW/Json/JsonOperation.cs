/*
 * Posts alternating key and value strings as a form to a URL on a coroutine. When the request is
 * done, it runs every success callback, or every failure callback if the request reported an
 * error. GetJson then parses the response body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace ObveZa.MonoBehaviour.WWW.Json {
	public class JsonOperation {
		public List<Action> success = new List<Action> ();
		public List<Action> failure = new List<Action> ();
		private string url;
		private string[] keyValuePairs;
		private UnityEngine.WWW www;

		public JsonOperation (string url, string[] keyValuePairs) {
			this.url = url;
			this.keyValuePairs = keyValuePairs;
		}

		public void Start () {
			// Uses Global.mono as the coroutine host, so no MonoBehaviour of the caller's is
			// needed.
			Global.mono.StartCoroutine (Run ());
		}

		private IEnumerator Run () {
			WWWForm form = new WWWForm ();
			// An odd trailing key is dropped and a null value is sent as empty: the pairs a, 1, b
			// post only a=1.
			for (int i = 0; i + 1 < keyValuePairs.Length; i += 2) {
				form.AddField (keyValuePairs [i], keyValuePairs [i + 1] ?? "");
			}
			www = new UnityEngine.WWW (url, form);
			while (!www.isDone) {
				yield return null;
			}
			// Callbacks run in the order added; the lists are read only now, so callbacks added
			// after Start also run.
			List<Action> actions = string.IsNullOrEmpty (www.error) ? success : failure;
			for (int i = 0; i < actions.Count; i++) {
				actions [i] ();
			}
		}

		public T GetJson<T> () where T : class {
			// Gives null before completion, on an empty body, or when the body can't be parsed
			// into T.
			if (www == null || !www.isDone || string.IsNullOrEmpty (www.text)) {
				return null;
			}
			try {
				return JsonConvert.DeserializeObject<T> (www.text);
			} catch (Exception) {
				return null;
			}
		}

		public void DebugLog () {
			StringBuilder form = new StringBuilder ();
			for (int i = 0; i + 1 < keyValuePairs.Length; i += 2) {
				form.Append (keyValuePairs [i]).Append ('=').Append (keyValuePairs [i + 1]).Append (' ');
			}
			Debug.Log ("JsonOperation url=" + url + " form=" + form + (www == null ? "(not started)" : " error=" + www.error + " text=" + www.text));
		}
	}
}

// Stand-in for UnityEngine (Unity 4): WWW and WWWForm, real HTTP through HttpClient; GAME_SERVER redirects every request to this machine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWWForm {
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();

		public void AddField (string fieldName, string value) {
			fields.Add (new KeyValuePair<string, string> (fieldName, value));
		}

		public byte[] data {
			get { return Encoding.UTF8.GetBytes (string.Join ("&", fields.Select (f => Uri.EscapeDataString (f.Key) + "=" + Uri.EscapeDataString (f.Value)))); }
		}
	}

	public class WWW : IDisposable {
		static readonly HttpClient client = new HttpClient ();
		readonly string url;
		volatile bool done;
		byte[] result = new byte[0];

		public string error { get; private set; }
		public bool isDone { get { return done; } }
		public string text { get { return Encoding.UTF8.GetString (result).TrimStart ('\uFEFF'); } }

		public Texture2D texture {
			get {
				bool png = result.Length >= 24 && result[0] == 0x89 && result[1] == 'P' && result[2] == 'N' && result[3] == 'G';
				// Only a PNG header is read, for the size; no pixels are decoded, and other data,
				// JPEG included, gives 1x1, while Unity also decodes JPEG.
				return png ? new Texture2D (BigEndian (16), BigEndian (20)) : new Texture2D (1, 1);
			}
		}

		public WWW (string url) : this (url, (byte[])null) {
		}

		public WWW (string url, WWWForm form) : this (url, form.data) {
		}

		WWW (string url, byte[] postData) {
			this.url = url;
			Task.Run (() => Request (postData));
		}

		static string Redirect (string url) {
			string server = Environment.GetEnvironmentVariable ("GAME_SERVER");
			if (string.IsNullOrEmpty (server))
				return url;
			Uri to = new Uri (server);
			return new UriBuilder (url) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri.AbsoluteUri;
		}

		async Task Request (byte[] postData) {
			try {
				string target = Redirect (url);
				HttpResponseMessage response;
				if (postData == null) {
					response = await client.GetAsync (target);
				} else {
					ByteArrayContent content = new ByteArrayContent (postData);
					content.Headers.ContentType = new MediaTypeHeaderValue ("application/x-www-form-urlencoded");
					response = await client.PostAsync (target, content);
				}
				result = await response.Content.ReadAsByteArrayAsync ();
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}

		public void Dispose () {
			// Unlike Unity's, this Dispose aborts nothing: a running request still completes.
			result = new byte[0];
		}

		int BigEndian (int at) {
			return result[at] << 24 | result[at + 1] << 16 | result[at + 2] << 8 | result[at + 3];
		}
	}
}

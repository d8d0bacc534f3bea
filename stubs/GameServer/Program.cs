// Stand-in for the game's server (api, lb2, game-api and bubble-server .example, and the More-games icon host): the endpoints the game calls, answered from data.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

static class Program {
	static JsonObject data;
	static int nextUserId;
	// Per-device state, kept in memory: issued user ids, the day of the last login bonus, the presents taken (id -> time).
	static Dictionary<string, int> users = new Dictionary<string, int> ();
	static Dictionary<string, DateTime> lastBonus = new Dictionary<string, DateTime> ();
	static Dictionary<string, Dictionary<int, DateTime>> taken = new Dictionary<string, Dictionary<int, DateTime>> ();
	// The last id issued, and how far the server's clock is set from this machine's (POST /server/clock now=yyyy-MM-dd HH:mm:ss).
	static string lastIssued;
	static TimeSpan clockOffset;
	static Regex iconPath = new Regex ("^/MORE_ZS89HW97TR/330_JewelPopDeluxe/Icon/Icon_[0-9]+/(url\\.txt|icon\\.png)$");
	// A 16x16 pink PNG.
	static byte[] iconPng = Convert.FromBase64String ("iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAIAAACQkWg2AAAAGElEQVR4nGP40r+RJMQwqmE0lDYO26QBABiwNB87BTmZAAAAAElFTkSuQmCC");

	static int Main (string[] args) {
		int port = args.Length > 0 ? int.Parse (args[0]) : 8800;
		data = JsonNode.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "data.json"))).AsObject ();
		nextUserId = (int)data["firstUserId"];
		HttpListener listener = new HttpListener ();
		listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		listener.Start ();
		ManualResetEventSlim stop = new ManualResetEventSlim ();
		Action<PosixSignalContext> onSignal = context => { context.Cancel = true; stop.Set (); };
		using PosixSignalRegistration sigint = PosixSignalRegistration.Create (PosixSignal.SIGINT, onSignal);
		using PosixSignalRegistration sigterm = PosixSignalRegistration.Create (PosixSignal.SIGTERM, onSignal);
		// Requests are answered one at a time on this thread, so the state needs no lock.
		Thread loop = new Thread (() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (Exception) {
					break;
				}
				Handle (context);
			}
		});
		loop.IsBackground = true;
		loop.Start ();
		Console.WriteLine ("GameServer listening on http://127.0.0.1:" + port + "/ (Ctrl-C to stop)");
		stop.Wait ();
		listener.Stop ();
		listener.Close ();
		Console.WriteLine ("GameServer stopped");
		return 0;
	}

	static void Handle (HttpListenerContext context) {
		HttpListenerRequest request = context.Request;
		string path = request.Url.AbsolutePath;
		NameValueCollection fields = HttpUtility.ParseQueryString (request.Url.Query);
		if (request.HasEntityBody) {
			using StreamReader reader = new StreamReader (request.InputStream, Encoding.UTF8);
			fields.Add (HttpUtility.ParseQueryString (reader.ReadToEnd ()));
		}
		int status = 200;
		string type = "application/json";
		byte[] body;
		string summary;
		try {
			if (iconPath.IsMatch (path)) {
				if (path.EndsWith (".png")) {
					type = "image/png";
					body = iconPng;
					summary = "png " + iconPng.Length + " bytes";
				} else {
					type = "text/plain";
					summary = (string)data["moreIconUrl"];
					body = Encoding.UTF8.GetBytes (summary);
				}
			} else {
				JsonNode answer = Answer (path, fields, ref status, out summary);
				if (answer == null) {
					status = 404;
					summary = "unknown path";
					answer = new JsonObject ();
				}
				body = Encoding.UTF8.GetBytes (answer.ToJsonString ());
			}
		} catch (Exception e) {
			status = 500;
			summary = e.GetType ().Name + ": " + e.Message;
			body = Encoding.UTF8.GetBytes ("{}");
		}
		string shown = string.Join ("&", fields.AllKeys.Select (k => k + "=" + fields[k]));
		Console.WriteLine (DateTime.Now.ToString ("HH:mm:ss", CultureInfo.InvariantCulture) + " " + request.HttpMethod + " " + path + " [" + shown + "] -> " + status + " " + summary);
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write (body, 0, body.Length);
		context.Response.Close ();
	}

	// The JSON answer for a path, or null when the path is unknown.
	static JsonNode Answer (string path, NameValueCollection fields, ref int status, out string summary) {
		string device = fields["device_id"] ?? "";
		DateTime now = DateTime.Now + clockOffset;
		if (path.StartsWith ("/bubble6web/rest/shop/")) {
			summary = "recorded";
			return new JsonObject ();
		}
		switch (path) {
		case "/bubble6web/rest/user/updateUserStatus":
			bool issued = device == "";
			if (issued) {
				device = Guid.NewGuid ().ToString ("N");
				// A fresh install asks checkUtil before it has an id: its bonus day goes with the id it is issued.
				if (lastBonus.Remove ("", out DateTime firstBonus)) {
					lastBonus[device] = firstBonus;
				}
				lastIssued = device;
			}
			if (!users.TryGetValue (device, out int userId)) {
				userId = nextUserId++;
				users[device] = userId;
			}
			summary = "user_id " + userId + " deviceId " + device + (issued ? " (issued)" : "");
			return new JsonObject {
				["user_id"] = userId, ["deviceId"] = device,
				["user_state01"] = fields["user_state01"], ["user_state02"] = fields["user_state02"],
				["user_state03"] = fields["user_state03"], ["user_state04"] = fields["user_state04"],
				["user_state05"] = fields["user_state05"], ["status"] = false, ["eof"] = true
			};
		case "/bubble6web/rest/user/loadAdStatus":
			JsonArray ads = data["adList"].AsArray ();
			summary = "adList ids " + string.Join (",", ads.Select (a => (int)a["id"]));
			return new JsonObject { ["adList"] = ads.DeepClone () };
		case "/bubble6web/rest/user/loadIncentiveFlgResource":
			int dispType = int.TryParse (fields["disp_type"], out int d) ? d : -1;
			JsonNode[] incentives = data["incentive_list"].AsArray ().Where (i => (int)i["dispType"] == dispType).Select (i => i.DeepClone ()).ToArray ();
			summary = "incentive_list " + incentives.Length + " for disp_type " + dispType;
			return new JsonObject { ["incentive_list"] = new JsonArray (incentives) };
		case "/bubble6web/rest/user/checkUtil":
			// ...or after it was issued, while the game still sends no id: the bonus goes with that newest id.
			if (device == "" && lastIssued != null && !lastBonus.ContainsKey (lastIssued)) {
				device = lastIssued;
			}
			bool known = lastBonus.TryGetValue (device, out DateTime last);
			int bonus = !known || last < now.Date ? 1 : 0;
			int consecutive = bonus == 1 && known && last == now.Date.AddDays (-1) ? 1 : 0;
			if (bonus == 1) {
				lastBonus[device] = now.Date;
			}
			summary = "bonus_flg " + bonus + " is_renzoku " + consecutive;
			return new JsonObject { ["bonus_flg"] = bonus, ["is_renzoku"] = consecutive, ["eof"] = true };
		case "/bubble6web/rest/battle/loadDateTime":
			summary = now.ToString ("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			return new JsonObject {
				["dt_y"] = now.Year.ToString (), ["dt_M"] = now.Month.ToString ("00"), ["dt_d"] = now.Day.ToString ("00"),
				["dt_h"] = now.Hour.ToString ("00"), ["dt_m"] = now.Minute.ToString ("00"), ["dt_s"] = now.Second.ToString ("00")
			};
		case "/bubble6web/rest/battle/LoadCurrentEvent":
			// The periods are days relative to today.
			JsonNode ev = data["event"];
			Func<string, string, string> day = (key, hour) => now.Date.AddDays ((int)ev[key]).ToString ("MM/dd ", CultureInfo.InvariantCulture) + hour;
			JsonObject bean = new JsonObject {
				["eventId"] = (int)ev["eventId"],
				["ttlStartDatetime"] = day ("ttlStartDays", "00:00"), ["ttlEndDatetime"] = day ("ttlEndDays", "23:59"),
				["eventStartDatetime"] = day ("eventStartDays", "00:00"), ["eventEndDatetime"] = day ("eventEndDays", "23:59")
			};
			summary = "eventId " + bean["eventId"] + " open " + bean["ttlStartDatetime"] + " - " + bean["ttlEndDatetime"];
			return new JsonObject { ["EventInfoBean"] = bean };
		case "/bubble6web/rest/user/requestPresentList":
		case "/bubble6web/rest/user/requestPresentHistory":
			bool history = path.EndsWith ("History");
			Dictionary<int, DateTime> got = Taken (device);
			JsonNode[] presents = data["present_list"].AsArray ().Where (p => got.ContainsKey ((int)p["id"]) == history).Select (p => {
				JsonNode present = p.DeepClone ();
				if (history) {
					present["presentGetTime"] = got[(int)p["id"]].ToString ("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
				}
				return present;
			}).ToArray ();
			summary = "present_list ids " + string.Join (",", presents.Select (p => (int)p["id"]));
			return new JsonObject { ["page_max"] = 1, ["present_list"] = new JsonArray (presents) };
		case "/bubble6web/rest/user/requestPresentItem":
			int presentId = int.TryParse (fields["present_id"], out int pid) ? pid : 0;
			Dictionary<int, DateTime> mine = Taken (device);
			if (mine.ContainsKey (presentId) || !data["present_list"].AsArray ().Any (x => (int)x["id"] == presentId)) {
				status = 409;
				summary = "present " + presentId + " not available";
				return new JsonObject { ["status"] = true };
			}
			mine[presentId] = now;
			summary = "present " + presentId + " moved to history";
			return new JsonObject ();
		case "/server/clock":
			clockOffset = DateTime.ParseExact (fields["now"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
			summary = "clock set to " + fields["now"];
			return new JsonObject ();
		case "/bubble6web/rest/history/insertUserAction":
		case "/bubble6web/rest/history/insertUserLogin":
		case "/bubble6web/rest/battle/insertEventUserScore":
		case "/bubble6web/rest/battle/insertUserScore":
			summary = "recorded";
			return new JsonObject ();
		}
		summary = null;
		return null;
	}

	static Dictionary<int, DateTime> Taken (string device) {
		if (!taken.TryGetValue (device, out Dictionary<int, DateTime> got)) {
			taken[device] = got = new Dictionary<int, DateTime> ();
		}
		return got;
	}
}

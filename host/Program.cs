/*
 * Sets up the engine from the --seed and --data options, loads ModeSelect, runs 60 frames, then
 * reads commands one line at a time. Each command drives touch, key, dialog or pause state and
 * then runs a few frames so the game can react before the next line is read. Reading ends at end
 * of input, on a quit line, or once Application.quitCount is nonzero, and EngineLoop.Quit runs
 * after any of these.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

// The host: does what Unity did for the game. It registers the scene builders, loads the first scene,
// runs frames at a fixed step and passes the commands typed on standard input to the game.
public static class Program {

	public static int Main (string[] args) {
		int seed = 0;
		string data = Path.Combine (Environment.CurrentDirectory, "save");
		// The i + 1 bound means a flag is read only when a value follows it, so a trailing flag is
		// ignored; a seed that is not a number makes int.Parse throw.
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--seed") seed = int.Parse (args[++i]);
			else if (args[i] == "--data") data = args[++i];
		}
		Directory.CreateDirectory (data);
		Start (data, seed);
		Run (Console.In);
		return 0;
	}

	public static void Start (string data, int seed) {
		EngineLoop.Reset (data, seed);
		Scenes.Register ();
		EngineLoop.LoadLevel ("ModeSelect");
		Frames (60);
	}

	// one millisecond of real time a frame lets the game server's replies arrive while the game runs; a quit ends the frames
	static void Frames (int count) {
		for (int i = 0; i < count && Application.quitCount == 0; i++) {
			EngineLoop.Frame ();
			Thread.Sleep (1);
		}
	}

	public static void Run (TextReader input) {
		string line;
		while (Application.quitCount == 0 && (line = input.ReadLine ()) != null) {
			string[] w = line.Trim ().Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith ("#")) continue;
			if (w[0] == "quit") break;
			bool known;
			// A missing argument such as 'tap 5' indexes past the end of w, and a bad number fails
			// to parse; both are reported like an unknown command instead of ending the run.
			try {
				known = Command (w);
			} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) {
				known = false;
			}
			if (!known) Console.WriteLine ("? " + line);
		}
		EngineLoop.Quit ();
	}

	public static bool Command (string[] w) {
		switch (w[0]) {
		case "tap":
			// The touch is down for exactly one frame before it ends, so the game sees both the
			// press and the release.
			Input.SetTouch (new Vector2 (float.Parse (w[1]), float.Parse (w[2])));
			EngineLoop.Frame ();
			Input.EndTouch ();
			Frames (2);
			return true;
		case "hold":
			Input.SetTouch (new Vector2 (float.Parse (w[1]), float.Parse (w[2])));
			Frames (2);
			return true;
		case "release":
			Input.EndTouch ();
			Frames (2);
			return true;
		case "click":
			// The leading '/' makes the name match whole path segments: 'Back' matches 'UI
			// Root/ReadyWindow/Back' but not 'UI Root/BackButton'. Of the matching objects, the
			// first with an enabled collider gets the click.
			GameObject[] named = EngineLoop.Objects.Where (o => o.activeInHierarchy && ("/" + PathOf (o.transform)).EndsWith ("/" + w[1])).ToArray ();
			GameObject target = named.FirstOrDefault (o => o.GetComponents<Collider> ().Any (c => c.enabled));
			if (target == null) {
				Console.WriteLine ((named.Length == 0 ? "no active object " : "not clickable ") + w[1]);
				return true;
			}
			target.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
			Frames (2);
			return true;
		case "back":
			Input.PressKey (KeyCode.Escape);
			Frames (2);
			return true;
		case "dialog":
			if (!AndroidJavaObject.PressDialogButton (Array.IndexOf (new[] { "positive", "neutral", "negative" }, w[1])))
				Console.WriteLine ("no dialog button " + w[1]);
			Frames (2);
			return true;
		case "wait":
			Frames (w.Length > 1 ? int.Parse (w[1]) : 30);
			return true;
		case "screen":
			PrintScreen ();
			return true;
		case "pause":
			EngineLoop.Pause (true);
			EngineLoop.Frame ();
			return true;
		case "resume":
			EngineLoop.Pause (false);
			EngineLoop.Frame ();
			return true;
		}
		return false;
	}

	static string PathOf (Transform t) {
		return t.parent == null ? t.name : PathOf (t.parent) + "/" + t.name;
	}

	/// <summary>
	/// Labels and sprites print only when enabled with alpha above zero, a TextMesh always prints,
	/// and a filled sprite adds its fill amount with two decimals.
	/// </summary>
	public static void PrintScreen () {
		foreach (GameObject o in EngineLoop.Objects.Where (o => o.activeInHierarchy)) {
			UILabel label = o.GetComponent<UILabel> ();
			if (label != null && label.enabled && label.alpha > 0f) Console.WriteLine ("label  " + PathOf (o.transform) + ": " + label.text);
			UISprite sprite = o.GetComponent<UISprite> ();
			if (sprite != null && sprite.enabled && sprite.alpha > 0f) Console.WriteLine ("sprite " + PathOf (o.transform) + ": " + sprite.spriteName + (sprite is UIFilledSprite ? " fill " + sprite.fillAmount.ToString ("0.00") : ""));
			TextMesh mesh = o.GetComponent<TextMesh> ();
			if (mesh != null) Console.WriteLine ("text   " + PathOf (o.transform) + ": " + mesh.text);
		}
	}
}

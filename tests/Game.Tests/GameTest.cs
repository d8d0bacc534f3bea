using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts from a clean engine, an empty data folder and the game's static state as at a first start.
public abstract class GameTest : IDisposable {

	protected string dataPath;
	readonly TextWriter stdout = Console.Out;
	// What the game printed during the test: its Debug.Log lines and the device's plug-in calls.
	protected readonly StringWriter device = new StringWriter ();

	protected GameTest () {
		// Everything the game prints goes into device, which the tests search.
		Console.SetOut (device);
		dataPath = Path.Combine (Path.GetTempPath (), "bubble-test-" + Guid.NewGuid ().ToString ("N"));
		// Points the game at a loopback address until StartServer sets the real port.
		Environment.SetEnvironmentVariable ("GAME_SERVER", "http://127.0.0.1:1");
		Fresh (dataPath);
	}

	/// <summary>
	/// Read once, before any test replaces StageData.data, so Fresh can always put the shipped
	/// table back.
	/// </summary>
	static readonly string[] shippedStages = StageData.data;

	protected static void Fresh (string path) {
		EngineLoop.Reset (path, 1);
		Application.quitCount = 0;
		Prime31.GoogleIAB.testPurchaseAnswer = null;
		// Private static flags are reset by name. A rename makes GetField return null and every
		// test fail here.
		typeof (SaveData).GetField ("initFlag", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, true);
		StageData.stageNumber = 1;
		StageData.data = shippedStages;
		typeof (StageModeManager).GetField ("firstClearFlag", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, false);
		typeof (StageSelectManager).GetField ("nextStageMotionFlag", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, false);
		WorldManager.worldMode = WorldManager.Mode.Normal;
		Score.currentValueTotal = 0;
		Global.deviceId = string.Empty;
		Global.country = string.Empty;
		Array.Clear (BubbleManager.itemUseFlag, 0, BubbleManager.itemUseFlag.Length);
	}

	// The persistent manager object's save, as its scene holds it: SaveData with its ORMAccess.
	protected static SaveData Persistent () {
		// Kept inactive while SaveData is added, so its start-up runs only after oRMAccess is set.
		GameObject manager = new GameObject ("Manager");
		ORMAccess orm = manager.AddComponent<ORMAccess> ();
		manager.SetActive (false);
		SaveData save = manager.AddComponent<SaveData> ();
		save.oRMAccess = orm;
		manager.SetActive (true);
		return save;
	}

	// Builds a scene with the host's own builders, as the host does, and runs its first frames.
	protected static void Load (string scene, int frames = 5) {
		Scenes.Register ();
		EngineLoop.LoadLevel (scene);
		EngineLoop.Run (frames);
	}

	// The host's `click NAME`: OnClick to the active object of that name, then its frames.
	protected static void Click (string name) {
		Program.Command (new[] { "click", name });
	}

	// How many of the server stand-in's printed lines hold that text.
	protected int ServerLines (string part) {
		// Lines arrive on the process output thread, hence the lock.
		lock (serverLines) return System.Linq.Enumerable.Count (serverLines, l => l.Contains (part));
	}

	// Runs frames until the condition holds (requests to the server stand-in answer on other threads).
	protected static bool RunUntil (Func<bool> condition, int frames = 600) {
		for (int i = 0; i < frames && !condition (); i++) {
			EngineLoop.Frame ();
			// A short sleep lets answers on other threads come in between frames.
			System.Threading.Thread.Sleep (2);
		}
		// The condition is checked once more, so a success on the last frame still counts.
		return condition ();
	}

	Process server;
	// The server stand-in's printed lines, one per request (lock it to read).
	protected readonly System.Collections.Generic.List<string> serverLines = new System.Collections.Generic.List<string> ();

	// Starts the game server stand-in on a free port of this machine and points the game at it.
	protected void StartServer () {
		// Port 0 lets the OS pick a free port. It is released just before the server binds it.
		TcpListener free = new TcpListener (IPAddress.Loopback, 0);
		free.Start ();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop ();
		server = Process.Start (new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "GameServer.dll") + " " + port) { RedirectStandardOutput = true });
		// A null Data marks the end of the output.
		server.OutputDataReceived += (sender, e) => { lock (serverLines) if (e.Data != null) serverLines.Add (e.Data); };
		server.BeginOutputReadLine ();
		// The first printed line is taken as ready. After 10 seconds the test goes on either way.
		System.Threading.SpinWait.SpinUntil (() => { lock (serverLines) return serverLines.Count > 0; }, 10000);
		Environment.SetEnvironmentVariable ("GAME_SERVER", "http://127.0.0.1:" + port);
	}

	public void Dispose () {
		Console.SetOut (stdout);
		if (server != null) server.Kill ();
		EngineLoop.Reset (Path.GetTempPath (), 0);
		// The folder may still be in use; a failed delete is ignored.
		try { Directory.Delete (dataPath, true); } catch (IOException) { }
	}
}

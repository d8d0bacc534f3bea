using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts from a clean engine, an empty data folder and the game's static state as at a first start.
public abstract class GameTest : IDisposable {

	protected string dataPath;

	protected GameTest () {
		dataPath = Path.Combine (Path.GetTempPath (), "bubble-test-" + Guid.NewGuid ().ToString ("N"));
		Fresh (dataPath);
	}

	protected static void Fresh (string path) {
		EngineLoop.Reset (path, 1);
		Application.quitCount = 0;
		Prime31.GoogleIAB.testPurchaseAnswer = null;
		typeof (SaveData).GetField ("initFlag", BindingFlags.Static | BindingFlags.NonPublic).SetValue (null, true);
		StageData.stageNumber = 1;
		WorldManager.worldMode = WorldManager.Mode.Normal;
		Score.currentValueTotal = 0;
		Global.deviceId = string.Empty;
		Array.Clear (BubbleManager.itemUseFlag, 0, BubbleManager.itemUseFlag.Length);
	}

	public void Dispose () {
		EngineLoop.Reset (Path.GetTempPath (), 0);
		try { Directory.Delete (dataPath, true); } catch (IOException) { }
	}
}

/*
 * Writes SaveData fields and stage stars, then drops the loaded state with Fresh(dataPath) and
 * builds a new Persistent SaveData. This shows that every value comes back from disk, including
 * the difficult-world stars. The reload also copies deviceId into Global.deviceId.
 */
using UnityEngine;
using Xunit;

public class SaveTests : GameTest {

	[Fact]
	public void SavedDataLoadsBackThroughORMAccess () {
		SaveData save = Persistent ();
		Assert.Same (save, SaveData.instance);
		Assert.Empty (save.data.stageStars);
		save.data.diamondPoint = 12;
		save.data.chancePoint = 3;
		save.data.deviceId = "device-1";
		save.data.muteFlag = true;
		save.Save ();
		WorldManager.SaveStarData (save.data.stageStars, 1, 3);
		WorldManager.worldMode = WorldManager.Mode.Difficult;
		WorldManager.SaveStarData (save.stageStarsData.difficult, 1, 2);

		Fresh (dataPath);
		save = Persistent ();
		Assert.Equal (12, save.data.diamondPoint);
		Assert.Equal (3, save.data.chancePoint);
		Assert.Equal ("device-1", save.data.deviceId);
		Assert.Equal ("device-1", Global.deviceId);
		Assert.True (save.data.muteFlag);
		Assert.Equal (new[] { 3 }, save.data.stageStars);
		Assert.Equal (new[] { 2 }, save.stageStarsData.difficult);
		Assert.NotNull (save.data.localScoreList);
	}
}

/*
 * Static state for the mode and stage being played, together with StageData, plus access to that
 * mode's star lists in SaveData. Stage numbers start at 1, each 100 stages form a world, and the
 * server number adds mode × 10000. Normal-mode stars live in SaveData.data and the other modes' in
 * stageStarsData. SaveStarData replaces the current mode's list and then saves the stage total.
 */
using System.Collections.Generic;

public static class WorldManager
{
	public enum Mode
	{
		Normal = 0,
		Difficult = 1,
		Wednesday = 2,
		Event1 = 3
	}

	public static Mode worldMode = Mode.Normal;
	public static bool debugUser;
	static int worldNumber;

	public static void InitDebugDevice ()
	{
		// True only on the device whose id equals Test.DEVICE_ID.
		debugUser = Global.deviceId == Test.DEVICE_ID;
	}

	public static void SetStageSelect ()
	{
		worldMode = Mode.Normal;
		// Switches to normal mode and selects the stage after the starred ones, capped at the
		// total: 5 of 300 gives 6.
		SetStageNumber(System.Math.Min(GetStageStarsCount() + 1, GetStageTotal()));
	}

	public static int GetStageNumber ()
	{
		return StageData.stageNumber;
	}

	public static void SetStageNumber (int stageNumber)
	{
		StageData.stageNumber = stageNumber;
		// Stages 1–100 are world 0 and 101–200 world 1; SetWorldNumber can override this until the
		// next stage is set.
		worldNumber = (stageNumber - 1) / 100;
	}

	public static int GetWorldNumber ()
	{
		return worldNumber;
	}

	public static void SetWorldNumber (int number)
	{
		worldNumber = number;
	}

	public static int GetStageNumberAsServer ()
	{
		// Difficult stage 25 gives 10025.
		return (int)worldMode * 10000 + StageData.stageNumber;
	}

	public static string GetStageName ()
	{
		// Normal mode gives Stage; any other mode gives its enum name.
		return worldMode == Mode.Normal ? "Stage" : worldMode.ToString();
	}

	public static string[] GetStageData ()
	{
		return StageData.data;
	}

	public static int GetStageTotal ()
	{
		return StageData.stageTotal;
	}

	public static int GetRestTouchTotal (int stageNumber)
	{
		// StageData rows count from 0 while stage numbers count from 1; int.Parse throws on text
		// that is not a number.
		return int.Parse(StageData.Get(stageNumber - 1, StageData.DataOffset.TouchTotal));
	}

	public static List<int> GetStageStars ()
	{
		switch(worldMode) {
		case Mode.Difficult:	return SaveData.instance.stageStarsData.difficult;
		case Mode.Wednesday:	return SaveData.instance.stageStarsData.wednesday;
		case Mode.Event1:		return SaveData.instance.stageStarsData.eventStage1;
		// Normal, and any unlisted mode, uses the main save's list.
		default:				return SaveData.instance.data.stageStars;
		}
	}

	public static int GetStageStarsCount ()
	{
		// Counts list entries, not the sum of stars.
		return GetStageStars().Count;
	}

	public static int getStageStarsNumAll ()
	{
		int total = 0;
		// Sums star values across all four modes' lists.
		List<int>[] lists = { SaveData.instance.data.stageStars, SaveData.instance.stageStarsData.difficult, SaveData.instance.stageStarsData.wednesday, SaveData.instance.stageStarsData.eventStage1 };
		foreach(List<int> stars in lists) {
			foreach(int star in stars) {
				total += star;
			}
		}
		return total;
	}

	public static void SaveStarData (List<int> stars, int stageNumber, int starTotal)
	{
		switch(worldMode) {
		case Mode.Difficult:	SaveData.instance.stageStarsData.difficult = stars;		break;
		case Mode.Wednesday:	SaveData.instance.stageStarsData.wednesday = stars;		break;
		case Mode.Event1:		SaveData.instance.stageStarsData.eventStage1 = stars;	break;
		default:				SaveData.instance.data.stageStars = stars;				break;
		}
		// Passes the mode as a number to SaveData, together with the stage and its star total.
		SaveData.instance.StageSave((int)worldMode, stageNumber, starTotal);
	}
}

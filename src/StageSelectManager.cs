/*
 * Runs the stage select scene. It puts the cursor on the stage after the last starred one and
 * fills the ready window with the stage title and item counts. Players may toggle only items they
 * own. Play refuses while a normal-mode stage lies past the unlock stage or no chance points
 * remain, and shows why. Otherwise the heart animation leads to StartStage, which spends a point,
 * hands the item choices to BubbleManager, saves and loads the Stage scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelectManager : MonoBehaviour
{
	private const string stageTextJp = "ステージ ";
	private const string stageTextEn = "STAGE ";
	private const string clearTextJp = " クリア済み";
	private const string clearTextEn = " CLEARED";
	private const string noLifeTextJp = "ライフがありません";
	private const string noLifeTextEn = "No life left";
	private const string playLockTextJp = "あと{0}時間で解放されます";
	private const string playLockTextEn = "Unlocked in {0} hours";

	/// <summary>
	/// Static so it outlives this scene's objects; SetNextStageMotion sets it and InitCursor clears
	/// it after a single use.
	/// </summary>
	private static bool nextStageMotionFlag = false;

	public List<StageIcon> stageIcons;
	public GameObject cursor;
	public float cursorMoveTime = 1.0f;
	public MessageWindow readyWindow;
	public List<UILabel> itemCountLabels;
	public List<GameObject> itemCheckObjects;
	public Heart heart;

	/// <summary>
	/// One flag per BubbleManager.Item value; itemCountLabels and itemCheckObjects need at least
	/// this many entries.
	/// </summary>
	private bool[] itemSelectFlags = new bool[(int)BubbleManager.Item.Max];
	/// <summary>
	/// Set once Play passes its checks, so further presses during the animation do nothing; nothing
	/// in this class resets it.
	/// </summary>
	private bool playFlag = false;

	void Awake ()
	{
		MainManager.instance.AllSpriteTranslationJapanese ();
	}

	void Start ()
	{
		for(int i = 0; i < stageIcons.Count; i++)
		{
			stageIcons[i].Init ();
		}
		InitCursor ();
	}

	public static void SetNextStageMotion ()
	{
		nextStageMotionFlag = true;
	}

	void InitCursor ()
	{
		// Star entries plus one, capped at the icon count: 4 entries give stage 5, and 12 entries
		// with 10 icons give 10.
		int stage = System.Math.Min (WorldManager.GetStageStarsCount () + 1, stageIcons.Count);
		Vector3 pos = stageIcons[stage - 1].transform.position;
		// With the flag set, the cursor starts on the previous icon and tweens to this one over
		// cursorMoveTime.
		if(nextStageMotionFlag && stage > 1)
		{
			cursor.transform.position = stageIcons[stage - 2].transform.position;
			iTween.MoveTo (cursor, iTween.Hash ("x", pos.x, "y", pos.y, "time", cursorMoveTime));
		}
		else
		{
			cursor.transform.position = pos;
		}
		nextStageMotionFlag = false;
	}

	public void OpenReadyWindow (bool clearFlag)
	{
		bool japanese = MainManager.instance.GetLanguageIsJapanese (false);
		// Builds for example STAGE 7 CLEARED in English, or just STAGE 7 when not cleared.
		readyWindow.text = (japanese ? stageTextJp : stageTextEn) + WorldManager.GetStageNumber () + (clearFlag ? (japanese ? clearTextJp : clearTextEn) : string.Empty);
		int[] itemPoints = GetItemPoints ();
		// Each open clears earlier selections and refreshes the counts.
		for(int i = 0; i < itemSelectFlags.Length; i++)
		{
			itemSelectFlags[i] = false;
			itemCheckObjects[i].SetActive (false);
			itemCountLabels[i].text = "x" + itemPoints[i];
		}
		readyWindow.openFlag = true;
	}

	int[] GetItemPoints ()
	{
		SaveData.Data data = SaveData.instance.data;
		// Order must follow BubbleManager.Item, since ToggleItem indexes this array by those
		// values: bomb, all color, same color, reflection.
		return new int[] { data.bombBubblePoint, data.allColorBubblePoint, data.sameColorBubblePoint, data.reflectionPoint };
	}

	void ToggleItem (int item)
	{
		// Selecting needs at least one of the item; deselecting is always allowed.
		if(!itemSelectFlags[item] && GetItemPoints ()[item] <= 0)
		{
			return;
		}
		itemSelectFlags[item] = !itemSelectFlags[item];
		itemCheckObjects[item].SetActive (itemSelectFlags[item]);
	}

	void ToggleBomb ()
	{
		ToggleItem ((int)BubbleManager.Item.Bomb);
	}

	void ToggleAllColor ()
	{
		ToggleItem ((int)BubbleManager.Item.AllColor);
	}

	void ToggleSameColor ()
	{
		ToggleItem ((int)BubbleManager.Item.SameColor);
	}

	void ToggleReflection ()
	{
		ToggleItem ((int)BubbleManager.Item.Reflection);
	}

	void Play ()
	{
		if(playFlag)
		{
			return;
		}
		bool japanese = MainManager.instance.GetLanguageIsJapanese (false);
		// Only normal mode is locked: stage 12 with playLockStage 10 is refused.
		if(WorldManager.worldMode == WorldManager.Mode.Normal && WorldManager.GetStageNumber () > SaveData.instance.data.playLockStage)
		{
			// playLockTimer is seconds rounded up to whole hours: 3601 gives 2, 3600 gives 1.
			int hours = (int)System.Math.Ceiling (SaveData.instance.data.playLockTimer / 3600f);
			readyWindow.text = string.Format (japanese ? playLockTextJp : playLockTextEn, hours);
			return;
		}
		if(SaveData.instance.data.chancePoint <= 0)
		{
			readyWindow.text = japanese ? noLifeTextJp : noLifeTextEn;
			return;
		}
		playFlag = true;
		// Hands this object and the name StartStage to the heart animation; Play itself never
		// starts the stage.
		heart.PlayAnimation (gameObject, "StartStage");
	}

	void StartStage ()
	{
		// The chance point is spent only here, not when Play passes its checks.
		SaveData.instance.data.chancePoint--;
		for(int i = 0; i < itemSelectFlags.Length; i++)
		{
			BubbleManager.SetItemUseFlag (i, itemSelectFlags[i]);
		}
		// Saves the spent point before the Stage scene loads.
		SaveData.instance.Save ();
		SceneManager2.instance.Load ("Stage");
	}
}

/*
 * Sets up one stage-select button. It works out the button's stage number from the object and
 * scene names, then draws the number and frame. From the saved star counts it decides whether the
 * stage is unlocked and cleared, and it shows the earned stars. Init must run its three steps in
 * order, because InitLock reads stageIndex and InitStar reads the unlockFlag that InitLock sets.
 * Unlocked icons route taps to LoadStage, which stores the stage number and opens the ready
 * window.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageIcon : MonoBehaviour
{
	private int stageIndex;
	public UISprite num1;
	public UISprite num2;
	public UISprite num3;
	public UISprite sprite;
	public GameObject lockIcon;
	private bool clearFlag;
	public GameObject lockObject;
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;

	public int starTotal { get; private set; }
	public bool unlockFlag { get; private set; }

	// Use this for initialization
	void Start ()
	{
	}

	public void Init()
	{
		InitStageIndex();
		InitLock();
		InitStar();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void LoadStage()
	{
		WorldManager.SetStageNumber(stageIndex);
		StageSelectManager stageSelectManager = (StageSelectManager)FindObjectOfType(typeof(StageSelectManager));
			stageSelectManager.OpenReadyWindow(clearFlag);
	}

	void InitStageIndex()
	{
		string loadedLevelName = Application.loadedLevelName.Replace("StageSelect", string.Empty);
		// The object name gives the stage within the page, and the scene suffix adds 10000 per
		// page. An object named 23 in StageSelect001 gives 10023, while in StageSelect000 it gives
		// 23.
		stageIndex = int.Parse(gameObject.name) + int.Parse(loadedLevelName) * 10000;
		// One- and two-digit stages hide the unused leading digit sprites and move the rest to x 7
		// and x -28. Stage 10023 takes neither branch and shows the digits 0, 2, 3.
		if(stageIndex < 10)
		{
			num3.gameObject.SetActive(false);
			num2.gameObject.SetActive(false);
			num1.transform.localPosition = new Vector3(7f, num1.transform.localPosition.y, num1.transform.localPosition.z);
		}
		else if(stageIndex < 100)
		{
			num3.gameObject.SetActive(false);
			num2.transform.localPosition = new Vector3(-28f, num1.transform.localPosition.y, num1.transform.localPosition.z);
			num1.transform.localPosition = new Vector3(7f, num1.transform.localPosition.y, num1.transform.localPosition.z);
		}
		num3.spriteName = "num_" + ((stageIndex / 100) % 10);
		num2.spriteName = "num_" + ((stageIndex / 10) % 10);
		num1.spriteName = "num_" + ((stageIndex / 1) % 10);

		if(WorldManager.worldMode == WorldManager.Mode.Normal)
		{
			// The frame cycles through four sprites per 100 stages. Stage 23 gives (22/100)%4+1 =
			// 1, stage 150 gives 2, and stage 401 gives 1 again.
			sprite.spriteName = "frame_6_" + (((stageIndex - 1) / 100) % 4 + 1);
			lockIcon.GetComponent<UISprite>().spriteName = "frame_6_lock";
		}
		else if(WorldManager.worldMode == WorldManager.Mode.Difficult)
		{
			sprite.spriteName = "frame_6_5";
			lockIcon.GetComponent<UISprite>().spriteName = "frame_6_lock2";
		}
		else if(WorldManager.worldMode == WorldManager.Mode.Wednesday || WorldManager.worldMode == WorldManager.Mode.Event1)
		{
			sprite.spriteName = "frame_6_7";
			lockIcon.GetComponent<UISprite>().spriteName = "frame_6_lock3";
		}
	}

	void InitLock()
	{
		List<int> stageStars = WorldManager.GetStageStars();
		int stageStarsCount = WorldManager.GetStageStarsCount();
		string stageName = WorldManager.GetStageName();

		//解放状態
		unlockFlag |= (stageIndex == 1);
		// A stage unlocks when the previous stage has at least one star. For stage 1 the index is
		// -1, so this check is skipped and the line above leaves it unlocked.
		if(stageIndex - 1 - 1 >= 0 && stageIndex - 1 - 1 < stageStarsCount)
		{
			unlockFlag = (stageStars[stageIndex - 1 - 1] > 0);
		}

		//クリア状態
		clearFlag = false;
		if(stageIndex - 1 >= 0 && stageIndex - 1 < stageStarsCount)
		{
			clearFlag = (stageStars[stageIndex - 1] > 0);
		}

		if(unlockFlag)
		{
			if(lockIcon.activeSelf)
			{
				lockIcon.SetActive(false);
				num1.enabled = true;
				num2.enabled = true;
				num3.enabled = true;
			}

			if(WorldManager.worldMode == WorldManager.Mode.Difficult)
			{
				if(clearFlag)
				{
					sprite.spriteName = "frame_6_6";
				}
				else
				{
					sprite.spriteName = "frame_6_5";
				}
			}
			
			// The tap handler is reached by method name, so LoadStage must keep that name. Locked
			// icons lose their TouchMessage component instead, so their taps send nothing.
			if(GetComponent<TouchMessage>().sendObjects.Count <= 0)
			{
				GetComponent<TouchMessage>().sendObjects.Add(new TouchMessage.SendObject());
			}
			GetComponent<TouchMessage>().sendObjects[0].sendObject = gameObject;
			GetComponent<TouchMessage>().sendObjects[0].methodName = "LoadStage";
			Cross.Android.Analytics.AnalyticsButton analyticsButton = gameObject.AddComponent<Cross.Android.Analytics.AnalyticsButton>();
			analyticsButton.label = stageName + stageIndex.ToString("000");
			analyticsButton.category = "StageSelect";
			analyticsButton.action = "Click";
		}
		else
		{
			if(!lockIcon.activeSelf)
			{
				lockIcon.SetActive(true);
				num1.enabled = false;
				num2.enabled = false;
				num3.enabled = false;
			}

			Destroy(GetComponent<TouchMessage>());
		}

		if(clearFlag)
		{
			if(!lockObject.activeSelf)
			{
				lockObject.SetActive(true);
			}
		}
		else
		{
			if(lockObject.activeSelf)
			{
				lockObject.SetActive(false);
			}
		}
	}

	void InitStar()
	{
		List<int> stageStars = WorldManager.GetStageStars();
		int stageStarsCount = WorldManager.GetStageStarsCount();
		// Stages past the end of the saved list keep starTotal at its default 0, so no star is
		// lit.
		if(stageIndex - 1 < stageStarsCount)
		{
			starTotal = stageStars[stageIndex - 1];
		}
		if(unlockFlag)
		{
			if(starTotal >= 1)
			{
				star1.spriteName = "star_1";
			}
			if(starTotal >= 2)
			{
				star2.spriteName = "star_1";
			}
			if(starTotal >= 3)
			{
				star3.spriteName = "star_1";
			}
		}
		else
		{
			star1.gameObject.SetActive(false);
			star2.gameObject.SetActive(false);
			star3.gameObject.SetActive(false);
		}
	}
}

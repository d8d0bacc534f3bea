/*
 * Switches sprites to their Japanese versions on Awake. On Start it sets the stage button's target
 * scene from the saved star count and sets up the debug device.
 */
using UnityEngine;

public class ModeSelectManager : MonoBehaviour
{
	public TouchMessage stageButton;

	void Awake()
	{
		MainManager.instance.AllSpriteTranslationJapanese();
	}

	// Use this for initialization
	void Start ()
	{
		InitStageButton();
		
		WorldManager.InitDebugDevice();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnDestroy()
	{
	}

	void InitStageButton()
	{
		// For example, 50 star entries give (50-1)/10000 = 0, so the scene is "StageSelect000".
		stageButton.nextSceneName = "StageSelect" + ((SaveData.instance.data.stageStars.Count -1)/ 10000).ToString("000");
	}

	private void SetStageSelect()
	{
		WorldManager.SetStageSelect();
	}
	
	private void SetEndless()
	{
		StageData.stageNumber = -1;
	}
}

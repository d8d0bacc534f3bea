/*
 * Displays the score, easing the shown number toward currentValue. The static total resets on
 * stage 1, and endless mode starts from it.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
	public UILabel numberLabel;

	public int currentValue;
	public static int currentValueTotal;

	public StageModeManager stageModeManager;
	private float workValue;
	
	// Use this for initialization
	void Start ()
	{
		if( StageData.stageNumber == 1 ) {
			currentValueTotal = 0;
		}

		if (stageModeManager.endlessFlag) {
			currentValue = currentValueTotal;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		workValue += (currentValue - workValue) * 0.5f;
		// Snaps to the target once within 1: from 0 to 100 it shows 50, 75, 87 ... then 100.
		if( currentValue - 1 <= workValue ) {
			workValue = currentValue;
		}
		numberLabel.text = ((int)workValue).ToString();
	}
}

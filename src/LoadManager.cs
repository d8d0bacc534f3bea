/*
 * Fades a full-screen sprite in or out over fadeTime and then tells the current scene manager
 * which fade finished.
 */
using UnityEngine;

public class LoadManager : MonoBehaviour
{
	public UISprite fadeSprite;
	public float fadeTime = 0.5f;
	/// <summary>
	/// -1 means idle; otherwise it counts seconds since the fade started, capped at fadeTime.
	/// </summary>
	private float fadeTimer = -1f;
	private bool fadeOutFlag;

	public void StartFadeOut ()
	{
		fadeOutFlag = true;
		fadeTimer = 0f;
	}

	public void StartFadeIn ()
	{
		fadeOutFlag = false;
		fadeTimer = 0f;
	}

	void Update ()
	{
		if(fadeTimer < 0f)
		{
			return;
		}
		fadeTimer = System.Math.Min (fadeTimer + Time.deltaTime, fadeTime);
		// A fade out runs alpha from 0 to 1, a fade in from 1 to 0; with fadeTime 0.5 and 0.25 s
		// elapsed, alpha is 0.5 either way.
		fadeSprite.alpha = fadeOutFlag ? fadeTimer / fadeTime : 1f - fadeTimer / fadeTime;
		if(fadeTimer >= fadeTime)
		{
			fadeTimer = -1f;
			if(fadeOutFlag)
			{
				Global.scene.FinishFadeOut ();
			}
			else
			{
				Global.scene.FinishFadeIn ();
			}
		}
	}
}

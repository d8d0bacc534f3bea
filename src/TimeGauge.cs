/*
 * Counts restTime down by speed per second while not stopped, never below 0, and shows it as a
 * fraction of maxTime; AddTime refills it up to maxTime.
 */
using UnityEngine;

public class TimeGauge : MonoBehaviour
{
	public UISprite gauge;
	public float maxTime = 60f;
	public float restTime;
	public float speed = 1f;
	public bool stop = true;

	void Awake ()
	{
		restTime = maxTime;
	}

	void Update ()
	{
		if(!stop && restTime > 0f)
		{
			restTime = System.Math.Max (restTime - Time.deltaTime * speed, 0f);
		}
		gauge.fillAmount = restTime / maxTime;
	}

	public void AddTime (float time)
	{
		restTime = System.Math.Min (restTime + time, maxTime);
	}
}

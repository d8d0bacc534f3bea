/*
 * Shows remaining bubbles as a fill: setBubble fixes the total and fills it completely, and
 * updates clamp the count to 0 through total.
 */
using UnityEngine;

public class StarGauge : MonoBehaviour
{
	public UISprite gauge;
	private int bubbleTotal;
	private int bubbleCount;

	public void setBubble (int total)
	{
		bubbleTotal = total;
		bubbleCount = total;
		UpdateGauge ();
	}

	public void updateBubble (int count)
	{
		bubbleCount = System.Math.Max (System.Math.Min (count, bubbleTotal), 0);
		UpdateGauge ();
	}

	public void continueBubble (int count)
	{
		updateBubble (count);
	}

	void UpdateGauge ()
	{
		// A zero total shows empty instead of dividing by zero; 3 of 12 gives 0.25.
		gauge.fillAmount = bubbleTotal > 0 ? (float)bubbleCount / bubbleTotal : 0f;
	}
}

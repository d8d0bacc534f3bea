/*
 * Opens by activating the object and scaling it from zero up to openScale over openTime; Close
 * deactivates at once without animating.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
	public Vector3 openScale = Vector3.one;
	public float openTime = 0.25f;
	/// <summary>
	/// -1 means idle; otherwise it counts seconds since Open. With openTime 0.25, after 0.1 s the
	/// scale is 0.4 × openScale.
	/// </summary>
	private float openTimer = -1f;

	protected void Update ()
	{
		if(openTimer < 0f)
		{
			return;
		}
		openTimer = System.Math.Min (openTimer + Time.deltaTime, openTime);
		transform.localScale = openScale * (openTimer / openTime);
		if(openTimer >= openTime)
		{
			openTimer = -1f;
		}
	}

	public void Init ()
	{
		openTimer = -1f;
		if(gameObject.activeSelf)
		{
			gameObject.SetActive (false);
		}
	}

	public void Open ()
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive (true);
		}
		transform.localScale = Vector3.zero;
		openTimer = 0f;
	}

	public void Close ()
	{
		Init ();
	}
}

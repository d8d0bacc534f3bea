using UnityEngine;

public class MoreButton2 : MonoBehaviour
{
	void Awake()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Opens the URL held by MainManager outside the game.
	/// </summary>
	void OnClick()
	{
		Application.OpenURL(MainManager.instance.moreUrl);
	}
}

using UnityEngine;

public partial class StageData :MonoBehaviour
{
	public enum DataOffset
	{
		TouchTotal = 0,
		Blocks,
		Total
	}

	/// <summary>
	/// Each stage takes Total consecutive entries in data; stage 2's Blocks entry is data[2*2+1],
	/// which is data[5].
	/// </summary>
	public static string Get(int stageNumber, DataOffset offset)
	{
		return data[stageNumber * (int)DataOffset.Total + (int)offset];
	}

	public static int stageTotal
	{
		get
		{
			return data.Length / (int)DataOffset.Total;
		}
	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

using UnityEngine;

/// <summary>
/// Holds one reward row's labels, icon and reward values. It has no behaviour of its own.
/// </summary>
public class RewardIndex : MonoBehaviour {

	/// <summary>get count label</summary>
	public UILabel getCountLabel;
	
	/// <summary>get rank label</summary>
	public UILabel getRankLabel;
	
	/// <summary>item name label</summary>
	public UILabel itemNameLabel;
	
	/// <summary>icon sprite</summary>
	public UISprite icon;

	/// <summary>reward id</summary>
	public int id;
	
	/// <summary>reward type</summary>
	public int presentType;
	
	/// <summary>element volume</summary>
	public int elementVolume;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
	}

}

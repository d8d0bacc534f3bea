/*
 * Holds the labels and flag sprite for one ranking row, set in the inspector.
 */
using UnityEngine;

public class RankingIndex : MonoBehaviour {

	public UILabel playerName;
	public UILabel rank;
	public UILabel date;
	public UILabel point;
	public UILabel country;
	public UISprite countrySprite;

	void Start () {
	
	}
	
	void Update () {
	
	}
}

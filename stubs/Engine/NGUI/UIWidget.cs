// Stand-in for NGUI 2.x: UIWidget, the base of the drawn widgets, as state (colour, alpha, pivot, texture).
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public Texture mainTexture;

	public float alpha {
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

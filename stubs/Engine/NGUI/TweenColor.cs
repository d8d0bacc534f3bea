// Stand-in for NGUI 2.x: TweenColor, tweens the colour of the UIWidget on its object.
using UnityEngine;

public class TweenColor : UITweener {
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample (float factor) {
		GetComponent<UIWidget> ().color = Color.Lerp (from, to, factor);
	}
}

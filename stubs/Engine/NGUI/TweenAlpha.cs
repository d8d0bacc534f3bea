// Stand-in for NGUI 2.x: TweenAlpha, tweens the alpha of the first UIWidget on its object or below it.
using UnityEngine;

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void Sample (float factor) {
		GetComponentInChildren<UIWidget> ().alpha = Mathf.Lerp (from, to, factor);
	}
}

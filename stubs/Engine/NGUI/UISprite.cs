// Stand-in for NGUI 2.x: UISprite, a sprite of an atlas named by spriteName; outerUV is its part of the texture.
using UnityEngine;

public class UISprite : UIWidget {
	public string spriteName;
	public Rect outerUV = new Rect (0f, 0f, 1f, 1f);
	float mFillAmount = 1f;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01 (value); }
	}
}

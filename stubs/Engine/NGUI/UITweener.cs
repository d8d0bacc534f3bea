// Stand-in for NGUI 2.x: UITweener, the base of the Tween* components; plays from/to once over duration while enabled and
// at the end sends callWhenFinished to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float mFactor = 0f;
	float mDirection = 1f;

	protected abstract void Sample (float factor);

	void Update () {
		mFactor += mDirection * (duration > 0f ? Time.deltaTime / duration : 2f);
		if (mFactor > 1f || mFactor < 0f) {
			mFactor = Mathf.Clamp01 (mFactor);
			Sample (mFactor);
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty (callWhenFinished)) {
				eventReceiver.SendMessage (callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}
		Sample (mFactor);
	}

	public void Reset () {
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample (mFactor);
	}

	public void Play (bool forward) {
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}
}

// Stand-in for NGUI 2.x: SpringPanel, springs a panel to target, moving its clipRange the other way, then disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour {
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	void Update () {
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp (before, target, Mathf.Clamp01 (strength * Time.deltaTime));
		if ((target - after).magnitude < 0.01f) {
			after = target;
			enabled = false;
		}
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel> ();
		if (panel != null) {
			Vector3 offset = after - before;
			panel.clipRange = new Vector4 (panel.clipRange.x - offset.x, panel.clipRange.y - offset.y, panel.clipRange.z, panel.clipRange.w);
		}
	}
}

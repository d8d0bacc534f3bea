// Stand-in for NGUI 2.x: UIPanel, the widgets' clipping panel (clipRange = centre x, y and size x, y).
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public Vector4 clipRange;
}

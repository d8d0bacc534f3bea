// Stand-in for NGUI 2.x: SpringPanel, which a dragged panel adds to spring back (no dragging here, so no members).
using UnityEngine;

public class SpringPanel : MonoBehaviour {
}

// Stand-in for NGUI 2.x: UIDraggableCamera, a camera that UIDragCamera colliders drag (no dragging here, so no members).
using UnityEngine;

public class UIDraggableCamera : MonoBehaviour {
}

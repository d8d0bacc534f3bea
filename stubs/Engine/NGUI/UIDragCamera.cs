// Stand-in for NGUI 2.x: UIDragCamera, a collider that drags its draggableCamera.
using UnityEngine;

public class UIDragCamera : MonoBehaviour {
	public UIDraggableCamera draggableCamera;
}

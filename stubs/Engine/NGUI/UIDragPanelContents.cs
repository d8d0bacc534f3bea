// Stand-in for NGUI 2.x: UIDragPanelContents, the collider that drags a panel (no dragging here, so no members).
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour {
}

// Stand-in for NGUI 2.x: UIButtonActivate, a button that activates (or deactivates) its target when clicked.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour {
	public GameObject target;
	public bool state = true;

	void OnClick () {
		if (target != null) target.SetActive (state);
	}
}

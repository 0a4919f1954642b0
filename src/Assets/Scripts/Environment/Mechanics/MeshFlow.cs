using UnityEngine;

public class MeshFlow : Mechanics {
	
	void Awake () {
		// Starts with zero height and hidden until powered.
		transform.localScale -= transform.localScale.y * Vector3.up;
		GetComponent<Collider>().enabled = false;
		GetComponent<Renderer>().enabled = false;
	}
	
	protected override void UpdateInternState(int triggerValue) {
		state = isPowered;
	}
	
	protected override void ManageAnimations(string origin) {
		if (state == 1) {
			// Full scale is restored on power-up and kept when power drops; only collider and
			// renderer are switched off.
			transform.localScale = Vector3.one;
		}
		GetComponent<Collider>().enabled = (state == 1);
		GetComponent<Renderer>().enabled = (state == 1);
	}
}

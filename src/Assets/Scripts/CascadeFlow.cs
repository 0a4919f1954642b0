/*
 * Mirrors the power input into state and shows it through the material's alpha cutoff: 0.32 when
 * powered, 1.0 otherwise, which discards all but fully opaque pixels.
 */
using UnityEngine;

public class CascadeFlow : Mechanics {

    private Material m;
	// Use this for initialization
	void Awake () {
        m = this.GetComponentInChildren<MeshRenderer>().material;
	}
	
    protected override void UpdateInternState(int triggerValue) {
        state = isPowered;
    }

    protected override void ManageAnimations(string origin) {
        if (state == 1) {
            m.SetFloat("_Cutoff", 0.32f);
        }
        else {
            m.SetFloat("_Cutoff", 1.0f);
        }
        
    }
}

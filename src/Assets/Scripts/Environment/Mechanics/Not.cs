/*
 * A mechanic whose state is the inverse of its power flag.
 */
using UnityEngine;

public class Not : Mechanics {
	protected override void UpdateInternState(int triggerValue) {
		state = (1 - isPowered);
	}
}

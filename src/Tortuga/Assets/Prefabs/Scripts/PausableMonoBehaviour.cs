using UnityEngine;

// Comportement qui se fige pendant les pauses du joueur (dialogues, cinematiques).
// CheckPause est appele a chaque pas : Pause/Unpause seulement quand l'etat change.
public class PausableMonoBehaviour : MonoBehaviour {

	/* Pausable behavior */
	protected Vector3 beforePauseVelocity;
	bool paused = false;
	/* /Pausable behavior */

	protected void CheckPause (bool pause) {
		if(pause && !paused) {
			paused = true;
			Pause();
		} else if(!pause && paused) {
			paused = false;
			Unpause();
		}
	}

	protected virtual void Pause () {
	}

	protected virtual void Unpause () {
	}
}

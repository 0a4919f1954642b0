/*
 * UpdateInternState always sets state 1, and ManageAnimations shows it: outside a player-started
 * cutscene the plant jumps to full size with the Climbable tag, or to a tenth of its size and no
 * tag while state is 0. Started by the player with a camera set, it runs plantGrow as a cutscene:
 * registers the animation, moves the cutscene camera, puts the player in cutscene state, waits a
 * second, plays forward or reversed, waits 2.5 seconds and unregisters.
 */
using UnityEngine;
using System.Collections;

public class GrowingPlant : Mechanics {	

	// Use this for initialization
	void Awake () {
        this.gameObject.AddComponent<Animation>();
        GetComponent<Animation>().AddClip(Resources.Load("Animations/plantGrow") as AnimationClip, "plantGrow");
	}

    protected override void UpdateInternState(int triggerValue) {
        state = 1;
    }

    protected override void ManageAnimations(string origin) {
        if (origin == "player" && GetCamera() != null) {
            StartCoroutine(Anim());
        } else if (state == 1) {
            transform.localScale = Vector3.one;
            tag = "Climbable";
        } else {
            transform.localScale = Vector3.one * 0.1f;
            tag = "Untagged";
        }
    }

    IEnumerator Anim()
    {
        MasterManager.cutSceneManager.RegisterAnim(Utils.GetFullName(gameObject));

        GameObject cam = MasterManager.cutSceneManager.GetCutsceneCamera(Utils.GetFullName(gameObject));
        Utils.MoveAtCameraFrame(cam, GetCamera().transform);

        MasterManager.playerControl.SetCutSceneStartState();

        yield return new WaitForSeconds(1f);

        if (state == 0) {
            // Reversing starts at the clip's end with negative speed.
            GetComponent<Animation>()["plantGrow"].normalizedTime = 1.0f;
            GetComponent<Animation>()["plantGrow"].speed = -1.0f;

            Debug.Log("REVERSE PLAY");
        } else {
            GetComponent<Animation>()["plantGrow"].normalizedTime = 0.0f;
            GetComponent<Animation>()["plantGrow"].speed = 1.0f;
            tag = "Climbable";
            Debug.Log("NORMAL PLAY");
        }
        GetComponent<Animation>().Play("plantGrow");

        yield return new WaitForSeconds(2.5f);

        MasterManager.cutSceneManager.RemoveAnim(Utils.GetFullName(gameObject));
        MasterManager.cutSceneManager.RemoveCutsceneCamera(Utils.GetFullName(gameObject));

    }
}

/*
 * A mechanic whose child colliders are solid only while it is unpowered, because its state simply
 * copies isPowered. When a change comes from the player and a camera is assigned, a short cutscene
 * plays one clip forward or backward. Otherwise the child mesh renderers are toggled directly to
 * match the colliders.
 */
using UnityEngine;
using System.Collections;

public class MagneticCollider : Mechanics {
	
	private Collider[] colliders;
	private MeshRenderer[] meshRenderers;
	
	void Awake() {
		colliders = GetComponentsInChildren<Collider>();
		meshRenderers = GetComponentsInChildren<MeshRenderer>();
		gameObject.AddComponent<Animation>();
		// The clip is loaded from Resources by path and registered under the same name that Anim
		// later plays.
		GetComponent<Animation>().AddClip(Resources.Load("Animations/magneticColliderOn") as AnimationClip, "magneticColliderOn");
	}
	
	protected override void UpdateInternState(int triggerValue) {
		// With the base CheckInputs, state is therefore 0 or 1, and triggerValue is ignored.
		state = isPowered;
	}

	protected override void ManageAnimations(string origin) {
		foreach (Collider c in colliders) {
			// Colliders switch at once whatever the origin; only the visual change goes through
			// the cutscene.
			c.enabled = (state == 0);
		}
		
		Debug.Log("Magnetic Anim from " + origin);
		if (origin == "player" && GetCamera() != null) {
			StartCoroutine(Anim());
		}
		else {
			foreach (MeshRenderer mesh in meshRenderers) {
				mesh.enabled = (state == 0);
			}
		}
	}
	
	private IEnumerator Anim() {
		MasterManager.cutSceneManager.RegisterAnim(Utils.GetFullName(gameObject));
		GameObject cam = MasterManager.cutSceneManager.GetCutsceneCamera(Utils.GetFullName(gameObject));
		Utils.MoveAtCameraFrame(cam, GetCamera().transform);
		yield return new WaitForSeconds(1f);
		// Powered (state 1) plays the clip backwards from its end, unpowered plays it forwards
		// from the start.
		if (state == 1) {
			GetComponent<Animation>()["magneticColliderOn"].normalizedTime = 1f;
			GetComponent<Animation>()["magneticColliderOn"].speed = -1f;
			Debug.Log("REVERSE PLAY");
		}
		else {
			GetComponent<Animation>()["magneticColliderOn"].normalizedTime = 0f;
			GetComponent<Animation>()["magneticColliderOn"].speed = 1f;
			Debug.Log("NORMAL PLAY");
		}
		GetComponent<Animation>().Play("magneticColliderOn");
		// Waits 3 seconds for the clip, then releases the cutscene entry and camera keyed by this
		// object's full name.
		yield return new WaitForSeconds(3f);
		MasterManager.cutSceneManager.RemoveAnim(Utils.GetFullName(gameObject));
		MasterManager.cutSceneManager.RemoveCutsceneCamera(Utils.GetFullName(gameObject));
	}
}

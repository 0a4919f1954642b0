/*
 * Door driven by Mechanics: it counts as powered with no inputs or when any input has state 1, and
 * its state follows power. Each change runs a coroutine that registers with the cutscene manager,
 * frames the cutscene camera for half a second when the player caused it, then either sets a slide
 * target that Update approaches or plays the clip forward or reversed with sound, holds 1.5
 * seconds if a camera exists and unregisters. Awake records the first child mesh's start position.
 */
using UnityEngine;
using System.Collections;


public class Door : Mechanics {
    Vector3 pos0, pos1;
    GameObject mesh;

    public bool useAnim = false;
    AudioSource audioSource;

    public bool IsOpened() {
        return state == 1;
    }

    protected override void CheckInputs() {
        // With no inputs the door stays powered.
        if (inputs.Count == 0) {
            isPowered = 1;
        } else {
            isPowered = 0;
            foreach (GameObject input in inputs) {
                if (input.GetComponent<Mechanics>().state == 1) {
                    isPowered = 1;
                }
            }
        }
    }

    protected override void ManageAnimations(string origin) {
        StartCoroutine(AnimationCoroutine(origin));
    }

    IEnumerator AnimationCoroutine(string origin) {
        MasterManager.cutSceneManager.RegisterAnim(Utils.GetFullName(gameObject));
        if (origin == "player" && GetCamera() != null) {
            GameObject cam = MasterManager.cutSceneManager.GetCutsceneCamera(Utils.GetFullName(gameObject));
            Utils.MoveAtCameraFrame(cam, GetCamera().transform);

            yield return new WaitForSeconds(0.5f);
        }

        if (!useAnim) {
            if (state == 1) {
                // The slide length is 1.75 times the collider's half height along the door's
                // right: extents.y 2 gives 3.5 units.
                pos1 = pos0 + transform.right * GetComponent<Collider>().bounds.extents.y * 1.75f;
            } else {
                pos1 = pos0;
            }

            Debug.Log("going from " + pos0 + " to " + pos1 + " d=" + Vector3.Distance(pos0, pos1) + " ext=" + GetComponent<Collider>().bounds.extents);
        } else {
            Animation anim = GetComponentInChildren<Animation>();
            if (state == 0) {
                // Closing plays the clip backwards from its end.
                anim[anim.clip.name].normalizedTime = 1.0f;
                anim[anim.clip.name].speed = -1.0f;

            } else {
                anim[anim.clip.name].normalizedTime = 0.0f;
                anim[anim.clip.name].speed = 1.0f;
            }

            anim.Play(anim.clip.name);
            if (audioSource != null) {
                audioSource.Play();
            }
        }
        if (GetCamera()) {
            yield return new WaitForSeconds(1.5f);
        }
        MasterManager.cutSceneManager.RemoveAnim(Utils.GetFullName(gameObject));
        MasterManager.cutSceneManager.RemoveCutsceneCamera(Utils.GetFullName(gameObject));
    }

    protected override void UpdateInternState(int triggerValue) {
        state = isPowered;
    }

    // Use this for initialization
    void Awake() {
        MeshRenderer meshRenderer = this.GetComponentInChildren<MeshRenderer>();

        if (meshRenderer != null) {
            mesh = meshRenderer.gameObject;
            pos0 = mesh.transform.position;
            pos1 = pos0;
        }

        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update() {
        if (!useAnim && mesh.transform.position != pos1) {
            // Each frame covers 5% of the remaining gap, so 3.5 units left becomes 3.325, slowing
            // near the target.
            mesh.transform.position = Vector3.Lerp(mesh.transform.position, pos1, 0.05f);
        }
    }
}

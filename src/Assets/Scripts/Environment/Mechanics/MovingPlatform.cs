/*
 * A mechanic that carries its object along a path of waypoints, with state as the index of the
 * current target. InitTransforms picks the nearest "Path" object and snaps the platform onto it. A
 * mesh path turns its world-space vertices into positions, and a transform path uses a hierarchy
 * of transforms. FixedUpdate moves toward transforms[state] and advances the index by
 * PlatformType, while UpdateIsMoving withholds the Climbable tag during motion. Triggers advance
 * the index for Once and Discrete platforms, and player-triggered changes show a cutscene until
 * the target is reached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovingPlatform : Mechanics {
	
	/// <summary>
	/// Once runs forward and stops at nEnd, Loop cycles forever, Reverse goes back and forth, and
	/// Discrete moves one waypoint per power change while also matching the waypoint's rotation.
	/// </summary>
	public enum PlatformType { Once, Loop, Reverse, Discrete };
	
	[Header ("MovingPlatform Specific")]
	public PlatformType type;
	public bool propagateClimbableTag;
	private Collider[] childrenColliders;
	
	private float speed = 3f;
	
	[HideInInspector]
	public int nEnd;
	public Vector3[] positions;
	public Transform[] transforms;
	public bool isMoving;
	public bool rotationFromDirection;
	private bool back;
	private Vector3 direction;
	private BoxCollider[] boxes;

	public void InitTransforms() {
		GameObject[] possibleMeshs = GameObject.FindGameObjectsWithTag("Path");
		GameObject mesh = null; // look for the nearest mesh in path tag
		int indexMesh = 0; // look for the nearest point in the nearest mesh
		float mDist = 100000000; // min distance pos->verticle
		// The orientation difference lies in 0..1, so 2 accepts the first transform candidate.
		float mOrientation = 2f;
		MeshFilter meshFilter = null;
		bool isMeshPath = false;
		foreach (GameObject meshs in possibleMeshs) {
			meshFilter = meshs.GetComponent<MeshFilter>();
			if (meshFilter != null) { // MeshFilter path, vertex to vertex
				for (int k = 0 ; k < meshFilter.sharedMesh.vertices.Length ; k++) {
					// Squared distances are compared, so no square root is needed.
					float dist = (meshFilter.transform.TransformPoint(meshFilter.sharedMesh.vertices[k]) - transform.position).sqrMagnitude;
	            	if (dist < mDist) {
						isMeshPath = true;
						mesh = meshs;
						indexMesh = k;
						mDist = dist;
	            	}
	        	}
			}
			else { // Parent path, transform to transform
				float dist = (meshs.transform.position - transform.position).sqrMagnitude;
				float orientation = GetGreaterOrientationDiff(meshs.transform, transform);
				// Transform paths accept distance ties and require orientation no worse than the
				// best so far, within a small tolerance.
				if (dist <= mDist && orientation <= mOrientation + 0.001f) {
					isMeshPath = false;
					mesh = meshs;
					indexMesh = 0;
					mDist = dist;
					mOrientation = orientation;
				}
			}
    	}
		if (mesh != null) {
			if (isMeshPath) {
				MeshFilter filter = mesh.GetComponent<MeshFilter>();
				Vector3[] allP = filter.sharedMesh.vertices;
				positions = new Vector3[allP.Length];
				for (int k = 0 ; k < allP.Length ; k++) {
					positions[k] = filter.transform.TransformPoint(allP[k]);
				}
				
				state = indexMesh;
				
				// Example: with 5 vertices and nearest index 0, previous is 4 and next is 1.
				// Vertex 0 is projected onto the line from 4 to 1, and if the platform lies past
				// that point toward vertex 1, it starts at 1.
				int previous = indexMesh - 1;
				if (previous < 0) previous += positions.Length;
				int next = (indexMesh + 1) % positions.Length;
				Vector3 pathDir = (positions[next] - positions[previous]).normalized;
				Vector3 projected = Vector3.Dot(positions[state] - positions[previous], pathDir) * pathDir + positions[previous];
				if (Vector3.Dot(transform.position - projected, positions[next] - projected) > 0f) {
					state = next;
				}
				
				transform.position = positions[state];
			}
			else {
				GameObject realMesh = mesh;
				// A hit on a child of another Path object uses the whole parent hierarchy, so
				// every sibling becomes a waypoint.
				if (mesh.transform.parent != null && mesh.transform.parent.tag == "Path") {
					realMesh = mesh.transform.parent.gameObject;
				}
				// The result includes the root's own transform, so index 0 is the path root.
				transforms = realMesh.GetComponentsInChildren<Transform>();
				positions = new Vector3[transforms.Length];
				int transformIndex = 0;
				for (int i = 0; i < transforms.Length; i++) {
					if (mesh == transforms[i].gameObject) transformIndex = i;
					positions[i] = transforms[i].position;
				}
				
				state = transformIndex;
				transform.position = transforms[state].position;
				
				// Example: starting at index 3 of 6 gives nEnd 2; starting at 0 gives nEnd 5.
				nEnd = state - 1;
				if (nEnd < 0) nEnd += transforms.Length;
			}
		}
	}
	
	float GetGreaterOrientationDiff(Transform t1, Transform t2) {
		// Each term is 1 minus the dot of matching axes, capped at 1: 0 when aligned and 1 at 90
		// degrees or more. The largest of the three is returned.
		float angleF = Mathf.Min(1, 1 - Vector3.Dot(t1.forward, t2.forward));
		float angleR = Mathf.Min(1, 1 - Vector3.Dot(t1.right, t2.right));
		float angleU = Mathf.Min(1, 1 - Vector3.Dot(t1.up, t2.up));
		return Mathf.Max(angleF, Mathf.Max(angleR, angleU));
	}
	
	protected override void UpdateInternState(int triggerValue) {
		Debug.Log("Moving Platform before Update " + state);
		if (type == PlatformType.Once) {
			if (IsPowered()) {
				// Each powered trigger advances a Once platform's target by one index, wrapping
				// with the modulo.
				state = (state + 1) % transforms.Length;
			}
		}
		else if (type == PlatformType.Discrete) {
			// Discrete platforms advance once for each change of power, on or off.
			if (isPowered != lastIsPowered) {
				state = (state + 1) % transforms.Length;
			}
		}
		Debug.Log("Moving Platform after Update " + state);
	}
	
	private IEnumerator CheckOptim(int offset) {
		// The instance ID offset staggers different platforms' checks across the first second.
		yield return new WaitForSeconds((offset % 60) / 60f);
		while (true) {
			if (boxes != null && boxes.Length > 0 && MasterManager.player != null) {
				// Box colliders on this object are enabled within 15 units of the player and
				// disabled beyond; the first box stands for the set.
				if (!boxes[0].enabled && Vector3.Distance(MasterManager.player.transform.position, transform.position) < 15f) {
					foreach (BoxCollider b in boxes) { b.enabled = true; }
				}
				else if (boxes[0].enabled && Vector3.Distance(MasterManager.player.transform.position, transform.position) >= 15f) {
					foreach (BoxCollider b in boxes) { b.enabled = false; }
				}
			}
			
			yield return new WaitForSeconds(1);
		}
	}
	
	private void UpdateIsMoving() {
		// Loop and Reverse always count as moving. Once and Discrete count as moving while more
		// than one step from the target, and Discrete also until its rotation matches.
		isMoving = type == PlatformType.Loop || type == PlatformType.Reverse || (type == PlatformType.Once && direction.magnitude > speed * Time.deltaTime) || (type == PlatformType.Discrete && (direction.magnitude > speed * Time.deltaTime || !IsRotationMoveFinished()));
		if (isMoving) {
			if (propagateClimbableTag) {
				foreach (Collider c in childrenColliders) {
					// Trigger colliders keep their tag.
					if (c != null && !c.isTrigger) {
						c.tag = "ClimbableDisabled";
					}
				}
			}
			else {
				tag = "ClimbableDisabled";
			}
		}
		else {
			if (propagateClimbableTag) {
				foreach (Collider c in childrenColliders) {
					if (c != null && !c.isTrigger) {
						c.tag = "Climbable";
					}
				}
			}
			else {
				tag = "Climbable";
			}
		}
	}
	
	void FixedUpdate () {
		if (transforms == null || transforms.Length == 0) return;
		// Discrete platforms move while unpowered too, since losing power also advances their
		// target.
		if (IsPowered() || type == PlatformType.Discrete) {
			direction = transforms[state].position - transform.position;
			// Arrival means being within one frame's step of the target.
			if (direction.magnitude <= speed * Time.deltaTime) {
				if (type == PlatformType.Once) {
					if (state != nEnd) {
						// Once advances until state equals nEnd; the clamp keeps the index in
						// range instead of wrapping.
						state = Mathf.Clamp(state + 1, 0, transforms.Length - 1);
					}
				}
				else if (type == PlatformType.Loop) {
					state = (state + 1) % transforms.Length;
				}
				else if (type == PlatformType.Reverse) {
					if (!back) {
						// With 4 waypoints the sequence is 0,1,2,3,2,1,0,1: passing 3 turns back
						// to 2, passing 0 turns forward to 1.
						state = (state + 1);
						if (state == transforms.Length) {
							back = true;
							state = transforms.Length - 2;
						}
					}
					else {
						state = (state - 1);
						if (state == -1) {
							back = false;
							state = 1;
						}
					}
				}
				
				// The index is saved on each arrival, so a reload resumes toward the current
				// target.
				SaveState();
			}
		}
		
		UpdateIsMoving();
		
		if (isMoving) {
			transform.position = Vector3.MoveTowards(transform.position, transforms[state].position, speed * Time.deltaTime);
			if (rotationFromDirection) {
				// A 0.02 lerp each step eases the platform toward facing its travel direction.
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(direction, Vector3.up), 0.02f);
			}
			else if (type == PlatformType.Discrete) {
				// Turns at most 30 degrees per second toward the waypoint's rotation.
				transform.rotation = Quaternion.RotateTowards(transform.rotation, transforms[state].rotation, 30f*Time.deltaTime);
			}
		}
	}
	
	protected override void ManageAnimations(string origin) {
		if (origin == "player") {
			StartCoroutine(AnimationCoroutine());
		}
		else {
			// Changes not made by the player snap straight to the target.
			transform.position = transforms[state].position;
		}
	}
	
	private bool IsRotationMoveFinished() {
		float maxDiffOrienStop = 0.999999f;
		// Finished means within 0.1 units and with forward and right axes nearly parallel to the
		// waypoint's.
		if ((transform.position - transforms[state].position).magnitude > 0.1f) {
			return false;
		}
		if (Vector3.Dot(transform.forward, transforms[state].forward) < maxDiffOrienStop) {
			return false;
		}
		if (Vector3.Dot(transform.right, transforms[state].right) < maxDiffOrienStop) {
			return false;
		}
		return true;
	}
	
	private IEnumerator AnimationCoroutine() {
		// Without a camera there is no cutscene, though FixedUpdate still moves the platform.
		if (GetCamera()) {
            EscapableCutscene cutscene = EscapableCutscene.CreateEscapableCutscene(SkipAnimation);
			MasterManager.cutSceneManager.RegisterAnim(Utils.GetFullName(gameObject), cutscene);
			GameObject cutSceneCamera = MasterManager.cutSceneManager.GetCutsceneCamera(Utils.GetFullName(gameObject));
			Utils.MoveAtCameraFrame(cutSceneCamera, GetCamera().transform);
            MasterManager.playerControl.SetCutSceneStartState();
			
			yield return new WaitForSeconds(1f);
			// Polls once per second until the position (and rotation for Discrete) is reached,
			// then holds one more second before releasing the camera.
			while ((transform.position - transforms[state].position).magnitude > 0.1f || (type == PlatformType.Discrete && !IsRotationMoveFinished())) {
				yield return new WaitForSeconds(1);
			}
			yield return new WaitForSeconds(1f);
			MasterManager.cutSceneManager.RemoveAnim(Utils.GetFullName(gameObject));
			MasterManager.cutSceneManager.RemoveCutsceneCamera(Utils.GetFullName(gameObject));
		}
	}
	
	/// <summary>
	/// Escape callback: jumps to the final pose so the cutscene can end at once.
	/// </summary>
	public void SkipAnimation(string info) {
		transform.position = transforms[state].position;
		if (rotationFromDirection) {
			transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
		}
		else if (type == PlatformType.Discrete) {
			transform.rotation = transforms[state].rotation;
		}
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		// Children colliders are cached before UpdateIsMoving, which retags them.
		childrenColliders = GetComponentsInChildren<Collider>();
		UpdateIsMoving();
		
		boxes = GetComponents<BoxCollider>();
        // The instance ID is the stagger offset for CheckOptim.
        StartCoroutine(CheckOptim(GetInstanceID()));
	}
}

/*
 * Moves a chain of spine bones along a path traced by a steering head, so the body follows where
 * the head has been. MainMove steers masterLead toward targetPos at constant speed. In SubMove,
 * the child lead swings around masterLead on two cosine waves, smoothedLead eases after lead, and
 * the result is written into circular sample buffers. ApplyBoneMovement then places each bone at
 * an older sample, delayed by that bone's time offset. The setup calls (CreateSkeletonMap,
 * InitSpines, InitPosition, ResizeSkinnedMeshBounds) must run before the per-step calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class SpinalBoss : MonoBehaviour {

	Transform[] spine;
	/// <summary>
	/// Per-bone delay in seconds, converted to a sample count at nbPointsPerSeconds samples per
	/// second.
	/// </summary>
	float[] spineTimeOffsets;

	public string initFrameName = "frameSandGuardian";
	Vector3 initPos;
	Vector3 targetPos;
	Vector3 rootPos;
	Vector3 angles = Vector3.zero;

	public float speed = 10.0f;
	public float angleSpeed = 40.0f;
	public float compressionCorrectionFactor = 1.5f;

	int nbPointsPerSeconds = 50;
	/// <summary>
	/// The buffers hold 50 × 150 = 7500 samples, and one sample is added per SubMove call.
	/// </summary>
	int maxSeconds = 150;

	Vector3[] positions;
	Quaternion[] orientations;
	int index;

	Vector3[] smoothedPositions;
	Quaternion[] smoothedOrientations;

	GameObject lead;
	GameObject smoothedLead;
	GameObject masterLead;

	float lastPosTime;
	int positionSize;

	float vAmplitude = 4.0f;
	float hAmplitude = 4.0f;

	float vtime;
	float htime;

	float vPeriod = 4.0f;
	float hPeriod = 1.0f;

	float vAmplitudeGoal = 4.0f;
	float hAmplitudeGoal = 4.0f;

	public float vAmplitudeGoalMin = 4.0f;
	public float vAmplitudeGoalMax = 20.0f;
	public float hAmplitudeGoalMin = 4.0f;
	public float hAmplitudeGoalMax = 20.0f;

	public float vPeriodMin = 4.0f;
	public float vPeriodMax = 8.0f;
	public float hPeriodMin = 4.0f;
	public float hPeriodMax = 8.0f;

	float vAmplitudeTargetOffsetChange = 5.0f;

	public float curveAnimationFactor = 1.0f;

	Animation anim;
	SkinnedMeshRenderer sr;

	/// <summary>
	/// Pairs a bone whose local pose is read (from) with the bone that receives it (to).
	/// </summary>
	class SkeletonMap {
		public Transform from, to;
	}

	List<SkeletonMap> skeletonMap = new List<SkeletonMap>();

	/// <summary>
	/// Both instances must have run InitPosition with the same buffer size, because the buffers and
	/// lead objects are copied into in place. The closing ApplyBoneMovement snaps the target's
	/// bones to the copied path right away.
	/// </summary>
	public void CopyParametersTo(SpinalBoss sp) {
		sp.initPos = initPos;
		sp.targetPos = targetPos;
		sp.angles = angles;
		sp.speed = speed;
		sp.compressionCorrectionFactor = compressionCorrectionFactor;
		
		sp.rootPos = rootPos;
		Array.Copy(positions, sp.positions, positions.Length);
		Array.Copy(orientations, sp.orientations, orientations.Length);
		sp.index = index;
		
		Array.Copy(smoothedPositions, sp.smoothedPositions, smoothedPositions.Length);
		Array.Copy(smoothedOrientations, sp.smoothedOrientations, smoothedOrientations.Length);
		
		sp.masterLead.transform.position = masterLead.transform.position;
		sp.masterLead.transform.rotation = masterLead.transform.rotation;
		sp.lead.transform.position = lead.transform.position;
		sp.lead.transform.rotation = lead.transform.rotation;
		sp.smoothedLead.transform.position = smoothedLead.transform.position;
		sp.smoothedLead.transform.rotation = smoothedLead.transform.rotation;
		sp.lastPosTime = lastPosTime;
		
		sp.vtime = vtime;
		sp.htime = htime;
		sp.vAmplitude = vAmplitude;
		sp.hAmplitude = hAmplitude;
		sp.vPeriod = vPeriod;
		sp.hPeriod = hPeriod;
		sp.vAmplitudeGoal = vAmplitudeGoal;
		sp.hAmplitudeGoal = hAmplitudeGoal;
		
		sp.ApplyBoneMovement();
		Debug.DrawRay(smoothedPositions[index], 5.0f * (smoothedOrientations[index] * Vector3.up), Color.cyan, 10);
	}

	/// <summary>
	/// Recurses over the source hierarchy and finds targets by child name. Bones whose name
	/// contains "spine" are left out of the map because ApplyBoneMovement positions them, but their
	/// children are still mapped.
	/// </summary>
	public void CreateSkeletonMap (Transform to, Transform from) {
		SkeletonMap sm = new SkeletonMap();
		sm.from = from;
		sm.to = to;
		if (!to.name.Contains("spine")) { skeletonMap.Add(sm); }
		foreach (Transform child in from.transform) {
			CreateSkeletonMap(to.Find(child.name), child);
		}
	}

	public void CopySkeletonTransforms () {
		// The current animation state is evaluated before the local poses are copied, so each copy
		// reflects this frame.
		anim.Sample();
		foreach (SkeletonMap sm in skeletonMap) {
			sm.to.localPosition = sm.from.localPosition;
			sm.to.localRotation = sm.from.localRotation;
		}
	}

	public int nbSpines = 18;

	public void InitSpines (string name) {
		InitSpines(name, "spine_");
	}

	/// <summary>
	/// Each bone in the chain (prefix 000, 001, …) is reparented to the root so it can be placed in
	/// world space without inheriting its neighbour's motion. Delays then build from the last bone
	/// backwards: the last bone gets 0.3 s, and each earlier bone adds its gap divided by speed ×
	/// compressionCorrectionFactor. For example, gaps of 2 with speed 10 and factor 1.5 add about
	/// 0.133 s per bone.
	/// </summary>
	public void InitSpines (string name, string spineName) {
		spine = new Transform[nbSpines];
		Transform spine_from = transform.Find(name+"/Armature/root");
		Transform spineBone = transform.Find(name+"/Armature/root/"+spineName+"000");
		for (int i=0; i<nbSpines; ++i) {
			spine[i] = spineBone;
			spine[i].parent = spine_from;
			spineBone = spineBone.Find(spineName+(i+1).ToString("D3"));
		}
		spineTimeOffsets = new float[spine.Length];
		float t = 0.3f;
		for (int i=spineTimeOffsets.Length-1; i>=0; --i) {
			spineTimeOffsets[i] = t;
			if (i > 0) {
				float d = (spine[i-1].position - spine[i].position).magnitude;
				t += d/(speed*compressionCorrectionFactor);
			}
		}
	}

	/// <summary>
	/// Picks a random point within radius of initPos on the horizontal plane, lerps it toward the
	/// player by towardsPlayer, then clamps its horizontal distance from initPos to 100 while
	/// keeping the height offset. For example, with a pull of 0.9 and a player 300 units away, the
	/// target ends up 100 units out in the player's direction.
	/// </summary>
	public void PickTarget (float towardsPlayer, float radius) {
		Vector2 circlePos = UnityEngine.Random.insideUnitCircle * radius;
		targetPos = initPos + circlePos.x*Vector3.right + circlePos.y*Vector3.forward;
		if (MasterManager.player) {
			targetPos = Vector3.Lerp(targetPos, MasterManager.player.transform.position, towardsPlayer);
			Vector3 toTarget = targetPos - initPos;
			float yOffset = (targetPos - initPos).y;
			toTarget -= yOffset * Vector3.up;
			float toPlayerAmplitude = Mathf.Clamp(toTarget.magnitude, 0.0f, 100.0f);
			toTarget = initPos + toTarget.normalized * toPlayerAmplitude + yOffset * Vector3.up;
			targetPos = toTarget;
		}
	}

	/// <summary>
	/// Every buffer slot starts at the current pose, so all bones begin stacked at the root and
	/// spread out as new samples arrive. lead and smoothedLead are children of masterLead, which
	/// means lead's localPosition is purely the oscillation offset.
	/// </summary>
	public void InitPosition() {
		initPos = GameObject.Find(initFrameName).transform.position;
		rootPos = transform.position;
		positionSize = nbPointsPerSeconds*maxSeconds;
		positions = new Vector3[positionSize];
		smoothedPositions = new Vector3[positionSize];
		for (int i=0; i<positions.Length; ++i) {
			positions[i] = rootPos;
			smoothedPositions[i] = rootPos;
		}
		orientations = new Quaternion[positionSize];
		smoothedOrientations = new Quaternion[positionSize];
		for (int i=0; i<orientations.Length; ++i) {
			orientations[i] = transform.rotation;
			smoothedOrientations[i] = transform.rotation;
		}
		index = 0;
		lastPosTime = Time.time;
		
		masterLead = new GameObject("masterLead");
		masterLead.transform.position = transform.position;
		masterLead.transform.rotation = transform.rotation;
		masterLead.transform.parent = transform;
		
		lead = new GameObject("lead");
		lead.transform.position = transform.position;
		lead.transform.rotation = transform.rotation;
		lead.transform.parent = masterLead.transform;
		
		smoothedLead = new GameObject("smoothedLead");
		smoothedLead.transform.position = transform.position;
		smoothedLead.transform.rotation = transform.rotation;
		smoothedLead.transform.parent = masterLead.transform;
	}

	public void ResizeSkinnedMeshBounds() {
		sr = GetComponentInChildren<SkinnedMeshRenderer>();
		Debug.Log("Bounds "+sr.localBounds.max+" "+sr.localBounds.min);
		float[] sizes = {Mathf.Abs(sr.localBounds.max[0]), Mathf.Abs(sr.localBounds.max[1]), Mathf.Abs(sr.localBounds.max[2]),
			Mathf.Abs(sr.localBounds.min[0]), Mathf.Abs(sr.localBounds.min[1]), Mathf.Abs(sr.localBounds.min[2])};
		// The bounds become a cube centered on the origin whose edge is the largest absolute
		// extent divided by the factor; for example, 30 / 1.5 gives an edge of 20.
		float s = sizes.Max() / compressionCorrectionFactor;
		sr.localBounds = new Bounds(Vector3.zero, s * Vector3.one);
		anim = GetComponentInChildren<Animation>();
	}

	public void ApplyBoneMovement() {
		for (int i=0; i<spine.Length; ++i) {
			// Example: at index 10, a 0.3 s delay means 15 samples back, which gives -5 and wraps
			// to 7495. A single wrap is enough only while every delay stays under 150 s.
			int indexOffset = (index - (int)(spineTimeOffsets[i] * nbPointsPerSeconds));
			if (indexOffset < 0) { indexOffset += positionSize; }
			if (indexOffset >= positionSize) { indexOffset -= positionSize; }
			spine[i].position = smoothedPositions[indexOffset];
			spine[i].rotation = smoothedOrientations[indexOffset];
		}
	}

	public void MainMove() {
		Vector3 toTargetDir = targetPos - masterLead.transform.position;
		toTargetDir.Normalize();
		float sensRight;
		// The head turns left when the target is to its left or almost directly behind (forward
		// dot below -0.9), so a target straight behind does not leave it undecided. It turns right
		// past a 0.05 dead zone.
		if (Vector3.Dot(masterLead.transform.right, toTargetDir) < -0.05f||
			Vector3.Dot(masterLead.transform.forward, toTargetDir) < -0.9f) {
			sensRight = -1.0f;
		} else if (Vector3.Dot(masterLead.transform.right, toTargetDir) > 0.05f) {
			sensRight = 1.0f;
		} else {
			sensRight = 0.0f;
		}
		sensRight = Mathf.Clamp(sensRight, -1, 1);

		float sensUp;
		// The sign is inverted because a positive Euler x pitches the nose downward.
		if (Vector3.Dot(masterLead.transform.up, toTargetDir) < -0.05f) {
			sensUp = 1.0f;
		} else if (Vector3.Dot(masterLead.transform.up, toTargetDir) > 0.05f) {
			sensUp = -1.0f;
		} else {
			sensUp = 0.0f;
		}

		angles.y += sensRight * Time.deltaTime * angleSpeed;
		angles.x += sensUp * Time.deltaTime * angleSpeed;
		if (angles.y > 360.0f) angles.y -= 360.0f;
		if (angles.y < -360.0f) angles.y += 360.0f;
		// Pitch is limited to ±80° so the head never flips over vertically. Yaw is wrapped to stay
		// within ±360°.
		angles.x = Mathf.Clamp(angles.x, -80.0f, 80.0f);
		angles.z = 0;
		masterLead.transform.position += masterLead.transform.forward * Time.deltaTime * speed;
		// The head always moves forward and covers 20% of the remaining turn toward the
		// accumulated angles each step.
		masterLead.transform.rotation = Quaternion.Slerp(masterLead.transform.rotation, Quaternion.Euler(angles), 0.2f);
	}

	public void SubMove() {
		vtime += Time.deltaTime;
		htime += Time.deltaTime;

		// The vertical period takes a random walk of ±1 s within its limits, while the horizontal
		// period is redrawn between 4 and 8 s and then clamped.
		if (vtime > vPeriod) {
			vtime -= vPeriod;
			vPeriod = UnityEngine.Random.Range(vPeriod - 1.0f, vPeriod + 1.0f);
			vPeriod = Mathf.Clamp(vPeriod, vPeriodMin, vPeriodMax);
			Debug.DrawRay(positions[index], 2.0f * Vector3.up, Color.blue, 10);
		}

		if (htime > hPeriod) {
			htime -= hPeriod;
			hPeriod = UnityEngine.Random.Range(4.0f, 8.0f);
			hPeriod = Mathf.Clamp(hPeriod, hPeriodMin, hPeriodMax);
			Debug.DrawRay(positions[index], 2.0f * Vector3.right, Color.blue, 10);
		}

		// Amplitudes ease 1% per step toward goals that are redrawn about once every five seconds
		// further down.
		vAmplitude = Mathf.Lerp(vAmplitude, vAmplitudeGoal, 0.01f);
		hAmplitude = Mathf.Lerp(hAmplitude, hAmplitudeGoal, 0.01f);

		lead.transform.localPosition = (-Mathf.Cos(vtime/vPeriod * 2.0f * Mathf.PI) * Vector3.up * vAmplitude +
										Mathf.Cos(htime/hPeriod * 2.0f * Mathf.PI) * Vector3.right * hAmplitude);
		
		int oldIndex = index;
		index = (index+1) % positionSize;
		positions[index] = lead.transform.position;
		// Looking at the point projected one step further ahead (2 × new − old) aligns lead with
		// its direction of travel.
		lead.transform.LookAt(2.0f*positions[index] - positions[oldIndex], Vector3.up);
		
		// smoothedLead covers 4% of the gap to lead each step, which filters out the raw
		// oscillation.
		smoothedLead.transform.position = Vector3.Lerp(smoothedLead.transform.position,
														lead.transform.position,
														0.04f
													   );
		smoothedLead.transform.rotation = Quaternion.Slerp(smoothedLead.transform.rotation,
															lead.transform.rotation,
															0.04f
														   );
		// This maps lead's axes onto the bones: the bone's forward follows lead's up, and the
		// bone's up follows lead's left.
		Quaternion orientation = Quaternion.LookRotation(smoothedLead.transform.up, -smoothedLead.transform.right);
		smoothedOrientations[index] = orientation;
		smoothedPositions[index] = smoothedLead.transform.position;
		float r = UnityEngine.Random.Range(0.0f, 1.0f);
		if (r < Time.deltaTime/vAmplitudeTargetOffsetChange) {
			vAmplitudeGoal = UnityEngine.Random.Range(vAmplitudeGoalMin, vAmplitudeGoalMax);
			Debug.DrawLine(positions[index], positions[index] - 2.0f * Vector3.up, Color.yellow, 10);
		}
		r = UnityEngine.Random.Range(0.0f, 1.0f);
		if (r < Time.deltaTime/vAmplitudeTargetOffsetChange) {
			hAmplitudeGoal = UnityEngine.Random.Range(hAmplitudeGoalMin, hAmplitudeGoalMax);
			Debug.DrawLine(positions[index], positions[index] - 2.0f * Vector3.up, new Color(1.0f, 0.5f, 0.0f), 10);
		}
		
		Debug.DrawRay(lead.transform.position, lead.transform.right, Color.red, 10);
		Debug.DrawRay(lead.transform.position, lead.transform.up, Color.green, 10);
		Debug.DrawRay(smoothedPositions[index], smoothedOrientations[index] * Vector3.up, Color.magenta, 10);
	}
}

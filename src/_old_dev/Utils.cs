/*
 * Static helpers for a Unity game, all held in one class: shared layer masks and layer numbers for
 * raycasts and overlap checks, stepping capsule and sphere searches for a free position, ray-based
 * checks that a path or line of sight is clear, prefab spawning under a shared "dynamic" parent,
 * camera switching, walks up and down the scene hierarchy, outlined IMGUI labels and pad-driven
 * buttons, and colour, random-number and mesh-normal maths. None of the methods keep state between
 * calls; they read and change the scene through Unity's static APIs. The only shared values are
 * the static masks, offset tables and level names. Several methods call each other: the spawning
 * helpers call GetDynamicTransform, and the cutscene helpers call GetCutsceneCamera,
 * MoveAtCameraFrame and SetActiveCamera in that order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Stateless holder of static members. The masks below are set once by static initialisers and read
/// by the cast helpers' callers.
/// </summary>
public class Utils
{
	//map and scenes
	static public string[] possibleLevels = {
		"thiefGuild", "zephyrIsland", "eagleIsland" , "pirateWarehouse"
	};
	
	/// <summary>
	/// Raw combination of layers that most masks below leave out, by taking the complement of an OR
	/// that includes it.
	/// </summary>
	static LayerMask baseMask = 26476548;
	/// <summary>
	/// Looked up by layer name when the class is first used, so it follows the project's layer
	/// settings rather than a fixed bit.
	/// </summary>
	static public LayerMask waterMask = LayerMask.GetMask("Water");
	static public int overlayLayerNumber = 19;
	/// <summary>
	/// NameToLayer gives the layer index, not a mask bit.
	/// </summary>
	static public int ignoreRaycastLayerNumber = LayerMask.NameToLayer("Ignore Raycast");
	static public int dontRenderOnMapLayerNumber = 17;
	static public int castTriggerLayerNumber = 18;

	/// <summary>
	/// Negative raw values: these two camera masks are given directly rather than built from
	/// baseMask.
	/// </summary>
	static public LayerMask cameraMask = -26230533;
	static public LayerMask cameraCastMask = -26230549;

	/// <summary>
	/// Every layer except those in baseMask.
	/// </summary>
	static public LayerMask utilsSafePlaceMask = ~baseMask;

	static public LayerMask tutorialSeeMask = ~(baseMask | 256);

	/// <summary>
	/// AI shooting casts skip base and water layers and three further raw layer bits, so those
	/// layers neither block nor receive the cast.
	/// </summary>
	static public LayerMask iaShootMask = ~(baseMask | waterMask | 4096 | 8192 | 16384);
	static public LayerMask iaPlayerVisibilityMask = ~(baseMask | waterMask | 2048 | 4096 | 8192);	
	/// <summary>
	/// Positive mask: it selects only these layers, in contrast to the complemented masks around
	/// it.
	/// </summary>
	static public LayerMask iaCheckSurroundingsDetectMask = 2048;
	static public LayerMask iaCheckSurroundingsVisibilityMask = ~(baseMask | waterMask);
	static public LayerMask iaContactAwareMoveMask = ~(baseMask | 2048);
	static public LayerMask projectileTargetMask = ~(baseMask | 4096 | 16384);
	static public LayerMask projectileTargetFromGuardMask = ~(baseMask | 4096 | 8192 | 16384);
	static public LayerMask guardMask = 2048;
	static public LayerMask projectileOnlyMask = 8388608;

	static public int playerLayerNumber = 8;
	static public LayerMask playerMask = 256;
	/// <summary>
	/// Base layers plus the player's own layer. The player masks below complement it, so casts from
	/// the player never hit the player.
	/// </summary>
	static public LayerMask playerBaseMask = baseMask | playerMask;
	static public LayerMask playerContactMoveMask = ~(playerBaseMask | waterMask);
	/// <summary>
	/// The crouch check excludes the most layers, including guardMask and the boss bit, so the
	/// player can crouch next to those without being blocked.
	/// </summary>
	static public LayerMask playerContactCrouchMask = ~(playerBaseMask | waterMask | guardMask | 2097152 | 1024 | 4194304);
	static public LayerMask playerCollisionFrameMask = ~(playerBaseMask);
	static public LayerMask playerAimMask = ~(playerBaseMask);
	static public LayerMask playerClimbMask = ~(playerBaseMask | waterMask);
	static public LayerMask playerGrapleCastMask = ~(playerBaseMask);
	/// <summary>
	/// Holds only water, unlike the player masks around it, which exclude it.
	/// </summary>
	static public LayerMask playerClimbWaterTest = waterMask;
	static public LayerMask playerFluteMask = ~(playerBaseMask);

	static public LayerMask turtleMoveMask = ~(baseMask | playerMask | waterMask);
	static public LayerMask mapCullMask = -231441;
	static public LayerMask navGraphMask = ~(baseMask | waterMask | playerMask | 1024 | guardMask);

	static public int bossLayerNumber = 21;
	static public int lavaLayerNumber = 22;
	static public LayerMask bossMask = 2097152;

	//other
	static public int reflectionOnlyLayerNumber = 25;

	/// <summary>
	/// Returns 1 when pos is at the main camera and falls linearly to 0 at dMax or beyond. For
	/// example, with dMax 10 and a distance of 4: (10 - 4) / 10 = 0.6. With no main camera the
	/// distance is taken as zero, so the result is 1.
	/// </summary>
	static public float PowerFromDistanceToCam(float dMax, Vector3 pos)
	{
		Vector3 _cameraPos = pos;
		if (Camera.main != null)
		{
			_cameraPos = Camera.main.transform.position;
		}

		// The clamp keeps the numerator between 0 and dMax, so the result stays in [0, 1].
		return (dMax - Mathf.Clamp((pos - _cameraPos).magnitude, 0, dMax))
				  / dMax;
	}

	//physics
	// Cast a vertical 'safe' capsule below a given location. The caster is assumed to be oriented on its y axis. The method will back the capsule down until it no longer intersects
	static public bool CapsuleBackCast(Vector3 from, Vector3 direction, float radius, float height, float step, int stepMax, out Vector3 safePos, LayerMask mask)
	{
		// Assigned first because an out parameter must be set on every path.
		safePos = Vector3.zero;
		direction.Normalize();
		// from is the capsule's foot. The lower sphere centre sits one radius above it, and the
		// upper centre is height - 2*radius higher, so the capsule spans exactly height.
		Vector3 bottom = from + radius*Vector3.up;
		Vector3 top = bottom + (height-2*radius)*Vector3.up;

		bool bwdContact = Physics.CheckCapsule(bottom, top, radius, mask);
	
		// The condition is stepMax >= 0, so up to stepMax + 1 moves are made. With stepMax 2, the
		// capsule is tried at from and at three further steps.
		while(bwdContact && stepMax >= 0)
		{
			bottom += step*direction;
			top = bottom + (height-2*radius)*Vector3.up;
			--stepMax;
			bwdContact = Physics.CheckCapsule(bottom, top, radius, mask);
		}
		// Converted back to a foot position. It is written even when the search fails, so callers
		// must check the return value before using it.
		safePos = bottom - radius*Vector3.up;
		return !bwdContact;
	}
	
	// Cast a vertical 'safe' capsule below a given location. The caster is assumed to be oriented on its y axis.
	// The method will back the capsule down until it no longer intersects and if there is also no wall intersecting
	// in the direction closed to the character right on the line where the character is facing
	static public bool CapsuleBackCastWallDistance(Vector3 from, Vector3 direction, float radius, float height, float step, int stepMax, out Vector3 safePos, LayerMask mask)
	{
		safePos = Vector3.zero;
		direction.Normalize();
		Vector3 bottom = from + radius*Vector3.up;
		Vector3 top = bottom + (height-2*radius)*Vector3.up;
		
		bool bwdContact = Physics.CheckCapsule(bottom, top, radius, mask);
		
		// Horizontal axis across the travel direction, used to lay a second capsule sideways
		// through the lower sphere centre.
		Vector3 v3 = Vector3.Cross(direction, Vector3.up);
		direction.Normalize();
		float rad = 0.7f;
		
		// The side capsule runs from (rad - radius) on one side to (rad - radius) on the other, so
		// with rad 0.7 its total reach is 0.7 each way. A wall beside the path then counts as
		// contact, like an overlap of the upright capsule.
		Vector3 bottomWall = bottom - (rad-radius)*v3;
		Vector3 topWall = bottom + (rad-radius)*v3;
		
		bwdContact = bwdContact || Physics.CheckCapsule(bottomWall, topWall, radius, mask);
		
		// Each step re-tests both the upright capsule and the side capsule, and stops only when
		// both are free.
		while(bwdContact && stepMax >= 0)
		{
			bottom += step*direction;
			top = bottom + (height-2*radius)*Vector3.up;
			--stepMax;
			bwdContact = Physics.CheckCapsule(bottom, top, radius, mask);
			
			bottomWall = bottom - (rad-radius)*v3;
			topWall = bottom + (rad-radius)*v3;
			
			bwdContact = bwdContact || Physics.CheckCapsule(bottomWall, topWall, radius, mask);
		}
		safePos = bottom - radius*Vector3.up;
		return !bwdContact;
	}


	// Cast a 'safe' sphere below a given location. The caster is assumed to be oriented on its y axis. The method will back the sphere down until it no longer intersects
	static public bool SphereBackCast(Vector3 from, Vector3 direction, float radius, float step, int stepMax, out Vector3 safePos, LayerMask mask)
	{
		safePos = Vector3.zero;
		direction.Normalize();
		Vector3 center = from;
		// Starts as true so the first check always runs. The sphere is moved only after a contact.
		bool bwdContact = true;
		// If the last allowed step still finds a contact, the centre is moved once more without
		// being re-checked. The returned position is then one step past the last test, and the
		// result is false.
		while(bwdContact && stepMax >= 0)
		{
			bwdContact = Physics.CheckSphere(center, radius, mask);
			if(bwdContact)
			{
				center += step*direction;
				--stepMax;
			}
		}
		safePos = center;
		return !bwdContact;
	}

	/// <summary>
	/// Sphere-casts along direction, then works out where the sphere's centre should stop so it
	/// just touches the contact point. The centre is returned in contactCenter.
	/// </summary>
	static public bool RaySphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit contact, out Vector3 contactCenter, float distanceMax, LayerMask mask)
	{
		contactCenter = Vector3.zero;
		direction.Normalize();

		bool castContact = Physics.SphereCast(origin, radius, direction, out contact, distanceMax, mask);
		if(!castContact)
		{
			return false;
		}

		// Short ray from 0.1 above the surface back along the normal, 0.2 long. It replaces the
		// sphere-cast hit with a ray hit on the same surface.
		Physics.Raycast(contact.point+contact.normal*0.1f, -contact.normal, out contact, 0.2f, mask);

		Vector3 ccVector = contact.point-origin;
	
		// Removes the component along the cast direction, leaving the sideways offset of the
		// contact from the cast axis.
		ccVector -= Vector3.Dot(ccVector, direction)*direction;
	
		float lateralCCDistance = ccVector.magnitude;
	
									 
		// A point on the sphere at lateral offset L lies sqrt(r² - L²) behind the centre along the
		// axis. The value is clamped at zero for when rounding puts L beyond r.
		float lateralSquare = radius*radius-lateralCCDistance*lateralCCDistance;
	
		if(lateralSquare < 0)
		{
			lateralSquare = 0;
		}
	
		float verticalCCDistance = Mathf.Sqrt(lateralSquare);
	
		// Pulls the centre back along the axis from the contact depth, plus 0.01. Example: radius
		// 1, contact 5 ahead on the axis with no lateral offset gives 5 - 1 - 0.01 = 3.99.
		Vector3 center = origin+direction*(Vector3.Dot(contact.point-origin, direction)-verticalCCDistance-0.01F);
		contactCenter = center;
		return true;		
	}

	/// <summary>
	/// Same centre computation as the end of RaySphereCast, for an impact point the caller already
	/// has.
	/// </summary>
	static public Vector3 GetSphereCastCenter(Vector3 origin, float radius, Vector3 direction, Vector3 impact)
	{
		direction.Normalize();
		Vector3 ccVector = impact-origin;
		
		ccVector -= Vector3.Dot(ccVector, direction)*direction;
		
		float lateralCCDistance = ccVector.magnitude;
		
		
		float lateralSquare = radius*radius-lateralCCDistance*lateralCCDistance;
		
		if (lateralSquare < 0)
			lateralSquare = 0;
		
		float verticalCCDistance = Mathf.Sqrt(lateralSquare);
		
		Vector3 center = origin+direction*(Vector3.Dot(impact-origin, direction)-verticalCCDistance-0.01F);
		return center;
	}

	// Perform raycasts between two edges to see if the escape route connecting them is obstructed
	static public bool CheckEdgeRaycast(Vector3 p1, Vector3 d1, Vector3 p2, Vector3 d2, LayerMask mask)
	{
		// Cosine between the two directions. It is the denominator term below, so d1 and d2 must
		// not point the same way, or 1 - d1Zero is zero.
		float d1Zero = Vector3.Dot(d1.normalized, d2.normalized);
		float p1xDir = Vector3.Dot(p2-p1, d1.normalized);
		float p2xDir = Vector3.Dot(p2-p1, d2.normalized);
		
		// Parameters along d1 and d2 from the projections of p2 - p1. They are scaled by the raw
		// d1 and d2 below, and the two points are averaged to get pMid.
		float d1Solve = (p1xDir-p2xDir*d1Zero)/(1-d1Zero);
		float d2Solve = (p2xDir-p1xDir*d1Zero)/(1-d1Zero);
		Vector3 pMid = 0.5f*(p1+d1Solve*d1 + p2+d2Solve*d2);
		
		Vector3 d1Mid = pMid-p1;
		Vector3 dMid2 = p2-pMid;
		
		// Any hit on the first leg ends the check with false. The second leg is cast only when the
		// first is clear.
		bool hitMid1 = Physics.Raycast(p1, d1Mid, d1Mid.magnitude, mask);
		if(hitMid1)
		{
			return false;
		}
		bool hitMid2 = Physics.Raycast(pMid, dMid2, dMid2.magnitude, mask);
		if(hitMid2)
		{
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Same two-leg check as CheckEdgeRaycast, for perpendicular directions. With d1Zero 0, the
	/// solved parameters reduce to the plain projections used here.
	/// </summary>
	static public bool CheckOrthoRaycast(Vector3 p1, Vector3 d1, Vector3 p2, Vector3 d2, LayerMask mask)
	{
		float p1xDir = Vector3.Dot(p2-p1, d1.normalized);
		float p2xDir = Vector3.Dot(p2-p1, d2.normalized);
		
		float d1Solve = p1xDir;
		float d2Solve = p2xDir;
		Vector3 pMid = 0.5f*(p1+d1Solve*d1 + p2+d2Solve*d2);
		
		Vector3 d1Mid = pMid-p1;
		Vector3 dMid2 = p2-pMid;
		
		bool hitMid1 = Physics.Raycast(p1, d1Mid, d1Mid.magnitude, mask);
		if(hitMid1)
		{
			return false;
		}
		
		bool hitMid2 = Physics.Raycast(pMid, dMid2, dMid2.magnitude, mask);
		if(hitMid2)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Splits p2 - p1 into a part along n1 (p1xDir) and the rest (p2Ortho), and tests an L-shaped
	/// path made of those two legs. Any hit returns false.
	/// </summary>
	static public bool CheckTrajectory(Vector3 p1, Vector3 n1, Vector3 p2, LayerMask mask)
	{
		float p1xDir = Vector3.Dot(p2-p1, n1.normalized);
		Vector3 p2Ortho = p2-p1-p1xDir*n1.normalized;
		
		if(p1xDir > 0)
		{
			if(p2Ortho.magnitude > 0)
			{
				// k = 4, 8, 12 casts each leg at heights 0.4, 0.8 and 1.2 above the start, so low
				// and high obstacles both block.
				for(int k = 4; k < 13; k+=4)
				{
					// Forward case: the sideways leg is cast from p1 first, then the leg along n1
					// from the sideways end point.
					bool hitOrtho = Physics.Raycast(p1+0.1f*k*Vector3.up, p2Ortho, p2Ortho.magnitude, mask);
					if(hitOrtho)
					{
						return false;
					}
				}
			}
			if(p1xDir != 0)
			{
				for(int k = 4; k < 13; k+=4)
				{
					bool hitOrtho2 = Physics.Raycast(p1+p2Ortho+0.1f*k*Vector3.up, n1, p1xDir, mask);
					if(hitOrtho2)
					{
						return false;
					}
				}
			}
		}
		else
		{
			if(p1xDir != 0)
			{
				for(int k = 4; k < 13; k+=4)
				{
					// Backward case: the leg along -n1 is cast first, with length -p1xDir
					// (positive), then the sideways leg from where it ends.
					bool hitOrtho = Physics.Raycast(p1+0.1f*k*Vector3.up, -n1, -p1xDir, mask);
					if(hitOrtho)
					{
						return false;
					}
				}
			}
			if(p2Ortho.magnitude != 0)
			{
				for(int k = 4; k < 13; k+=4)
				{
					bool hitOrtho2 = Physics.Raycast(p1+n1.normalized*p1xDir+0.1f*k*Vector3.up, p2Ortho, p2Ortho.magnitude, mask);
					if(hitOrtho2)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Tests a U-shaped route: a sideways offset from p1, the full p1 → p2 run from there, then a
	/// return across at the far end. Each leg is cast at three heights, and any hit returns false.
	/// The debug rays stay visible for 5 seconds.
	/// </summary>
	static public bool CheckFlipTrajectory(Vector3 p1, Vector3 p2, float signedRightOrthoDistance, LayerMask mask)
	{
		Vector3 p1p2Vector = p2-p1;
		// Cross(up, v) is horizontal and to the right of v. A negative signedRightOrthoDistance
		// moves the route to the left. If p1 → p2 is vertical this is zero, and both sideways legs
		// are skipped.
		Vector3 rightOrtho = Vector3.Cross(Vector3.up, p1p2Vector).normalized*signedRightOrthoDistance;
		
		if(rightOrtho.magnitude > 0)
		{
			for(int k = 4; k < 13; k+=4)
			{
				Debug.DrawRay(p1+0.1f*k*Vector3.up, rightOrtho, Color.green, 5);
				bool hitOrtho = Physics.Raycast(p1+0.1f*k*Vector3.up, rightOrtho, rightOrtho.magnitude, mask);
				if(hitOrtho)
				{
					return false;
				}
			}
		}
		if(p1p2Vector != Vector3.zero)
		{
			for(int k = 4; k < 13; k+=4)
			{
				Debug.DrawRay(p1+rightOrtho+0.1f*k*Vector3.up, p1p2Vector, Color.green, 5);
				bool hitOrtho2 = Physics.Raycast(p1+rightOrtho+0.1f*k*Vector3.up, p1p2Vector, p1p2Vector.magnitude, mask);
				if(hitOrtho2)
				{
					return false;
				}
			}
		}

		if(rightOrtho.magnitude > 0)
		{
			for(int k = 4; k < 13; k+=4)
			{
				Debug.DrawRay(p1+rightOrtho+p1p2Vector+0.1f*k*Vector3.up, rightOrtho, Color.green, 5);
				// Cast from the far corner back toward the p1 → p2 line, covering the return leg
				// of the U.
				bool hitOrtho3 = Physics.Raycast(p1+rightOrtho+p1p2Vector+0.1f*k*Vector3.up, -rightOrtho, rightOrtho.magnitude, mask);
				if(hitOrtho3)
				{
					return false;
				}
			}
		}
		return true;
	}

	// Drawing debug shapes. We can draw transforms with three axis.
	static public void DrawFrame(Vector3 position, Color color, float time)
	{
		// Draws with half-length 1, so each axis line is 2 units long.
		DrawFrame(position, color, time, 1);
	}
	
	static public void DrawFrame(Vector3 position, Color color, float time, float scale)
	{
		// scale in case true size is required
		Debug.DrawLine(position +  scale * Vector3.forward , position -  scale * Vector3.forward, color, time);
		Debug.DrawLine(position +  scale * Vector3.right   , position -  scale * Vector3.right  , color, time);
		Debug.DrawLine(position +  scale * Vector3.up      , position -  scale * Vector3.up     , color, time);
	}
	
	// is an object visible from a camera
	static public bool CameraSees(GameObject mainCamera, Transform target, LayerMask mask)
	{
		// Viewport coordinates are 0–1 across the screen, and z is the depth in front of the
		// camera. The test keeps only points strictly inside the frame and in front.
		Vector3 viewportPos = mainCamera.GetComponent<Camera>().WorldToViewportPoint(target.position);
		if(viewportPos.z > 0 && Mathf.Abs(viewportPos.x-0.5f) < 0.5f && Mathf.Abs(viewportPos.y-0.5f) < 0.5f)
		{
			// we lower down the target's position to make sure torches are targeted correctly. Not using the pivot because too lazy
			Vector3 targettingVector = target.position+Vector3.up*1.5f - mainCamera.transform.position;
			RaycastHit hit;
			if(Physics.Raycast(mainCamera.transform.position, targettingVector, out hit, targettingVector.magnitude+0.5f, mask))
			{
				// Only a hit on the target's own GameObject counts. A child collider, or any
				// object in front, gives false.
				if(hit.collider.gameObject == target.gameObject)
				{
					return true;
				}
				return false;
			}
			return false;
		}
		return false;
	}

	static public bool IsTargetVisibleFrom(Transform source, Transform target)
	{
		return IsTargetVisibleFrom(source, target, Vector3.zero, Vector3.zero);
	}
	
	// is an object visible from a source using raycasts
	static public bool IsTargetVisibleFrom(Transform source, Transform target, Vector3 sourceOffset, Vector3 targetOffset)
	{
		// Offsets let the eye and aim points differ from the two pivots.
		Vector3 relativePos = target.position+targetOffset-source.position-sourceOffset;
		Vector3 relativePosDir = relativePos.normalized;
		float xTest = Vector3.Dot(relativePosDir, source.right);
		float yTest = Vector3.Dot(relativePosDir, source.up);
		float zTest = Vector3.Dot(relativePosDir, source.forward);
		// Rough view cone: the direction must be ahead of the source, with sideways and vertical
		// components each under 0.5 of the unit direction.
		if(zTest > 0 && Mathf.Abs(xTest) < 0.5f && Mathf.Abs(yTest) < 0.5f)
		{
			RaycastHit hit;
			// This raycast uses no mask, so it tests against Physics.Raycast's default layers.
			if(Physics.Raycast(source.position+sourceOffset, relativePos, out hit, relativePos.magnitude+0.5f))
			{
				if(hit.collider.gameObject == target.gameObject)
				{
					return true;
				}
				else
				{
					Debug.Log("bad hit "+hit.collider.gameObject);
				}
				return false;
			}
			else
			{
				Debug.Log("no hit");
			}
			return false;
		}
		else
		{
			Debug.Log("pouet " + xTest + yTest + zTest);	
		}
		return false;
	}

	// useful functions to Instantiate prefabs and put them in the 'dynamic' object
	static public GameObject Instantiate(string prefabName, string frameName)
	{
		// string.Empty as parentName means the new object keeps no parent.
		return Instantiate(prefabName, frameName, string.Empty);
	}
	
	static public GameObject Instantiate(string prefabName, string frameName, string parentName)
	{
		// frameName must name an existing object; the new object takes that object's position and
		// rotation.
		Transform frame = GameObject.Find(frameName).transform;
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), frame.position, frame.rotation);
		// If parentName names no object, the spawned object is left at the scene root without an
		// error.
		if(parentName != string.Empty)
		{
			GameObject parentObject = GameObject.Find(parentName);
			if(parentObject != null)
			{
				created.transform.parent = parentObject.transform;
			}
		}
		return created;
	}

	// Instantiate a prefab and put it in the dynamic object
	static public GameObject Instantiate(string prefabName, Vector3 position, Quaternion orientation)
	{
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, orientation);
		
		// Spawns go under the "dynamic" object, which GetObject creates on first use.
		created.transform.parent = GetDynamicTransform();
		return created;
	}
	
	static public GameObject Instantiate(string prefabName)
	{
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), Vector3.zero, Quaternion.identity);
		created.transform.parent = GetDynamicTransform();
		return created;
	}

	// Instantiate an object and put it in the dynamic object
	static public GameObject Instantiate(UnityEngine.Object o, Vector3 position, Quaternion orientation)
	{
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(o, position, orientation);
		created.transform.parent = GetDynamicTransform();
		return created;
	}
	
	static public GameObject Instantiate(UnityEngine.Object o)
	{
		GameObject created = (GameObject)UnityEngine.Object.Instantiate(o, Vector3.zero, Quaternion.identity);
		created.transform.parent = GetDynamicTransform();
		return created;
	}

	// simple couroutine to backup a few seconds
	static public IEnumerator BackUp()
	{
		// Runs at half speed during the fade-out. WaitForSeconds counts scaled time, so at 0.5 the
		// wait lasts twice fadeLength in real time.
		TimeScale(0.5f);
		FadeScreenManager fade = FadeScreenManager.Get();
		fade.FadeOut();
		yield return new WaitForSeconds(fade.fadeLength);

		// Normal speed is restored before the player is moved back to the last ground position and
		// rotation that MainCharacterControl stored.
		TimeScale(1);
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Vector3 pos = player.GetComponent<MainCharacterControl>().GetLastGroundPosition();
		Quaternion rot = player.GetComponent<MainCharacterControl>().GetLastGroundRotation();
		player.GetComponent<MainCharacterControl>().SetPosition(pos, rot);
		
		fade.FadeIn();
		
	}
	
	static public void TimeScale(float f)
	{
		Time.timeScale = f;
		// Scales the physics step with time, so the number of fixed updates per scaled second
		// stays the same. For example, 0.5 gives 0.01.
		Time.fixedDeltaTime = 0.02f*Time.timeScale;
	}

	// path name in the scene hierarchy
	static public string GetFullName(GameObject go)
	{
		// Recursion stops at a root object. A leaf two levels down gives "root/child/leaf".
		if(!go.transform.parent)
		{
			return go.name;
		}
		return GetFullName(go.transform.parent.gameObject) + "/" + go.name;
	}

	// format seconds to chrono format
	static public String FormatSeconds(float seconds)
	{
		// Fractions are floored away. Hours are not limited to two digits. Example: 3725.9 → 3725
		// → sec 5, mn 125/60 = 2, hr 1 → "1:02:05".
		int int_time = Mathf.FloorToInt(seconds);
		int sec = int_time % 60;
		int mn  = (int_time % 3600) / 60;
		int hr  = (int_time / 3600);
		return hr.ToString() + ":" + mn.ToString("00") + ":" + sec.ToString("00");
	}

	// check if file is dynamic. Not very smart
	static public bool isStatic(Transform t)
	{
		if(t == null)
		{
			return true;
		}
		if(t.GetComponent<Line>() != null
		|| t.tag == "MovingPlatform")
		{
			return false;
		}
		if(t.name.Contains("waterLevel"))
		{
			return false;
		}
		// "latform" matches both "Platform" and "platform".
		if(t.name.Contains("latform") || t.name.Contains("simpleRotate"))
		{
			return false;
		}
		if(t.name.Contains("nostatic") || t.name.Contains("growingTree"))
		{
			return false;
		}
		if(t.name.Contains("sinkingBlock"))
		{
			return false;
		}
		return isStatic(t.parent);
	}

	// Move a transform at a given frame
	static public void MoveAtFrame(GameObject go, string frameName)
	{
		Transform frame = GameObject.Find(frameName).transform;
		go.transform.position = frame.position;
		go.transform.rotation = frame.rotation;
	}

	// Move a camera at a given frame (find by name)
	static public void MoveAtCameraFrame(Camera c, string cameraFrame)
	{
		Transform frame = GameObject.Find(cameraFrame).transform;
		c.transform.position = frame.position;
		// The camera looks along the frame's negative right axis, with the frame's up as its up.
		c.transform.LookAt(frame.position-frame.right, frame.up);
	}
	static public void MoveAtCameraFrame(GameObject c, string cameraFrame)
	{
		Transform frame = GameObject.Find(cameraFrame).transform;
		c.transform.position = frame.position;
		c.transform.LookAt(frame.position-frame.right, frame.up);
	}

	// Move a camera at a given frame (stransform given)
	static public void MoveAtCameraFrame(Camera c, Transform t)
	{
		if(t != null)
		{
			c.transform.position = t.position;
			c.transform.LookAt(t.position-t.right, t.up);
		}
		else
		{
			Debug.LogError("camera frame doesn't exist");
		}
	}
	static public void MoveAtCameraFrame(GameObject c, Transform t)
	{
		if(t != null)
		{
			c.transform.position = t.position;
			c.transform.LookAt(t.position-t.right, t.up);
		}
		else
		{
			Debug.LogError("camera frame doesn't exist");
		}
	}

	// Align a transform on a bone in a skeleton
	static public void SetBoneParent(Transform child, Transform parentBone)
	{
		child.parent = parentBone;
		child.localPosition = Vector3.zero;
		// World rotation with forward on the bone's right axis and up on the bone's forward axis,
		// after snapping to the bone's origin.
		child.rotation = Quaternion.LookRotation(parentBone.right, parentBone.forward);
	}

	// get the active camera
	static public GameObject GetActiveCamera()
	{
		GameObject retour = null;
		// Takes the first enabled camera. A later enabled camera tagged MainCamera overrides it,
		// so a main camera wins when there is one.
		foreach(Camera c in Camera.allCameras)
		{
			if(c.enabled && retour == null)
			{
				retour = c.gameObject;
			}
			if(c.enabled && c.tag == "MainCamera")
			{
				retour = c.gameObject;
			}
		}
		return retour;
	}

	// set a camera as active and disactivates the rest
	static public void SetActiveCamera(Camera camera)
	{
		// Turns every listed camera off, with its audio listener and its direct children, before
		// the chosen one is re-enabled. This order leaves only one camera and one listener active.
		foreach(Camera c in Camera.allCameras)
		{
			c.GetComponent<Camera>().enabled = false;
			if(c.GetComponent<AudioListener>())
			{
				c.GetComponent<AudioListener>().enabled = false;
			}
			
			foreach(Transform child in c.transform)
			{
				child.gameObject.SetActive(false);
			}
		}
		camera.enabled = true;
		foreach(Transform child in camera.transform)
		{
			child.gameObject.SetActive(true);
		}
		
		// Also re-enables cameras nested under the chosen one.
		foreach(Camera c in camera.GetComponentsInChildren<Camera>())
		{
			c.enabled = true;
		}
		
		if(camera.GetComponent<AudioListener>())
		{
			camera.GetComponent<AudioListener>().enabled = true;
		}
	}
	
	static public GameObject GetMainCamera()
	{
		return GameObject.FindGameObjectWithTag("MainCamera");
	}

	static public GameObject GetCutsceneCamera()
	{
		GameObject cutsceneCamera = GameObject.FindGameObjectWithTag("CutsceneCamera");
		if(cutsceneCamera != null)
		{
			return cutsceneCamera;
		}
		// Spawns the prefab under "dynamic" when no object with that tag exists, so repeat calls
		// reuse it.
		return Instantiate("Prefabs/Utils/cutsceneCamera");
	}

	static public GameObject SetCutsceneCameraAtFrame(string frameName)
	{
		GameObject cutsceneCamera = null;
		// An empty frame name returns null and leaves all cameras unchanged.
		if(frameName != string.Empty)
		{
			cutsceneCamera = Utils.GetCutsceneCamera();
			// Stops any playing camera animation so it cannot move the camera away from the frame
			// it is placed at next.
			cutsceneCamera.GetComponent<Animation>().Stop();
			Utils.MoveAtCameraFrame(cutsceneCamera.GetComponent<Camera>(), frameName);
			Utils.SetActiveCamera(cutsceneCamera.GetComponent<Camera>());
		}
		return cutsceneCamera;
	}

	static public GameObject SetCutsceneCameraAtFrame(Transform t)
	{
		GameObject cutsceneCamera = null;
		// The Transform variant of the same sequence. A null frame returns null.
		if(t != null)
		{
			cutsceneCamera = Utils.GetCutsceneCamera();
			cutsceneCamera.GetComponent<Animation>().Stop();
			Utils.MoveAtCameraFrame(cutsceneCamera.GetComponent<Camera>(), t);
			Utils.SetActiveCamera(cutsceneCamera.GetComponent<Camera>());
		}
		return cutsceneCamera;
	}

	// get an object by name and create it if it doesn't exist
	static public GameObject GetObject(String name)
	{
		// GameObject.Find returns only active objects, so an inactive one of the same name makes
		// this create a new root object.
		GameObject retour = GameObject.Find(name);
		
		if(retour)
		{
			return retour;
		}
		retour = new GameObject(name);
		return retour;
	}
	
	static public Transform GetDynamicTransform()
	{
		return Utils.GetObject("dynamic").transform;
	}
	static public Transform GetDynamicTransform(string level)
	{
		// Per-level container name: "zephyrIsland" gives "zephyrIslandDynamic". GetLevelOf strips
		// this suffix back off.
		return Utils.GetObject(level+"Dynamic").transform;
	}

	// Recursive method to find a transform that has given name in the whole scene
	static public Transform FindTransform(Transform current, string name)
	{
		// Depth-first in child order, checking the node before its children. The first match is
		// returned, or null when nothing under current has the name.
		if(current.name == name)
		{
			return current;
		}
		for(int i = 0; i<current.childCount; ++i)
		{
			Transform test = FindTransform(current.GetChild(i), name);
			if(test != null)
			{
				return test;
			}
		}
		return null;
	}

	// Add a child to create a tag
	static public void AddTag(GameObject g, string tag)
	{
		// Tags here are child objects whose name is the tag. The check before creating keeps one
		// child per tag.
		if(g.transform.Find(tag) == null)
		{
			GameObject child = new GameObject(tag);
			child.transform.parent = g.transform;
		}
	}

	// True if a tag child exist
	static public bool HasTag(GameObject g, string tag)
	{
		return g.transform.Find(tag) != null;
	}

	// gets the player object from one of its colliders
	static public GameObject GetPlayer(GameObject o)
	{
		// Colliders tagged Suspicious never resolve to the player.
		if(o.CompareTag("Suspicious"))
		{
			return null;
		}
		
		// Fast path that checks the root first. The loop below walks up one parent at a time until
		// it finds a Player tag.
		Transform t = o.transform.root;
		if(t.CompareTag("Player"))
		{
			return t.gameObject;
		}
		
		while(!o.CompareTag("Player") && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if(o.CompareTag("Player"))
		{
			return o;
		}
		return null;
	}
	// gets the guard object from one of its colliders
	static public GameObject GetGuard(GameObject o)
	{
		// Climbs parents until one is tagged Guard. Null if none up to the root.
		while(!o.CompareTag("Guard") && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if(o.CompareTag("Guard"))
		{
			return o;
		}
		return null;
	}

	// find a parent with a given tag
	static public GameObject GetSpecificUpperTaggedObject(GameObject o, string tag)
	{
		while(!o.CompareTag(tag) && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if(o.CompareTag(tag))
		{
			return o;
		}
		return null;
	}

	// find a parent with a tag
	static public GameObject GetUpperTaggedObject(GameObject o)
	{
		// Stops at the first tagged object. If none is tagged, it returns the root, which may
		// itself be Untagged.
		while(o.tag == "Untagged" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		return o;
	}

	// find the upper GameObject with CharacterController
	static public GameObject GetUpperCharacterObject(GameObject o)
	{
		// Returns the nearest object, self included, that has a CharacterController, or null.
		while(o.GetComponent<CharacterController>() == null && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		if(o.GetComponent<CharacterController>())
		{
			return o;
		}
		return null;
	}

	// get the first parent with tag !untagged
	static public String UpperTag(GameObject o)
	{
		// Same walk as GetUpperTaggedObject, returning "Untagged" when no object up to the root
		// has a tag.
		while(o.tag == "Untagged" && o.transform.parent)
		{
			o = o.transform.parent.gameObject;
		}
		return o.tag;
	}

	// get the top parent in the scene hierarchy
	static public GameObject GetTopParent(GameObject o)
	{
		if(o.transform.parent == null)
		{
			return o;
		}
		return GetTopParent(o.transform.parent.gameObject);
	}

	// get the name of the level where the player is (names messed up a bit)
	static public string GetCurrentLevel()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject[] levels = GameObject.FindGameObjectsWithTag("Level");
		// No player gives an empty string.
		if(!player)
		{
			return string.Empty;
		}
		string retour = string.Empty;
		Vector3 p = player.transform.position;
		// Only Level objects within 100000 units can be chosen. When none qualifies, the result
		// stays empty.
		float min = 100000;
		foreach(GameObject g in levels)
		{
			// Helper roots whose names contain these words, and the exact name "loadingZones", are
			// skipped, so only the level's main object is matched.
			if(g.name.Contains("Generated") || g.name.Contains("Colliders") || g.name.Contains("Tmp"))
			{
				continue;
			}
			float distance = Vector3.Distance(g.transform.position, p);
			if(distance < min && g.name != "loadingZones")
			{
				min = distance;
				retour = g.name;
			}
		}
		return retour;
	}

	// get the level and see if there is a map in the current's zone Zone object
	static public bool CurrentLevelNeedsMap()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		GameObject[] levels = GameObject.FindGameObjectsWithTag("Zone");
		// With no player or no Zone objects the answer is true.
		if(!player || levels.Length == 0)
		{
			return true;
		}
		GameObject retourO = null;
		Vector3 p = player.transform.position;
		float min = 100000;
		foreach(GameObject g in levels)
		{
			// Nearest Zone to the player decides, through its needsMap field.
			float distance = Vector3.Distance(g.transform.position, p);
			if(distance < min)
			{
				min = distance;
				retourO = g;
			}
		}
		return retourO.GetComponent<Zone>().needsMap;
	}

	static public string GetLevelOf(GameObject g)
	{
		GameObject top = GetTopParent(g);
		// Removes the word by cutting that many characters off the end, so it is expected as a
		// suffix. Example: "eagleIslandGenerated" → "eagleIsland".
		if(top.name.Contains("Generated"))
		{
			return top.name.Substring(0, top.name.Length-"Generated".Length);
		}
		if(top.name.Contains("Colliders"))
		{
			return top.name.Substring(0, top.name.Length-"Colliders".Length);
		}
		if(top.name.Contains("Dynamic"))
		{
			return top.name.Substring(0, top.name.Length-"Dynamic".Length);
		}
		return top.name;
	}

	static public bool IsInLevel(GameObject g, string level)
	{
		// Substring test on the root name, so "eagleIsland" also matches "eagleIslandDynamic".
		return g.transform.root.name.Contains(level);
	}

	// bounds of all the non trigger colliders in the scene
	static public Bounds GetSceneBounds()
	{
		Collider[] cols = ((System.Object)UnityEngine.Object.FindObjectsOfType(typeof(Collider))) as Collider[];
		
		// Starts from the first collider's bounds, whether or not it is a trigger, then grows to
		// enclose every non-trigger collider.
		Bounds b = cols[0].bounds;
		foreach(Collider col in cols)
		{
			if(!col.isTrigger)
			{
				// Colliders with a bounds diagonal over 1000 are still included, but are logged
				// with their hierarchy path.
				if(col.bounds.size.magnitude > 1000)
				{
					Debug.LogWarning(GetFullName(col.gameObject) + " is very big");
				}
				b.Encapsulate(col.bounds);
			}
		}
		
		return b;
	}


	// offsets used to draw the outline of a label
	static int[] outlineX = {0, 1, 0, -1, -1, 1, -1, 1};
	/// <summary>
	/// Paired with outlineX by index: four one-pixel axis offsets, then four diagonals.
	/// </summary>
	static int[] outlineY = {-1, 0, 1, 0, -1, 1, 1, -1};
	
	/**
	 * 	A label outlined with black to make it stand out.
	 **/
	
	static public void OutlinedLabel(Rect r, string label)
	{
		Color old = GUI.skin.label.normal.textColor;
		// Keeps the original alpha so a faded label gets an equally faded outline.
		GUI.skin.label.normal.textColor = new Color(0,0,0,old.a);
		
		Rect r2;
		for (int i = 0; i < outlineX.Length; i++) 
		{
			if(i < outlineX.Length)
			{
				r2 = new Rect(r.x+outlineX[i], r.y+outlineY[i], r.width, r.height);
				GUI.Label(r2, label);
			}
			else
			{
				r2 = new Rect(r.x+outlineX[i-outlineX.Length]*2, r.y+outlineY[i-outlineX.Length]*2, r.width, r.height);
				GUI.Label(r2, label);				
			}
		}
		
		// The colour is restored before the final draw, so the real label is drawn last in its own
		// colour on top of the eight black copies.
		GUI.skin.label.normal.textColor = old;
		GUI.Label(r, label);
	}
	
	static public void OutlinedLabel(Rect r, string label, GUIStyle style)
	{
		// Temporarily changes the caller's style and puts its colour back before returning.
		Color old = style.normal.textColor;
		style.normal.textColor = new Color(0,0,0,old.a);
		
		Rect r2;
		for (int i = 0; i < outlineX.Length; i++) 
		{
			if(i < outlineX.Length)
			{
				r2 = new Rect(r.x+outlineX[i], r.y+outlineY[i], r.width, r.height);
				GUI.Label(r2, label, style);
			}
			else
			{
				r2 = new Rect(r.x+outlineX[i-outlineX.Length]*2, r.y+outlineY[i-outlineX.Length]*2, r.width, r.height);
				GUI.Label(r2, label, style);				
			}
		}
		
		style.normal.textColor = old;	
		GUI.Label(r, label, style);
	}

	static public bool OutlinedButton(Rect r, string label)
	{
		// An empty button supplies the background and the click result. The text is drawn over it
		// as an outlined label.
		bool buttonRetour = GUI.Button(r, string.Empty);
		TextAnchor oldAnchor = GUI.skin.label.alignment;
		int oldSize = GUI.skin.label.fontSize;
		// The label skin borrows the button's alignment and font size so the text sits where
		// button text would. Both are restored afterwards.
		GUI.skin.label.alignment = GUI.skin.button.alignment;
		GUI.skin.label.fontSize = GUI.skin.button.fontSize;
		Utils.OutlinedLabel(r, label);
		GUI.skin.label.alignment = oldAnchor;
		GUI.skin.label.fontSize = oldSize;
		return buttonRetour;
	}

	// buttons selectable with a pad
	static public bool PadButton(Rect r, string label, int id, int padSelect, bool padClick)
	{
		// Only the pad selects and clicks this button. GUI.Button's own click result is ignored,
		// and the style just shows whether id is selected.
		bool select = (id == padSelect);
		GUI.Button(r, label, (select)?GUI.skin.GetStyle("PadHoverButton"):GUI.skin.GetStyle("PadButton"));
		return (select && padClick);
	}

	static public bool PadToggle(Rect r, bool toggle, string label, int id, int padSelect, bool padClick)
	{
		bool select = (id == padSelect);
		// The toggle's new value is not returned. The caller gets true only on a pad click while
		// selected, and must flip the value itself.
		GUI.Toggle(r, toggle, label, (select)?GUI.skin.GetStyle("PadHoverButton"):GUI.skin.GetStyle("PadButton"));
		return (select && padClick);
	}

	//smooth the gameObject's mesh normals
	static public void SmoothNormals(GameObject g)
	{
		Debug.Log("Smoothing "+g.name);
		Mesh mesh = g.GetComponent<MeshFilter>().mesh;
		Vector3[] normals = mesh.normals;
		Vector3[] vertices = mesh.vertices;
		
		// One list of face normals for each vertex index.
		List<Vector3>[] list = new List<Vector3>[mesh.vertexCount];
		for(int k = 0; k < list.Length; ++k)
		{
			list[k] = new List<Vector3>();
		}
		
		int[] t = mesh.triangles;
		for (int i = 0; i < t.Length; i+=3)
		{
			// Unit normal of each triangle, taken from two edges that share its first vertex, and
			// added to all three of its vertices.
			Vector3 n = Vector3.Cross(vertices[t[i]] - vertices[t[i+1]], vertices[t[i]]-vertices[t[i+2]]).normalized;
			list[t[i]].Add(n);
			list[t[i+1]].Add(n);
			list[t[i+2]].Add(n);
		}
		
		for(int j = 0; j < list.Length; ++j)
		{
			// Each vertex normal is the normalised sum of its faces' unit normals, so faces count
			// equally whatever their area. A vertex in no triangle ends up as zero.
			normals[j] = Vector3.zero;
			float df = (float) list[j].Count;
			
			for(int k = 0; k < df; ++k)
			{
				normals[j]+= list[j][k];
			}
			normals[j].Normalize();
		}
		
		mesh.normals = normals;
	}

	// color conversion http://www.answers.unity3d.com/questions/701275/exact-equivalent-of-gimpfilterscolorshue-saturatio.html
	#region Color conversion
	static public Color ColorFromHSV(float h, float s, float v, float a = 1) 
	{ 
		// no saturation, we can return the value across the board (grayscale) 
		if (s == 0) 
			return new Color(v, v, v, a); 
		
		// which chunk of the rainbow are we in? 
		float sector = h / 60; 
		
		// split across the decimal (ie 3.87 into 3 and 0.87) 
		int i = (int) sector; 
		// h is in degrees, and s and v are in 0–1. Example: h = 200 gives sector 3.33, so i = 3
		// and f = 0.33, and case 3 sets r = p, g = q, b = v.
		float f = sector - i; 
		
		float p = v * (1 - s); 
		float q = v * (1 - s * f); 
		float t = v * (1 - s * (1 - f)); 
		
		// build our rgb color 
		Color color = new Color(0, 0, 0, a); 
		
		// Only 0 to 5 come from h in [0, 360). h = 360 gives 6, which falls to the default case,
		// the same as 5.
		switch(i) 
		{ 
		case 0: 
			color.r = v; 
			color.g = t; 
			color.b = p; 
			break; 
			
		case 1: 
			color.r = q; 
			color.g = v; 
			color.b = p; 
			break; 
			
		case 2: 
			color.r = p; 
			color.g = v; 
			color.b = t; 
			break; 
			
		case 3: 
			color.r = p; 
			color.g = q; 
			color.b = v; 
			break; 
			
		case 4: 
			color.r = t; 
			color.g = p; 
			color.b = v; 
			break; 
			
		default: // case 5: 
			color.r = v; 
			color.g = p; 
			color.b = q; 
			break; 
		} 
		return color; 
	} 
	
	static public void ColorToHSV(Color color, out float h, out float s, out float v) 
	{ 
		// Example: (1, 0.5, 0) gives max 1, min 0, delta 1, v 1 and s 1. Red is max, so h = 0.5 ×
		// 60 = 30.
		float min = Mathf.Min(Mathf.Min(color.r, color.g), color.b); 
		float max = Mathf.Max(Mathf.Max(color.r, color.g), color.b); 
		float delta = max - min; 
		
		// value is our max color 
		v = max; 
		
		// saturation is percent of max 
		if (!Mathf.Approximately(max, 0)) 
			s = delta / max; 
		else 
		{ 
			// all colors are zero, no saturation and hue is undefined 
			s = 0; 
			// h is -1 when hue is undefined, for black here and for greys below.
			h = -1; 
			return; 
		} 
		
		// grayscale image if min and max are the same 
		if (Mathf.Approximately(min, max)) 
		{ 
			v = max; 
			s = 0; 
			h = -1; 
			return; 
		} 
		
		// hue depends which color is max (this creates a rainbow effect) 
		if (color.r == max) 
			h = (color.g - color.b) / delta; // between yellow & magenta 
		else if (color.g == max) 
			h = 2 + (color.b - color.r) / delta; // between cyan & yellow 
		else 
			h = 4 + (color.r - color.g) / delta; // between magenta & cyan 
		
		// turn hue into 0-360 degrees 
		h *= 60; 
		// Red-max colours with b > g give a negative h, which is shifted into [0, 360).
		if (h < 0 ) 
			h += 360; 
	}
	#endregion	

	// try to generate a normal distribution
	static public double GaussianRandomRange()
	{
		// Marsaglia polar method: draws points in the square [-1, 1]² until one falls strictly
		// inside the unit circle.
		double u1, u2, w;
		do
		{
			u1 = 2.0 * UnityEngine.Random.value - 1.0;
			u2 = 2.0 * UnityEngine.Random.value - 1.0;
			w = u1 * u1 + u2 * u2;
		} 
		while (w >= 1.0);
		// Scales u1 by sqrt(-2 ln w / w) to give a standard normal value. A second value, u2 * g,
		// is available but not used.
		double g = Math.Sqrt((-2.0 * Math.Log(w))/w);
		return u1 * g;
	}

	// try to generate a normal distribution around with a given mean and a given std deviation
	static public double GaussianRandomRange(double mean, double sigma)
	{
		double g = GaussianRandomRange();
		// Clamped to ±3, so with a positive sigma the result stays within mean ± 3·sigma.
		if(g < -3)
		{
			g = -3;	
		}
		if(g > 3)
		{
			g = 3;	
		}
		return g*sigma+mean;
	}

	// item generator
	static public void GenerateItem(Vector3 position)
	{
		// Range(0, 5) on ints returns 0–4. A roll of 4 spawns nothing, and 0 or 1 spawn only if
		// the hero has that item enabled.
		int type = UnityEngine.Random.Range(0, 5);
		GameObject item = null;
		if(type == 0 && SaveData.hero.items[(int)ItemName.Arrow].enabled)
		{
			item = Utils.Instantiate("Prefabs/Items/arrows", position+Vector3.up*0.5F, Quaternion.identity);
		}
		if(type == 1 && SaveData.hero.items[(int)ItemName.Bomb].enabled)
		{
			item = Utils.Instantiate("Prefabs/Items/bombItem", position+Vector3.up*0.5F, Quaternion.identity);
		}
		if(type == 2)
		{
			item = Utils.Instantiate("Prefabs/Items/magnetiteItem", position+Vector3.up*0.5F, Quaternion.identity);
		}
		if(type == 3)
		{
			item = Utils.Instantiate("Prefabs/Items/apple", position+Vector3.up*0.5F, Quaternion.identity);
		}
		if(item)
		{
			// Thrown upward at speed 3, with a random horizontal speed from -3 to 3 on each axis.
			item.GetComponent<Rigidbody>().velocity = new Vector3(UnityEngine.Random.Range(-3.0F, 3.0F), 3, UnityEngine.Random.Range(-3.0F, 3.0F));
			item.GetComponent<PickableItem>().registerDestruction = false;
		}
	}
}

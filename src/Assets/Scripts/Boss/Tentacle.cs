/*
 * Animates a segmented tentacle by keeping a looping buffer of rotations, indexed by physics step,
 * and making bone i copy the entry that lags overlap*i steps behind, so motion started at the base
 * travels down the chain. Start must run InitTentacleParams before InitTentacle, because the first
 * sets maxTentacles and the animation parameters that size and fill every array. Each FixedUpdate
 * then shifts the whole tentacle with the player, writes the next rotation into the buffer, poses
 * the bones and copies the animated collider poses onto flattened copies. A magnetic-arrow hit
 * breaks those copies off from the struck piece to the tip as falling rigidbodies.
 */
using UnityEngine;
using System.Collections;

public class Tentacle : BossDamageable {

	public int maxTentacles = 10 ;//To initialize in Awake or Start
	int index ;
	/// <summary>
	/// Size of the rotations buffer; InitTentacle sets it to (maxTentacles+1)*60, e.g. 10 bones
	/// give 660 entries.
	/// </summary>
	int maxIndex = 5000 ;

	public bool useProceduralAnimation = true ;

	public float amplitudeX = 40f ;
	public float amplitudeY = 10f ;
	public float amplitudeZ = 40f ;

	/// <summary>
	/// Lag in buffer steps between two neighbouring bones; UpdateTentacles recomputes it every step
	/// from overlap0, amplitudeOverlap and periodOverlap.
	/// </summary>
	public float overlap = 40f ;

	public float periodX = 5f ;
	public float periodY = 5f ;
	public float periodZ = 5f ;

	public float periodOverlap = 10f ;

	public float globalYPeriod = 10f ;
	
	Quaternion[] rotations ;

	public float dMax = 80f ;

	Animation anim ;

	Transform[] transformsFrom ;

	Transform[] transformsTo ;
	/// <summary>
	/// Moves every collider under the Animation into one new child object, "flattenedArmature", and
	/// remembers each collider's old parent at the same index. Damage depends on this layout: a
	/// collider's sibling index there equals its index in transformsTo.
	/// </summary>
	void FlattenArmature () {

		transformsTo = new Transform[maxTentacles] ;
		transformsFrom = new Transform[maxTentacles] ;
		transformsToOldPos = new Vector3[maxTentacles] ;
		transformsToOldRot = new Quaternion[maxTentacles] ;


		GameObject go = new GameObject("flattenedArmature") ;
		go.transform.parent = anim.transform ;
		go.transform.localPosition = Vector3.zero ;
		go.transform.localRotation = Quaternion.identity ;

		int i = 0 ;
		foreach ( Collider c in anim.GetComponentsInChildren<Collider>() ) {
			transformsFrom[i] = c.transform.parent ;
			c.transform.parent = go.transform ;
			transformsTo[i] = c.transform ;
			i++ ;
		}
	}

	Vector3[] transformsToOldPos ;
	Quaternion[] transformsToOldRot ;

	/// <summary>
	/// Before copying each animated parent pose onto its detached collider, saves the collider's
	/// previous pose, so Damage can turn one step of movement into launch velocities. Entries
	/// nulled by Damage are skipped, which leaves broken pieces to physics.
	/// </summary>
	void TransferTransform () {
		for ( int i=0; i<maxTentacles; i++ ) {
			if ( transformsTo[i] != null ) {
				transformsToOldPos[i] = transformsTo[i].position ;
				transformsToOldRot[i] = transformsTo[i].rotation ;

				transformsTo[i].position = transformsFrom[i].position ;
				transformsTo[i].rotation = transformsFrom[i].rotation ;
			}
		}
	}

	public enum TentacleType {
		Super_Eject, Dance, Dread, Peak, Cannon, Body
	}

	public TentacleType type ;

	public bool followPlayer = true ;

	public float followPlayerFactor = 1f ;
	
	public float boneLength = 3f ;

	public float offsetX, offsetY, offsetZ ;
	public float amplitudeOverlap ;
	public float offsetOverlap ;

	public float scale = 1f ;

	public float overlap0 ;

	[System.Serializable]
	public struct TentacleSpine {
		public GameObject gameObject ;
		public float dist ;
	}
	
	public TentacleSpine[] tentacleSpines ;
	bool useTentacleSpines ;

	/// <summary>
	/// Rolls the random layout for this tentacle by type; ranges given as ints, such as
	/// maxTentacles, exclude the upper bound. A non-empty tentacleSpines array overrides the bone
	/// count at the end.
	/// </summary>
	void InitTentacleParams () {
		masterTransform = transform.parent ;

		maxTentacles = Random.Range( 10, 30 ) ;

		anim = GetComponentInChildren<Animation>() ;

		if ( kraken ) {
			krakenScript = kraken.GetComponentInChildren<RobotKraken>() ;
		}

		scale = Random.Range( 1f, 2f ) ;

		livingTimeAfterDeath = Random.Range( 4f, 8f ) ;

		if ( type == TentacleType.Super_Eject ) {
			useProceduralAnimation = false ;
			followPlayer = true ;
			overlap0 = 1 ;
			maxTentacles = Random.Range( 25, 30 ) ;

			anim[ anim.clip.name ].speed = 0.4f ;
			anim.Play( anim.clip.name ) ;
			anim.Sample() ;

			// Places the tentacle beside the player: dir is the horizontal direction from
			// islandCenter to the player and nDir is perpendicular to it, so the base rises 35
			// units to the side, 5 units nearer the centre and 4 below, facing back along -nDir.
			lastPlayerPos = MasterManager.player.transform.position ;
			Vector3 dir = lastPlayerPos - islandCenter ;
			dir = ( dir - dir.y * Vector3.up ).normalized ;
			Vector3 nDir = Vector3.Cross( dir, Vector3.up ) ;
			Vector3 playerTargetPos = lastPlayerPos - dir*5f + nDir * 35f ;
			masterTransform.transform.position = playerTargetPos - 4*Vector3.up ;
			masterTransform.rotation = Quaternion.LookRotation( -nDir ) ;

		} else if ( type == TentacleType.Dance ) {
			useProceduralAnimation = true ;
			followPlayer = false ;

			amplitudeX = Random.Range( 10f, 40f ) ;
			overlap = Random.Range( 10, 60 ) ;
			periodX = Random.Range( 4f, 8f ) ;

		} else if ( type == TentacleType.Peak ) {
			useProceduralAnimation = true ;
			followPlayer = false ;
			followPlayerFactor = Random.Range( 0f, 0.5f ) ;

			maxTentacles = Random.Range( 15, 40 ) ;
			periodX = Random.Range( 3f, 10f ) ;
			periodY = Random.Range( 3f, 10f ) ;
			periodZ = Random.Range( 3f, 10f ) ;

			amplitudeX = Random.Range( 10f, 120f ) ;
			amplitudeY = Random.Range( 0f, 20f ) ;
			amplitudeZ = Random.Range( 10f, 120f ) ;

			offsetX = Random.Range( 0f, 6.28f ) ;
			offsetY = Random.Range( 0f, 6.28f ) ;
			offsetZ = Random.Range( 0f, 6.28f ) ;
			float minPeriod = Mathf.Min( periodX, periodZ ) ;
			// Caps the bone lag so the delay down the chain stays short compared with one swing,
			// e.g. a 3 s period at a 0.02 s fixed step is 150 steps, /15 gives 10, so overlap0
			// falls between 5 and 10.
			float oMax = minPeriod/Time.fixedDeltaTime/15f ;
			overlap0 = Random.Range( 5f, oMax ) ;
			offsetOverlap = Random.Range( 0f, 6.28f ) ;
			amplitudeOverlap = Random.Range( 0, Mathf.Clamp( oMax - overlap0, 0, oMax ) ) ;
			periodOverlap = Random.Range( 2f, 20 ) ;

			globalYPeriod = Random.Range( 10f, 20f ) ;
		} else if ( type == TentacleType.Dread ) {
			useProceduralAnimation = true ;
			followPlayer = false ;
			followPlayerFactor = Random.Range( 0f, 0.5f ) ;

			maxTentacles = Random.Range( 10, 25 ) ;
			periodX = Random.Range( 2f, 5f ) ;
			periodY = Random.Range( 2f, 5f ) ;
			periodZ = Random.Range( 2f, 5f ) ;

			amplitudeX = Random.Range( 0f, 50f ) ;
			amplitudeY = 0 ;
			amplitudeZ = Random.Range( 0f, 50f ) ;

			offsetX = 0 ;
			offsetY = 0 ;
			offsetZ = 0 ;

			float minPeriod = Mathf.Min( periodX, periodZ ) ;
			float oMax = minPeriod/Time.fixedDeltaTime/15f ;
			overlap0 = Random.Range( 5f, oMax ) ;
			offsetOverlap = Random.Range( 0f, 6.28f ) ;
			amplitudeOverlap = Random.Range( 0, Mathf.Clamp( oMax - overlap0, 0, oMax ) ) ;
			periodOverlap = Random.Range( 2f, 20 ) ;

			globalYPeriod = Random.Range( 10f, 20f ) ;
			scale = 1.5f ;

		} else if ( type == TentacleType.Body ) {
			overlap = 0.03f ;
		}

		if ( tentacleSpines != null && tentacleSpines.Length > 0 ) {
			maxTentacles = tentacleSpines.Length ;
			useTentacleSpines = true ;
		}

	}

	float time ;
	float oscillationTime ;

	/// <summary>
	/// Builds the bone chain under the child "root", each bone parented to the previous one, after
	/// pre-filling the rotations buffer so that every lagged lookup has data on the first frame.
	/// </summary>
	void InitTentacle () {

		time = 0f ;
		bones = new GameObject[maxTentacles] ;

		maxIndex = (maxTentacles+1) * 60 ;

		rotations = new Quaternion[ maxIndex ] ;

		root = transform.Find( "root" ) ;

		Transform t = root ;

		rotations[ 0 ] = root.rotation ;
		// For procedural animation, the buffer is integrated forward with the same per-step Euler
		// increment that UpdateTentacles uses; otherwise every entry is root's rotation, since t
		// is still root here.
		for ( int i=0; i<maxIndex; i++ ) {

			if ( useProceduralAnimation ) {
				if ( i >= 1 ) {
					int iP = i-1 ;
					float dX = (amplitudeX) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodX * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodX + offsetX ) ;
					float dY = (amplitudeY) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodY * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodY + offsetY ) ;
					float dZ = (amplitudeZ) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodZ * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodZ + offsetZ ) ;
					rotations[i] = rotations[iP] * Quaternion.Euler( dX, dY, dZ) ;
					
					oscillationTime += Time.fixedDeltaTime ;
				}

			} else {
				rotations[i] = t.rotation ;
			}			
		}
		if ( useProceduralAnimation ) {
			float dX = (amplitudeX) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodX * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodX + offsetX ) ;
			float dY = (amplitudeY) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodY * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodY + offsetY ) ;
			float dZ = (amplitudeZ) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodZ * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodZ + offsetZ ) ;
			// Entry 0 continues from the last entry, so wrapping from maxIndex-1 back to 0 stays
			// smooth.
			rotations[0] = rotations[maxIndex-1] * Quaternion.Euler( dX, dY, dZ) ;
			
			oscillationTime += Time.fixedDeltaTime ;
			Debug.Log( "i0 " + 0 + " " + rotations[0].eulerAngles ) ;
		}

		for ( int i=0; i<maxTentacles; i++ ) {

			if ( useTentacleSpines ) {
				
				bones[i] = Utils.Instantiate( tentacleSpines[i].gameObject, transform.position, Quaternion.identity ) ;
				
				bones[i].transform.parent = t ;
				// Spine prefabs are spaced backward along the parent's forward axis by their own
				// dist; default bones sit boneLength above the previous bone instead.
				bones[i].transform.localPosition = -Vector3.forward * tentacleSpines[i].dist ;
				
			} else {
				
				bones[i] = Utils.Instantiate( "Prefabs/Bosses/tentacleBase", transform.position, Quaternion.identity ) ;
				
				bones[i].transform.parent = t ;
				bones[i].transform.localPosition = Vector3.up * boneLength ;
				
			}

			bones[i].transform.localScale = Vector3.one ;
			
			
			if ( useProceduralAnimation ) {
				bones[i].transform.rotation = GetTentacleRotation( i ) ;
			} else {
				bones[i].transform.rotation = root.rotation ;
			}

			if ( !useTentacleSpines ) {

				Transform tentacleMesh = bones[i].transform.Find( "tentacleBaseMesh" ) ;
				// Tapers the mesh from thickness 4 at the base to 1 at the tip; e.g. bone 5 of 10
				// is at 0.5, giving 2.5.
				tentacleMesh.localScale = Vector3.Lerp( new Vector3( 4f, 1.5f, 4f ), new Vector3( 1f, 1.5f, 1f ), i/(float)maxTentacles ) ;
				
				if ( i%3 == 0 ) {
					Destroy( tentacleMesh.GetComponent<ParticleSystem>() ) ;
				}
				
				if ( i%2 == 0 ) {
					// Every other bone gets a ripple spawned at its position projected onto y = 0.
					GameObject go = Utils.Instantiate( "Prefabs/Bosses/krakenWaterRipple", bones[i].transform.position - bones[i].transform.position.y*Vector3.up, Quaternion.identity ) ;
					go.GetComponent<RippleYZero>().g = bones[i] ;
				}
			}

			t = bones[i].transform ;

		}

		// Applied after building; UpdateTentacles reads this scale for the tentacle's length and
		// rise distance.
		root.transform.localScale = Vector3.one * scale ;

		FlattenArmature() ;

	}

	/// <summary>
	/// Reads the rotation lagging overlap*i steps behind the current index, blending the two
	/// neighbouring entries. For example, index 10, overlap 2.5 and i 3 give 2.5, so entries 2 and
	/// 3 are mixed 50/50. The ratio is taken before negatives are wrapped by adding maxIndex, so it
	/// stays in [0,1).
	/// </summary>
	Quaternion GetTentacleRotation ( int i ) {

		float ind = (index - overlap*i) ;
		int indCeil = Mathf.CeilToInt( ind ) ;
		int indFloor = Mathf.FloorToInt( ind ) ;

		float ratio = ind-indFloor ;

		while ( indFloor < 0 ) {
			indFloor += maxIndex ;
		}
		while ( indCeil < 0 ) {
			indCeil += maxIndex ;
		}

		return Quaternion.Lerp( rotations[indFloor], rotations[indCeil], ratio ) ;
		
	}

	void UpdateTentacles () {

		// Advances the ring index; the clamp on overlap further down keeps overlap*i below
		// maxIndex, so the lagged lookups stay within the stored history.
		index = (index + 1) % maxIndex ;

		time += Time.fixedDeltaTime ;

		// The death countdown runs once there is no RobotKraken script or its life is 0.
		if ( !krakenScript || krakenScript.life == 0 ) {
			timeSinceDead += Time.fixedDeltaTime ;
		}

		if ( useProceduralAnimation ) {
			
			float dX = (amplitudeX) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodX * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodX + offsetX ) ;
			float dY = (amplitudeY) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodY * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodY + offsetY ) ;
			float dZ = (amplitudeZ) * Time.fixedDeltaTime * (Mathf.Deg2Rad*360f)/periodZ * Mathf.Cos( oscillationTime * 2f * Mathf.PI/periodZ + offsetZ ) ;
			// The base bone's current rotation plus one new increment becomes the newest entry;
			// bone 0 reads it back as lag 0 in the loop below.
			rotations[index] = bones[0].transform.rotation * Quaternion.Euler( dX, dY, dZ) ;
			
			oscillationTime += Time.fixedDeltaTime ;

			if ( type != TentacleType.Dread ) {
				Vector3 dir = MasterManager.player.transform.position - transform.position ;
				dir -= dir.y*Vector3.up ;

				Vector3 vecToKraken = 200f*Vector3.one ;
				if ( kraken != null ) {
					vecToKraken = kraken.transform.position - transform.position ;
					vecToKraken -= vecToKraken.y*Vector3.up ;
				}

				// Once the player is more than dMax away horizontally while the kraken is more
				// than 80 away (with no kraken the distance defaults to 200*(1,1,1)), the tentacle
				// starts sinking early. While rising, time is mirrored to the same height on the
				// way down, e.g. period 10 and time 1 become 9; while holding, time jumps to the
				// start of the descent. After livingTimeAfterDeath it breaks itself apart instead.
				if ( ( dir.sqrMagnitude > dMax*dMax && vecToKraken.magnitude > 80f ) || timeSinceDead >= livingTimeAfterDeath ) {
					
					if ( timeSinceDead >= livingTimeAfterDeath ) {
						AutoDamage() ;
					} else if ( time < 0.25*globalYPeriod ) {
						time = globalYPeriod - time ;
					} else if ( time < 0.75f*globalYPeriod ){
						time = 0.75f*globalYPeriod ;
					}
				}
				
				float length = maxTentacles*boneLength*root.transform.localScale.x ;
				float delay = 4f*boneLength*root.transform.localScale.x ;
				float height ;
				// Vertical cycle over globalYPeriod: in the first quarter the height rises from
				// -length-delay to -delay along a sine, it holds at -delay until three quarters,
				// and it falls back over the last quarter. After a full period the whole object is
				// destroyed.
				if ( time < globalYPeriod*0.25f ) {
					height = Mathf.Sin( time*2f/globalYPeriod* Mathf.PI ) * length - length - delay ; 
				} else if ( time < globalYPeriod*0.75f ) {
					height = -delay ;
				} else {
					height = Mathf.Sin( ( (time/globalYPeriod - 0.75f)*2f+0.5f )* Mathf.PI ) * length - length - delay ; 
				}
				
				anim.transform.localPosition = height*Vector3.up ;

				if ( time > globalYPeriod ) {
					Destroy() ;
				}
			}
		} else {
			rotations[index] = bones[0].transform.rotation ;
		}

		overlap = overlap0 + amplitudeOverlap * Time.fixedDeltaTime * Mathf.Sin( Time.time * (Mathf.Deg2Rad*360f)/periodOverlap + offsetOverlap ) ;
		// Integer division, so with 10 bones and 660 entries the cap is 66.
		overlap = Mathf.Clamp( overlap, 0, maxIndex/maxTentacles ) ;

		for ( int i=0; i<maxTentacles; i++ ) {
			bones[i].transform.rotation = GetTentacleRotation( i ) ;
		}

		// Runs after the bones are posed, so the flattened colliders follow this step's pose.
		TransferTransform() ;
	}

	Vector3 lastPlayerPos ;
	public Vector3 islandCenter ;
	
	/// <summary>
	/// Moves the whole tentacle horizontally by followPlayerFactor times the player's horizontal
	/// displacement since the last call.
	/// </summary>
	void FollowPlayer () {
		
		if ( MasterManager.player != null && followPlayer ) {
			
			Vector3 offset = (MasterManager.player.transform.position - lastPlayerPos)*followPlayerFactor ;
			offset -= Vector3.up*offset.y ;
			masterTransform.position += offset ; 
			lastPlayerPos = MasterManager.player.transform.position ;
		}

	}

	/// <summary>
	/// Knocks the player outward from islandCenter with magnitude 30, then queues a dialog.
	/// </summary>
	void EjectPlayer () {
		Vector3 radial = (MasterManager.player.transform.position - islandCenter).normalized ;
		MasterManager.playerControl.Damage( 0f, radial*30f, -1, "kraken") ;

		StartCoroutine( DelayedDialog() );
	}

	IEnumerator DelayedDialog () {
		yield return new WaitForSeconds( 1f ) ;
		
		// Plays only while the MagneticArrow item is not enabled; "talKraken1" plays the first
		// time and "talKraken10" once the dialog data already holds that key.
		if ( !SaveData.hero.items[(int)ItemName.MagneticArrow].enabled ) {
			if ( !SaveData.dialogs.ContainsKey( "talKraken1" ) ) {
				MasterManager.dialogPlayer.Play( "talKraken1" ) ;
			} else {
				MasterManager.dialogPlayer.Play( "talKraken10" ) ;
			}
		}
	}

	Transform masterTransform ;
	Transform root ;

	/// <summary>
	/// Removes the parent object and with it the whole tentacle, not only this component.
	/// </summary>
	void Destroy () {
		Destroy( masterTransform.gameObject ) ;
	}
	
	void Start () {
		InitTentacleParams() ;
		InitTentacle() ;
		
		FollowPlayer() ;
		
		UpdateTentacles() ;
	}

	GameObject[] bones ;
	public GameObject kraken ;
	RobotKraken krakenScript ;

	void FixedUpdate () {

		FollowPlayer() ;
		UpdateTentacles() ;

	}

	
	/// <summary>
	/// Breaking at piece 0 detaches every piece; once transformsTo[0] is null this does nothing.
	/// </summary>
	void AutoDamage () {
		if ( transformsTo[0] != null ) {
			Collider c = transformsTo[0].gameObject.GetComponentInChildren<Collider>();
			Damage ( c, c.transform.position, Projectile.ProjectileType.MagneticArrow ) ;
		}
	}
	
	/// <summary>
	/// Only magnetic arrows break tentacles, and Super_Eject ones never break; colliders outside
	/// "flattenedArmature" are ignored.
	/// </summary>
	public override void Damage ( Collider c, Vector3 position, Projectile.ProjectileType p ) {
		if ( p == Projectile.ProjectileType.MagneticArrow && type != TentacleType.Super_Eject ) {

			Transform parent = c.transform.parent ;
			

			if ( parent.name != "flattenedArmature" ) {
				return ;
			}

			int count = parent.childCount ;

			int hitIndex = c.transform.GetSiblingIndex() ;

			Utils.Instantiate( "Prefabs/Effects/Particles/Explosion/magnetiteExplosionBurst", c.transform.position, Quaternion.identity ) ;

			int nRandomBurst = Random.Range( 1, 5 ) ;

			for ( int i=0; i<nRandomBurst; i++ ) {

				// Extra bursts land on random pieces from the hit one toward the tip.
				int rangeIndex = Random.Range( hitIndex, parent.childCount ) ;

				Utils.Instantiate( "Prefabs/Effects/Particles/Explosion/magnetiteExplosionBurst", transformsTo[rangeIndex].position, Quaternion.identity ) ;
			}


			// Runs from the tip back to the hit piece, so GetChild(i) still finds the right child
			// while later children are removed; pieces before hitIndex keep their indices.
			for ( int i =count-1; i>=hitIndex; i-- ) {

				transformsTo[i] = null ;

				Transform t = parent.GetChild(i) ;
				t.parent = Utils.GetDynamicTransform() ;

				t.GetComponent<KrakenTentacleSplash>().enabled = true ;

				Rigidbody rb = t.gameObject.AddComponent<Rigidbody>() ;
				float mag = 2f ;
				
				// Launch velocity is the displacement since the previous TransferTransform divided
				// by one fixed step, plus up to ±2 random on each axis.
				rb.velocity = ( t.transform.position - transformsToOldPos[i] )/Time.fixedDeltaTime  + new Vector3( Random.Range( -mag, mag ), Random.Range( -mag, mag ), Random.Range( -mag, mag) ) ;
				
				float angle ;
				Vector3 axis ;
				(t.transform.rotation*Quaternion.Inverse( transformsToOldRot[i] )).ToAngleAxis(out angle, out axis ) ;
				
				// The rotation over the last step, as angle and axis, is converted to radians per
				// second.
				rb.angularVelocity = axis*angle*Mathf.Deg2Rad/Time.fixedDeltaTime ;
			}

			// Reports how many pieces fell, e.g. 10 children hit at index 6 gives 4.
			if ( krakenScript != null )
				krakenScript.AddTentacleDown( count - hitIndex ) ;


		}
	}

	float timeSinceDead = 0f ;
	float livingTimeAfterDeath ;
}

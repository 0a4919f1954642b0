/*
 * Runs a multi-segment water boss through a SpinalBoss component. Awake builds its skeleton map,
 * adds trigger colliders to a range of bones and starts its wing animation. Each FixedUpdate moves
 * and poses the spine and now and then picks a new target, leaning more toward the player as life
 * falls. Fruit hits on bones named "damage" cost one life and split the boss into two new copies;
 * at zero life it turns happy and removes its colliders.
 */
using UnityEngine;

public class WaterGuardian : BossDamageable {

	SpinalBoss spinalBoss ;

	Animation anim ;

	SkinnedMeshRenderer sr ;

	int spineNb ;

	public float radius = 100f ;

	[HideInInspector]
	public int life = 3 ;

	enum State {
		Happy, Ill
	}

	State state = State.Ill ;

	/// <summary>
	/// Once happy, Damage ignores all hits and targets stop favouring the player.
	/// </summary>
	void SetHappyState () {
		state = State.Happy ;
		sr.material.SetFloat("_TattooPower", 0f) ;
		spinalBoss.PickTarget( 0f, radius ) ;

	}

	void SetIllState () {
		state = State.Ill ;
	}

	// Use this for initialization
	void Awake () {

		spinalBoss = GetComponent<SpinalBoss>() ;

		spinalBoss.CreateSkeletonMap( transform.Find( "waterGuardian/Armature/root" ), transform.Find( "waterGuardianSkeleton/Armature/root" ) ) ;

		spinalBoss.InitSpines( "waterGuardian" ) ;

		CreateRigidbodies( transform.Find( "waterGuardian/Armature/root" ) ) ;

		spinalBoss.InitPosition() ;

		spinalBoss.ResizeSkinnedMeshBounds() ;

		spinalBoss.PickTarget( 0f, radius ) ;

		sr = GetComponentInChildren<SkinnedMeshRenderer>() ;

		anim = GetComponentInChildren<Animation>() ;

		anim["sandGuardian_003_foldedWings"].speed = 0.2f ;
		anim["sandGuardian_004_neutral"].speed = 0.2f ;


		anim.CrossFade( "sandGuardian_003_foldedWings", 2f ) ;
	}

	/// <summary>
	/// Numbers the bones in depth-first order through spineNb, counting skipped ones too. Only
	/// numbers 5 to 56 get a kinematic trigger capsule along local X, growing with the number; e.g.
	/// 29 gives 29/58 = 0.5, so radius 1.1 and height 3.75.
	/// </summary>
	void CreateRigidbodies ( Transform t ) {

		spineNb ++ ;

		bool skip = t.GetComponent<ParticleSystem>() != null || t.GetComponent<CollisionSplashDetector>() != null ;

		if ( !skip && spineNb > 4 && spineNb < 57 ) {

			Rigidbody rb = t.gameObject.AddComponent<Rigidbody>() ;
			rb.isKinematic = true ;

			t.gameObject.AddComponent<BossCollision>() ;
			
			CapsuleCollider capsule = t.gameObject.AddComponent<CapsuleCollider>() ;
			capsule.radius = Mathf.Lerp( 0.2f, 2f, spineNb/58f ) ;
			capsule.height = Mathf.Lerp( 2.5f, 5f, spineNb/58f ) ;
			capsule.center = new Vector3( -1.25f,0,0 ) ;
			capsule.direction = 0 ;

			capsule.isTrigger = true ;

			capsule.gameObject.layer = Utils.bossLayerNumber ;

			if (spineNb > 38 && spineNb < 43) {
				// Damage only counts hits on these bones, numbers 39 to 42.
				t.name = "damage" ;
			}
			
		}




		foreach ( Transform child in t ) {
			CreateRigidbodies( child ) ;
		}
	}

	/// <summary>
	/// Walks the same numbering as CreateRigidbodies, so the caller must reset spineNb to 0 first.
	/// </summary>
	void DeleteRigidbodies ( Transform t ) {
		
		spineNb ++ ;
		
		bool skip = t.GetComponent<ParticleSystem>() != null || t.GetComponent<CollisionSplashDetector>() != null ;

		if ( !skip && spineNb > 4 && spineNb < 57 ) {

			Destroy( t.GetComponent<Rigidbody>() ) ;
			Destroy( t.GetComponent<CapsuleCollider>() ) ;
			Destroy( t.GetComponent<BossCollision>() ) ;

		}

		
		foreach ( Transform child in t ) {
			DeleteRigidbodies( child ) ;
		}
	}

	void FixedUpdate () {
		spinalBoss.MainMove() ;
		spinalBoss.SubMove() ;
		
		spinalBoss.CopySkeletonTransforms() ;
		spinalBoss.ApplyBoneMovement() ;

		float meanDeltaT = 5f ;

		float random = Random.Range( 0f, 1f ) ;

		// Picks a new target with chance deltaTime/5 per step, about once every 5 seconds on
		// average, e.g. 0.02/5 = 0.004 per step.
		if ( random < Time.deltaTime/meanDeltaT) {

			float towardsPlayer = 0f ;

			if ( state != State.Happy ) {
				if ( life == 2 ) {
					towardsPlayer = 0.6f ;
				}
				if ( life == 1 ) {
					towardsPlayer = 0.9f ;
				}
			}

			spinalBoss.PickTarget( towardsPlayer, radius ) ;
		}

	}

	public override void Damage ( Collider c, Vector3 position, Projectile.ProjectileType p ) {

		Debug.Log( "Sand Guardian Damage on " + Utils.GetFullName(c.gameObject) ) ;

		if ( state == State.Happy ) {
			return ;
		}

		if ( c.name == "damage" && p == Projectile.ProjectileType.Fruit ) {

			life -- ;

			int iMax = 8 ;

			if ( life == 0 ) {
				iMax = 50 ;
			}
			
			for (int i=0;i<iMax;i++) {			
				GameObject go = Utils.Instantiate( "Prefabs/Effects/darkTrail", position, Random.rotationUniform ) ;
				go.GetComponent<DarkTrail>().scale = 2f ;
			}
			
			if ( life == 0 ) {


				SetHappyState() ;

				spineNb = 0 ;
				DeleteRigidbodies( transform.Find( "waterGuardian/Armature/root" ) ) ;

			} else {

				// Each copy starts with the reduced life and this boss's parameters.
				GameObject go1 = Utils.Instantiate( "Prefabs/Bosses/waterGuardian", transform.position, transform.rotation ) ;
				go1.GetComponent<WaterGuardian>().life = life ;
				spinalBoss.CopyParametersTo( go1.GetComponent<SpinalBoss>() ) ;
				spinalBoss.PickTarget( 0f, radius ) ;

				
				GameObject go2 = Utils.Instantiate( "Prefabs/Bosses/waterGuardian", transform.position, transform.rotation ) ;
				go2.GetComponent<WaterGuardian>().life = life ;
				spinalBoss.CopyParametersTo( go2.GetComponent<SpinalBoss>() ) ;
				spinalBoss.PickTarget( 0f, radius ) ;
			}



		}
	}
}

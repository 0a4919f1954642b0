/*
 * Runs a serpent-like boss whose body motion comes entirely from SpinalBoss: Start builds the rig
 * in the order SpinalBoss requires, and FixedUpdate steps its movement every physics tick. The
 * guardian starts out defending. A bomb on its "damagebomb" collider lowers the defense, and a
 * fruit on its "damage" collider then costs one life and raises the defense again. With each life
 * lost, new targets are pulled closer to the player. At zero life it turns Happy, ignores all
 * damage and wanders at random.
 */
using UnityEngine;
using System.Linq;

public class SandGuardian : BossDamageable {

	private enum State {Happy, IllDefending, IllNotDefending};
	
	SpinalBoss spinalBoss;
	Animation anim;
	SkinnedMeshRenderer sr;

	public float radius = 100.0f;

	int life = 3;

	/// <summary>
	/// The initial state matches isDefending being true and the folded-wings animation started in
	/// Start.
	/// </summary>
	State state = State.IllDefending;

	bool isDefending = true;

	/// <summary>
	/// Picks a fresh target right away with no pull toward the player, so the calm wandering starts
	/// at once.
	/// </summary>
	void SetHappyState () {
		state = State.Happy;
		sr.material.SetFloat("_TattooPower", 0.0f);
		isDefending = false;
		anim.CrossFade("sandGuardian_004_neutral", 2);
		spinalBoss.PickTarget(0.0f, radius);
	}

	void SetIllDefendingState () {
		state = State.IllDefending;
		Debug.Log("DEFENDING");
		isDefending = true;
		anim.CrossFade("sandGuardian_003_foldedWings", 2);
	}

	void SetIllNotDefendingState () {
		state = State.IllNotDefending;
		Debug.Log("NOT DEFENDING");
		isDefending = false;
		anim.CrossFade("sandGuardian_004_neutral", 2);
	}

	// Use this for initialization
	void Start () {
		spinalBoss = GetComponent<SpinalBoss>();
		// The spine must be set up before InitPosition, and InitPosition must come before
		// PickTarget because it sets the initPos used there. ResizeSkinnedMeshBounds supplies the
		// Animation that CopySkeletonTransforms samples.
		spinalBoss.CreateSkeletonMap( transform.Find("sandGuardian/Armature/root"), transform.Find(name+"Skeleton/Armature/root") );
		spinalBoss.InitSpines("sandGuardian");
		CreateRigidbodies(transform.Find("sandGuardian/Armature/root"));
		spinalBoss.InitPosition();
		spinalBoss.ResizeSkinnedMeshBounds();
		spinalBoss.PickTarget(0.0f, radius);
		sr = GetComponentInChildren<SkinnedMeshRenderer>();
		anim = GetComponentInChildren<Animation>();
		anim["sandGuardian_003_foldedWings"].speed = 0.2f;
		anim["sandGuardian_004_neutral"].speed = 0.2f;
		anim.CrossFade("sandGuardian_003_foldedWings", 2);
	}

	/// <summary>
	/// Walks the bone hierarchy recursively. Nodes named with "sand", particle nodes and splash
	/// detectors get nothing added but are still descended into. Nodes with a collider get a
	/// ColliderOptimization, and every other node gets a kinematic Rigidbody plus BossCollision.
	/// </summary>
	void CreateRigidbodies (Transform t) {
		Debug.Log("Create rigid body "+Utils.GetFullName(t.gameObject));
		if (t.name.Contains("sand") ||
			t.GetComponent<ParticleSystem>() != null ||
			t.GetComponent<CollisionSplashDetector>() != null )
		{
		} else if (t.GetComponent<Collider> () != null) {
			ColliderOptimization co = t.gameObject.AddComponent<ColliderOptimization>();
			co.distance = 50.0f;
		} else {
			Rigidbody rb = t.gameObject.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			t.gameObject.AddComponent<BossCollision>();
		}
		foreach (Transform child in t) {
			CreateRigidbodies(child);
		}
	}

	void FixedUpdate () {
		// The head advances first, then the new path sample is recorded, then the animated pose is
		// copied, and the spine bones are placed from the path history last.
		spinalBoss.MainMove();
		spinalBoss.SubMove();
		spinalBoss.CopySkeletonTransforms();
		spinalBoss.ApplyBoneMovement();

		float targetPickPeriod = 5.0f;
		float verifTarget = UnityEngine.Random.Range(0.0f, 1.0f);
		// A chance of deltaTime/5 per step retargets about once every five seconds on average.
		if (verifTarget < Time.deltaTime/targetPickPeriod) {
			// The pull toward the player by life is 0 at three lives, 0.6 at two and 0.9 at one.
			float towardsPlayer = 0.0f;
			if (state != State.Happy) {
				if (life == 2) {
					towardsPlayer = 0.6f;
				}
				if (life == 1) {
					towardsPlayer = 0.9f;
				}
			}
			spinalBoss.PickTarget(towardsPlayer, radius);
		}
	}

	public override void Damage (Collider c, Vector3 position, Projectile.ProjectileType p) {
		Debug.Log("Sand Guardian Damage ! ");
		if (state == State.Happy) {
			return;
		}
		if (c.name == "damage" && p == Projectile.ProjectileType.Fruit && !isDefending) {
			life--;
			// Each hit spawns 8 dark trails, and the killing hit spawns 50.
			int nbOfEffect = 8;
			if (life == 0) {
				nbOfEffect = 50;
			}
			for (int i=0; i<nbOfEffect; ++i) {
				GameObject effect = Utils.Instantiate("Prefabs/Effects/darkTrail", position, UnityEngine.Random.rotationUniform);
				effect.GetComponent<DarkTrail>().scale = 2.0f;
			}
			if (life == 0) {
				SetHappyState();
			} else {
				SetIllDefendingState();
			}
		} else if (c.name == "damagebomb" && p == Projectile.ProjectileType.Bomb && isDefending) {
			SetIllNotDefendingState();
		}
	}

}

/*
 * Drives a boss that alternates between waiting above the water (Wait) and sinking (Hide) near its
 * island, while spawning tentacles around the player and around itself. FixedUpdate handles the
 * distance checks, state switches, random tentacle spawning and the slow approach toward the
 * player. Tentacles report back through AddTentacleDown, and once enough downs pile up during
 * Hide, the kraken can rise again. Damage counts only in Wait and always forces Hide. When life
 * reaches zero, a KO flag is saved in SaveData.story, and OnEnable checks that flag to remove the
 * boss on later loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class RobotKraken : BossDamageable {

	public enum State {Wait, Move, Hide};

	/// <summary>
	/// Set from the parent's position in Start; it stays at the world origin when there is no
	/// parent.
	/// </summary>
	Vector3 islandOrigin;

	public GameObject tentacle;
	/// <summary>
	/// Fixed-size slot lists filled with nulls in Start. A null slot is free, and because Unity's
	/// == treats destroyed objects as null, a tentacle that is destroyed frees its slot again.
	/// </summary>
	List<GameObject> tentacles;
	List<GameObject> headTentacles;

	/// <summary>
	/// At most one of these exists at a time; a new one spawns only after the previous one is gone.
	/// </summary>
	GameObject superEjectTentacle;

	Animation anim;

	public float radiusZoneMin = 150.0f;
	public float radiusZoneMax = 250.0f;
	public float radiusKrakenPos = 150.0f;

	public float distancePlayerMax = 50.0f;

	public int maxTentacles = 8;
	public int maxHeadTentacles = 8;

	float period = 5.0f;
	float amplitude = 5.0f;

	float speed;
	float speedMax = 40.0f;

	/// <summary>
	/// Downs reported since the last SetHideState. The count must go strictly above
	/// nbTentaclesDownMax before the kraken can return to Wait.
	/// </summary>
	int nbTentaclesDown;
	int nbTentaclesDownMax = 100;

	public int life = 3;

	State state;

	/// <summary>
	/// Only a MagneticArrow striking the collider named "damage" while in Wait counts. Any other
	/// hit is ignored.
	/// </summary>
	public override void Damage (Collider c, Vector3 position, Projectile.ProjectileType p) {
		if (p == Projectile.ProjectileType.MagneticArrow && c.name == "damage" && state == State.Wait) {
			life--;
			// life is decremented first, so the killing hit plays the down animation at the slower
			// 0.3 speed in SetHideState.
			SetHideState();
			Utils.Instantiate("Prefabs/Effects/Particles/Explosion/magnetiteExplosionBurst", c.transform.position, Quaternion.identity);
			if (life == 0) {
				// OnEnable checks only whether this key is present, which makes the KO permanent.
				SaveData.story["robotKrakenKO"] = "KO";
				Destroy(gameObject, 10);
			}
		}
	}

	void SetWaitState () {
		state = State.Wait;
		anim["kraken_001_idle_1_20"].speed = 0.2f;
		anim.CrossFade("kraken_001_idle_1_20", 3);
	}

	/// <summary>
	/// Resetting the counter means a damaged kraken stays down until more than nbTentaclesDownMax
	/// further downs are reported.
	/// </summary>
	void SetHideState () {
		state = State.Hide;
		if (life > 0) {
			anim["kraken_002_down_1_20"].speed = 1.0f;
		} else {
			anim["kraken_002_down_1_20"].speed = 0.3f;
		}
		anim.CrossFade("kraken_002_down_1_20");
		nbTentaclesDown = 0;
	}

	/// <summary>
	/// Sinking because the player left does not reset the counter, so a kraken that had already
	/// risen can rise again as soon as the player returns within radiusZoneMax.
	/// </summary>
	void SetGetDownState () {
		state = State.Hide;
		anim["kraken_003_downSmooth_1_30"].speed = 0.3f;
		anim.CrossFade("kraken_003_downSmooth_1_30");
	}

	/// <summary>
	/// OnEnable runs before Start, so anim can still be null on the first enable. The jump to 90%
	/// of the clip puts the kraken almost fully down right away.
	/// </summary>
	void ForceHideState () {
		if (anim == null) { return; }
		state = State.Hide;
		Debug.Log("Force Hide!");
		anim["kraken_002_down_1_20"].normalizedTime = 0.9f;
		anim.Play("kraken_002_down_1_20");
	}

	/// <summary>
	/// Ignored outside Hide. At zero life the counter never grows, so a defeated kraken stays down.
	/// </summary>
	public void AddTentacleDown(int i) {
		if (state != State.Hide) { return; }
		if (life > 0) {
			nbTentaclesDown += i;
		}
		Debug.Log("Tentacle Down "+i+" "+nbTentaclesDown);
		if (nbTentaclesDown > nbTentaclesDownMax) {
			SetWaitState();
		}
	}

	// Use this for initialization
	void Start () {
		Debug.Log("Start");
		anim = GetComponentInChildren<Animation>();
		tentacles = new List<GameObject>();
		for (int i=0; i<maxTentacles; ++i) {
			tentacles.Add(null);
		}
		headTentacles = new List<GameObject>();
		for (int i=0; i<maxHeadTentacles; ++i) {
			headTentacles.Add(null);
		}
		if (transform.parent != null) {
			islandOrigin = transform.parent.position;
		}
		ForceHideState();
		// Starting above the threshold lets the first rise happen as soon as the player comes
		// within radiusZoneMax, with no tentacle downs needed.
		nbTentaclesDown = nbTentaclesDownMax + 1;
	}

	void OnEnable () {
		if (SaveData.story.ContainsKey("robotKrakenKO")) {
			Destroy(gameObject);
		} else {
			ForceHideState();	
		}
	}

	/// <summary>
	/// Returns the first free slot, or -1 when every slot holds a live tentacle.
	/// </summary>
	int GetFreeTentacleIndex (List<GameObject> tentacles) {
		for (int i=0; i<tentacles.Count; ++i) {
			if (tentacles[i] == null) {
				return i;
			}
		}
		return -1;
	}

	GameObject CreateTentacle (Vector3 pos, Tentacle.TentacleType type) {
		// The spawn point is flattened to height zero; for example, (10, 7, 3) becomes (10, 0, 3).
		GameObject newTentacle = Utils.Instantiate(tentacle, pos - pos.y*Vector3.up, Quaternion.identity);
		Tentacle tent = newTentacle.GetComponentInChildren<Tentacle>();
		tent.type = type;
		tent.kraken = gameObject;
		tent.islandCenter = islandOrigin;
		return newTentacle;
	}

	void FixedUpdate () {
		if (MasterManager.player == null) { return; }
		// Horizontal offset from the kraken to the player. The distance to the island below it is
		// three-dimensional and includes height.
		Vector3 posPlayer = MasterManager.player.transform.position - transform.position;
		posPlayer -= posPlayer.y*Vector3.up;
		float distancePlayer = posPlayer.magnitude;
		float distancePlayerFromIsland = Vector3.Distance(islandOrigin, MasterManager.player.transform.position);
		Vector3 toPlayerSlope = (MasterManager.player.transform.position - islandOrigin).normalized;

		MainCharacterControl.State playerState = MasterManager.playerControl.GetState();
		// A Super_Eject tentacle spawns under the player whenever they enter radiusZoneMin of the
		// island, unless they are already ejected or stunned.
		if (life > 0 && distancePlayerFromIsland < radiusZoneMin && superEjectTentacle == null &&
			playerState != MainCharacterControl.State.Eject && playerState != MainCharacterControl.State.Stunned) {
			superEjectTentacle = CreateTentacle(MasterManager.player.transform.position, Tentacle.TentacleType.Super_Eject);
		}

		if (state == State.Wait && distancePlayer > radiusZoneMax) {
			SetGetDownState();
		} else if (state == State.Hide && distancePlayer< radiusZoneMax && nbTentaclesDown > nbTentaclesDownMax) {
			SetWaitState();
		}

		// regular tentacles

		{
			bool inGame = GameManager.GetGameState() == GameManager.GameState.Game
					   && GameManager.GetInGameState() == GameManager.InGameState.Play;
			if (life > 0 && inGame &&distancePlayer < radiusZoneMax && playerState != MainCharacterControl.State.Eject &&
				playerState != MainCharacterControl.State.Stunned) {
				float check = UnityEngine.Random.Range(0.0f, 1.0f);
				int i = GetFreeTentacleIndex(tentacles);
				// In FixedUpdate, Time.deltaTime is the fixed step, so this gives about 0.5 spawns
				// per second; at 0.02 s per step that is a 1% chance per step.
				if (check < 0.5f*Time.deltaTime && i >= 0)  {
					Debug.Log("tentacle");
					Vector3 posTentacle = MasterManager.player.transform.position;
					// Random horizontal scatter of up to 20 units around the player.
					Vector2 offsetTent = UnityEngine.Random.insideUnitCircle * 20f;
					posTentacle += offsetTent.x * Vector3.right + offsetTent.y * Vector3.forward;
					tentacles[i] = CreateTentacle(posTentacle, Tentacle.TentacleType.Peak);
				}
			}
		}

		// head tentacles

		{
			float check = UnityEngine.Random.Range(0.0f, 1.0f);
			int i = GetFreeTentacleIndex(headTentacles);
			bool inGame = GameManager.GetGameState() == GameManager.GameState.Game
					   && GameManager.GetInGameState() == GameManager.InGameState.Play;
			// Head tentacles ignore the player's distance and state and depend only on life and
			// the game being in play.
			if (life > 0 && inGame && check < 0.5f*Time.deltaTime && i >= 0)  {
				Debug.Log("tentacle");
				Vector3 posTentacle = transform.position;
				Vector2 offsetTent = UnityEngine.Random.insideUnitCircle * 50.0f;
				// Pushing the offset 25 units outward places each head tentacle between 25 and 75
				// units from the kraken; for example, (30, 0) becomes (55, 0).
				offsetTent += offsetTent.normalized * 25.0f;
				posTentacle += offsetTent.x * Vector3.right + offsetTent.y * Vector3.forward;
				headTentacles[i] = CreateTentacle(posTentacle, Tentacle.TentacleType.Peak);
			}
		}

		if (life > 0) {
			Vector3 pos = transform.position;
			// Beyond distancePlayerMax, speed ramps toward speedMax at 10 units/s², heading for
			// the point on the radiusZoneMin circle around the island in the player's direction.
			// Closer in, speed decays 5% per step, so the next approach starts slowly.
			if (distancePlayer > distancePlayerMax) {
				speed = Mathf.MoveTowards(speed, speedMax, 10 * Time.deltaTime);
				pos = Vector3.MoveTowards (pos, islandOrigin + toPlayerSlope * radiusZoneMin, speed * Time.deltaTime);
			} else {
				speed = Mathf.Lerp(speed, 0.0f, 0.05f);
			}
			Quaternion look = Quaternion.LookRotation(posPlayer);
			// Turning only 2% of the way per step keeps the rotation toward the player gradual.
			transform.rotation = Quaternion.Lerp(transform.rotation, look, 0.02f);
			pos = new Vector3(pos.x, 0, pos.z);
			transform.position = pos;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

// Arme tenue (bo du heros, ancre, sabre, poing, arbalete, canon, laser des gardes).
// Au corps a corps : tant qu'elle est selectionnee, son trigger frappe ce qu'il touche, une fois par coup (hitNumber).
// A distance : Shoot tire le projectile de l'arme.
public class Weapon : MonoBehaviour {

	public int damage = 1;
	public float impactPower = 3;
	[HideInInspector] public int hitNumber;
	// portee du tir (pour une arme de corps a corps : son allonge)
	public float range = 1.5f;
	[HideInInspector] public bool selected;

	// armes a distance
	public GameObject projectile;
	public float projectileSpeed = 30;
	public float shootPeriod = 1.5f;

	float lastShootTime = -1000;
	int lastHitNumber = -1;
	List<GameObject> touched = new List<GameObject>();

	// celui qui tient l'arme
	GameObject GetOwner () {
		GameObject owner = Utils.GetPlayer(gameObject);
		if(owner == null) {
			owner = Utils.GetGuard(gameObject);
		}
		return owner;
	}

	// returns true if a shot left the weapon
	public bool Shoot (Vector3 origin, Vector3 target) {
		if(projectile == null || Time.time < lastShootTime + shootPeriod) {
			return false;
		}
		lastShootTime = Time.time;
		Vector3 direction = (target - origin).normalized;
		GameObject shot = Utils.Instantiate(projectile, origin, Quaternion.LookRotation(direction));
		Projectile p = shot.GetComponent<Projectile>();
		GameObject owner = GetOwner();
		p.origin = owner != null ? owner : gameObject;
		p.range = range;
		p.v0 = direction * projectileSpeed;
		p.damage = damage;
		return true;
	}

	void OnTriggerEnter (Collider other) {
		Hit(other);
	}

	void OnTriggerStay (Collider other) {
		Hit(other);
	}

	void Hit (Collider other) {
		if(!selected) {
			return;
		}
		// nouveau coup : tout peut etre touche a nouveau
		if(hitNumber != lastHitNumber) {
			lastHitNumber = hitNumber;
			touched.Clear();
		}
		GameObject owner = GetOwner();
		if(owner == null) {
			return;
		}
		bool fromPlayer = owner.CompareTag("Player");

		GameObject target = fromPlayer ? Utils.GetGuard(other.gameObject) : Utils.GetPlayer(other.gameObject);
		if(target == null && fromPlayer) {
			Breakable breakable = other.GetComponentInParent<Breakable>();
			BombFruit bombFruit = other.GetComponentInParent<BombFruit>();
			CoconutGenerator coconut = other.GetComponentInParent<CoconutGenerator>();
			if(breakable != null) {
				target = breakable.gameObject;
			} else if(bombFruit != null) {
				target = bombFruit.gameObject;
			} else if(coconut != null) {
				target = coconut.gameObject;
			}
		}
		if(target == null || target == owner || touched.Contains(target)) {
			return;
		}
		touched.Add(target);

		Vector3 impact = Vector3.ProjectOnPlane(target.transform.position - owner.transform.position, Vector3.up).normalized * impactPower;
		if(!fromPlayer) {
			target.GetComponent<MainCharacterControl>().Damage(damage, impact, hitNumber, name);
		} else if(target.GetComponent<Ia>() != null) {
			target.GetComponent<Ia>().SetDamage(damage, impact, hitNumber, name);
		} else if(target.GetComponent<Breakable>() != null) {
			target.GetComponent<Breakable>().Damage(damage);
		} else if(target.GetComponent<BombFruit>() != null) {
			target.GetComponent<BombFruit>().Explode();
		} else if(target.GetComponent<CoconutGenerator>() != null) {
			target.GetComponent<CoconutGenerator>().Damage();
		}
	}
}

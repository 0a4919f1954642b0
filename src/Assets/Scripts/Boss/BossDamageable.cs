using UnityEngine;

// Base of the bosses: a projectile (or a bomb blast) that hits one of the boss's colliders calls Damage.
public class BossDamageable : MonoBehaviour {

	public virtual void Damage ( Collider c, Vector3 position, Projectile.ProjectileType p ) {
	}
}

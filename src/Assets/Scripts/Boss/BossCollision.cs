using UnityEngine;

// Added on the boss bones: hands the hits on its colliders on to the boss it belongs to.
public class BossCollision : MonoBehaviour {

	BossDamageable boss ;

	void Awake () {
		boss = GetComponentInParent<BossDamageable>() ;
	}

	public void Damage ( Collider c, Vector3 position, Projectile.ProjectileType p ) {
		if ( boss != null ) {
			boss.Damage( c, position, p ) ;
		}
	}
}

/*
 * Destroys this ground piece with an explosion effect while the hero's collider stays on it and
 * the SafeGround in the hero's parents reports unsafe ground; isBreakable false turns this off.
 */
using UnityEngine;

public class BreakingGround : MonoBehaviour {

    public bool isBreakable = true;

    void OnTriggerStay(Collider c) {
        if (isBreakable && c.name == "heroCollider") {
            SafeGround ground = c.GetComponentInParent<SafeGround>();
            if (ground != null && !ground.IsSafe()) {
                Utils.Instantiate("Prefabs/Effects/Particles/Explosion/breakingGroundExplosion", transform.position, transform.rotation);
                GameObject.Destroy(gameObject);
            }
        }
    }
}

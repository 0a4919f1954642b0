/*
 * Explodes through Projectile.Boom and destroys itself, after a random 0.15 to 0.5 second delay
 * when Explode is called, or at once when something enters its trigger.
 */
using UnityEngine;
using System.Collections;

public class BombFruit : MonoBehaviour {

	public void Explode () {
        StartCoroutine(ExplodeCoroutine(true));
    }

    IEnumerator ExplodeCoroutine(bool delay) {
        // Colliders go first so no further trigger can start a second explosion while waiting.
        foreach (Collider c in GetComponentsInChildren<Collider>()) {
            Object.Destroy(c);
        }
        if (delay)
            yield return new WaitForSeconds(Random.Range(0.15f, 0.5f));
        Projectile.Boom(transform.position, transform.position);
        Object.Destroy(gameObject);
    }

    void OnTriggerEnter(Collider c) {
        Debug.Log("Boom from "+Utils.GetFullName(c.gameObject));
        StartCoroutine(ExplodeCoroutine(false));
    }
}

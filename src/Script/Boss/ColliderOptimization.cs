using UnityEngine;

// Keeps the collider of a boss bone enabled only while the player is within distance.
public class ColliderOptimization : MonoBehaviour {

	public float distance = 50.0f;

	Collider col;

	void Start () {
		col = GetComponent<Collider>();
	}

	void FixedUpdate () {
		if (col == null || MasterManager.player == null) {
			return;
		}
		col.enabled = Vector3.Distance(transform.position, MasterManager.player.transform.position) < distance;
	}
}

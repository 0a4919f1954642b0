using UnityEngine;

// Suit la position d'un autre objet (l'explosion d'un robot suit le robot).
public class TrackTransform : MonoBehaviour {

	public Transform target;

	void LateUpdate () {
		if(target != null) {
			transform.position = target.position;
		}
	}
}

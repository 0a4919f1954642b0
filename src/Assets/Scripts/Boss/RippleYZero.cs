using UnityEngine;

// Water ripple of a kraken tentacle: stays on the sea (y = 0) under the bone g.
public class RippleYZero : MonoBehaviour {

	public GameObject g ;

	void LateUpdate () {
		if ( g == null ) {
			Destroy( gameObject ) ;
			return ;
		}
		transform.position = new Vector3( g.transform.position.x, 0f, g.transform.position.z ) ;
	}
}

using UnityEngine;

// Enabled on a cut tentacle part: when the falling part reaches the sea (y = 0) it splashes, then sinks away.
public class KrakenTentacleSplash : MonoBehaviour {

	public float sinkTime = 5f ;

	bool splashed = false ;

	void FixedUpdate () {
		if ( !splashed && transform.position.y < 0f ) {
			splashed = true ;
			Vector3 splashPosition = new Vector3( transform.position.x, 0f, transform.position.z ) ;
			Utils.Instantiate( "Prefabs/Effects/Particles/Water/waterSplashDroplets", splashPosition, Quaternion.identity ) ;
			Utils.Instantiate( "Prefabs/Utils/waterSplashSound", splashPosition, Quaternion.identity ) ;
			Destroy( gameObject, sinkTime ) ;
		}
	}
}

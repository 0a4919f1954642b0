using UnityEngine;

// Dark breath leaving a healed boss: flies forward, shrinking, then goes.
public class DarkTrail : MonoBehaviour {

	public float scale = 1f ;
	public float speed = 5f ;
	public float lifeTime = 2f ;

	float age = 0f ;

	void Update () {
		age += Time.deltaTime ;
		float left = Mathf.Clamp( 1f - age/lifeTime, 0f, 1f ) ;
		transform.position += transform.forward * speed * scale * left * Time.deltaTime ;
		transform.localScale = Vector3.one * scale * left ;
		if ( age >= lifeTime ) {
			Destroy( gameObject ) ;
		}
	}
}

/*
 * Places each cloud on a horizontal ring around a target, at its parent's height and facing the
 * target. Start picks a random speed, angles, scale and material. Update re-places the cloud every
 * frame while its yaw drifts.
 */
using UnityEngine;

public class CloudControl : MonoBehaviour
{
	public Transform target;
	float ry, rz;
	public float scaleFactor = 1;
	public float speedFactor = 1;
	float speedInit = 0.2f;
	float scaleInit = 1;
	float radius = 4300;
	
	// Use this for initialization
	void Start ()
	{
		speedInit = Random.Range (0.02f, 1);
		radius = 2000;
		
		ry = Random.Range (0f, 360f);
		rz = Random.Range (0f, 360f);
		scaleInit = Random.Range (300f, 600f);
		
		if( target == null && Camera.main ) {
			target = Camera.main.transform;
		}
		
		//choisi une textures dans la liste nuages 2 à 4
		string matName = "Materials/clouds" + Random.Range (2, 5);
		GetComponentInChildren<MeshRenderer>().sharedMaterial = Resources.Load (matName) as Material;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( target == null ) {
			// Re-running Start re-randomizes speed, angles, scale and material, not just the
			// target.
			Start ();    //same init
		}
		
		if( target == null )
			return;
		
		transform.localScale = new Vector3 (scaleInit * scaleFactor, scaleInit * scaleFactor, scaleInit * scaleFactor);
		
		ry += speedInit * speedFactor * Time.deltaTime;
		transform.rotation = Quaternion.Euler (0, ry, 0);
		
		// Forward comes from the yaw-only rotation just set, so the offset stays horizontal; with
		// ry = 90 the cloud sits 2000 units on the target's -x side.
		transform.position = new Vector3 (target.position.x, transform.parent.position.y, target.position.z) + radius * -transform.forward;
		transform.LookAt (target);
		transform.rotation *= Quaternion.Euler (0, 0, rz);
	}
}

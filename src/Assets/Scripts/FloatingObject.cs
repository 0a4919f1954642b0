/*
 * Bobs the object up and down in local space around its start position, with y set to 0 when
 * zeroAltitude is on.
 */
using UnityEngine;

public class FloatingObject : MonoBehaviour 
{
	private float offset;

	public float amplitude = 0.5f;
	
	private Vector3 origin;

    public bool randomOrientation = true;
    public bool zeroAltitude = true;

	private Vector3 direction;
	
	
	// Use this for initialization
	void Start () 
	{
		// A random phase keeps neighbouring objects out of step.
		offset = Random.Range(-Mathf.PI,Mathf.PI); 
		
		origin = transform.localPosition;
		if(zeroAltitude)
			origin.y = 0;
		

		direction = transform.InverseTransformVector(Vector3.up);
		direction.Normalize();

	}
	
	void FixedUpdate () 
	{
		transform.localPosition = origin + amplitude*Mathf.Sin(Time.time + offset)*Vector3.up;
	}
}

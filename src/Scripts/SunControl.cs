using UnityEngine;

public class SunControl : MonoBehaviour
{
	public float period = 10.0F;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// One full turn about local X every period seconds. For example, a period of 10 gives
		// 36°/s.
		transform.Rotate(Vector3.right * Time.deltaTime * (360.0f/period));
	}
}

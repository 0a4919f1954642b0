using UnityEngine;

/// <summary>
/// Grows uniformly and destroys itself after lifeTime seconds.
/// </summary>
public class Impact : MonoBehaviour
{
	public float lifeTime = 2.0f;
	public float scaleSpeed = 3.0f;

	// Use this for initialization
	void Start()
	{
		Destroy(gameObject, lifeTime);
	}
	
	// Update is called once per frame
	void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed step, so growth is scaleSpeed units
		// per second.
		float s = scaleSpeed * Time.deltaTime;
		transform.localScale += new Vector3(s, s, s);
	}
}

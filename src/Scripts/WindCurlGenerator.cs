/*
 * Spawns animated wind-curl objects at random points inside a box sized by this object's scale,
 * about one every period seconds on average, with at most maxCurls alive at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindCurlGenerator : MonoBehaviour
{
	public GameObject windCurl = null;
	public float period = 10.0F;
	public float radiusX = 0.0F;
	public float radiusY = 0.0F;
	public float radiusZ = 0.0F;
	public int maxCurls = 20;
	private List<GameObject> curls = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
	{
		radiusX = transform.localScale.x;
		radiusY = transform.localScale.y;
		radiusZ = transform.localScale.z;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float f = Random.Range(0.0F, 1.0f);
		// Destroyed curls compare equal to null, so pruning them frees slots.
		curls.RemoveAll(c => c == null);
		// The chance per frame is deltaTime/period, e.g. about 1/600 at 60 fps with period 10.
		if (f < Time.deltaTime/period && curls.Count < maxCurls)
		{
			Vector3 p = new Vector3(Random.Range(-radiusX, radiusX), Random.Range(-radiusY, radiusY), Random.Range(-radiusZ, radiusZ));
			Quaternion q = Quaternion.Euler(0.0F, Random.Range(-20.0F, 20.0F), 0.0F);
			// The integer Random.Range excludes its upper bound, so the clip is windCurl1,
			// windCurl2 or windCurl3.
			string animName = "windCurl" + Random.Range(1, 4);
			GameObject go = (GameObject) Instantiate(windCurl, transform.position + p, transform.rotation * q);
			go.GetComponentInChildren<Animation>().Play(animName);
			go.transform.parent = Utils.GetDynamicTransform();
			curls.Add(go);
		}
	}
}

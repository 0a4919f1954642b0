/*
 * At Start, spawns nbClouds copies of the cloud prefab as children of this object and copies its
 * scale and speed factors into each one's CloudControl.
 */
using UnityEngine;

public class CloudGenerator : MonoBehaviour
{
	public GameObject cloud;
	public int nbClouds = 500;
	public float scaleFactor = 1;
	public float speedFactor = 1;

	// Use this for initialization
	void Start ()
	{
		for( int i = 0; i < nbClouds; i++ ) {
			GameObject go = (GameObject)Object.Instantiate (cloud, Vector3.zero, Quaternion.identity);
			// The parent matters because CloudControl reads the parent's height every frame.
			go.transform.parent = transform;
			CloudControl cc = go.GetComponent<CloudControl>();
			cc.scaleFactor = scaleFactor;
			cc.speedFactor = speedFactor;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}

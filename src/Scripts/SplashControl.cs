/*
 * Animates a water splash shaped like a body thrown up at 4 m/s: its height follows a parabola
 * over the flight time while it widens, fades, tips about X and drifts forward. It is destroyed
 * one second after landing.
 */
using UnityEngine;

public class SplashControl : MonoBehaviour
{
	private GameObject mesh;

	private float delay = 0.0F;
	private float rotationSpeed;
	private float angleX;
	private float maxHeight;
	private float speed;

	public float scale = 1.0f;

	// Time when the GameObject was first instantiated
	private float timeStart;

	void Start()
	{
		// Example: v0 = 4 gives maxHeight = 16/19.62 ≈ 0.82 and a flight time of 8/9.81 ≈ 0.82 s.
		float v0 = 4.0f;	// 4 m/s
		maxHeight = v0*v0 / (2.0f*9.81f);
		delay = 2*v0/9.81f;
		Destroy(gameObject, delay+1.0f);
		
		// Random translation
		speed = Random.Range(0.0f, 1.0f);
		rotationSpeed = Random.Range(0.0f, 10.0f);
		angleX = Random.Range(0, 20);
		
		transform.rotation = transform.rotation * Quaternion.Euler(angleX,0,0);
		transform.localScale = Vector3.zero;
		
		mesh = transform.Find("waterSplash").gameObject;
		
		//Alpha
		mesh.GetComponent<Renderer>().material.color = new Vector4(1, 1, 1, 1);
		
		timeStart = Time.time;
	}

	// Update is called once per frame
	void Update()
	{
		float t = (Time.time - timeStart) / delay;
		
		//WaterRipples Alpha
		Color currentColor = mesh.GetComponent<Renderer>().material.color;
		// Alpha 1 − 1.2t reaches 0 at t ≈ 0.83, before the splash lands.
		currentColor.a = 1 - 1.2f*t;
		mesh.GetComponent<Renderer>().material.color = currentColor;

		//rotation
		transform.rotation *= Quaternion.Euler(rotationSpeed*Time.deltaTime,0,0);


		//Scale
		float h = -t*(t-1)/(0.25f)*maxHeight;
		float scaleXZ = t*maxHeight*0.75f + 0.1f;
		transform.localScale = new Vector3(scaleXZ, h, 1.0f);
		
		// Translation
		transform.position += transform.forward * speed * Time.deltaTime;
	}

	void OnDestroy()
	{
		// Destroys the per-object material copy created by reading .material in Start.
		if (mesh != null) Destroy(mesh.GetComponent<Renderer>().material);
	}
}

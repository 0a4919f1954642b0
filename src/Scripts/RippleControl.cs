using UnityEngine;

public class RippleControl : MonoBehaviour
{
	/// <summary>
	/// delay is both the lifetime and the fade duration. Alpha falls by 1/delay per second,
	/// reaching 0 as the object is destroyed.
	/// </summary>
	public float delay = 0;
	private GameObject mesh;

	private float rotationSpeed;
	public float scaleSpeed = 1.0f;
	private float angle;

	// Use this for initialization
	void Start()
	{
		//ripple will be destroy after a delay
		Destroy(gameObject,delay);

		//Fixed rotation speed per ripple
		rotationSpeed = Random.Range(-60.0f, 60.0f);

		//Fixed rotation angle per ripple
		angle = Random.Range(0,360);
		transform.rotation = Quaternion.Euler(0, angle, 0);

		transform.localScale = Vector3.one * 0.5f;

		mesh = transform.Find("waterRipples").gameObject;

		//Alpha
		mesh.GetComponent<Renderer>().material.color = new Vector4(1,1,1,1);
	}

	// Update is called once per frame
	void Update()
	{
		//WaterRipples Alpha
		Color currentColor = mesh.GetComponent<Renderer>().material.color;
		currentColor.a -= Time.deltaTime/delay;
		mesh.GetComponent<Renderer>().material.color = currentColor;

		//rotation
		angle += rotationSpeed*Time.deltaTime;
		transform.rotation = Quaternion.Euler(0,angle,0);

		//scale
		transform.localScale += scaleSpeed * Time.deltaTime * new Vector3(1.0f, 0.0f, 1.0f);
	}

	/// <summary>
	/// Reading .material created a per-instance copy, which is destroyed here along with its owner.
	/// </summary>
	void OnDestroy()
	{
		if (mesh != null)
			Destroy(mesh.GetComponent<Renderer>().material);
	}
}

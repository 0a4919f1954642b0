/*
 * A spreading ring of lava that grows each frame and is pushed down so its colliders never rise
 * more than maxHeight above the start height. Once its scale passes maxScale it sinks, and it
 * destroys itself when the ring falls below that height. Twelve trigger capsules around its rim
 * damage the hero, while the material's texture offset scrolls.
 */
using UnityEngine;

public class LavaWave : MonoBehaviour
{
	/// <summary>
	/// Ends up holding only the last capsule made, which serves as the height probe for the whole
	/// ring.
	/// </summary>
	private GameObject capsule;
	private float yRef;
	public float scaleSpeed = 3f;
	public float maxHeight = 1f;
	public float maxScale = 20f;
	private Material material;
	private Vector4 offset = Vector4.zero;
	private Vector4 offsetMove;
	public bool damage = true;
	public float speedDown;
	
	void Start() {
		material = GetComponentInChildren<MeshRenderer>().material;
		offset = new Vector4(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
		offsetMove = new Vector4(10, 17, 0, -20) * -0.005f;
		yRef = transform.position.y;
		
		int number = 12;
		for (int i = 0; i < number; i++) {
			capsule = new GameObject();
			CapsuleCollider collider = capsule.AddComponent<CapsuleCollider>();
			collider.direction = 0;
			collider.radius = 0.18f;
			collider.height = 0.8f;
			collider.isTrigger = true;
			collider.gameObject.layer = Utils.lavaLayerNumber;
			Quaternion rot = Quaternion.Euler(0f, 360f * i / number, 0f);
			// Capsules sit 30 degrees apart, 0.95 units from the centre and slightly below it, and
			// are parented so they scale with the wave.
			capsule.transform.position = transform.position + rot * transform.forward * 0.95f - Vector3.up * 0.06f;
			capsule.transform.rotation = rot;
			capsule.transform.parent = transform;
		}
	}
	
	void Update() {
		transform.localScale += Vector3.one * scaleSpeed * Time.deltaTime;
		if (capsule.GetComponent<Collider>().bounds.max.y > yRef + maxHeight) {
			// Lowers the wave by the overshoot so the capsule top stays at yRef plus maxHeight.
			transform.position -= Vector3.up * (capsule.GetComponent<Collider>().bounds.max.y - yRef - maxHeight);
		}
		if (transform.localScale.x > maxScale) {
			// Abs makes the sign of speedDown irrelevant.
			transform.position -= Vector3.up * Mathf.Abs(speedDown) * Time.deltaTime;
			if (capsule.GetComponent<Collider>().bounds.max.y < yRef) {
				Destroy(gameObject);
			}
		}
		
		offset += offsetMove * Time.deltaTime;
		material.SetVector("_Offset", offset);
	}

	void OnDestroy() {
		// Reading renderer.material created a per-object copy, which is destroyed with the wave.
		Destroy(material);
	}
	
	void OnTriggerEnter(Collider c) {
		if (c.name != "heroCollider" || !damage) return;
		Vector3 dir = (c.transform.position - transform.position).normalized;
		// Knockback points from the wave's centre to the hero, scaled by 5.
		Utils.GetPlayer(c.gameObject).GetComponent<MainCharacterControl>().Damage(1f, dir * 5, Time.frameCount/60, "lavaWave");
	}
}

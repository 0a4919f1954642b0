using UnityEngine;

// Shows a taken item: a copy of its mesh rises from where it was up above the hero's head, turning, then goes.
public class TakenItem : MonoBehaviour {

	public float duration = 1.5f;
	public float height = 2.5f;
	public float turnSpeed = 360;

	GameObject item;
	Vector3 startPosition;
	float time = 0;

	public void SetMesh(GameObject mesh, float scale) {
		SetMesh(mesh, scale, string.Empty);
	}

	public void SetMesh(GameObject mesh, float scale, string nameItem) {
		Show(mesh, scale, nameItem);
	}

	public void SetSkinnedMesh(GameObject mesh, float scale, string nameItem) {
		Show(mesh, scale, nameItem);
	}

	// the original is destroyed with its pickup: show a copy, without its colliders and scripts
	void Show(GameObject mesh, float scale, string nameItem) {
		startPosition = mesh.transform.position;
		transform.position = startPosition;
		item = (GameObject)Instantiate(mesh, startPosition, mesh.transform.rotation);
		item.name = "taken" + nameItem;
		foreach (Collider c in item.GetComponentsInChildren<Collider>()) {
			DestroyImmediate(c);
		}
		foreach (MonoBehaviour m in item.GetComponentsInChildren<MonoBehaviour>()) {
			DestroyImmediate(m);
		}
		item.transform.parent = transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = mesh.transform.localScale * scale;
	}

	void Update() {
		time += Time.deltaTime;
		float t = Mathf.Clamp(time / duration, 0, 1);
		Vector3 top = startPosition + Vector3.up * height;
		if (MasterManager.player != null) {
			top = MasterManager.player.transform.position + Vector3.up * height;
		}
		transform.position = Vector3.Lerp(startPosition, top, t);
		transform.rotation = Quaternion.Euler(0, time * turnSpeed, 0);
		if (time >= duration) {
			Destroy(gameObject);
		}
	}
}

using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelEditorManager : MonoBehaviour
{
	public Transform levelFbx;

	private Dictionary<string, GameObject> prefabList = new Dictionary<string, GameObject>();
	private int nb;

	private void Start()
	{
		if (levelFbx != null) {
			generateLevel (levelFbx.gameObject);
		}
	}

	private void Update()
		{
	}

	private void loadDictionary()
	{
		this.prefabList.Clear();
		GameObject[] array = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		GameObject[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			GameObject gameObject = array2[i];
			if (!this.prefabList.ContainsKey(gameObject.name))
			{
				this.prefabList.Add(gameObject.name, gameObject);
			}
		}
	}

	private GameObject loadSimplePrefab(Transform t, Transform parent)
	{
		string[] array = t.gameObject.name.Split(new char[]
			{
				'_',
				'.'
			});
		string key = array[0];
		key = key.Substring(2).ToLower();
		if (!this.prefabList.ContainsKey(key))
		{
			key += "root";
			if (!this.prefabList.ContainsKey(key))
			{
				return null;
			}
		}
		GameObject gameObject = (GameObject)Object.Instantiate(this.prefabList[key]);
		gameObject.transform.position = t.position;
		float num = (Mathf.Abs(gameObject.transform.rotation.x) <= 0.1f) ? 90f : 0f;
		gameObject.transform.rotation = Quaternion.Euler(t.rotation.eulerAngles.x + num, t.rotation.eulerAngles.y, t.rotation.eulerAngles.z );
		gameObject.transform.localScale = new Vector3(t.localScale.x, t.localScale.z, t.localScale.y);
		gameObject.transform.parent = parent;
		gameObject.name += this.nb.ToString();
		this.nb++;
		return gameObject;
	}

	private void generateLevel(GameObject g)
	{
		this.loadDictionary();
		List<GameObject> list = new List<GameObject>();
		List<Transform> list2 = new List<Transform>();
		GameObject gameObject = GameObject.Find(g.name + "Generated");
		Object.DestroyImmediate(gameObject);
		GameObject gameObject2 = new GameObject(g.name + "Generated");
		GameObject gameObject3 = new GameObject(g.name + "Colliders");

		this.nb = 0;
		foreach (Transform transform in g.transform)
		{
			string name = transform.gameObject.name;
			if (name [0] == 'p' && name [1] == 'p') {
				print ("Processing " + name);
				GameObject gameObject4 = this.loadSimplePrefab (transform, gameObject2.transform);
				foreach (Transform t in transform.gameObject.transform) {
					this.loadSimplePrefab (t, gameObject4 != null ? gameObject4.transform : gameObject2.transform);
				}
				list.Add (transform.gameObject);
			} else {
				if (name.ToLower ().Contains ("collider")) {
					print ("Processing " + name + "Add collider");
					transform.gameObject.AddComponent (typeof(MeshCollider));
					transform.gameObject.tag = "Climbable";
					list2.Add (transform);
				}
				if (name.ToLower ().Contains ("norender")) {
					transform.gameObject.GetComponent<Renderer> ().enabled = false;
				}
			}
		}

		foreach (Transform r in list2)
		{
			r.parent = gameObject3.transform;
		}
			
		foreach (GameObject o in list)
		{
			Object.DestroyImmediate(o);
		}
	}
}

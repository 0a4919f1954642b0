/*
 * Replaces markers in an imported level model with copies of loaded objects and sets up its
 * colliders. Children named with a "pp" prefix are swapped through loadSimplePrefab, using the
 * name table from loadDictionary. Children named with "collider" get a mesh collider, and those
 * with "norender" are hidden. nb numbers every instance made in one run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LevelEditorManager : MonoBehaviour
{
	public Transform levelFbx;

	/// <summary>
	/// Keys keep each object's name exactly, but lookups lower-case theirs, so only lower-case
	/// names can match.
	/// </summary>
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
		// Returns every loaded GameObject, prefab assets included; for repeated names the first
		// one found is kept.
		GameObject[] prefabs = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
		for (int i = 0; i < prefabs.Length; i++)
		{
			GameObject prefab = prefabs[i];
			if (!this.prefabList.ContainsKey(prefab.name))
			{
				this.prefabList.Add(prefab.name, prefab);
			}
		}
	}

	private GameObject loadSimplePrefab(Transform t, Transform parent)
	{
		string[] nameParts = t.gameObject.name.Split(new char[]
			{
				'_',
				'.'
			});
		string key = nameParts[0];
		// Example: marker "ppTree_01" splits to "ppTree", then becomes "tree"; if absent,
		// "treeroot" is tried, and with neither the method returns null.
		key = key.Substring(2).ToLower();
		if (!this.prefabList.ContainsKey(key))
		{
			key += "root";
			if (!this.prefabList.ContainsKey(key))
			{
				return null;
			}
		}
		GameObject instance = Object.Instantiate(this.prefabList[key]);
		instance.transform.position = t.position;
		// The 90 degree X tilt is added only when the instance quaternion's x component lies
		// within 0.1 of zero.
		float extraTiltX = (Mathf.Abs(instance.transform.rotation.x) <= 0.1f) ? 90f : 0f;
		instance.transform.rotation = Quaternion.Euler(t.rotation.eulerAngles.x + extraTiltX, t.rotation.eulerAngles.y, t.rotation.eulerAngles.z );
		// The marker's Y and Z scale are swapped.
		instance.transform.localScale = new Vector3(t.localScale.x, t.localScale.z, t.localScale.y);
		instance.transform.parent = parent;
		instance.name += this.nb.ToString();
		this.nb++;
		return instance;
	}

	private void generateLevel(GameObject g)
	{
		this.loadDictionary();
		List<GameObject> prefabMarkers = new List<GameObject>();
		List<Transform> colliders = new List<Transform>();
		// Removing the previous Generated root lets a rebuild run without leaving duplicates.
		Object.DestroyImmediate(GameObject.Find(g.name + "Generated"));
		GameObject generated = new GameObject(g.name + "Generated");
		GameObject colliderRoot = new GameObject(g.name + "Colliders");

		this.nb = 0;
		foreach (Transform child in g.transform)
		{
			string childName = child.gameObject.name;
			if (childName [0] == 'p' && childName [1] == 'p') {
				print ("Processing " + childName);
				GameObject instance = this.loadSimplePrefab (child, generated.transform);
				foreach (Transform t in child.gameObject.transform) {
					// A marker's own children become copies too, under its instance, or under the
					// Generated root if no prefab matched.
					this.loadSimplePrefab (t, instance != null ? instance.transform : generated.transform);
				}
				prefabMarkers.Add (child.gameObject);
			} else {
				if (childName.ToLower ().Contains ("collider")) {
					print ("Processing " + childName + "Add collider");
					child.gameObject.AddComponent (typeof(MeshCollider));
					child.gameObject.tag = "Climbable";
					colliders.Add (child);
				}
				if (childName.ToLower ().Contains ("norender")) {
					child.gameObject.GetComponent<Renderer> ().enabled = false;
				}
			}
		}

		// Reparenting and destroying wait until the walk over g.transform is over, so the
		// hierarchy being enumerated stays unchanged.
		foreach (Transform r in colliders)
		{
			r.parent = colliderRoot.transform;
		}
			
		foreach (GameObject o in prefabMarkers)
		{
			Object.DestroyImmediate(o);
		}
	}
}

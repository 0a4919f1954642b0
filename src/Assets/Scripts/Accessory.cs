/*
 * On Start, each listed accessory is rolled independently; winners are cloned, attached to their
 * named bone in this object's hierarchy and activated.
 */
using UnityEngine;

public class Accessory : MonoBehaviour {

	public AccessoryItem[] accessories;

	void InitClothes () {
		foreach(AccessoryItem ac in accessories) {
			// Passes when the draw is at most proba, so 0.25 gives about one chance in four.
			if(Random.Range(0.0f, 1.0f) <= ac.proba) {
				var boneTransform = Utils.FindTransform (transform, ac.boneName);
				if (ac.gameObject == null) continue;
				var acObj = Utils.Instantiate(ac.gameObject);
				Utils.SetBoneParent (acObj.transform, boneTransform);
				acObj.SetActive(true);
			}
		}
	}

	// Use this for initialization
	void Start () {
		InitClothes();
	}
	
	[System.Serializable]
	public class AccessoryItem
	{
		public string boneName;
		public GameObject gameObject;
		public float proba;
	}

}

/*
 * Swaps the face material's main texture between open and closed eyes. It blinks at random, on
 * average once per period seconds, and callers can hold the eyes shut.
 */
using UnityEngine;
using System.Collections;

public class FaceExpressions : MonoBehaviour {

	public Texture2D baseTex, closedEyes;
	private Material mat;
	public int matIndex;
	public float period = 4.0f;

	// Use this for initialization
	void Start () {
		mat = GetComponentInChildren<SkinnedMeshRenderer>().materials[matIndex];
	}

	public void SetClosedEyes() {
		mat.SetTexture("_MainTex", closedEyes);
	}

	public void SetDefaultEyes() {
		mat.SetTexture("_MainTex", baseTex);
	}

	IEnumerator BlinkCoroutine() {
		mat.SetTexture("_MainTex", closedEyes);
		yield return new WaitForSeconds(0.2f);
		mat.SetTexture("_MainTex", baseTex);
	}

	// Update is called once per frame
	void Update () {
		// The chance per frame is deltaTime / period, e.g. 0.016 / 4 = 0.004. The roll is skipped
		// while closed eyes show, which also prevents overlapping blinks.
		if (Random.Range(0.0f,1.0f) < Time.deltaTime / period) {
			if (mat.GetTexture("_MainTex") != closedEyes) {
				StartCoroutine(BlinkCoroutine());
			}
		}
	}
}

/*
 * Cutscene hooks for the hero. Run start and end toggle the animator's IsRunning flag and the run
 * smoke rate on MainCharacterControl. Sleep start and end toggle IsSleeping, swap the eye texture,
 * and create or destroy a particle effect on the head bone.
 */
using UnityEngine;

public class HeroCutsceneControl : MonoBehaviour {

	GameObject z;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void StartRun(float rate) {
		Debug.Log("start run");
		gameObject.GetComponent<MainCharacterControl>().SetRunSmokeRate(rate);
		gameObject.GetComponentInChildren<Animator>().SetBool("IsRunning", true);
	}

	public void EndRun() {
		Debug.Log("end run");
		gameObject.GetComponent<MainCharacterControl>().SetRunSmokeRate(0);
		gameObject.GetComponentInChildren<Animator>().SetBool("IsRunning", false);
	}

	public void StartSleep() {
		Debug.Log("start zzzz");
		gameObject.GetComponentInChildren<Animator>().SetBool("IsSleeping", true);
		GetComponent<FaceExpressions>().SetClosedEyes();

		// Start spawning particle
		if(!z) {
			z = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/Particles/z"));
			z.transform.parent = transform.Find("hero/heroArmature/root/spine1/spine2/spine3/neck/head");
			z.transform.localPosition = new Vector3(-0.1f,0,-0.3f);
			z.transform.localRotation = Quaternion.identity;
		}
	}

	public void EndSleep() {
		Debug.Log("end zzzz");
		gameObject.GetComponentInChildren<Animator>().SetBool("IsSleeping", false);
		GetComponent<FaceExpressions>().SetDefaultEyes();

		// Stop spawning particle
		if(z) {
			Debug.Log("Destroy " + z);
			Destroy(z);
		}
	}
}

/*
 * Starts the child Animator's named state at a random point so copies don't play in sync.
 */
using UnityEngine;

public class RandomAnimatorStart : MonoBehaviour
{
	Animator animator;
	public string animStateName;
	
	// Use this for initialization
	void Start ()
	{
		animator = GetComponentInChildren<Animator> ();	
		animator.Play (animStateName, 0, Random.Range (0f, 1f));
	}
}

/*
 * On a physical collision with the hero collider, calls Damage on its parent's
 * MainCharacterControl, pushing along the colliding transform's forward at unit length.
 */
using UnityEngine;

public class LavaTrigger : MonoBehaviour
{
	void OnCollisionEnter(Collision c)
	{
		Debug.Log("OnTrigger Enter " + Utils.GetFullName(c.gameObject));
		if (c.collider.name == "heroCollider")
		{
			Vector3 hitDir = c.transform.forward;
			c.transform.parent.GetComponent<MainCharacterControl>().Damage(1, 1*hitDir.normalized, Time.renderedFrameCount, "lavaTrigger");
		}
	}
}

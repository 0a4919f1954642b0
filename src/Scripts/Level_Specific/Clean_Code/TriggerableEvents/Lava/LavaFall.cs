/*
 * On entering this trigger, the hero's MainCharacterControl gets Damage with a horizontal push
 * away from this object, length 5.
 */
using UnityEngine;

public class LavaFall : MonoBehaviour
{
	void OnTriggerEnter(Collider c)
	{
		if (c.name == "heroCollider")
		{
			Vector3 hitDir = c.transform.position - transform.position;
			hitDir -= hitDir.y * Vector3.up;
			c.transform.parent.GetComponent<MainCharacterControl>().Damage(1, 5*hitDir.normalized, Time.renderedFrameCount, "lavaWave");
		}
	}
}

/*
 * When damaged, drops a coconut half a unit below, ignoring collisions between the first collider
 * of each, and spawns a SoundEcho with radius 5.
 */
using UnityEngine;

public class CoconutGenerator : MonoBehaviour 
{
    public void Damage() {
        Debug.Log("COCONUUUUUUUUT");
        GameObject coco = Utils.Instantiate("Prefabs/Items/coconut", transform.position - Vector3.up*0.5f, Quaternion.identity);
        Physics.IgnoreCollision(GetComponentInChildren<Collider>(), coco.GetComponentInChildren<Collider>());

        coco = Utils.Instantiate(Resources.Load("Prefabs/Utils/SoundEcho"), transform.position, Quaternion.identity);
        SoundEcho se = coco.GetComponent<SoundEcho>();
        se.radius = 5;
    }
}

/*
 * Handles pickup of a flower or painting by the player once the matching story key is set. It
 * spawns a takenItem showing this mesh, plays a sound, disables its colliders, destroys itself
 * after ten seconds and saves a "destroy" entry so OnEnable removes it on later loads. The first
 * pickup of each nameItem plays its dialog; flowers are counted, paintings marked collected, and
 * money is added with a notification.
 */
using UnityEngine;

public class CollectibleItem : MonoBehaviour
{
	public string nameItem;
	
	public enum CollectibleType {
		Flower, Painting
	};
	
	
	public CollectibleType type;
	 
    public int money;

    public bool registerDestruction = true;

    public float scaleTaken = 1;

    void OnTriggerEnter(Collider other)
    {
        if(type==CollectibleType.Flower && !SaveData.story.ContainsKey("flowers")) {
            return;
        }
        if (type == CollectibleType.Painting && !SaveData.story.ContainsKey("paintings")) {
            return;
        }

        // The enabled check stops a second pickup once the colliders are turned off below.
        if (!Utils.GetPlayer(other.gameObject)|| !GetComponent<Collider>().enabled)
            return;

        Debug.Log("trigger enter " + other.gameObject.name);

        GameObject go = Utils.Instantiate(Resources.Load("Prefabs/Utils/takenItem"));
        GameObject itemMesh = GetComponentInChildren<MeshRenderer>().gameObject;

        Debug.Log("create takenItem " + itemMesh);
        go.GetComponent<TakenItem>().SetMesh(itemMesh, scaleTaken);
        Utils.Instantiate("Prefabs/Sounds/magnetiteSound", this.transform.position, Quaternion.identity);
        foreach (Collider c in GetComponents<Collider>()) {
            c.enabled = false;
        }

        GameObject.Destroy(gameObject, 10.0f);

        if (registerDestruction) {
            // Checked first so an existing entry is left as it is.
            if (!SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) {
                SaveData.items.Add(Utils.GetFullName(gameObject), "destroy");
            }
            Debug.Log("Adding destroy key " + Utils.GetFullName(gameObject));
        }

        if(type== CollectibleType.Flower) {
            if(!SaveData.flowers.ContainsKey(nameItem)) {
                MasterManager.Get().GetComponent<DialogPlayer>().Play(nameItem, true);
                SaveData.flowers.Add(nameItem, 1);

            }
            else {
                // Repeat pickups only raise the count.
                SaveData.flowers[nameItem]++;
            }
        } else if(type== CollectibleType.Painting) {
            if(!SaveData.paintings.ContainsKey(nameItem)) {
                MasterManager.Get().GetComponent<DialogPlayer>().Play(nameItem, true);
                SaveData.paintings.Add(nameItem, "collected");
            }
        }

        SaveData.hero.money += money;
        // The "#" format prints nothing for zero and a minus for negatives: 5 gives " +5", -3
        // gives " -3".
        NotificationManager.Get().AddNotif(MasterManager.Get().globalLocalization.GetLine("money")+(money > 0 ? " +" : " ")+money.ToString("#"));
    }
	
	void OnEnable () {
        if (SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) {
            GameObject.Destroy(gameObject);
        }
    }
}

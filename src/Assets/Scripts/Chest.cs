/*
 * Opens a chest that holds loot: a coroutine runs the opening animation as a registered cutscene,
 * spawns the loot prefab at the player's position with its mesh hidden and solid colliders off,
 * and records "opened" under the chest's full name in SaveData.items. OnEnable reads that record
 * to show an already opened chest.
 */
using UnityEngine;
using System.Collections;

public class Chest : MonoBehaviour {

    private bool isOpened;

    public string loot = string.Empty;
    public string key = string.Empty;
    public string anim = string.Empty;
    public float animSpeed = 1.0f;
    public float waitTime = 1.0f;

    public bool IsOpened() {
        return isOpened;
    }

    public void Open() {
        if (loot == null || loot == string.Empty || isOpened)
            return;
        StartCoroutine(OpenChest());
    }

    IEnumerator OpenChest() {
        MasterManager.cutSceneManager.RegisterAnim("chest");

        MasterManager.playerControl.SetCutSceneStartState();
        Animation a = GetComponentInChildren<Animation>();
        if (anim == string.Empty) {
            anim = a.clip.name;
        }
        a.Play(anim);
        a[anim].speed = animSpeed;
        yield return new WaitForSeconds(waitTime);
        char[] delimiterChars = { '_', '.' };
        // The first piece names the prefab; loot "key_2" loads Prefabs/Items/key.
        string[] words = loot.Split(delimiterChars);

        Debug.Log("Open " + words);

        GameObject go = null;
        go = Utils.Instantiate(Resources.Load("Prefabs/Items/"+ words[0]), MasterManager.player.transform.position, Quaternion.identity);

        if (go) {
            // The spawned loot records no destruction of its own; the chest's entry is what
            // persists.
            go.GetComponent<PickableItem>().registerDestruction = false;
            go.GetComponentInChildren<MeshRenderer>().enabled = false;

            foreach(Collider c in go.GetComponentsInChildren<Collider>()) {
                if (!c.isTrigger) {
                    c.enabled = false;
                }
            }
        }

        SaveData.items.Add(Utils.GetFullName(gameObject), "opened");
        Debug.Log("ITEEEEEEEEEEEEEEEMMMM  Add " + Utils.GetFullName(gameObject));
        isOpened = true;
        yield return null;
        yield return null;
        MasterManager.cutSceneManager.RemoveAnim("chest");

    }

    void OnEnable() {
        if (SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) {
            if (!isOpened) {
                // A saved chest replays its default clip so it appears open.
                GetComponentInChildren<Animation>().Play();
            }
            isOpened = true;
        }
    }
}

/*
 * A hit of at least minPower spawns the optional explosion, item and impact effects, destroys the
 * object and records "destroy" under its full name in SaveData.items, so OnEnable removes it on
 * later loads. Weaker hits spawn only the impact and shake the child mesh through the Buzz
 * coroutine, with the shake fading out over buzzDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class Breakable : MonoBehaviour 
{
	public float minPower;
	public GameObject explosion;
    public GameObject impact;
    public float impactYOffset = 1;

    public float buzzDelay;

    public float buzzAmplitude;

    private MeshRenderer mr;

    private float buzzTime;

    public bool generateItem = true;

	
    public void Damage (float power) 
	{
        if (power >= minPower)
        {
            if (explosion != null)
                Utils.Instantiate(explosion, transform.position, transform.rotation);

            if (generateItem)
                Utils.GenerateItem(transform.position);

            if (impact != null)
                Utils.Instantiate(impact, transform.position + impactYOffset * Vector3.up, transform.rotation);

            Object.Destroy(gameObject);
            SaveData.items[Utils.GetFullName(gameObject)] = "destroy";
            Debug.Log("Adding destroy key " + Utils.GetFullName(gameObject));
        }
        else
        {
            if (impact != null)
                Utils.Instantiate(impact, transform.position + impactYOffset * Vector3.up, transform.rotation);

            // A positive buzzTime means a shake is already running; refreshing it restarts the
            // fade instead of starting a second coroutine.
            if (buzzTime <= 0)
            {
                StartCoroutine(Buzz());
            }
            else
                buzzTime = buzzDelay;
        }
		
	}

    IEnumerator Buzz()
    {
        float buzzTotalTime = buzzDelay;
        
        buzzTime = buzzDelay;

        Vector3 initPos = mr.transform.position;

        while (buzzTime > 0)
        {
            // Outside the game or while the weapon menu is open, the shake freezes and keeps its
            // remaining time.
            if (GameManager.GetGameState() == GameManager.GameState.Game && GameManager.GetInGameState() != GameManager.InGameState.WeaponMenu)
            {
                float correctFactor = 1.0f;

                float buzzX = Random.Range(-buzzAmplitude, buzzAmplitude);
                float buzzZ = Random.Range(-buzzAmplitude, buzzAmplitude);

                // The random offset shrinks linearly; with buzzAmplitude 0.2 and half the time
                // left, each axis moves at most 0.1.
                mr.transform.position = initPos + correctFactor * buzzTime / buzzTotalTime * new Vector3(buzzX, 0, buzzZ);

                buzzTime -= Time.deltaTime;
            }
            yield return null;
        }

        mr.transform.position = initPos;

    }

    void Start()
    {
        mr = GetComponentInChildren<MeshRenderer>();
    }

    void OnEnable() {
        if (SaveData.items.ContainsKey(Utils.GetFullName(gameObject))) {
            GameObject.Destroy(gameObject);
        }
    }
}

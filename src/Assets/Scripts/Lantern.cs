/*
 * Drives a lantern's light intensity and firefly emission by DayManager's night factor, held at 1
 * when cycle is off, and shows the halo only above a random per-lantern threshold. With
 * probability probaOff, Start removes the light, halo, particles and this component, leaving the
 * lantern dark.
 */
using UnityEngine;

public class Lantern : MonoBehaviour 
{
	private ParticleSystem[] fireflies;

    private DayManager dayManager;
    private GameObject lightObject;
    private Light lightComponent;
    private Behaviour halo;
    private float lightThreshold;

	public float probaOff = 0;

    public bool cycle = true;
	
	void Start () 
	{
		fireflies = this.GetComponentsInChildren<ParticleSystem>();
        dayManager = DayManager.Get();
        lightObject = transform.Find("light").gameObject;

        if (lightObject != null)
            lightComponent = lightObject.GetComponent<Light>();

        halo = (lightObject.GetComponent("Halo") as Behaviour);

        // A random threshold makes halos switch at different moments.
        lightThreshold = Random.Range(0.1f, 0.9f);

		
		float random = Random.Range(0.0f, 1.0f);
		// probaOff 0.3 darkens about 30% of lanterns.
		if (random < probaOff) {
			GameObject.Destroy(lightObject);
			GameObject.Destroy(halo);
			GameObject.Destroy(transform.Find("particles").gameObject);
			GameObject.Destroy(GetComponent<Lantern>());
            
        }
	}
	
	void Update () 
	{
        float nightFactor = dayManager.GetNightFactor();

        if (!cycle)
            nightFactor = 1;

        if (lightComponent != null)
	    {
	        lightComponent.intensity = nightFactor;
        }

        if (fireflies != null)
        foreach (ParticleSystem fly in fireflies)
        {
            // At full night each system emits 3 particles per second.
            if (fly != null)
                fly.emissionRate = 3 * nightFactor;
        }


	    if (halo)
	    {
            if(nightFactor<lightThreshold)
                halo.enabled = false;
            else halo.enabled = true;
        }
	}
}

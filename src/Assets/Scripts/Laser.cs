/*
 * Laser barrier for the Mechanics system: state follows power, state 0 turns its two colliders,
 * mesh and particles on and state 1 turns them off. Init must cache those components first. A hero
 * touching the trigger takes 1 damage with a knockback of magnitude 5 along the laser's forward
 * axis.
 */
using UnityEngine;

public class Laser : Mechanics
{
	[HideInInspector]
	public Collider[] b;
	[HideInInspector]
	public LineRenderer lr;
	[HideInInspector]
	public MeshRenderer mr;
	[HideInInspector]
	public ParticleSystem ps;

	public void Init (string color)
	{
		gameObject.transform.localScale = new Vector3(gameObject.transform.localScale.x,0.5f,0.5f);
		
        b = gameObject.GetComponents<Collider>();

        mr = GetComponentInChildren<MeshRenderer>();
        ps = GetComponentInChildren<ParticleSystem>();
    }
    

    protected override void UpdateInternState(int triggerValue) {
        state = isPowered;
    }

    protected override void ManageAnimations(string origin) {
        b[0].enabled = state == 0;
        b[1].enabled = b[0].enabled;
        mr.enabled = b[0].enabled;
        ps.emissionRate = (b[0].enabled ? 10 : 0);
    }

    void OnTriggerEnter(Collider c) {
        if (c.name!="heroCollider")
            return;

        float fwd = Vector3.Dot((c.transform.position - transform.position).normalized, transform.forward);
        // Players in front of the laser are pushed forward, those behind it backward.
        fwd = fwd > 0 ? 1 : -1;

        Utils.GetPlayer(c.gameObject).GetComponent<MainCharacterControl>().Damage(1, transform.forward * fwd * 5, Time.renderedFrameCount, "laser");
    }

}

/*
 * Fades the claw mesh and its trail in while the hero climbs or jumps with the climbing gauntlet
 * enabled, and out otherwise, emitting 20 particles per second only in those states. Start saves
 * the base colors and applies the starting alpha of zero.
 */
using UnityEngine;

public class Claw : MonoBehaviour {
    private ParticleSystem ps;
    private Material trailMaterial;
    private Material clawMaterial;
    private float alphaGoal=0;
    private float alpha=0;
    private Color baseTrailColor;
    private Color baseClawColor;

	// Use this for initialization
	void Start () {
	    ps = GetComponentInChildren<ParticleSystem>();
        trailMaterial = GetComponentInChildren<TrailRenderer>().material;
        baseTrailColor = trailMaterial.GetColor("_TintColor");
        clawMaterial = GetComponentInChildren<MeshRenderer>().material;
        baseClawColor = clawMaterial.color;
        SetAlpha();
        ps.emissionRate = 0;
	}

    void SetAlpha() { 
        // Scales only the base alpha: base 0.8 at alpha 0.5 gives 0.4.
        trailMaterial.SetColor("_TintColor",new Color(baseTrailColor.r , baseTrailColor.g, baseTrailColor.b, baseTrailColor.a * alpha));
        clawMaterial.color = new Color(baseClawColor.r, baseClawColor.g, baseClawColor.b, baseClawColor.a * alpha);
    }
	// Update is called once per frame
	void Update () {
        // Without the gauntlet the visuals keep their last alpha.
        if (!SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled) {
            return;
        }
        MainCharacterControl.State state = MasterManager.playerControl.GetState();
        if (state == MainCharacterControl.State.Climb
            || state == MainCharacterControl.State.Jump) {
            alphaGoal = 1;
            ps.emissionRate = 20;
        } else {
            alphaGoal = 0;
            ps.emissionRate = 0;
        }
        // Fading in takes 10 frames at 0.1 per frame, fading out 100 frames at 0.01.
        if (alphaGoal > alpha) {
            alpha = Mathf.MoveTowards(alpha, alphaGoal, 0.1f);
        } else {
            alpha = Mathf.MoveTowards(alpha, alphaGoal, 0.01f);
        }
        SetAlpha();
	}
}

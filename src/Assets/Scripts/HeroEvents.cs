/*
 * Forwards GetBackBo and EndSlash to MasterManager.playerControl, and spawns an impulse particle
 * at a foot position for each step.
 */
using UnityEngine;

public class HeroEvents : MonoBehaviour {

	private GameObject soundAura;
	
	private void GetBackBo()
	{
		MasterManager.playerControl.GetBackBo();
	}

	private void EndSlash()
	{
		MasterManager.playerControl.EndSlash();
	}

	private void ClimbCast()
	{
	}

    private void CreateSoundAura()
    {
    }

    private void StepImpact(int right) {
        // 0 spawns at the right foot; any other value spawns at the left.
        if (right == 0) {
            Utils.Instantiate("Prefabs/Effects/Particles/impulsionParticle", MasterManager.playerControl.rightFootTransform.position, Quaternion.identity);
        }
        else {
            Utils.Instantiate("Prefabs/Effects/Particles/impulsionParticle", MasterManager.playerControl.leftFootTransform.position, Quaternion.identity);
        }
    }
}

// Unity's animation system sends the events and gives the curves written in the clips; the stand-in's Animator plays
// no clips, so the host does it, from the parameters the code sets, when the clips would:
// - the hero: EndSlash at the end of each slash (AttackNumber counts the blows of a combo, 100 for the charged one),
//   the AttackNext curve over the later part of slashes 1 and 2 (Fire1 then chains the next blow), and GetBackBo at
//   the end of the clip that puts the Bo back (GetItem);
// - each guard: the GetWeapon curve, > 0 once the clip drawing a weapon (GetWeaponNb) has it in hand, < 0 once the
//   clip putting it back (GetBackWeaponNb) has it on the back; AttackEnd > 0 at the end of a blow (AttackNumber).
// Each level's root holds one (Levels.cs); it runs after the scripts' Update, as Unity's animation does.
using System.Collections.Generic;
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
	const float slashLength = 0.5f;
	const float attackNextFrom = 0.2f;
	const float getItemLength = 0.5f;
	const float weaponLength = 0.4f;
	const float blowLength = 0.6f;

	// per animator and parameter: the value its clip stands for, and when that clip started
	readonly Dictionary<string, int> values = new Dictionary<string, int>();
	readonly Dictionary<string, float> starts = new Dictionary<string, float>();

	void LateUpdate()
	{
		if (MasterManager.playerControl != null)
		{
			Animator hero = MasterManager.playerControl.GetComponentInChildren<Animator>();
			int attack = hero.GetInteger("AttackNumber");
			float slash = Played(hero, "AttackNumber", attack);
			hero.SetFloat("AttackNext", (attack == 1 || attack == 2) && slash >= attackNextFrom ? 1f : 0f);
			if (slash >= slashLength)
			{
				Restart(hero, "AttackNumber");
				hero.gameObject.SendMessage("EndSlash");
			}
			if (Played(hero, "GetItem", hero.GetBool("GetItem") ? 1 : 0) >= getItemLength)
			{
				Restart(hero, "GetItem");
				hero.gameObject.SendMessage("GetBackBo");
			}
		}
		foreach (Ia guard in FindObjectsOfType(typeof(Ia)))
		{
			Animator animator = guard.GetComponentInChildren<Animator>();
			float draw = Played(animator, "GetWeaponNb", animator.GetInteger("GetWeaponNb"));
			float back = Played(animator, "GetBackWeaponNb", animator.GetInteger("GetBackWeaponNb"));
			animator.SetFloat("GetWeapon", draw >= weaponLength ? 1f : back >= weaponLength ? -1f : 0f);
			animator.SetFloat("AttackEnd", Played(animator, "AttackNumber", animator.GetInteger("AttackNumber")) >= blowLength ? 1f : 0f);
		}
	}

	// How long the clip that the parameter's value stands for has played (a new value starts it); -1 for 0, no clip.
	float Played(Animator animator, string parameter, int value)
	{
		string key = animator.GetInstanceID() + parameter;
		int last;
		if (!values.TryGetValue(key, out last) || last != value)
		{
			values[key] = value;
			starts[key] = Time.time;
		}
		return value == 0 ? -1f : Time.time - starts[key];
	}

	void Restart(Animator animator, string parameter)
	{
		starts[animator.GetInstanceID() + parameter] = Time.time;
	}
}

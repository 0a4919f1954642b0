// Unity's animation system sends the events written in the hero's clips; the stand-in's Animator plays no clips, so
// the host sends them when a clip would end: EndSlash at the end of each slash (AttackNumber counts the blows of a
// combo, 100 for the charged one) and GetBackBo at the end of the clip that puts the Bo back (GetItem).
using UnityEngine;

public static class AnimationEvents
{
	const float slashLength = 0.5f;
	const float getItemLength = 0.5f;

	static int attack;
	static float attackStart;
	static float getItemStart = -1f;

	// Called after each frame.
	public static void Step()
	{
		if (MasterManager.playerControl == null)
		{
			return;
		}
		Animator animator = MasterManager.playerControl.GetComponentInChildren<Animator>();
		int attackNumber = animator.GetInteger("AttackNumber");
		if (attackNumber != attack)
		{
			attack = attackNumber;
			attackStart = Time.time;
		}
		else if (attack != 0 && Time.time - attackStart >= slashLength)
		{
			attackStart = Time.time;
			animator.gameObject.SendMessage("EndSlash");
		}

		if (!animator.GetBool("GetItem"))
		{
			getItemStart = -1f;
		}
		else if (getItemStart < 0f)
		{
			getItemStart = Time.time;
		}
		else if (Time.time - getItemStart >= getItemLength)
		{
			getItemStart = -1f;
			animator.gameObject.SendMessage("GetBackBo");
		}
	}
}

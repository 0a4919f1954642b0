// The content the host gives a level when it loads, as its Unity scene would hold it: the title menu and the credits
// hold the main camera and the masterManager prefab; every other level a ground, the main camera and the hero
// (Resources/Prefabs/Characters/hero). A level's own objects stand under its root, named after it and tagged Level
// (Utils.GetCurrentLevel), and its triggers on the Ignore Raycast layer, which the game's masks leave out; the root
// also holds the host's AnimationEvents.
// The thieves' guild has a save point on the hero's left and an exit to Green Island on his right; Green Island has
// the way back (same id) and its zone, which shows its name on arrival. The tests build their levels with it too.
using UnityEngine;

public static class Levels
{
	/// <summary>
	/// Shared by Trigger and Exit, so it must be set before they run; the title menu and credits
	/// leave it holding the previous level's root.
	/// </summary>
	static GameObject root;

	public static void Build(string level)
	{
		// These two levels get no root, ground or hero, and no triggers.
		if (level == "titleMenu" || level == "credits")
		{
			Object.Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
			Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/masterManager"));
			return;
		}
		root = new GameObject(level);
		root.tag = "Level";
		GameObject ground = new GameObject("ground");
		ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
		// A box 1 high centred at y -0.5 puts the ground's top face at y 0, so the hero placed at
		// y 0.1 starts just above it.
		ground.transform.position = new Vector3(0f, -0.5f, 0f);
		ground.transform.parent = root.transform;
		new GameObject("animationEvents").AddComponent<AnimationEvents>().transform.parent = root.transform;

		Object.Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
		Object.Instantiate(Resources.Load("Prefabs/Characters/hero"), new Vector3(0f, 0.1f, 0f), Quaternion.identity);

		if (level == "thiefGuild")
		{
			Trigger("savePoint", "SavePoint", new Vector3(-3f, 1f, 0f));
			Exit("greenIsland", new Vector3(3f, 1f, 0f));
		}
		else if (level == "greenIsland")
		{
			Exit("thiefGuild", new Vector3(0f, 1f, -6f));
			GameObject zone = new GameObject(level);
			zone.transform.parent = root.transform;
			zone.tag = "Zone";
			zone.AddComponent<Zone>();
			// The zone is a sphere of diameter localScale.x, so 400 here covers the whole 200 by
			// 200 ground.
			zone.transform.localScale = Vector3.one * 400f;
		}
	}

	static GameObject Trigger(string name, string tag, Vector3 position)
	{
		GameObject trigger = new GameObject(name);
		trigger.tag = tag;
		trigger.layer = Utils.ignoreRaycastLayerNumber;
		trigger.transform.position = position;
		trigger.transform.parent = root.transform;
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.size = new Vector3(2f, 2f, 2f);
		box.isTrigger = true;
		return trigger;
	}

	// a level exit to that level; arriving there, the hero stands in front of its exit of the same id
	static void Exit(string toLevel, Vector3 position)
	{
		LevelLoader exit = Trigger("exitTo_" + toLevel, "LevelLoader", position).AddComponent<LevelLoader>();
		exit.levelName = toLevel;
		// Both sides use the same id, so arriving with "guildDoor" puts the hero at the exit
		// leading back.
		exit.id = "guildDoor";
		// Faces the flat direction toward the origin: at (3, 1, 0) it faces -x, and at (0, 1, -6)
		// it faces +z. The hero is placed along this forward, so he arrives inside the level, not
		// behind the door.
		exit.transform.rotation = Quaternion.LookRotation(new Vector3(-position.x, 0f, -position.z));
	}
}

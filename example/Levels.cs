// The content the host gives a level when it loads, as its Unity scene would hold it: the title menu and the credits
// hold the masterManager prefab; every other level a ground, the main camera and the hero (Resources/Prefabs/Characters/hero).
// The tests build their levels with it too.
using UnityEngine;

public static class Levels
{
	public static void Build(string level)
	{
		if (level == "titleMenu" || level == "credits")
		{
			Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/masterManager"));
			return;
		}
		GameObject ground = new GameObject("ground");
		ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
		ground.transform.position = new Vector3(0f, -0.5f, 0f);

		Object.Instantiate(Resources.Load("Prefabs/Utils/mainCamera"));
		Object hero = Resources.Load("Prefabs/Characters/hero");
		if (hero != null)
		{
			Object.Instantiate(hero, new Vector3(0f, 0.1f, 0f), Quaternion.identity);
		}
	}
}

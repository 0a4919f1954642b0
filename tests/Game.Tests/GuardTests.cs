using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class GuardTests
{
	// A new game, then a level holding the hero at the origin facing +z and a guard (Prefabs/Characters/pirate) named
	// "pirate" at guardAt turned by yaw, with its path (points tagged Path under a parent tagged Path, the first at guardAt);
	// setup sets the guard's fields as its scene would. Reloading the level builds the same again.
	static Ia LoadGuardLevel(Vector3 guardAt, float yaw, Vector3[] path, System.Action<Ia> setup = null)
	{
		Play.NewGame();
		Host.LevelContent = level =>
		{
			Levels.Build(level);
			GameObject parent = new GameObject("path");
			parent.tag = "Path";
			parent.transform.position = path[0];
			for (int i = 0; i < path.Length; i++)
			{
				GameObject point = new GameObject("point" + i);
				point.tag = "Path";
				point.transform.parent = parent.transform;
				point.transform.position = path[i];
			}
			GameObject guard = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Characters/pirate"), guardAt, Quaternion.Euler(0f, yaw, 0f));
			guard.name = "pirate";
			// the path as the scene holds it (the level editor's LevelEditorInit set it)
			Ia ia = guard.GetComponent<Ia>();
			ia.path = parent;
			ia.transforms = parent.GetComponentsInChildren<Transform>();
			ia.size = ia.transforms.Length;
			if (setup != null)
			{
				setup(ia);
			}
		};
		StoryManager.Get().LoadLevel("guardPost");
		for (int i = 0; i < 150 && GameObject.Find("pirate") == null; i++)
		{
			Host.RunFrame();
		}
		Host.RunFrames(2);
		return GameObject.Find("pirate").GetComponent<Ia>();
	}

	// A stone of the hero's sling (it does no damage of its own) shot at the guard, set off as the hero sets it off.
	static void Sling(Ia guard)
	{
		MainCharacterControl hero = MasterManager.playerControl;
		Item sling = SaveData.hero.items[(int)ItemName.Stones];
		Vector3 from = hero.transform.position + Vector3.up * 1.2f;
		Projectile stone = Utils.Instantiate(sling.prefab, from, Quaternion.identity).GetComponent<Projectile>();
		stone.v0 = (guard.transform.position + Vector3.up - from).normalized * sling.v0;
		stone.origin = hero.gameObject;
		stone.range = sling.range;
	}

	[Fact]
	public void AGuardPatrolsItsPathAndDoesNotSeeTheHeroBehindIt()
	{
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 4f), 0f, new[] { new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 12f) });
		float startZ = guard.transform.position.z;

		Host.RunFrames(300);

		Assert.Equal(Ia.State.Normal, guard.GetState());
		Assert.True(guard.transform.position.z > startZ + 3f, "the guard walked along its path: z " + guard.transform.position.z);
		Assert.Equal(0, guard.NbTimesSeen());
		Play.NoException();
	}

	[Fact]
	public void AGuardSeesTheHeroInFrontTracksItAndFightsWhenClose()
	{
		// a guard with its fists only, facing the hero 10 m away
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 10f), 180f, new[] { new Vector3(0f, 0f, 10f) }, g => { g.meleePref = Ia.WeaponType.None; g.ammo = 0; });
		float life = SaveData.hero.life;

		Host.RunFrames(60);
		Assert.Equal(Ia.State.Track, guard.GetState());
		Assert.Equal(1, guard.NbTimesSeen());
		Assert.True(guard.transform.position.z < 9.5f, "the guard runs to the hero");

		Host.RunFrames(300);
		Assert.Contains(guard.GetState(), new[] { Ia.State.Fight, Ia.State.Block, Ia.State.Attack });
		Assert.True(SaveData.hero.life < life, "the guard's fist hit the hero");
		Play.NoException();
	}

	[Fact]
	public void OneHitKnocksOutAGuardThatIsNotAlertAndItStaysAsleepAfterAReload()
	{
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 6f), 0f, new[] { new Vector3(0f, 0f, 6f) });

		// in its back
		Sling(guard);
		Host.RunFrames(60);

		Assert.Equal(Ia.State.Sleep, guard.GetState());
		// the story keeps where it lies
		float[] at = SaveData.story["pirate"].Split(' ').Select(float.Parse).ToArray();
		Vector3 lying = new Vector3(at[0], at[1], at[2]);

		StoryManager.Get().LoadLevel("guardPost");
		Host.RunFrames(120);
		Ia reloaded = GameObject.Find("pirate").GetComponent<Ia>();
		Assert.NotSame(guard, reloaded);
		Assert.Equal(Ia.State.Sleep, reloaded.GetState());
		Assert.True(Vector3.Distance(lying, reloaded.transform.position) < 0.3f, "asleep where it fell: " + lying + " " + reloaded.transform.position);
		Play.NoException();
	}

	[Fact]
	public void AGuardWithACrossbowShootsTheHeroItSees()
	{
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 12f), 180f, new[] { new Vector3(0f, 0f, 12f) }, g => { g.rangePref = Ia.WeaponType.Crossbow; g.meleePref = Ia.WeaponType.None; g.ammo = 3; });
		float life = SaveData.hero.life;

		Host.RunFrames(90);

		Assert.Equal(Ia.State.Shoot, guard.GetState());
		Assert.True(guard.ammo < 3, "a bolt left the crossbow");
		Assert.True(SaveData.hero.life < life, "the bolt hit the hero");
		Play.NoException();
	}

	[Fact]
	public void AGuardStandsStillWhileADialogPlaysThenGoesOn()
	{
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 4f), 0f, new[] { new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 12f) });
		Host.RunFrames(60);

		MasterManager.Get().GetComponent<DialogPlayer>().Play("pirateWonder1");
		Host.RunFrames(2);
		Vector3 paused = guard.transform.position;
		Host.RunFrames(60);
		Assert.Equal(paused, guard.transform.position);
		Assert.True(guard.GetComponent<Rigidbody>().isKinematic);

		Play.Press("Fire1");
		Host.RunFrames(60);
		Assert.False(MasterManager.playerPause());
		Assert.False(guard.GetComponent<Rigidbody>().isKinematic);
		Assert.True(guard.transform.position.z > paused.z + 0.5f, "the guard walks on");
		Play.NoException();
	}

	[Fact]
	public void AnAlertGuardIsOnlyStunnedByAHitThatKnocksOutACalmOneThenFightsOn()
	{
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 10f), 180f, new[] { new Vector3(0f, 0f, 10f) }, g => { g.meleePref = Ia.WeaponType.None; g.ammo = 0; });
		Ia.State[] fighting = { Ia.State.Fight, Ia.State.Block, Ia.State.Attack };
		// it runs to the hero and stands fighting
		for (int i = 0; i < 300 && !fighting.Contains(guard.GetState()); i++)
		{
			Host.RunFrame();
		}

		Sling(guard);
		for (int i = 0; i < 30 && guard.GetState() != Ia.State.Stunned; i++)
		{
			Host.RunFrame();
		}
		Assert.Equal(Ia.State.Stunned, guard.GetState());
		Host.RunFrames(60);
		// back on its feet, after the hero again
		Assert.NotEqual(Ia.State.Stunned, guard.GetState());
		Assert.True(guard.IsAlerted());
		Play.NoException();
	}
}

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
		// The builder runs on every level load, so loading guardPost again builds a fresh guard
		// and path.
		Host.LevelContent = level =>
		{
			Levels.Build(level);
			GameObject parent = new GameObject("path");
			parent.tag = "Path";
			// The parent sits on the first point.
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
			// GetComponentsInChildren includes the parent's own transform, so size is path.Length
			// + 1. A two-point path gives 3.
			ia.transforms = parent.GetComponentsInChildren<Transform>();
			ia.size = ia.transforms.Length;
			if (setup != null)
			{
				setup(ia);
			}
		};
		StoryManager.Get().LoadLevel("guardPost");
		// Waits up to 150 frames for the level to load, then two more so the guard has started.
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
		// The stone flies from 1.2 m above the hero's feet toward 1 m above the guard's feet, at
		// the sling's speed.
		Vector3 from = hero.transform.position + Vector3.up * 1.2f;
		Projectile stone = Utils.Instantiate(sling.prefab, from, Quaternion.identity).GetComponent<Projectile>();
		stone.v0 = (guard.transform.position + Vector3.up - from).normalized * sling.v0;
		// Setting the hero as origin makes the stone count as his shot.
		stone.origin = hero.gameObject;
		stone.range = sling.range;
	}

	// The hero walks forward (Vertical) until he is 1.4 m from the guard.
	static void WalkUpTo(Ia guard)
	{
		Transform hero = MasterManager.playerControl.transform;
		Host.SetAxis("Vertical", 1f);
		// Walks for at most 100 frames. ReleaseAll lets go of Vertical so he stops there.
		for (int i = 0; i < 100 && Vector3.Distance(hero.position, guard.transform.position) > 1.4f; i++)
		{
			Host.RunFrame();
		}
		Host.ReleaseAll();
	}

	[Fact]
	public void AGuardPatrolsItsPathAndDoesNotSeeTheHeroBehindIt()
	{
		// Yaw 0 turns the guard along +z, away from the hero at the origin, and its path leads on
		// from z 4 to 12.
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 4f), 0f, new[] { new Vector3(0f, 0f, 4f), new Vector3(0f, 0f, 12f) });
		float startZ = guard.transform.position.z;

		Host.RunFrames(300);

		Assert.Equal(Ia.State.Normal, guard.GetState());
		Assert.True(guard.transform.position.z > startZ + 3f, "the guard walked along its path: z " + guard.transform.position.z);
		Assert.Equal(0, guard.NbTimesSeen());
		// the level editor puts a guard 3 m from a path on its nearest point
		Ia other = Play.Guard(new Vector3(3f, 0f, 12f), 0f);
		other.LevelEditorInit();
		Assert.Equal(new Vector3(0f, 0f, 12f), other.transform.position);
		Play.NoException();
	}

	[Fact]
	public void AGuardSeesTheHeroInFrontDrawsItsAnchorComesWithinReachAndHitsItAgain()
	{
		// a guard with its default weapon, the anchor on its back, facing the hero 12 m away
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 12f), 180f, new[] { new Vector3(0f, 0f, 12f) });
		Transform anchor = guard.GetComponentsInChildren<Weapon>().First(w => w.GetComponent<Collider>() != null).transform;
		// The anchor hangs at zero scale until it is drawn.
		Assert.Equal(Vector3.zero, anchor.localScale);
		float life = SaveData.hero.life;

		Host.RunFrames(80);
		Assert.Equal(1, guard.NbTimesSeen());
		Assert.True(guard.IsAlerted());
		Assert.Equal(Vector3.one, anchor.localScale);
		Assert.True(guard.transform.position.z < 11.5f, "the guard comes to the hero");

		Host.RunFrames(420);
		Assert.True(guard.ammo < 9, "it threw its anchor again and again");
		Assert.True(SaveData.hero.life <= life - 2f, "the anchors hit the hero more than once");
		Play.NoException();
	}

	[Fact]
	public void OneHitKnocksOutAGuardThatIsNotAlertAndItStaysAsleepAfterAReload()
	{
		// The guard faces +z with the hero behind it, so it stays unaware and the stone hits its
		// back.
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 6f), 0f, new[] { new Vector3(0f, 0f, 6f) });

		// in its back
		Sling(guard);
		Host.RunFrames(120);

		Assert.Equal(Ia.State.Sleep, guard.GetState());
		// the story keeps where it lies
		Vector3 lying = guard.transform.position;

		StoryManager.Get().LoadLevel("guardPost");
		Host.RunFrames(120);
		Ia reloaded = GameObject.Find("pirate").GetComponent<Ia>();
		// This is a new guard object, yet its sleep and its place come from the story.
		Assert.NotSame(guard, reloaded);
		Assert.Equal(Ia.State.Sleep, reloaded.GetState());
		Assert.True(Vector3.Distance(lying, reloaded.transform.position) < 0.3f, "asleep where it fell: " + lying + " " + reloaded.transform.position);
		Play.NoException();
	}

	[Fact]
	public void AGuardWithACrossbowShootsTheHeroItSees()
	{
		// With no melee weapon and 3 bolts, a guard that sees the hero at 12 m can only shoot.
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
		// While the dialog plays the guard stays where it was and its body is kinematic.
		Assert.Equal(paused, guard.transform.position);
		Assert.True(guard.GetComponent<Rigidbody>().isKinematic);

		// Fire1 closes the dialog.
		Play.Press("Fire1");
		Host.RunFrames(60);
		Assert.False(MasterManager.playerPause());
		Assert.False(guard.GetComponent<Rigidbody>().isKinematic);
		Assert.True(guard.transform.position.z > paused.z + 0.5f, "the guard walks on");
		Play.NoException();
	}

	[Fact]
	public void TheHeroWalksStandingUpToAnAlertGuardItsBoSlashStunsItThenItsBlowsEndAndHitHim()
	{
		// a guard with its default weapon, the anchor, facing the hero 8 m away: it sees him and throws
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 8f), 180f, new[] { new Vector3(0f, 0f, 8f) });
		SaveData.hero.items[(int)ItemName.Bo].enabled = true;
		MainCharacterControl hero = MasterManager.playerControl;
		Host.RunFrames(80);
		Assert.True(guard.IsAlerted());
		float life = SaveData.hero.life;

		// up to its anchor with the stick, still standing, and a slash
		WalkUpTo(guard);
		// Standing height, since Block is not held, so the slash is the standing one.
		Assert.Equal(1.6f, MasterManager.playerCharacterController.height);
		Play.Press("Fire1", 3);
		Host.RunFrames(3);
		Assert.Equal(1, hero.GetComponentInChildren<Animator>().GetInteger("AttackNumber"));
		for (int i = 0; i < 30 && guard.GetState() != Ia.State.Stunned; i++)
		{
			Host.RunFrame();
		}
		Assert.Equal(Ia.State.Stunned, guard.GetState());

		// back on its feet, it fights on: its blows end (AttackEnd) and its anchor hits the hero
		int blows = 0;
		Ia.State last = guard.GetState();
		// A blow ends each time the guard leaves Attack. More than one must end within 300 frames.
		for (int i = 0; i < 300; i++)
		{
			Host.RunFrame();
			if (last == Ia.State.Attack && guard.GetState() != Ia.State.Attack)
			{
				blows++;
			}
			last = guard.GetState();
		}
		Assert.True(blows > 1, "blows: " + blows);
		Assert.True(SaveData.hero.life < life);
		Assert.True(guard.IsAlerted());
		Play.NoException();
	}

	[Fact]
	public void AFistGuardsPunchThrowsBackTheStandingHeroAndTheGauntletsBlockTakesNoLife()
	{
		// a guard with its fists and no ammo, facing the hero 1.4 m away
		Ia guard = LoadGuardLevel(new Vector3(0f, 0f, 1.4f), 180f, new[] { new Vector3(0f, 0f, 1.4f) }, g => { g.meleePref = Ia.WeaponType.None; g.ammo = 0; });
		MainCharacterControl hero = MasterManager.playerControl;
		float life = SaveData.hero.life;

		// standing still, a punch in its Attack state takes a life and throws the hero back
		for (int i = 0; i < 400 && SaveData.hero.life == life; i++)
		{
			Host.RunFrame();
		}
		Assert.Equal(life - 1f, SaveData.hero.life);
		Assert.Equal(Ia.State.Attack, guard.GetState());
		Host.RunFrames(10);
		Assert.True(hero.transform.position.z < -0.3f, "thrown back");

		// back up to it, Block held with the gauntlet: its punches meet the shield
		Host.RunFrames(60);
		WalkUpTo(guard);
		// The gauntlet comes only after the walk up, so the first punch met the hero without it.
		SaveData.hero.items[(int)ItemName.ClimbingGauntlet].enabled = true;
		Host.SetButton("Block", true);
		// Waits up to 400 frames for a punch to raise the shield.
		for (int i = 0; i < 400 && GameObject.Find("magneticShield(Clone)") == null; i++)
		{
			Host.RunFrame();
		}
		Assert.NotNull(GameObject.Find("magneticShield(Clone)"));
		// Still only the first life is lost.
		Assert.Equal(life - 1f, SaveData.hero.life);
		Play.NoException();
	}
}

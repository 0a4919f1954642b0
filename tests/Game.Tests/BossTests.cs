// The bosses, built as their levels hold them (bones and clips their code looks up) or loaded as prefabs,
// fought with the hero's projectile prefabs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Every test starts with Play.NewGame, builds a boss by hand or instantiates its prefab, advances
/// the game with Host.RunFrame or Host.RunFrames, and ends with Play.NoException.
/// </summary>
public class BossTests
{
	// A projectile prefab shot by the hero from 'from' at the target collider, as MainCharacterControl shoots it.
	static void Shoot(string prefab, Collider target, Vector3 from)
	{
		GameObject shot = Utils.Instantiate(prefab, from, Quaternion.identity);
		Projectile p = shot.GetComponent<Projectile>();
		// Normalizing before scaling gives a speed of 100 however far 'from' is from the target;
		// the shot is aimed at the collider's bounds center, not its transform.
		p.v0 = (target.bounds.center - from).normalized * 100f;
		p.origin = MasterManager.player;
		p.range = 100f;
	}

	static void AddClip(Animation anim, string name, WrapMode mode)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.wrapMode = mode;
		anim.AddClip(clip, name);
	}

	/// <summary>
	/// FindObjectsOfType returns Object[], so Cast converts the elements; the array only holds what
	/// is alive at the call, which is why the tests query again after each frame instead of keeping
	/// the result.
	/// </summary>
	static T[] Live<T>() where T : Object
	{
		return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
	}

	// A spinal boss as its level holds it: the mesh with its armature (a chain of spines) and the animated skeleton.
	static GameObject SpinalGuardian(string name, string spineName, Vector3 position, string frame, params AnimationClip[] clips)
	{
		// A root object named as the boss's initFrameName and placed at the boss's starting
		// position.
		new GameObject(frame).transform.position = position;
		GameObject boss = new GameObject(name);
		boss.transform.position = position;
		boss.AddComponent<SpinalBoss>().initFrameName = frame;
		GameObject mesh = Play.Child(boss, name, Vector3.zero);
		SkinnedMeshRenderer sr = mesh.AddComponent<SkinnedMeshRenderer>();
		sr.material = new Material();
		// The tattoo power starts at 1; the tests read it back through TattooPower and expect 0
		// once the boss is healed.
		sr.material.SetFloat("_TattooPower", 1f);
		GameObject bone = Play.Child(Play.Child(mesh, "Armature", Vector3.zero), "root", Vector3.zero);
		// Builds 18 bones, each a child of the previous one, named spineName plus a three-digit
		// index from 000 to 017 (17 formats as "017"), so "spine_017" is the deepest; Target looks
		// these names up.
		for (int i = 0; i < 18; i++)
		{
			bone = Play.Child(bone, spineName + i.ToString("D3"), Vector3.forward);
		}
		// The animated skeleton is a sibling of the mesh, with its own Armature/root, and gets
		// every clip passed in under the clip's own name.
		GameObject skeleton = Play.Child(boss, name + "Skeleton", Vector3.zero);
		Animation anim = skeleton.AddComponent<Animation>();
		foreach (AnimationClip clip in clips)
		{
			anim.AddClip(clip, clip.name);
		}
		Play.Child(Play.Child(skeleton, "Armature", Vector3.zero), "root", Vector3.zero);
		return boss;
	}

	static SphereCollider Target(GameObject boss, string bone, string name)
	{
		// The collider goes on a new child of the named bone rather than on the bone itself; as a
		// trigger sphere on the boss layer it keeps the SphereCollider default radius of 0.5.
		GameObject g = Play.Child(Utils.FindTransform(boss.transform, bone).gameObject, name, Vector3.zero);
		g.layer = Utils.bossLayerNumber;
		SphereCollider c = g.AddComponent<SphereCollider>();
		c.isTrigger = true;
		return c;
	}

	static float TattooPower(GameObject boss)
	{
		// SpinalGuardian adds exactly one SkinnedMeshRenderer, so GetComponentInChildren finds the
		// one whose material was given _TattooPower.
		return boss.GetComponentInChildren<SkinnedMeshRenderer>().material.GetFloat("_TattooPower");
	}

	// The dark trails a healed boss breathes out: those that were not there before
	static int NewTrails(HashSet<int> seen)
	{
		int n = 0;
		foreach (DarkTrail t in Live<DarkTrail>())
		{
			// HashSet.Add is false for an ID already recorded, so a trail is counted once however
			// many calls see it; each test must pass the same set to every call so that only
			// trails born since the last call are counted.
			if (seen.Add(t.GetInstanceID()))
			{
				n++;
			}
		}
		return n;
	}

	// The robot kraken as its level holds it: a child of its island, with its clips, its "damage" collider and its tentacle prefab
	static RobotKraken Kraken(Vector3 islandPosition, Vector3 position)
	{
		GameObject island = new GameObject("krakenIsland");
		island.transform.position = islandPosition;
		GameObject kraken = new GameObject("robotKraken");
		// The kraken is parented first; setting position afterwards still places it at the given
		// world position rather than relative to the island.
		kraken.transform.parent = island.transform;
		kraken.transform.position = position;
		Animation anim = Play.Child(kraken, "robotKrakenMesh", Vector3.zero).AddComponent<Animation>();
		AddClip(anim, "kraken_001_idle_1_20", WrapMode.Loop);
		AddClip(anim, "kraken_002_down_1_20", WrapMode.ClampForever);
		AddClip(anim, "kraken_003_downSmooth_1_30", WrapMode.ClampForever);
		// The "damage" sphere (radius 2) sits 10 up from the kraken on the boss layer and is the
		// collider the arrow test aims at for a hit on the body.
		GameObject damage = Play.Child(kraken, "damage", new Vector3(0f, 10f, 0f));
		damage.layer = Utils.bossLayerNumber;
		damage.AddComponent<SphereCollider>().radius = 2f;
		RobotKraken robotKraken = kraken.AddComponent<RobotKraken>();
		robotKraken.tentacle = Resources.Load<GameObject>("Prefabs/Bosses/krakenTentacle");
		return robotKraken;
	}

	[Fact]
	public void RobotKrakenSurfacesLosesALifeToEachMagneticArrowAndCutTentaclesBringItBack()
	{
		MainCharacterControl hero = Play.NewGame();
		RobotKraken robotKraken = Kraken(new Vector3(0f, 0f, 450f), new Vector3(0f, 0f, 300f));
		Animation anim = robotKraken.GetComponentInChildren<Animation>();
		Collider damage = robotKraken.transform.Find("damage").GetComponent<Collider>();
		// With the hero where NewGame leaves it, the kraken should be playing its down clip after
		// 30 frames; bringing the hero to z = 80 should switch it to idle within 5 frames.
		Host.RunFrames(30);
		Assert.True(anim.IsPlaying("kraken_002_down_1_20"));

		hero.SetPosition(new Vector3(0f, 0.1f, 80f));
		Host.RunFrames(5);
		Assert.True(anim.IsPlaying("kraken_001_idle_1_20"));

		int cuts = 0;
		// The expected life steps 2, 1, 0, one per arrow on the damage collider, each followed by
		// the kraken going back down.
		for (int life = 2; life >= 0; life--)
		{
			// Up to 3000 frames per round: every frame, each tentacle that has a flattenedArmature
			// with children is shot at its first child from 2.5 below, until the kraken plays idle
			// again.
			for (int f = 0; f < 3000 && !anim.IsPlaying("kraken_001_idle_1_20"); f++)
			{
				foreach (Tentacle t in Live<Tentacle>())
				{
					Transform flat = t.transform.Find("flattenedArmature");
					if (flat != null && flat.childCount > 0)
					{
						Collider c = flat.GetChild(0).GetComponent<Collider>();
						Shoot("Prefabs/Items/magneticArrow", c, c.bounds.center - 2.5f * Vector3.up);
						cuts++;
					}
				}
				Host.RunFrame();
			}
			Assert.True(anim.IsPlaying("kraken_001_idle_1_20"));

			// Shot from 5 units along negative z from the damage collider, so it travels in +z
			// into it.
			Shoot("Prefabs/Items/magneticArrow", damage, damage.transform.position - 5f * Vector3.forward);
			Host.RunFrames(3);
			Assert.Equal(life, robotKraken.life);
			Assert.True(anim.IsPlaying("kraken_002_down_1_20"));
		}
		Assert.True(cuts > 0);
		// Losing the last life has to record the kraken as KO in the saved story.
		Assert.Equal("KO", SaveData.story["robotKrakenKO"]);
		Play.NoException();
	}

	[Fact]
	public void SandGuardianOpensItsGuardToABombAndEachRegenFruitThenHealsIt()
	{
		Play.NewGame();
		GameObject boss = SpinalGuardian("sandGuardian", "spine_", new Vector3(0f, 10f, 10f), "frameSandGuardian",
			Resources.Load<AnimationClip>("Animations/Bosses/sandGuardian_003_foldedWings"),
			Resources.Load<AnimationClip>("Animations/Bosses/sandGuardian_004_neutral"));
		SphereCollider damage = Target(boss, "spine_017", "damage");
		SphereCollider damagebomb = Target(boss, "spine_008", "damagebomb");
		boss.AddComponent<SandGuardian>();
		Host.RunFrames(60);

		HashSet<int> seen = new HashSet<int>();
		// A regen fruit shot before any bomb must give no trails.
		Shoot("Prefabs/Items/regenFruitProjectile", damage, Away(damage, damagebomb));
		Host.RunFrames(3);
		Assert.Equal(0, NewTrails(seen));

		// Each round is a bomb at the bomb collider followed by a regen fruit at the damage
		// collider; the fruits give 8, 8 and then 50 new trails, and only after the third does the
		// tattoo power fall from 1 to 0.
		foreach (int trails in new[] { 8, 8, 50 })
		{
			Shoot("Prefabs/Items/bomb", damagebomb, Away(damagebomb, damage));
			Host.RunFrames(3);
			Assert.Equal(1f, TattooPower(boss));
			Shoot("Prefabs/Items/regenFruitProjectile", damage, Away(damage, damagebomb));
			Host.RunFrames(3);
			Assert.Equal(trails, NewTrails(seen));
		}
		Assert.Equal(0f, TattooPower(boss));
		Play.NoException();
	}

	// A point 2.5 m from the target on the side away from the other collider
	static Vector3 Away(Collider target, Collider other)
	{
		// The shot starts past the target and moves towards the other collider, so it reaches the
		// target first; for a target at (0,0,0) and the other at (0,0,5) it starts at (0,0,-2.5).
		return target.bounds.center + 2.5f * (target.bounds.center - other.bounds.center).normalized;
	}

	[Fact]
	public void WaterGuardianSplitsOnEachRegenFruitUntilAllAreHealed_AnArrowDoesNothing()
	{
		Play.NewGame();
		new GameObject("frameWaterGuardian").transform.position = new Vector3(0f, 5f, 0f);
		Object.Instantiate(Resources.Load("Prefabs/Bosses/waterGuardian"), new Vector3(0f, 5f, 20f), Quaternion.identity);
		Host.RunFrames(300);

		// An arrowRoot on the damage capsule must neither split the guardian nor change its life
		// of 3.
		Shoot("Prefabs/Items/arrowRoot", DamageCapsule(Live<WaterGuardian>()[0]), FromAbove(DamageCapsule(Live<WaterGuardian>()[0])));
		Host.RunFrames(3);
		Assert.Single(Live<WaterGuardian>());
		Assert.Equal(3, Live<WaterGuardian>()[0].life);

		// Shoots regen fruit, at most 60 times, at the first guardian still above life 0; the
		// first fruit must leave three guardians at life 2, and the fight must end with nine
		// guardians, all at tattoo power 0.
		for (int shots = 0; shots < 60 && Live<WaterGuardian>().Any(w => w.life > 0); shots++)
		{
			CapsuleCollider c = DamageCapsule(Live<WaterGuardian>().First(w => w.life > 0));
			Shoot("Prefabs/Items/regenFruitProjectile", c, FromAbove(c));
			Host.RunFrames(3);
			if (shots == 0)
			{
				Assert.Equal(new[] { 2, 2, 2 }, Live<WaterGuardian>().Select(w => w.life));
			}
		}
		WaterGuardian[] guardians = Live<WaterGuardian>();
		Assert.Equal(9, guardians.Length);
		Assert.All(guardians, w => Assert.Equal(0f, TattooPower(w.gameObject)));
		Play.NoException();
	}

	[Fact]
	public void NearTheKrakensIslandATentacleEjectsTheHeroAndTalTellsOfMagneticArrows()
	{
		MainCharacterControl hero = Play.NewGame();
		Kraken(new Vector3(0f, 0f, 100f), new Vector3(0f, 0f, 250f));
		Host.RunFrames(5);
		// Single throws unless exactly one tentacle is alive, and that one must be of the
		// Super_Eject type.
		Tentacle eject = Live<Tentacle>().Single();
		Assert.Equal(Tentacle.TentacleType.Super_Eject, eject.type);

		// Calls EjectPlayer on the tentacle directly; the hero must be stunned within 5 frames,
		// and 60 frames later a dialog must be playing with drawn text containing "kraken".
		eject.gameObject.SendMessage("EjectPlayer");
		Host.RunFrames(5);
		Assert.Equal(MainCharacterControl.State.Stunned, hero.GetState());
		Host.RunFrames(60);
		Assert.True(MasterManager.dialogPlayer.IsPlaying());
		Assert.Contains(Play.Drawn(), t => t.Contains("kraken"));
		Play.NoException();
	}

	static CapsuleCollider DamageCapsule(WaterGuardian w)
	{
		// Takes the second capsule named "damage" in the order GetComponentsInChildren gives;
		// ElementAt throws if there are fewer than two.
		return w.GetComponentsInChildren<CapsuleCollider>().Where(c => c.name == "damage").ElementAt(1);
	}

	// Across the body: the bone's capsule lies along its x axis
	static Vector3 FromAbove(CapsuleCollider c)
	{
		// Four units along the capsule's local up, which lies across a capsule set along its local
		// x axis.
		return c.bounds.center + 4f * c.transform.up;
	}

	[Fact]
	public void WindGuardianStrikesLightningNearerTheHeroAsItWeakensAndARegenFruitHealsIt()
	{
		MainCharacterControl hero = Play.NewGame();
		AnimationClip fly = new AnimationClip();
		fly.name = "windGuardian_001_fly_1_40";
		GameObject boss = SpinalGuardian("windGuardian", "Bone_", new Vector3(0f, 15f, 10f), "frameWindGuardian", fly);
		SphereCollider damage = Target(boss, "Bone_003", "damage");
		boss.AddComponent<WindGuardian>().particleAnimatedMesh = new Mesh();
		Host.RunFrames(60);

		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < 2; i++)
		{
			Shoot("Prefabs/Items/regenFruitProjectile", damage, damage.bounds.center + 2.5f * Vector3.up);
			Host.RunFrames(3);
			// Each of the first two regen fruits must breathe out exactly 20 new trails.
			Assert.Equal(20, NewTrails(seen));
		}

		// Sparks already alive are recorded first so that the loop below finds only a spark made
		// after the heals; it must land within 5 of a point half a unit above the hero.
		HashSet<int> sparks = new HashSet<int>(Live<Transform>().Where(t => t.name.StartsWith("thunderSpark")).Select(t => t.GetInstanceID()));
		Transform spark = null;
		for (int f = 0; f < 200 && spark == null; f++)
		{
			Host.RunFrame();
			spark = Live<Transform>().FirstOrDefault(t => t.name.StartsWith("thunderSpark") && !sparks.Contains(t.GetInstanceID()));
		}
		Assert.NotNull(spark);
		Assert.True(Vector3.Distance(spark.position, hero.transform.position + 0.5f * Vector3.up) <= 5f);
		// Bolts are recorded before each frame runs, so the assertion after the loop is met only
		// by a Lightning that is first alive after the final frame, when Time.time is within 0.01
		// of 2 s after the spark was found.
		float struck = Time.time + 2f;
		HashSet<int> bolts = new HashSet<int>(Live<Lightning>().Select(l => l.GetInstanceID()));
		while (Time.time + 0.01f < struck)
		{
			foreach (Lightning l in Live<Lightning>())
			{
				bolts.Add(l.GetInstanceID());
			}
			Host.RunFrame();
		}
		Assert.Contains(Live<Lightning>(), l => !bolts.Contains(l.GetInstanceID()));

		// The third fruit gives 50 new trails and brings the tattoo power to 0.
		Shoot("Prefabs/Items/regenFruitProjectile", damage, damage.bounds.center + 2.5f * Vector3.up);
		Host.RunFrames(3);
		Assert.Equal(50, NewTrails(seen));
		Assert.Equal(0f, TattooPower(boss));
		Play.NoException();
	}
}

// Contextual actions, mechanisms, pickups, chests, NPCs: objects built as a level holds them, near the hero of a new game.
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class ObjectTests
{
	// An inactive object, so that its fields are set (as a level holds them) before its Awake/OnEnable.
	static GameObject Make(string name, Vector3 position, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		if (tag != null)
		{
			go.tag = tag;
		}
		return go;
	}

	/// <summary>
	/// SetParent with worldPositionStays false keeps the child at its parent's origin. A child
	/// built under one of Make's inactive objects waits inactive with it.
	/// </summary>
	static GameObject Child(GameObject parent, string name, string tag = null)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (tag != null)
		{
			go.tag = tag;
		}
		return go;
	}

	/// <summary>
	/// The hero standing in this trigger is what makes the object reachable. The ignore-raycast
	/// layer keeps the volume out of Unity's default raycasts.
	/// </summary>
	static SphereCollider Trigger(GameObject go, float radius)
	{
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = true;
		go.layer = Utils.ignoreRaycastLayerNumber;
		return c;
	}

	/// <summary>
	/// A slash path such as door/doorMesh finds a child under its parent's name. A missing object
	/// makes this throw a null reference.
	/// </summary>
	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	// A switch by the hero, tagged Switch (the hero reaches it through its trigger).
	static Switch MakeSwitch(string name, Vector3 position)
	{
		GameObject go = Make(name, position, "Switch");
		Trigger(go, 1.5f);
		return go.AddComponent<Switch>();
	}

	// A door (tag Door, its collider, its moving mesh) powered by an input.
	static Door MakeDoor(string name, Vector3 position, Mechanics input)
	{
		// The link goes both ways: the door lists its input, and the input lists the door among
		// its outputs. Every mechanism link in these tests is wired this way.
		GameObject go = Make(name, position, "Door");
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 3f, 0.2f);
		Child(go, name + "Mesh").AddComponent<MeshRenderer>();
		Door door = go.AddComponent<Door>();
		door.inputs.Add(input.gameObject);
		input.outputs.Add(go);
		return door;
	}

	// The switch level: a switch by the hero, a door it powers, and one it powers through a Not gate.
	static void SwitchObjects()
	{
		Switch sw = MakeSwitch("switch", new Vector3(0f, 0f, 1f));
		Not not = Make("not", new Vector3(5f, 0f, 0f)).AddComponent<Not>();
		not.inputs.Add(sw.gameObject);
		sw.outputs.Add(not.gameObject);
		Door door = MakeDoor("door", new Vector3(-5f, 0f, 10f), sw);
		Door notDoor = MakeDoor("notDoor", new Vector3(5f, 0f, 10f), not);
		// Activation comes only after every link is set, with outputs before their inputs, so each
		// Awake/OnEnable sees its links complete.
		foreach (Component c in new Component[] { door, notDoor, not, sw })
		{
			c.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Unpowered, the plain door is closed and the Not-gated door is open. Fire1 at the switch
	/// flips both. A save taken at that point restores the flipped state after the switch has been
	/// turned off again.
	/// </summary>
	[Fact]
	public void Fire1AtASwitchOpensItsDoorsDirectlyOrThroughANotAndTheStatesSurviveASave()
	{
		Play.NewGame();
		SwitchObjects();
		Host.RunFrames(10);
		Assert.False(Find<Door>("door").IsOpened());
		Assert.True(Find<Door>("notDoor").IsOpened());

		Play.Press("Fire1");
		Host.RunFrames(10);
		Assert.Equal(1, Find<Switch>("switch").state);
		Assert.True(Find<Door>("door").IsOpened());
		Assert.False(Find<Door>("notDoor").IsOpened());
		Transform mesh = GameObject.Find("door/doorMesh").transform;
		Host.RunFrames(60);
		// After 60 more frames the door's mesh has slid over 2 units from the door's own position,
		// so opening moves the mesh and not only the state.
		Assert.True(Vector3.Distance(new Vector3(-5f, 0f, 10f), mesh.position) > 2f);

		// The save is taken with the switch on; the next Fire1 turns it off, so the load has
		// something to restore.
		SaveLoadManager.Get().Save("slot1.sav", false);
		Play.Press("Fire1");
		Host.RunFrames(10);
		Assert.False(Find<Door>("door").IsOpened());

		// On reload, the hook adds these objects to thiefGuild after the level's own content, so
		// Find has them to read.
		Host.LevelContent = level => { Levels.Build(level); if (level == "thiefGuild") SwitchObjects(); };
		SaveLoadManager.Get().Load("slot1.sav");
		Host.RunFrames(200);
		Assert.Equal(1, Find<Switch>("switch").state);
		Assert.True(Find<Door>("door").IsOpened());
		Assert.False(Find<Door>("notDoor").IsOpened());
		Play.NoException();
	}

	/// <summary>
	/// Without the key in the inventory, Fire1 only shows the refusal and leaves state at 0. With
	/// captainKey counted at 1, the same Fire1 turns the switch on and plays no dialog.
	/// </summary>
	[Fact]
	public void ASwitchWithAKeyTheHeroLacksRefuses()
	{
		Play.NewGame();
		Switch sw = MakeSwitch("lockedSwitch", new Vector3(0f, 0f, 1f));
		sw.key = "captainKey";
		sw.gameObject.SetActive(true);
		Host.RunFrames(10);

		Play.Press("Fire1");
		Assert.Contains("A key is needed to work this mechanism.", Play.Drawn());
		Assert.Equal(0, sw.state);
		// One frame, then Fire1 closes the refusal message before the key is given.
		Host.RunFrame();
		Play.Press("Fire1");
		Host.RunFrames(10);

		SaveData.inventory["captainKey"] = 1;
		Play.Press("Fire1");
		Assert.Equal(1, sw.state);
		Assert.False(MasterManager.dialogPlayer.IsPlaying());
	}

	/// <summary>
	/// The first Fire1 puts the inventory's only capsule in: the key is removed from the inventory
	/// rather than left at 0, the capsule mesh shows and the door opens. A second Fire1 takes the
	/// capsule back, so the count returns to 1 and the door closes.
	/// </summary>
	[Fact]
	public void AnEnergySourceTakesTheCapsuleFromTheInventoryAndGivesItBack()
	{
		Play.NewGame();
		GameObject go = Make("energySource", new Vector3(0f, 0f, 1f), "EnergySource");
		Trigger(go, 1.5f);
		GameObject capsule = Child(go, "capsule");
		capsule.AddComponent<SkinnedMeshRenderer>();
		capsule.AddComponent<ParticleSystem>();
		EnergySource source = go.AddComponent<EnergySource>();
		source.type = EnergySource.EnergySourceType.MagnetiteCapsule;
		source.inventoryKey = "magnetiteCapsule";
		Door door = MakeDoor("capsuleDoor", new Vector3(0f, 0f, 10f), source);
		door.gameObject.SetActive(true);
		go.SetActive(true);
		SaveData.inventory["magnetiteCapsule"] = 1;
		Host.RunFrames(10);

		Play.Press("Fire1");
		Host.RunFrames(10);
		Assert.Equal(1, source.state);
		Assert.False(SaveData.inventory.ContainsKey("magnetiteCapsule"));
		Assert.True(capsule.GetComponent<SkinnedMeshRenderer>().enabled);
		Assert.True(door.IsOpened());

		Play.Press("Fire1");
		Host.RunFrames(10);
		Assert.Equal(0, source.state);
		Assert.Equal(1, SaveData.inventory["magnetiteCapsule"]);
		Assert.False(door.IsOpened());
		Play.NoException();
	}

	// A platform on its path (points 3 m apart, as the level holds them), and the points it reaches.
	static MovingPlatform MakePlatform(string name, MovingPlatform.PlatformType type, float x, int points)
	{
		// Point i sits at height 2 and z 5 + 3i, shifted 1.5 in x on odd points. For x = -6 with
		// three points that gives (-6,2,5), (-4.5,2,8) and (-6,2,11). The platform starts on point
		// 0, and nEnd is the last index.
		Transform[] path = new Transform[points];
		for (int i = 0; i < points; i++)
		{
			path[i] = new GameObject(name + "Point" + i).transform;
			path[i].position = new Vector3(x + 1.5f * (i % 2), 2f, 5f + 3f * i);
		}
		GameObject go = Make(name, path[0].position);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 0.2f, 2f);
		MovingPlatform platform = go.AddComponent<MovingPlatform>();
		platform.type = type;
		platform.transforms = path;
		platform.nEnd = points - 1;
		return platform;
	}

	static string Reached(MovingPlatform platform, string visited)
	{
		// This appends the index of the point the platform stands on (within 0.1), unless that
		// index already ends the string, so a resting platform is recorded once per visit. For
		// example, "01" at point 2 becomes "012" and stays "012" while the platform waits there.
		for (int i = 0; i < platform.transforms.Length; i++)
		{
			if (Vector3.Distance(platform.transform.position, platform.transforms[i].position) < 0.1f && !visited.EndsWith(i.ToString()))
			{
				return visited + i;
			}
		}
		return visited;
	}

	[Fact]
	public void AMovingPlatformOfEachTypeReachesItsNextPoint()
	{
		Play.NewGame();
		Switch sw = MakeSwitch("platformSwitch", new Vector3(0f, 0f, 1f));
		// Once, Loop, Reverse and Discrete platforms sit side by side; only the discrete one is
		// wired to the switch.
		MovingPlatform[] platforms = {
			MakePlatform("once", MovingPlatform.PlatformType.Once, -9f, 2),
			MakePlatform("loop", MovingPlatform.PlatformType.Loop, -6f, 3),
			MakePlatform("reverse", MovingPlatform.PlatformType.Reverse, 6f, 3),
			MakePlatform("discrete", MovingPlatform.PlatformType.Discrete, 9f, 3) };
		platforms[3].inputs.Add(sw.gameObject);
		sw.outputs.Add(platforms[3].gameObject);
		foreach (MovingPlatform p in platforms)
		{
			p.gameObject.SetActive(true);
		}
		sw.gameObject.SetActive(true);

		string[] visited = new string[4];
		// Each frame adds any newly reached point to each platform's string.
		for (int frame = 0; frame < 400; frame++)
		{
			Host.RunFrame();
			for (int i = 0; i < 4; i++)
			{
				visited[i] = Reached(platforms[i], visited[i] ?? "");
			}
		}
		// Once goes from 0 to 1 and stops. Loop goes on from its last point back to 0. Reverse
		// turns back at its last point. Discrete stays on point 0 while unpowered.
		Assert.Equal("01", visited[0]);
		Assert.StartsWith("01201", visited[1]);
		Assert.StartsWith("01210", visited[2]);
		Assert.Equal("0", visited[3]);

		// Powering the discrete platform sets its state to 1 and brings it to point 1 within 90
		// frames.
		Play.Press("Fire1");
		Host.RunFrames(90);
		Assert.Equal(1, platforms[3].state);
		Assert.True(Vector3.Distance(platforms[3].transforms[1].position, platforms[3].transform.position) < 0.1f);
		Play.NoException();
	}

	/// <summary>
	/// The switch's trigger is widened to 3, so the hero still reaches it after walking up to the
	/// laser. Walking into the unpowered beam costs one life and leaves the hero short of z 2.5.
	/// Once the beam is powered, its first collider and its renderer are off, and the hero walks
	/// through with no further loss.
	/// </summary>
	[Fact]
	public void ALaserHurtsTheHeroAndStopsWhenPowered()
	{
		MainCharacterControl hero = Play.NewGame();
		Switch sw = MakeSwitch("laserSwitch", Vector3.zero);
		sw.GetComponent<SphereCollider>().radius = 3f;
		GameObject go = Make("laser", new Vector3(0f, 1f, 2.5f));
		go.layer = Utils.ignoreRaycastLayerNumber;
		Laser laser = go.AddComponent<Laser>();
		// Two trigger boxes of the same size; laser.b holds both, and the test checks that the
		// first one turns off.
		for (int i = 0; i < 2; i++)
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(6f, 0.5f, 0.5f);
			box.isTrigger = true;
		}
		laser.b = go.GetComponents<Collider>();
		laser.mr = Child(go, "beam").AddComponent<MeshRenderer>();
		laser.ps = Child(go, "sparks").AddComponent<ParticleSystem>();
		laser.inputs.Add(sw.gameObject);
		sw.outputs.Add(go);
		go.SetActive(true);
		sw.gameObject.SetActive(true);
		Host.RunFrames(10);
		float life = SaveData.hero.life;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(40);
		Host.ReleaseAll();
		// Exactly one life is lost over 40 frames spent in the beam.
		Assert.Equal(life - 1f, SaveData.hero.life);
		Host.RunFrames(150);
		Assert.True(hero.transform.position.z < 2.5f);

		Play.Press("Fire1");
		Host.RunFrames(10);
		Assert.False(laser.b[0].enabled);
		Assert.False(laser.mr.enabled);
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(60);
		Host.ReleaseAll();
		Assert.True(hero.transform.position.z > 3f);
		Assert.Equal(life - 1f, SaveData.hero.life);
		Play.NoException();
	}

	// Breaking ground under the hero: a trigger that breaks while the hero stands in it.
	static GameObject MakeBreakingGround(string name, Vector3 position, bool breakable)
	{
		// The ground is built and activated at once; with isBreakable false it serves below as the
		// safe ground.
		GameObject go = Make(name, position);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(2f, 0.5f, 2f);
		box.isTrigger = true;
		go.layer = Utils.ignoreRaycastLayerNumber;
		go.AddComponent<BreakingGround>().isBreakable = breakable;
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void BreakingGroundBreaksUnderTheHeroUnlessItStandsOnSafeGround()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject ground = MakeBreakingGround("breakingGround", Vector3.zero, true);
		Host.RunFrames(5);
		// A destroyed Unity object compares as false, so this checks that the ground under the
		// hero's start broke within 5 frames.
		Assert.False(ground);

		hero.SetPosition(new Vector3(10f, 0f, 0f));
		// The unbreakable piece goes in three frames before the breakable one at the same place.
		// Standing on it, the hero's SafeGround reports safe, and the breakable piece over it
		// survives.
		GameObject safe = MakeBreakingGround("safeGround", new Vector3(10f, 0f, 0f), false);
		Host.RunFrames(3);
		GameObject covered = MakeBreakingGround("coveredGround", new Vector3(10f, 0f, 0f), true);
		Host.RunFrames(10);
		Assert.True(hero.GetComponentInChildren<SafeGround>().IsSafe());
		Assert.True(covered);
		Assert.True(safe);
		Play.NoException();
	}

	static GameObject Place(string prefab, Vector3 position)
	{
		// This loads a prefab from Resources by path and places an unrotated copy at the given
		// position.
		return (GameObject)Object.Instantiate(Resources.Load(prefab), position, Quaternion.identity);
	}

	/// <summary>
	/// The items lie along the hero's forward path: magnetite at z 2, fins at z 4, and the link at
	/// z 6. Each one is reached by walking forward.
	/// </summary>
	[Fact]
	public void WalkingIntoAMagnetiteAddsMoneyIntoAnItemUnlocksItAndIntoTheLinkBringsRenoAndTheAeronef()
	{
		Play.NewGame();
		GameObject magnetite = Place("Prefabs/Items/magnetiteItem", new Vector3(0f, 0f, 2f));
		Place("Prefabs/Items/finsItem", new Vector3(0f, 0f, 4f));
		Host.RunFrames(10);
		int money = SaveData.hero.money;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(25);
		Host.ReleaseAll();
		Assert.Equal(money + 1, SaveData.hero.money);
		Assert.False(magnetite);
		Assert.NotNull(GameObject.Find("takenmagnetite"));
		Assert.Contains("Magnetite! It is the islands' money.", Play.Drawn());
		// Fire1 and one frame close each pickup message before the hero walks on.
		Play.Press("Fire1");
		Host.RunFrame();

		// The fins stay disabled until the hero walks into their item.
		Assert.False(SaveData.hero.items[(int)ItemName.Fins].enabled);
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(30);
		Host.ReleaseAll();
		Assert.True(SaveData.hero.items[(int)ItemName.Fins].enabled);
		Assert.Contains("Fins! You can dive.", Play.Drawn());
		Play.Press("Fire1");
		Host.RunFrame();

		// the link device, on Zephyr Island: Reno and the aeronef come to their frames
		GameObject island = new GameObject("zephyrIsland");
		Child(island, "frame_reno").transform.position = new Vector3(3f, 0f, 8f);
		Child(island, "frame_aeronef").transform.position = new Vector3(-10f, 0f, 8f);
		new GameObject("zephyrIslandGenerated");
		GameObject link = Make("link", new Vector3(0f, 0f, 6f));
		Trigger(link, 0.5f);
		Child(link, "linkMesh").AddComponent<MeshRenderer>();
		link.AddComponent<PickableItem>().nameItem = "link";
		link.SetActive(true);
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(30);
		Host.ReleaseAll();
		Assert.Equal(1, SaveData.inventory["link"]);
		Assert.Contains("The Link", Play.Drawn());
		Assert.Equal(new Vector3(3f, 0f, 8f), GameObject.Find("zephyrIslandGenerated/reno(Clone)").transform.position);
		Assert.True(Find<NPC>("zephyrIslandGenerated/reno(Clone)").IsSpeakable());
		Assert.Equal(new Vector3(-10f, 0f, 8f), GameObject.Find("zephyrIslandGenerated/aeronef(Clone)").transform.position);
		Play.NoException();
	}

	[Fact]
	public void WalkingIntoAFlowerAddsItToTheFlowers()
	{
		Play.NewGame();
		// The flowers story entry is set to found before the flower is taken. The pickup counts
		// the blue flower, adds 5 money and stops time while its name is shown.
		SaveData.story["flowers"] = "found";
		Place("Prefabs/Nature/Flowers/blueFlower", new Vector3(0f, 0f, 2f));
		Host.RunFrames(10);
		int money = SaveData.hero.money;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(25);
		Host.ReleaseAll();
		Assert.Equal(1, SaveData.flowers["blueFlower"]);
		Assert.Equal(money + 5, SaveData.hero.money);
		Assert.Contains("Blue flower", Play.Drawn());
		Assert.Equal(0f, Time.timeScale);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.False(MasterManager.dialogPlayer.IsPlaying());
		Play.NoException();
	}

	// A chest as the level holds it: its opening animation, the trigger tagged Chest the hero reaches, its loot.
	static Chest MakeChest()
	{
		// The mesh's Animation holds the chestOpen clip as its default. The trigger the hero
		// reaches is a child tagged Chest, and the loot names the magnetite item.
		GameObject go = Make("chest", new Vector3(0f, 0f, 1.5f));
		Animation animation = Child(go, "chestMesh").AddComponent<Animation>();
		AnimationClip clip = new AnimationClip();
		clip.name = "chestOpen";
		animation.AddClip(clip, "chestOpen");
		animation.clip = clip;
		Trigger(Child(go, "openZone", "Chest"), 1.5f);
		Chest chest = go.AddComponent<Chest>();
		chest.loot = "magnetiteItem";
		go.SetActive(true);
		return chest;
	}

	/// <summary>
	/// Fire1 starts a cutscene at once. 90 frames later the cutscene is over, the chest reports
	/// opened and the loot has added 1 money. A new chest built the same way, after the first is
	/// destroyed, reports opened at once, so the opened state outlives the object.
	/// </summary>
	[Fact]
	public void AChestGivesItsLootAndStaysOpened()
	{
		Play.NewGame();
		Chest chest = MakeChest();
		Host.RunFrames(10);
		int money = SaveData.hero.money;

		Play.Press("Fire1");
		Assert.True(MasterManager.cutSceneManager.IsPlaying());
		Host.RunFrames(90);
		Assert.True(chest.IsOpened());
		Assert.False(MasterManager.cutSceneManager.IsPlaying());
		Assert.Equal(money + 1, SaveData.hero.money);

		Object.DestroyImmediate(chest.gameObject);
		chest = MakeChest();
		Assert.True(chest.IsOpened());
		Play.NoException();
	}

	[Fact]
	public void ABombFruitTheHeroWalksIntoExplodesBreakingJarsThatDropLootAndACoconutTreeDropsACoconut()
	{
		// The arrow and bomb items are enabled first. Walking into the fruit's small trigger
		// destroys it, breaks all three jars (each needs a power of at least 5), costs the hero
		// one life, and a coconut copy appears from the tree.
		Play.NewGame();
		SaveData.hero.EnableItem(ItemName.Arrow);
		SaveData.hero.EnableItem(ItemName.Bomb);
		GameObject fruit = Make("bombFruit", new Vector3(0f, 0.8f, 2f));
		Trigger(fruit, 0.3f);
		fruit.AddComponent<BombFruit>();
		Breakable[] jars = new Breakable[3];
		for (int i = 0; i < 3; i++)
		{
			// The jars stand at x -1.5, 0 and 1.5, at z 3.5, which is 1.5 units past the fruit.
			GameObject jar = Make("jar" + i, new Vector3(1.5f * (i - 1), 0.5f, 3.5f));
			jar.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1f, 0.4f);
			Child(jar, "jarMesh").AddComponent<MeshRenderer>();
			jars[i] = jar.AddComponent<Breakable>();
			jars[i].minPower = 5f;
		}
		GameObject tree = Make("coconutTree", new Vector3(-2f, 3f, 2f));
		Child(tree, "crown").AddComponent<SphereCollider>().radius = 1f;
		tree.AddComponent<CoconutGenerator>();
		foreach (GameObject go in new[] { fruit, tree, jars[0].gameObject, jars[1].gameObject, jars[2].gameObject })
		{
			go.SetActive(true);
		}
		Host.RunFrames(10);
		float life = SaveData.hero.life;

		Host.SetAxis("Vertical", 1f);
		bool dropped = false;
		// Dropped loot may be taken or gone before the loop ends, so its appearance is checked
		// every frame rather than only at the end.
		for (int frame = 0; frame < 40; frame++)
		{
			Host.RunFrame();
			dropped |= Object.FindObjectsOfType(typeof(PickableItem)).Length > 0;
		}
		Host.ReleaseAll();
		Assert.False(fruit);
		Assert.True(jars.All(j => !j));
		Assert.True(dropped);
		// The broken jar is recorded under its object name.
		Assert.Equal("destroy", SaveData.items["jar1"]);
		Assert.NotNull(GameObject.Find("coconut(Clone)"));
		Assert.Equal(life - 1f, SaveData.hero.life);
		Play.NoException();
	}

	/// <summary>
	/// Both turrets face the origin, where the hero stands. Within 60 frames the turret 6 units
	/// ahead fires and hits, and the one 30 units behind never fires.
	/// </summary>
	[Fact]
	public void ATurretFiresAtTheHeroInRangeAndNotOutOfIt()
	{
		Play.NewGame();
		ArrowBlock near = Make("nearTurret", new Vector3(0f, 1.5f, 6f)).AddComponent<ArrowBlock>();
		ArrowBlock far = Make("farTurret", new Vector3(0f, 1.5f, -30f)).AddComponent<ArrowBlock>();
		foreach (ArrowBlock turret in new[] { near, far })
		{
			turret.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.8f;
			// LookRotation of the negated, normalized position turns each turret toward the world
			// origin.
			turret.transform.rotation = Quaternion.LookRotation(-turret.transform.position.normalized);
			turret.gameObject.SetActive(true);
		}
		float life = SaveData.hero.life;

		bool nearShot = false, farShot = false;
		for (int frame = 0; frame < 60; frame++)
		{
			Host.RunFrame();
			// Each projectile is matched to the turret that fired it through its origin field.
			foreach (Projectile p in Object.FindObjectsOfType(typeof(Projectile)))
			{
				nearShot |= p.origin == near.gameObject;
				farShot |= p.origin == far.gameObject;
			}
		}
		Assert.True(nearShot);
		Assert.False(farShot);
		Assert.Equal(life - 1f, SaveData.hero.life);
		Play.NoException();
	}

	/// <summary>
	/// A sign is read and its message closed. A door held by an out-of-reach switch only says it is
	/// closed. A door with no input opens on Fire1 with no dialog.
	/// </summary>
	[Fact]
	public void Fire1ReadsASignAndOpensADoorThatNoMechanismHolds()
	{
		Play.NewGame();
		GameObject sign = Make("sign", new Vector3(0f, 0f, 1.5f));
		sign.AddComponent<Text>().dialogKey = "wedding";
		Trigger(Child(sign, "readZone", "Lookable"), 1.5f);
		sign.SetActive(true);
		Host.RunFrames(10);
		Assert.Contains("Look", Play.Drawn());
		Play.Press("Fire1");
		Assert.Contains("The whole village is getting ready for the wedding.", Play.Drawn());
		Host.RunFrame();
		Play.Press("Fire1");
		// DestroyImmediate removes the sign at once, so its read zone cannot take the next Fire1.
		Object.DestroyImmediate(sign);

		Switch off = MakeSwitch("farSwitch", new Vector3(0f, 0f, 20f));
		// The switch stands 20 units away, out of the hero's reach, so Fire1 goes to the door.
		Door held = MakeDoor("heldDoor", new Vector3(0f, 0f, 0.7f), off);
		((BoxCollider)held.GetComponent<Collider>()).size = new Vector3(2f, 3f, 1f);
		// The door's box is deepened to 1 and made a trigger, so it spans z 0.2 to 1.2, right in
		// front of the hero.
		held.GetComponent<Collider>().isTrigger = true;
		held.gameObject.SetActive(true);
		off.gameObject.SetActive(true);
		Host.RunFrames(10);
		Play.Press("Fire1");
		Assert.Contains("The door is closed.", Play.Drawn());
		Assert.False(held.IsOpened());
		Host.RunFrame();
		Play.Press("Fire1");
		Object.DestroyImmediate(held.gameObject);

		Door free = Make("freeDoor", new Vector3(0f, 0f, 0.7f), "Door").AddComponent<Door>();
		BoxCollider box = free.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(2f, 3f, 1f);
		box.isTrigger = true;
		Child(free.gameObject, "freeDoorMesh").AddComponent<MeshRenderer>();
		free.gameObject.SetActive(true);
		Host.RunFrames(10);
		Play.Press("Fire1");
		Host.RunFrames(5);
		Assert.True(free.IsOpened());
		Assert.False(MasterManager.dialogPlayer.IsPlaying());
		Play.NoException();
	}

	/// <summary>
	/// The flute is set as the secondary item with the Grow tune, so Fire2 plays it at the plant.
	/// </summary>
	[Fact]
	public void AGrowingPlantTheFluteGrowsBecomesClimbableAfterItsCutscene()
	{
		Play.NewGame();
		SaveData.hero.EnableItem(ItemName.Flute);
		SaveData.controls.secondary = ItemName.Flute;
		SaveData.controls.music = MusicName.Grow;
		GameObject go = Make("growingTree", new Vector3(3f, 0f, 3f));
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 4f, 1f);
		GrowingPlant plant = go.AddComponent<GrowingPlant>();
		plant.cameras.Add(new GameObject("plantCameraFrame"));
		go.SetActive(true);
		Host.RunFrames(10);
		Assert.NotEqual("Climbable", go.tag);

		// its cutscene: the hero stands still under its camera while it grows, then walks again
		Play.Press("Fire2");
		// 80 frames in, the plant's state is 1 and its cutscene is running with a camera tagged
		// CutsceneCamera. 200 more frames end the cutscene and retag the plant Climbable.
		Host.RunFrames(80);
		Assert.Equal(1, plant.state);
		Assert.True(MasterManager.cutSceneManager.IsPlaying());
		Assert.NotNull(GameObject.FindGameObjectWithTag("CutsceneCamera"));
		Host.RunFrames(200);
		Assert.False(MasterManager.cutSceneManager.IsPlaying());
		Assert.Equal("Climbable", go.tag);
		Play.Press("Fire2");
		Vector3 at = MasterManager.player.transform.position;
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(20);
		// Walking forward for 20 frames gains over 0.5 in z, so the hero moves again after the
		// cutscene.
		Assert.True(MasterManager.player.transform.position.z > at.z + 0.5f);
		Play.NoException();
	}

	[Fact]
	public void Fire1AtAnNpcPlaysTheDialogOfItsStoryStateAndTheHeroWaits()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject npc = Make("terry", new Vector3(0f, 0f, 2f));
		npc.AddComponent<NPC>().npcName = "terry";
		Child(Child(npc, "terryMesh"), "body").AddComponent<SkinnedMeshRenderer>();
		Trigger(Child(npc, "speakZone", "NPC"), 2f);
		npc.SetActive(true);
		Host.RunFrames(10);

		// Fire1 within the speak zone starts the dialog and puts the game in its Dialog state.
		Play.Press("Fire1");
		Assert.True(MasterManager.dialogPlayer.IsPlaying());
		Assert.Equal(GameManager.InGameState.Dialog, GameManager.GetInGameState());
		Assert.Contains("Terry: Welcome to the Earth Island post office!", Play.Drawn());
		Host.RunFrames(30);
		// Within 30 frames the NPC's mesh turns to face -z, back toward the hero.
		Assert.True(GameObject.Find("terry/terryMesh").transform.forward.z < -0.9f);
		Vector3 at = hero.transform.position;
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(30);
		// During the dialog, the stick does not move the hero at all.
		Assert.Equal(at, hero.transform.position);
		Host.ReleaseAll();
		Host.RunFrame();

		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Contains("Terry: Messages go straight to your Link.", Play.Drawn());
		Play.Press("Fire1");
		Assert.False(MasterManager.dialogPlayer.IsPlaying());
		// Once the last line is closed, the dialog is marked Said, and talking again plays a
		// different line.
		Assert.Equal("Said", SaveData.dialogs["earthIslandPostIntro"]);
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(30);
		Assert.NotEqual(at, hero.transform.position);

		Host.ReleaseAll();
		Host.RunFrames(10);
		Play.Press("Fire1");
		Assert.Contains("Terry: No new mail for you today.", Play.Drawn());
		Play.NoException();
	}

	/// <summary>
	/// Three hazards come in turn, each costing one life. The 100 frames after each destroy keep
	/// one hit separate from the next.
	/// </summary>
	[Fact]
	public void ALavaFallALavaBlobAndALavaWaveEachHurtTheHero()
	{
		MainCharacterControl hero = Play.NewGame();
		float life = SaveData.hero.life;
		GameObject fall = Make("lavaFall", hero.transform.position);
		fall.AddComponent<BoxCollider>().isTrigger = true;
		fall.AddComponent<LavaFall>();
		fall.SetActive(true);
		Host.RunFrames(2);
		Assert.Equal(life - 1f, SaveData.hero.life);
		Object.Destroy(fall);
		Host.RunFrames(100);

		// The blob starts 3 units above the hero and falls through its Rigidbody.
		GameObject blob = Make("lavaBlob", hero.transform.position + Vector3.up * 3f);
		blob.AddComponent<SphereCollider>().radius = 0.3f;
		blob.AddComponent<Rigidbody>();
		blob.AddComponent<LavaTrigger>();
		blob.SetActive(true);
		Host.RunFrames(60);
		Assert.Equal(life - 2f, SaveData.hero.life);
		Object.Destroy(blob);
		Host.RunFrames(100);

		GameObject wave = Make("lavaWave", hero.transform.position + Vector3.forward * 3f);
		// The wave starts 3 units ahead, kinematic, with its own material on its mesh. It hurts
		// the hero within 90 frames and has destroyed itself within 600 more.
		wave.AddComponent<Rigidbody>().isKinematic = true;
		Child(wave, "lavaWaveMesh").AddComponent<MeshRenderer>().material = new Material();
		wave.AddComponent<LavaWave>().speedDown = 2f;
		wave.SetActive(true);
		Host.RunFrames(90);
		Assert.Equal(life - 3f, SaveData.hero.life);
		Host.RunFrames(600);
		Assert.False(wave);
		Play.NoException();
	}

	/// <summary>
	/// The paintings and linkFound story entries are set to empty strings first. Walking in
	/// collects the painting and its 10 money. Inventory, three steps down and Fire1 then open the
	/// link's Paintings menu, which lists the painting.
	/// </summary>
	[Fact]
	public void WalkingIntoAPaintingShowsItsNameAndPutsItInTheLinkPaintings()
	{
		Play.NewGame();
		SaveData.story["paintings"] = string.Empty;
		SaveData.story["linkFound"] = string.Empty;
		GameObject painting = Make("harbourPainting", new Vector3(0f, 0.5f, 2f));
		Trigger(painting, 0.5f);
		Child(painting, "frame").AddComponent<MeshRenderer>();
		CollectibleItem item = painting.AddComponent<CollectibleItem>();
		item.type = CollectibleItem.CollectibleType.Painting;
		item.nameItem = "harbourPainting";
		item.money = 10;
		painting.SetActive(true);
		Host.RunFrames(10);
		int money = SaveData.hero.money;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(25);
		Host.ReleaseAll();
		Assert.Equal("collected", SaveData.paintings["harbourPainting"]);
		Assert.Equal(money + 10, SaveData.hero.money);
		Assert.Contains("Harbour painting", Play.Drawn());
		Play.Press("Fire1");
		Host.RunFrame();

		Play.Press("Inventory");
		for (int i = 0; i < 3; i++)
		{
			// This is the same push, release and rest pattern as the menu tests' Move.
			Host.SetAxis("Vertical", -1f);
			Host.RunFrame();
			Host.ReleaseAll();
			Host.RunFrame();
		}
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(MenuSaveData.Menu.Paintings, SaveData.menu.linkCurrentMenu);
		Assert.Contains("Harbour painting", Play.Drawn());
		Play.NoException();
	}

	/// <summary>
	/// With the magnetic gauntlet on, the first Claw found stays invisible (alpha 0) until a jump.
	/// During the jump it glows fully while its sparks emit at 20, and both return to 0 within 200
	/// frames.
	/// </summary>
	[Fact]
	public void TheClawsGlowInAJumpAndAGuardWearsItsAccessoryAndShoutsInItsBubble()
	{
		Play.NewGame();
		SaveData.hero.EnableItem(ItemName.MagneticGauntlet);
		Claw claw = (Claw)Object.FindObjectsOfType(typeof(Claw))[0];
		ParticleSystem sparks = claw.GetComponentInChildren<ParticleSystem>();
		Host.RunFrames(5);
		Assert.Equal(0f, claw.GetComponentInChildren<MeshRenderer>().material.color.a);
		Play.Press("Jump", 12);
		Assert.Equal(1f, claw.GetComponentInChildren<MeshRenderer>().material.color.a);
		Assert.Equal(20f, sparks.emissionRate);
		Host.RunFrames(200);
		Assert.Equal(0f, claw.GetComponentInChildren<MeshRenderer>().material.color.a);
		Assert.Equal(0f, sparks.emissionRate);

		GameObject hat = new GameObject("hat");
		hat.SetActive(false);
		// The guard stands 8 units ahead, turned 180 degrees to face the hero.
		Ia ia = Play.Guard(new Vector3(0f, 0f, 8f), 180f);
		GameObject guard = ia.gameObject;
		// The single accessory has proba 1. After 90 frames the guard's head bone has one active
		// child.
		guard.AddComponent<Accessory>().accessories = new[] { new Accessory.AccessoryItem { boneName = "head", gameObject = hat, proba = 1f } };
		Host.RunFrames(90);
		Transform head = guard.transform.Find("pirateModel/root/head");
		Assert.Equal(1, head.childCount);
		Assert.True(head.GetChild(0).gameObject.activeSelf);
		Assert.True(ia.IsAlerted());
		// The shout is red rich text, one of three lines, and its bubble has grown past half
		// scale.
		Assert.Matches("^<color=\"#ff0000ff\">(Halt!|A thief!|Get him!)</color>$", guard.GetComponentInChildren<TextMesh>().text);
		Assert.True(guard.transform.Find("globalText").localScale.x > 0.5f);
		Play.NoException();
	}
}

// Cutscenes (registered animations, cameras, skipping, walkers, hero poses and events) and the level editor conversion.
using UnityEngine;
using UnityStandIn;
using Xunit;

public class CutsceneTests
{
	/// <summary>
	/// The object starts inactive so that Powered can add and configure its components before
	/// activating it; in Unity, Awake and OnEnable of components on an inactive object wait until
	/// it is activated.
	/// </summary>
	static GameObject Make(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		return go;
	}

	// A mechanism as a level holds it, with a camera frame, powered by a switch by the hero.
	static T Powered<T>(Vector3 position, System.Action<T> setup = null) where T : Mechanics
	{
		// The switch stands 1 m in front of the hero's start at the origin, so its 1.5 m trigger
		// sphere already holds him and a Fire1 press is enough to use it.
		GameObject sw = Make("switch", new Vector3(0f, 0f, 1f)), go = Make("mechanism", position);
		sw.tag = "Switch";
		sw.layer = Utils.ignoreRaycastLayerNumber;
		sw.AddComponent<SphereCollider>().radius = 1.5f;
		sw.GetComponent<SphereCollider>().isTrigger = true;
		go.AddComponent<BoxCollider>();
		new GameObject("mesh").AddComponent<MeshRenderer>().transform.SetParent(go.transform, false);
		T m = go.AddComponent<T>();
		// The link is wired both ways: the mechanism lists the switch as its input, and the switch
		// lists the mechanism as its output.
		m.inputs.Add(sw);
		m.cameras.Add(new GameObject("frame"));
		sw.AddComponent<Switch>().outputs.Add(go);
		// Setup runs while both objects are still inactive, so the fields it sets are in place
		// before the mechanism first runs.
		setup?.Invoke(m);
		sw.SetActive(true);
		go.SetActive(true);
		// These 100 frames run with everything active, so the scene has settled before the test
		// sends any input.
		Host.RunFrames(100);
		return m;
	}

	[Fact]
	public void ADoorsCutsceneFreezesTheHeroAndHidesTheHud()
	{
		MainCharacterControl hero = Play.NewGame();
		Door door = Powered<Door>(new Vector3(0f, 0f, 10f));
		Play.Press("Fire1");
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(50);
		// The hit comes during the cutscene, and the test expects the hero to lose no life from
		// it.
		hero.Damage(1f, Vector3.zero, -1, "guard");
		Assert.True(door.IsOpened());
		Assert.NotNull(GameObject.FindGameObjectWithTag("CutsceneCamera"));
		Assert.True(hero.transform.position.magnitude < 0.15f);
		Assert.Equal(hero.GetLifeMax(), hero.GetLife());
		Assert.DoesNotContain(Host.DrawnGUI, i => i.image == "lifeTex");

		// Vertical is never released, so once the cutscene camera is gone the same held axis
		// carries the hero past z 1 toward the door.
		Host.RunFrames(120);
		Assert.Null(GameObject.FindGameObjectWithTag("CutsceneCamera"));
		Assert.True(hero.transform.position.z > 1f);
		Assert.Contains(Host.DrawnGUI, i => i.image == "lifeTex");
	}

	[Fact]
	public void AMagneticBarriersCutsceneLowersItThenTheHeroWalksThrough()
	{
		MainCharacterControl hero = Play.NewGame();
		// Setup widens the barrier's box to 4 × 3 × 0.5, so it blocks the hero's straight path at
		// z 4.
		MagneticCollider barrier = Powered<MagneticCollider>(new Vector3(0f, 0f, 4f), b => b.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 0.5f));
		Play.Press("Fire1");
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(50);
		Assert.True(MasterManager.cutSceneManager.IsPlaying());
		// The disabled collider is what lets the hero through: with Vertical still held, he is
		// expected beyond z 5, past the barrier, once the cutscene ends.
		Assert.False(barrier.GetComponent<BoxCollider>().enabled);
		Assert.True(hero.transform.position.magnitude < 0.15f);

		Host.RunFrames(200);
		Assert.False(MasterManager.cutSceneManager.IsPlaying());
		Assert.True(hero.transform.position.z > 5f);
		Play.NoException();
	}

	[Fact]
	public void Fire1AfterTheSkipPromptEndsAPlatformsCutsceneWhereItWouldHave()
	{
		Play.NewGame();
		// A discrete platform has two points: one at its own position, and one 60 m further along
		// z, far to the side of the hero.
		MovingPlatform platform = Powered<MovingPlatform>(new Vector3(-30f, 0f, 0f), p =>
		{
			p.type = MovingPlatform.PlatformType.Discrete;
			p.transforms = new[] { new GameObject("start").transform, new GameObject("end").transform };
			p.transforms[0].position = p.transform.position;
			p.transforms[1].position = new Vector3(-30f, 0f, 60f);
		});
		// The first Fire1 uses the switch. After 30 frames, a second Fire1 brings up the skip
		// prompt, and a third Fire1 a frame later skips the cutscene.
		Play.Press("Fire1");
		Host.RunFrames(30);
		Play.Press("Fire1");
		Assert.Contains("Skip the scene", Play.Drawn());
		Host.RunFrame();
		Play.Press("Fire1");
		// Right after the skip, the platform is expected at its end point, where the full cutscene
		// would have left it.
		Assert.Equal(new Vector3(-30f, 0f, 60f), platform.transform.position);
		Host.RunFrames(150);
		Assert.False(MasterManager.cutSceneManager.IsPlaying());
	}

	[Fact]
	public void ACutsceneWalkerGivenAPathWalksToItsEnd()
	{
		Play.Start();
		new GameObject("p1").transform.position = new Vector3(3f, 0f, 0f);
		new GameObject("p2").transform.position = new Vector3(3f, 0f, 4f);
		GameObject walker = new GameObject("walker");
		walker.AddComponent<Rigidbody>().useGravity = false;
		walker.AddComponent<Seeker>();
		Animator animator = new GameObject("mesh").AddComponent<Animator>();
		animator.transform.SetParent(walker.transform);
		// The path is a list of object names: first the walker's own object, then p1 and p2.
		walker.AddComponent<CutsceneIA>().SetPath(new[] { "walker", "p1", "p2" });
		Host.RunFrames(30);
		Assert.True(animator.GetBool("IsWalking"));
		// The loop waits at most 300 more frames for walking to stop, then checks that the walker
		// stopped within 0.2 m of p2.
		for (int i = 0; i < 300 && animator.GetBool("IsWalking"); i++)
		{
			Host.RunFrame();
		}
		Assert.True(Vector3.Distance(new Vector3(3f, 0f, 4f), walker.transform.position) < 0.2f);
	}

	[Fact]
	public void TheHeroSleepsAndWakesAndItsAnimationEventsEndASlashAndStepOut()
	{
		MainCharacterControl hero = Play.NewGame();
		// The second material is the face, and its main texture is compared with the closedEyes
		// and baseTex textures of FaceExpressions.
		Material face = hero.GetComponentInChildren<SkinnedMeshRenderer>().materials[1];
		Transform head = hero.transform.Find("hero/heroArmature/root/spine1/spine2/spine3/neck/head");
		Animator animator = hero.GetComponentInChildren<Animator>();
		hero.GetComponent<HeroCutsceneControl>().StartSleep();
		Host.RunFrame();
		Assert.True(animator.GetBool("IsSleeping") && face.GetTexture("_MainTex") == hero.GetComponent<FaceExpressions>().closedEyes);
		// While the hero sleeps, the head bone gains exactly one child, and it loses it again when
		// he wakes.
		Assert.Equal(1, head.childCount);
		hero.GetComponent<HeroCutsceneControl>().EndSleep();
		Host.RunFrame();
		Assert.False(animator.GetBool("IsSleeping") || face.GetTexture("_MainTex") != hero.GetComponent<FaceExpressions>().baseTex);
		Assert.Equal(0, head.childCount);

		SaveData.hero.items[(int)ItemName.Bo].enabled = true;
		Play.Press("Fire1", 3);
		Host.RunFrame();
		Assert.Equal(MainCharacterControl.State.Slash, hero.GetState());
		// SendMessage to the "hero" child calls the handlers by name. EndSlash takes the hero from
		// Slash back to Run at once, and StepImpact with argument 0 spawns an impulsion particle.
		GameObject events = hero.transform.Find("hero").gameObject;
		events.SendMessage("EndSlash");
		Assert.Equal(MainCharacterControl.State.Run, hero.GetState());
		events.SendMessage("StepImpact", 0);
		Assert.NotNull(GameObject.Find("impulsionParticle(Clone)"));
	}

	[Fact]
	public void TheLevelEditorTurnsPrefabMarkersIntoInstancesAndColliderMeshesIntoClimbables()
	{
		Play.Start();
		Resources.Load("Prefabs/Effects/Particles/z");
		GameObject fbx = new GameObject("island"), marker = new GameObject("ppZ_001");
		marker.transform.SetParent(fbx.transform);
		marker.transform.position = new Vector3(1f, 2f, 3f);
		// A child whose name ends in Collider is expected under islandColliders, tagged Climbable
		// and given a MeshCollider.
		new GameObject("rockCollider").transform.SetParent(fbx.transform);
		// a marker naming no prefab: its children's prefabs still come
		GameObject unknown = new GameObject("ppNothing_002"), inside = new GameObject("ppZ_003");
		unknown.transform.SetParent(fbx.transform);
		inside.transform.SetParent(unknown.transform);
		inside.transform.position = new Vector3(4f, 5f, 6f);
		// The editor does its work within one frame. Marker "ppZ_001" becomes "z(Clone)0" at the
		// marker's position, and the marker itself is destroyed.
		new GameObject("editor").AddComponent<LevelEditorManager>().levelFbx = fbx.transform;
		Host.RunFrame();
		Transform z = GameObject.Find("islandGenerated").transform.GetChild(0);
		Assert.Equal("z(Clone)0", z.name);
		Assert.Equal(new Vector3(1f, 2f, 3f), z.position);
		Assert.False(marker);
		GameObject rock = GameObject.Find("islandColliders/rockCollider");
		Assert.Equal("Climbable", rock.tag);
		Assert.NotNull(rock.GetComponent<MeshCollider>());
		// The child of the unknown marker becomes the second generated instance, at its own
		// position.
		Assert.Equal(new Vector3(4f, 5f, 6f), GameObject.Find("islandGenerated").transform.GetChild(1).position);
		Play.NoException();
	}
}

// The hero's moves: a new game through the title menu, then the objects a level would hold
// built beside the hero, typed input and frames; checks read the hero's state, position and SaveData.
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class HeroTests
{
	/// <summary>
	/// This is a solid box collider with no renderer, centred at center with full extents size,
	/// used for ground, walls, water and platforms.
	/// </summary>
	static GameObject Box(string name, Vector3 center, Vector3 size)
	{
		GameObject box = new GameObject(name);
		box.AddComponent<BoxCollider>().size = size;
		box.transform.position = center;
		return box;
	}

	static GameObject ClimbableWall(Vector3 center, Vector3 size)
	{
		GameObject wall = Box("wall", center, size);
		// The Climbable tag is what the climbing and grapple tests rely on; an untagged box is
		// just an obstacle.
		wall.tag = "Climbable";
		return wall;
	}

	// Runs frames until the hero is in that state (at most max frames); true if it got there.
	static bool RunUntil(MainCharacterControl hero, MainCharacterControl.State state, int max)
	{
		// If the hero is already in the state, this returns true without running a frame. It
		// returns false if max frames pass first.
		for (int i = 0; i < max && hero.GetState() != state; i++)
		{
			Host.RunFrame();
		}
		return hero.GetState() == state;
	}

	[Fact]
	public void VerticalMovesTheHeroForwardFromTheCameraAndBlockCrouches()
	{
		MainCharacterControl hero = Play.NewGame();
		// Turning the camera with Mouse X first, and checking that view.x > 0.3, makes the
		// movement check tell camera-relative motion apart from plain world +z.
		Host.SetAxis("Mouse X", 1f);
		Host.RunFrames(10);
		Host.ReleaseAll();
		Vector3 view = Camera.main.transform.forward;
		// The camera's forward is flattened onto the ground and renormalised, so only the
		// horizontal direction is compared.
		view = new Vector3(view.x, 0f, view.z).normalized;
		Vector3 start = hero.transform.position;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(30);
		Host.ReleaseAll();
		Vector3 moved = hero.transform.position - start;

		Assert.True(view.x > 0.3f);
		Assert.True(moved.magnitude > 2f);
		// A dot product above 0.98 means the hero moved within about 11.5° of the flattened camera
		// forward.
		Assert.True(Vector3.Dot(moved.normalized, view) > 0.98f);
		Assert.Equal(1.6f, hero.GetComponent<CharacterController>().height);

		Host.SetButton("Block", true);
		Host.RunFrames(5);
		// Holding Block halves the controller height from 1.6 to 0.8, yet the state stays Run:
		// crouching is not a separate state.
		Assert.Equal(0.8f, hero.GetComponent<CharacterController>().height);
		Assert.Equal(MainCharacterControl.State.Run, hero.GetState());
		Play.NoException();
	}

	[Fact]
	public void JumpLeavesTheGroundAndLandsBack()
	{
		MainCharacterControl hero = Play.NewGame();

		Play.Press("Jump", 5);
		Assert.Equal(MainCharacterControl.State.Jump, hero.GetState());
		float top = 0f;
		// The loop records the highest y reached over 40 frames; the jump must top 1 m.
		for (int i = 0; i < 40; i++)
		{
			Host.RunFrame();
			top = Mathf.Max(top, hero.transform.position.y);
		}
		Assert.True(top > 1f);

		Assert.True(RunUntil(hero, MainCharacterControl.State.Run, 120));
		Assert.True(hero.transform.position.y < 0.05f);
		Play.NoException();
	}

	[Fact]
	public void OnASteepSlopeTheHeroSlidesDownToTheGround()
	{
		MainCharacterControl hero = Play.NewGame();
		// The box is 0.5 m thick, tilted 70° about x and centred at (0,3,8). The hero starts above
		// its middle and should slide off it to the ground.
		Box("slope", new Vector3(0f, 3f, 8f), new Vector3(6f, 0.5f, 12f)).transform.rotation = Quaternion.Euler(-70f, 0f, 0f);
		hero.SetPosition(new Vector3(0f, 5f, 8f));

		Assert.True(RunUntil(hero, MainCharacterControl.State.Slide, 60));
		Assert.True(RunUntil(hero, MainCharacterControl.State.Run, 60));
		Assert.True(hero.transform.position.y < 0.05f);
		Play.NoException();
	}

	[Fact]
	public void TheHeroClimbsAClimbableWallOnlyWithTheGauntletUsingStamina()
	{
		MainCharacterControl hero = Play.NewGame();
		// The wall's near face is at z 2 and its top at y 4, which is why the hero should end at y
		// 4 after the ledge pull-up.
		ClimbableWall(new Vector3(0f, 2f, 2.5f), new Vector3(6f, 4f, 1f));

		Host.SetAxis("Vertical", 1f);
		Host.SetButton("Jump", true);
		Host.RunFrames(60);
		Host.ReleaseAll();
		Assert.NotEqual(MainCharacterControl.State.Climb, hero.GetState());
		// Without the gauntlet, holding forward and Jump for 60 frames neither climbs nor spends
		// any climbing stamina.
		Assert.Equal(SaveData.hero.climbForceMax, SaveData.hero.climbForce);

		SaveData.hero.items[(int)ItemName.MagneticGauntlet].enabled = true;
		// The hero is put back at the origin and given 30 frames to settle before the second
		// attempt with the gauntlet.
		hero.SetPosition(Vector3.zero);
		Host.RunFrames(30);
		Host.SetAxis("Vertical", 1f);
		Host.SetButton("Jump", true);
		Assert.True(RunUntil(hero, MainCharacterControl.State.Climb, 40));
		Host.RunFrames(20);
		Assert.Equal(MainCharacterControl.State.Climb, hero.GetState());
		Assert.True(hero.transform.position.y > 1.2f);
		Assert.True(SaveData.hero.climbForce < SaveData.hero.climbForceMax);

		// at the top it pulls itself up onto the ledge
		Assert.True(RunUntil(hero, MainCharacterControl.State.Run, 60));
		// The 1 is the precision: y must round to 4.0 at one decimal, the top of the wall.
		Assert.Equal(4f, hero.transform.position.y, 1);
		Play.NoException();
	}

	[Fact]
	public void Fire1WithTheGrappleAimedAtAClimbablePointInRangePullsTheHeroThere()
	{
		MainCharacterControl hero = Play.NewGame();
		SaveData.hero.items[(int)ItemName.MagneticGauntlet].enabled = true;
		SaveData.hero.items[(int)ItemName.Grapple].enabled = true;
		SaveData.controls.secondary = ItemName.Grapple;
		// The wall's face is at z 20 and it spans y 0 to 20, so a raised aim from the origin still
		// meets it.
		ClimbableWall(new Vector3(0f, 10f, 20.5f), new Vector3(20f, 20f, 1f));
		Host.SetAxis("Mouse Y", 1f);
		Host.RunFrames(4);
		Host.ReleaseAll();

		// This is the same aim-then-click input as a shot: Fire2 held to aim, then Fire1 down for
		// 2 frames and up.
		Host.SetButton("Fire2", true);
		Host.RunFrames(40);
		Host.SetButton("Fire1", true);
		Host.RunFrames(2);
		Host.SetButton("Fire1", false);
		Host.RunFrame();
		Assert.Equal(MainCharacterControl.State.Graple, hero.GetState());

		Assert.True(RunUntil(hero, MainCharacterControl.State.Climb, 60));
		// Being past z 19 means the grapple pulled the hero within a metre of the wall face, where
		// he is now climbing.
		Assert.True(hero.transform.position.z > 19f);
		Assert.True(hero.transform.position.y > 0.5f);
		Play.NoException();
	}

	// A bank 5 high beside water 4 deep (its surface at y 4, its trigger reaching down to the ground); the hero
	// walks off the bank into the water.
	static MainCharacterControl IntoDeepWater()
	{
		MainCharacterControl hero = Play.NewGame();
		SaveData.hero.items[(int)ItemName.Fins].enabled = true;
		// The bank's top is at y 5 and it ends at z 35. The water's trigger spans y 0 to 4 (centre
		// 4 − 2, half height 2) and z 35 to 55, so walking on from the bank drops the hero into
		// it.
		Box("bank", new Vector3(0f, 2.5f, 30f), new Vector3(10f, 5f, 10f));
		GameObject water = Box("water", new Vector3(0f, 4f, 45f), new Vector3(20f, 4f, 20f));
		water.GetComponent<BoxCollider>().center = new Vector3(0f, -2f, 0f);
		water.GetComponent<BoxCollider>().isTrigger = true;
		water.tag = "Water";
		water.layer = LayerMask.NameToLayer("Water");
		hero.SetPosition(new Vector3(0f, 5.1f, 30f));
		Host.RunFrames(60);
		Host.SetAxis("Vertical", 1f);
		Assert.True(RunUntil(hero, MainCharacterControl.State.Swim, 150));
		Host.ReleaseAll();
		return hero;
	}

	[Fact]
	public void InDeepWaterTheHeroSwimsAndWithoutAirDrownsLosesALifeAndComesBackAtTheLastGround()
	{
		MainCharacterControl hero = IntoDeepWater();
		Vector3 lastGround = hero.GetLastGroundPosition();
		// The last ground is the bank's top at y 5, where the drowning hero should reappear.
		Assert.Equal(5f, lastGround.y, 1);
		Host.RunFrames(400);
		Assert.Equal(MainCharacterControl.State.Swim, hero.GetState());
		// After 400 frames of swimming, more than 5 units of swimForce have been used, but the
		// hero still swims.
		Assert.True(SaveData.hero.swimForce < SaveData.hero.swimForceMax - 5f);

		// Air is set nearly empty so that drowning follows within 30 frames instead of after a
		// long swim.
		SaveData.hero.swimForce = 0.2f;
		Assert.True(RunUntil(hero, MainCharacterControl.State.Drown, 30));
		Assert.True(RunUntil(hero, MainCharacterControl.State.Run, 200));
		// Drowning costs one of the five lives a new game starts with.
		Assert.Equal(4f, SaveData.hero.life);
		Assert.True(Vector3.Distance(lastGround, hero.transform.position) < 0.01f);
		Play.NoException();
	}

	[Fact]
	public void WithTheConchShellTheTurtleCarriesTheSwimmingHero()
	{
		MainCharacterControl hero = IntoDeepWater();
		Host.RunFrames(100);
		SaveData.hero.items[(int)ItemName.ConchShell].enabled = true;

		Play.Press("Fire1");
		Assert.Equal(MainCharacterControl.State.Turtle, hero.GetState());
		// While riding, the hero is expected to sit in the turtle's hierarchy; after the jump he
		// must have no parent.
		TurtleControl turtle = hero.GetComponentInParent<TurtleControl>();
		Assert.NotNull(turtle);
		// the first ride, Tal tells what the turtle is for
		Assert.True(MasterManager.dialogPlayer.IsPlaying());
		// Up to five times, the loop waits 5 frames and presses Fire1 to move the first-ride
		// dialog on until it ends.
		for (int i = 0; i < 5 && MasterManager.dialogPlayer.IsPlaying(); i++)
		{
			Host.RunFrames(5);
			Play.Press("Fire1");
		}
		Assert.False(MasterManager.dialogPlayer.IsPlaying());

		Vector3 start = hero.transform.position;
		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(60);
		Host.ReleaseAll();
		Assert.Equal(MainCharacterControl.State.Turtle, hero.GetState());
		Assert.True(hero.transform.position.z > start.z + 2f);
		// The height stays the same to two decimals, so the turtle carries the hero level along
		// the surface.
		Assert.Equal(start.y, hero.transform.position.y, 2);

		Play.Press("Jump");
		Assert.Equal(MainCharacterControl.State.Jump, hero.GetState());
		Assert.Null(hero.transform.parent);
		Play.NoException();
	}

	[Fact]
	public void DamageStunsTheHeroAndASecondHitWithinTheInvulnerableTimeDoesNothing()
	{
		MainCharacterControl hero = Play.NewGame();

		hero.Damage(1f, new Vector3(0f, 0f, -3f), 1, "guardSword");
		Assert.Equal(MainCharacterControl.State.Stunned, hero.GetState());
		Assert.Equal(4f, SaveData.hero.life);
		Host.RunFrames(10);
		Assert.True(hero.transform.position.y > 0.2f);

		// This second hit comes within the invulnerable time, so life stays at 4 even though the
		// third argument differs from the first hit.
		hero.Damage(1f, new Vector3(0f, 0f, -3f), 2, "guardSword");
		Assert.Equal(4f, SaveData.hero.life);

		Assert.True(RunUntil(hero, MainCharacterControl.State.Run, 120));
		Assert.True(hero.transform.position.z < -0.5f);
		Play.NoException();
	}

	[Fact]
	public void WithNoLifeLeftTheTitleLevelLoads()
	{
		MainCharacterControl hero = Play.NewGame();

		// Five damage at five lives leaves none. The loop waits at most 300 frames for titleMenu,
		// then 10 more so the menu has been drawn.
		hero.Damage(5f, new Vector3(0f, 0f, -3f), 1, "guardSword");
		for (int i = 0; i < 300 && Application.loadedLevelName != "titleMenu"; i++)
		{
			Host.RunFrame();
		}
		Host.RunFrames(10);

		Assert.Equal("titleMenu", Application.loadedLevelName);
		Assert.Contains("New game", Play.Drawn());
		Play.NoException();
	}

	[Fact]
	public void AWindFlowLiftsTheHero()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject flow = new GameObject("updraft");
		flow.AddComponent<Flow>().verticalFlow = true;
		GameObject wind = Box("windFlow", new Vector3(0f, 5f, 5f), new Vector3(3f, 3f, 10f));
		wind.GetComponent<BoxCollider>().isTrigger = true;
		// Rotating −90° about x stands the 3 × 3 × 10 box upright: it spans y 0 to 10 around x 0,
		// z 5, in the hero's forward path.
		wind.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		wind.transform.parent = flow.transform;

		Host.SetAxis("Vertical", 1f);
		Host.RunFrames(50);
		Host.ReleaseAll();
		Host.RunFrames(60);

		// Sixty frames after the input is released, the hero is still in Jump above 3 m, held up
		// by the flow.
		Assert.Equal(MainCharacterControl.State.Jump, hero.GetState());
		Assert.True(hero.transform.position.y > 3f);
		Play.NoException();
	}

	[Fact]
	public void AMovingPlatformCarriesTheHero()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject from = new GameObject("from");
		from.transform.position = new Vector3(0f, 1f, 10f);
		GameObject to = new GameObject("to");
		to.transform.position = new Vector3(10f, 1f, 10f);
		GameObject platform = Box("platform", from.transform.position, new Vector3(3f, 0.5f, 3f));
		// The platform stays inactive while MovingPlatform is added and given its type and points,
		// so these are set before it starts moving.
		platform.SetActive(false);
		MovingPlatform moving = platform.AddComponent<MovingPlatform>();
		moving.type = MovingPlatform.PlatformType.Loop;
		moving.transforms = new[] { from.transform, to.transform };
		platform.SetActive(true);
		// The platform's top is at y 1.25, so the hero starts just above it.
		hero.SetPosition(new Vector3(0f, 1.3f, 10f));

		Host.RunFrames(100);

		Assert.True(platform.transform.position.x > 4f);
		Assert.Equal(MainCharacterControl.State.Run, hero.GetState());
		Assert.True(hero.transform.position.x > platform.transform.position.x - 1f);
		// The hero is expected to stay on top, between y 1.2 and 1.3, and no more than 1 m behind
		// the platform's centre as it moves along x.
		Assert.InRange(hero.transform.position.y, 1.2f, 1.3f);
		Play.NoException();
	}

	[Fact]
	public void ASinkingBlockSinksUnderTheHero()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject block = Box("sinkingBlock", new Vector3(0f, 1f, 10f), new Vector3(3f, 2f, 3f));
		block.AddComponent<SinkingBlock>();
		// The block's top is at y 2, so the hero starts just above it.
		hero.SetPosition(new Vector3(0f, 2.1f, 10f));

		Host.RunFrames(60);

		Assert.True(block.transform.position.y < 0.5f);
		Assert.Equal(MainCharacterControl.State.Run, hero.GetState());
		// The hero stays on the sinking block: his y equals the block's centre plus its 1 m half
		// height, to one decimal.
		Assert.Equal(block.transform.position.y + 1f, hero.transform.position.y, 1);
		Play.NoException();
	}
}

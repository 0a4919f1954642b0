// The hero's items and combat: shooting, the Bo staff, blocking, the flute.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class CombatTests
{
	static GameObject Breakable(Vector3 position, float size, float minPower)
	{
		GameObject rock = new GameObject("rock");
		rock.AddComponent<BoxCollider>().size = Vector3.one * size;
		rock.AddComponent<MeshRenderer>();
		rock.transform.position = position;
		Breakable b = rock.AddComponent<Breakable>();
		b.minPower = minPower;
		// The rock's survival is checked through UnityEngine.Object's bool conversion, which turns
		// false once it is destroyed.
		b.generateItem = false;
		return rock;
	}

	static Projectile[] Projectiles()
	{
		return Object.FindObjectsOfType(typeof(Projectile)).Cast<Projectile>().ToArray();
	}

	// Aims the secondary item with Fire2 held, fires with a Fire1 click, then lets Fire2 go.
	static void Shoot(ItemName item)
	{
		// The item must be enabled and chosen as secondary before Fire2 is pressed, as aiming
		// takes the secondary item.
		SaveData.hero.items[(int)item].enabled = true;
		SaveData.controls.secondary = item;
		Host.SetButton("Fire2", true);
		// 30 frames of aiming before the Fire1 click.
		Host.RunFrames(30);
		Host.SetButton("Fire1", true);
		Host.RunFrames(2);
		Host.SetButton("Fire1", false);
		Host.RunFrame();
		Host.ReleaseAll();
		// One frame after ReleaseAll, so the release of Fire2 is seen before the test goes on.
		Host.RunFrame();
	}

	static Animator HeroAnimator(MainCharacterControl hero)
	{
		return hero.GetComponentInChildren<Animator>();
	}

	[Fact]
	public void AnArrowFliesAndCostsOneArrowAndNoneLeavesWithoutArrows()
	{
		Play.NewGame();
		SaveData.hero.items[(int)ItemName.Arrow].ammo = 3;

		Shoot(ItemName.Arrow);

		Projectile arrow = Assert.Single(Projectiles());
		// One shot costs one arrow: 3 becomes 2.
		Assert.Equal(2, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Vector3 start = arrow.transform.position;
		Host.RunFrames(10);
		// More than 4 m along +z in 10 frames.
		Assert.True(arrow.transform.position.z - start.z > 4f);

		Object.Destroy(arrow.gameObject);
		SaveData.hero.items[(int)ItemName.Arrow].ammo = 0;
		Shoot(ItemName.Arrow);
		Assert.Empty(Projectiles());
		// With no arrows no projectile appears, and the ammo stays 0 rather than going below it.
		Assert.Equal(0, SaveData.hero.items[(int)ItemName.Arrow].ammo);
		Play.NoException();
	}

	[Fact]
	public void ShotsHandTheirHitOnAndABombBlastsWhatIsAround()
	{
		Play.NewGame();
		Ia guard = Play.Guard(new Vector3(0f, 0f, 6f), 0f);
		// Beside the guard, with a minPower of 10 that the arrow is not expected to reach.
		GameObject rock = Breakable(new Vector3(1.5f, 0.5f, 6f), 1f, 10f);
		SaveData.hero.items[(int)ItemName.RegenFruit].ammo = 1;
		SaveData.hero.items[(int)ItemName.Arrow].ammo = 1;
		SaveData.hero.items[(int)ItemName.Bomb].ammo = 1;
		Host.RunFrames(5);

		// a regen fruit heals bosses: a guard it hits is left as it was
		Shoot(ItemName.RegenFruit);
		Host.RunFrames(20);
		Assert.Empty(Projectiles());
		Assert.Equal(Ia.State.Normal, guard.GetState());

		// an arrow knocks out a guard that did not see it coming
		Shoot(ItemName.Arrow);
		Host.RunFrames(20);
		Assert.Equal(Ia.State.Sleep, guard.GetState());
		Assert.True(rock);

		// a bomb explodes where it lands, breaking a rock an arrow could not
		Shoot(ItemName.Bomb);
		Host.RunFrames(60);
		Assert.False(rock);
		Assert.Equal(0, SaveData.hero.items[(int)ItemName.Bomb].ammo);
		Play.NoException();
	}

	[Fact]
	public void ABoSlashFromBehindKnocksOutACalmGuardAndBreaksAWeakBreakable()
	{
		MainCharacterControl hero = Play.NewGame();
		SaveData.hero.items[(int)ItemName.Bo].enabled = true;
		// At 1.7 m in front of the hero, within the slash's reach.
		Ia guard = Play.Guard(new Vector3(0f, 0f, 1.7f), 0f);
		// A minPower of 1 is expected to break under a plain slash.
		GameObject rock = Breakable(new Vector3(0.5f, 1.2f, 0.6f), 0.4f, 1f);
		Host.RunFrames(5);

		Play.Press("Fire1", 3);
		Host.RunFrames(5);
		Assert.Equal(1, HeroAnimator(hero).GetInteger("AttackNumber"));
		Host.RunFrames(15);
		Assert.Equal(Ia.State.Sleep, guard.GetState());
		Assert.False(rock);
		Host.RunFrames(20);
		Assert.Equal(0, HeroAnimator(hero).GetInteger("AttackNumber"));
		Play.NoException();
	}

	[Fact]
	public void ASlashChainsIntoAComboAndAChargedSlashIsAMegaAttackThatBreaksWhatASlashCannot()
	{
		MainCharacterControl hero = Play.NewGame();
		SaveData.hero.items[(int)ItemName.Bo].enabled = true;
		// A minPower of 5 is expected to hold against both blows of the combo and fall only to the
		// charged attack.
		GameObject rock = Breakable(new Vector3(0f, 0.75f, 1.2f), 1.5f, 5f);
		Host.RunFrames(5);

		Play.Press("Fire1", 3);
		Host.RunFrames(14);
		Assert.True(rock);
		// Fire1 again while the slash allows the next blow (its AttackNext curve): the combo goes on at its end
		Play.Press("Fire1");
		Host.RunFrames(15);
		Assert.Equal(2, HeroAnimator(hero).GetInteger("AttackNumber"));
		Host.RunFrames(30);
		Assert.True(rock);
		Assert.Equal(0, HeroAnimator(hero).GetInteger("AttackNumber"));

		// Fire1 held 70 frames charges the slash; AttackNumber 100 is the mega attack.
		Play.Press("Fire1", 70);
		Host.RunFrame();
		Assert.Equal(100, HeroAnimator(hero).GetInteger("AttackNumber"));
		Host.RunFrames(20);
		Assert.False(rock);
		Play.NoException();
	}

	[Fact]
	public void BlockingWithTheGauntletTurnsAShotIntoNoLifeLost()
	{
		MainCharacterControl hero = Play.NewGame();
		SaveData.hero.items[(int)ItemName.MagneticGauntlet].enabled = true;
		GameObject shooter = new GameObject("shooter");
		// The "Guard" tag makes the shot come from a guard.
		shooter.tag = "Guard";
		shooter.transform.position = new Vector3(0f, 1.5f, 8f);
		GameObject crossbow = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Items/crossbow"));
		// SetParent with false keeps the crossbow's local position and rotation under the shooter.
		crossbow.transform.SetParent(shooter.transform, false);
		Weapon weapon = crossbow.GetComponent<Weapon>();
		Vector3 origin = crossbow.transform.Find("origin").position;

		Host.SetButton("Block", true);
		Host.RunFrames(5);
		// Shoot returning true means a bolt left the crossbow.
		Assert.True(weapon.Shoot(origin, hero.transform.position + Vector3.up * 0.5f));
		Host.RunFrames(25);
		// Blocking keeps the hero at 5 lives.
		Assert.Equal(5f, SaveData.hero.life);
		Assert.True(HeroAnimator(hero).GetBool("IsBlocking"));

		Host.ReleaseAll();
		// 100 frames for the block to end and the crossbow to be ready again.
		Host.RunFrames(100);
		Assert.True(weapon.Shoot(origin, hero.transform.position + Vector3.up * 0.5f));
		Host.RunFrames(30);
		// Unblocked, the same shot costs one life.
		Assert.Equal(4f, SaveData.hero.life);
		Play.NoException();
	}

	[Fact]
	// (the Grow melody is tested with the growing plant it grows, in ObjectTests)
	public void TheFluteMelodiesAdvanceTheDayAndPutAWanderingGuardToSleep()
	{
		MainCharacterControl hero = Play.NewGame();
		Ia guard = Play.Guard(new Vector3(0f, 0f, 6f), 0f);
		DayManager day = DayManager.Get();
		float t0 = day.normalizedTime;
		Host.RunFrames(60);
		// The day's own progress over 60 frames, the baseline the melody has to beat.
		float alone = day.normalizedTime - t0;

		// the flute as secondary item: Fire2 takes it out and plays the chosen melody
		SaveData.hero.items[(int)ItemName.Flute].enabled = true;
		SaveData.controls.secondary = ItemName.Flute;
		SaveData.controls.music = MusicName.DayNight;
		Play.Press("Fire2");
		Assert.True(hero.IsAiming());
		float t1 = day.normalizedTime;
		Host.RunFrames(60);
		// The melody must gain more than 0.05 of a day over the baseline in the same 60 frames.
		Assert.True(day.normalizedTime - t1 > alone + 0.05f);
		// The day melody is not expected to put the guard to sleep.
		Assert.Equal(Ia.State.Normal, guard.GetState());

		// the pause menu opened and closed: the time scale eases back to 1 over the next frames
		Play.Press("Start");
		Host.RunFrames(4);
		Play.Press("Start");
		Host.RunFrames(7);

		// a noise near the guard makes it wander
		Object.Instantiate(Resources.Load("Prefabs/Utils/SoundEcho"), guard.transform.position + Vector3.forward, Quaternion.identity);
		Host.RunFrames(2);
		Assert.Equal(Ia.State.Wonder, guard.GetState());
		// The melody changes while the flute is still out, without pressing Fire2 again.
		SaveData.controls.music = MusicName.Sleep;
		Host.RunFrames(120);
		Assert.Equal(Ia.State.Sleep, guard.GetState());

		// A second Fire2 press puts the flute away.
		Play.Press("Fire2");
		Host.RunFrame();
		Assert.False(hero.IsAiming());
		Play.NoException();
	}
}

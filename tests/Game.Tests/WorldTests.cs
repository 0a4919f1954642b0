// Day and night, music, water contact and the ambient world, in a level as the game runs it.
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// Sets a day period of 6 starting at 0.4, then checks day values, full night near 0.95 and the
	/// return to day at 0.4 after the clock wraps round.
	/// </summary>
	[Fact]
	public void NightFallsAndDayComesBackWithTheSunAndTheLanterns()
	{
		Play.NewGame();
		GameObject lantern = new GameObject("lantern");
		GameObject lanternLight = new GameObject("light");
		lanternLight.transform.parent = lantern.transform;
		Light lamp = lanternLight.AddComponent<Light>();
		// The Light sits on a child of the object holding Lantern; the asserts expect Lantern to
		// drive that child light to 0 by day and 1 by night.
		lantern.AddComponent<Lantern>();
		DayManager day = DayManager.Get();
		Light sun = day.transform.Find("sun/subSun").GetComponent<Light>();
		Light moon = day.transform.Find("moon/subMoon").GetComponent<Light>();
		SkyPreset sky = day.skyPresetGameObject.GetComponent<SkyPreset>();
		day.period = 6f;
		day.normalizedTime = 0.4f;
		// a scene holding no local sky: the sky alone lights it
		DayManager plain = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/Managers/dayManager"))).GetComponent<DayManager>();
		// With no local sky preset, this second manager's sun is still expected at full intensity
		// by day, lit by the sky alone.
		plain.localSkyPresetGameObject = null;
		plain.period = 6f;
		plain.normalizedTime = 0.4f;
		// runs frames until the time of day goes past t, round the clock if needed
		void RunUntil(float t)
		{
			float before;
			// Stops only on the frame that carries the time from below t to t or beyond; started
			// above t, as at 0.95 aiming for 0.4, it keeps running past the wrap to 0 and stops
			// when 0.4 is reached again.
			do
			{
				before = day.normalizedTime;
				Host.RunFrame();
			}
			while (!(before < t && day.normalizedTime >= t));
		}

		Host.RunFrames(50);
		// Fifty frames are expected to move the clock by a sixth of a cycle with period 6, so 0.4
		// becomes about 0.567, checked to two decimals.
		Assert.Equal(0.4f + 1f / 6f, day.normalizedTime, 2);
		Assert.Equal(0f, day.GetNightFactor());
		Assert.Equal(1f, sun.intensity, 3);
		Assert.Equal(1f, plain.transform.Find("sun/subSun").GetComponent<Light>().intensity, 3);
		// Sun height above 600 by day and below 0 by night shows the sun object moving round the
		// scene, not only dimming.
		Assert.True(sun.transform.position.y > 600f);
		Assert.True(RenderSettings.fogColor == sky.fogDay);
		Assert.Equal(0f, lamp.intensity);

		// From about 0.567 this runs on to 0.95, where the night factor is expected to be exactly
		// 1, the moon lit and the fog switched to the night preset.
		RunUntil(0.95f);
		Assert.Equal(1f, day.GetNightFactor());
		Assert.True(sun.intensity < 0.01f && moon.intensity > 0.3f);
		Assert.True(sun.transform.position.y < 0f);
		Assert.True(RenderSettings.fogColor == sky.fogNight);
		Assert.Equal(1f, lamp.intensity);

		// Reaching 0.4 again needs the wrap past 1, so lights and lantern are checked after a full
		// cycle.
		RunUntil(0.4f);
		Assert.Equal(0f, day.GetNightFactor());
		Assert.Equal(1f, sun.intensity, 3);
		Assert.Equal(0f, lamp.intensity);
		Play.NoException();
	}

	/// <summary>
	/// A music zone replaces the ocean theme, the master volume scales the result, the theme
	/// returns once the zone is gone, and Start pauses and resumes the music.
	/// </summary>
	[Fact]
	public void TheHighestMusicPlaysAndPausesInTheMenu()
	{
		Play.NewGame();
		AudioSource source = MusicManager.Get().GetComponent<AudioSource>();
		Assert.Equal("oceanTheme", source.clip.name);
		Assert.True(source.isPlaying);

		GameObject zone = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Utils/musicZone"));
		zone.GetComponent<MusicZone>().music = (AudioClip)Resources.Load("Musics/Flute/musicLia");
		// After 30 frames the clip is unchanged but its volume is already under 0.4, so the change
		// goes through a fade-out; 60 more frames finish the switch.
		Host.RunFrames(30);
		Assert.Equal("oceanTheme", source.clip.name);
		Assert.True(source.volume < 0.4f);
		Host.RunFrames(60);
		Assert.Equal("musicLia", source.clip.name);
		Assert.True(source.isPlaying);

		MasterManager.Get().masterMusicVolume = 0.5f;
		Host.RunFrames(120);
		// Volume settles at the master volume times the manager's correction factor, here 0.5 ×
		// correctionFactor, to two decimals.
		Assert.Equal(0.5f * MusicManager.Get().correctionFactor, source.volume, 2);

		Object.Destroy(zone);
		Host.RunFrames(120);
		Assert.Equal("oceanTheme", source.clip.name);

		// Press holds Start for one frame; five more frames let the menu state take hold before
		// the pause is checked, and a second press resumes play.
		Play.Press("Start");
		Host.RunFrames(5);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.False(source.isPlaying);
		Play.Press("Start");
		Host.RunFrames(5);
		Assert.True(source.isPlaying);
		Play.NoException();
	}

	[Fact]
	public void TheHeroFallingIntoWaterSplashesAndRipples()
	{
		MainCharacterControl hero = Play.NewGame();
		GameObject water = new GameObject("water");
		water.tag = "Water";
		water.layer = LayerMask.NameToLayer("Water");
		water.transform.position = new Vector3(20f, 1f, 0f);
		BoxCollider volume = water.AddComponent<BoxCollider>();
		// Centre offset −1 and height 2 put the box from y −1 to y 1, so the surface is at y 1,
		// five units under the hero placed at y 6.
		volume.center = new Vector3(0f, -1f, 0f);
		volume.size = new Vector3(10f, 2f, 10f);
		volume.isTrigger = true;
		ParticleSystem ripples = GameObject.Find("ripples(Clone)").GetComponent<ParticleSystem>();
		ParticleSystem droplets = hero.transform.Find("droplets").GetComponent<ParticleSystem>();
		hero.transform.position = new Vector3(20f, 6f, 0f);

		GameObject splash = null;
		// Polls up to 120 frames for the splash spawned on contact; if none appears, the next
		// assert fails on null.
		for (int i = 0; i < 120 && splash == null; i++)
		{
			Host.RunFrame();
			splash = GameObject.Find("waterSplashDroplets(Clone)");
		}
		Assert.NotNull(splash);
		Host.RunFrames(20);
		Assert.True(splash.transform.Find("splash").localScale.y > 0.5f);
		Assert.True(splash.transform.localScale.x > 0.5f);
		Assert.True(ripples.emissionRate > 0f);
		// Ripples sit at 1.01, just above the surface height of 1 worked out for the box.
		Assert.Equal(1.01f, ripples.transform.position.y, 3);
		Assert.True(droplets.emissionRate > 0f);
		Host.RunFrames(120);
		// Unity's overloaded == makes a destroyed object compare equal to null, so this checks the
		// splash has removed itself.
		Assert.True(splash == null);
		Play.NoException();
	}

	/// <summary>
	/// Builds one of each ambient component by hand, samples their state after two frames, runs 25
	/// more and checks each moved, grew or held its place.
	/// </summary>
	[Fact]
	public void TheAmbientWorldMovesOverFrames()
	{
		Play.NewGame();
		Transform cam = Camera.main.transform;
		GameObject sky = new GameObject("clouds");
		sky.transform.position = new Vector3(0f, 300f, 0f);
		CloudGenerator clouds = sky.AddComponent<CloudGenerator>();
		clouds.cloud = (GameObject)Resources.Load("Prefabs/Nature/cloud");
		clouds.nbClouds = 3;
		SunControl sun = new GameObject("sun").AddComponent<SunControl>();
		MeshRenderer body = new GameObject("body").AddComponent<MeshRenderer>();
		body.sharedMaterial = new Material(Shader.Find("Custom/Crowd"));
		Crowd crowd = new GameObject("crowd").AddComponent<Crowd>();
		body.transform.parent = crowd.transform;
		FloatingObject buoy = new GameObject("buoy").AddComponent<FloatingObject>();
		// With zeroAltitude false the buoy bobs around its own height of 2, checked within 1.5 to
		// 2.5; the raft, left at the default, is expected near y 0 with x and z kept at 3.
		buoy.zeroAltitude = false;
		buoy.transform.localPosition = new Vector3(3f, 2f, 3f);
		FloatingObject raft = new GameObject("raft").AddComponent<FloatingObject>();
		raft.transform.localPosition = new Vector3(3f, 2f, 3f);
		WindCurlGenerator wind = new GameObject("wind").AddComponent<WindCurlGenerator>();
		wind.windCurl = (GameObject)Resources.Load("Prefabs/Effects/windCurl");
		wind.period = 0.1f;
		Impact impact = new GameObject("impact").AddComponent<Impact>();
		impact.lifeTime = 1f;
		GameObject walker = new GameObject("walker");
		walker.AddComponent<Animator>();
		walker.AddComponent<IKCorrect>();
		walker.AddComponent<RandomAnimatorStart>().animStateName = "walk";
		Animation door = new GameObject("door").AddComponent<Animation>();
		door.AddClip(new AnimationClip(), "open");
		door.AddClip(new AnimationClip(), "close");
		GameplayAnimation gameplay = door.gameObject.AddComponent<GameplayAnimation>();

		// Two frames let each component run its start-up before the reference values are taken, so
		// the later changes come from per-frame updates.
		Host.RunFrames(2);
		Vector3 cloudAt = sky.transform.GetChild(0).position;
		float buoyY = buoy.transform.position.y;
		Vector3 impactScale = impact.transform.localScale;
		Quaternion sunAt = sun.transform.rotation;
		Host.RunFrames(25);

		Assert.Equal(3, sky.transform.childCount);
		foreach (Transform c in sky.transform)
		{
			Vector3 fromCamera = c.position - cam.position;
			// Each cloud is expected at a horizontal distance of 2000 from the camera, to the
			// nearest unit, and at the generator's height of 300.
			Assert.Equal(2000f, new Vector2(fromCamera.x, fromCamera.z).magnitude, 0);
			Assert.Equal(300f, c.position.y, 3);
			Assert.StartsWith("clouds", c.GetComponentInChildren<MeshRenderer>().sharedMaterial.name);
		}
		Assert.NotEqual(cloudAt, sky.transform.GetChild(0).position);
		// The sun is expected to turn 18 degrees over the 25 frames, checked to one decimal.
		Assert.Equal(18f, Quaternion.Angle(sunAt, sun.transform.rotation), 1);
		Assert.Equal(1f, body.material.GetColor("_ColorTorso").a);
		Assert.InRange(crowd.transform.localScale.x, 0.95f, 1.05f);
		Assert.NotEqual(buoyY, buoy.transform.position.y);
		Assert.InRange(buoy.transform.position.y, 1.5f, 2.5f);
		Assert.Equal(new Vector2(3f, 3f), new Vector2(raft.transform.position.x, raft.transform.position.z));
		Assert.InRange(raft.transform.position.y, -0.5f, 0.5f);
		Assert.True(impact.transform.localScale.x > impactScale.x);
		Assert.Equal(-0.5f, walker.GetComponent<Animator>().GetIKPosition(AvatarIKGoal.LeftFoot).y, 4);
		// Curls are looked for under Utils.GetDynamicTransform, not under the generator, so the
		// generator is expected to parent its instances there.
		GameObject[] curls = Utils.GetDynamicTransform().Cast<Transform>().Where(t => t.name == "windCurl(Clone)").Select(t => t.gameObject).ToArray();
		Assert.NotEmpty(curls);
		Assert.True(curls[0].GetComponentInChildren<Animation>().isPlaying);
		gameplay.LaunchOn();
		Assert.True(door.IsPlaying("open"));
		gameplay.LaunchOff();
		Assert.True(door.IsPlaying("close"));

		Host.RunFrames(60);
		// With lifeTime 1 the impact is expected to have destroyed itself after 60 more frames;
		// the null check relies on Unity's == for destroyed objects.
		Assert.True(impact == null);
		Play.NoException();
	}
}

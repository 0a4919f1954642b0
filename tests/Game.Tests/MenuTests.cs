/*
 * Drives the game's menus through a simulated host, one frame at a time. Each test sets input axes
 * and buttons on Host, runs frames, then checks the drawn GUI, the game state, the player prefs
 * and the files written to disk. Move and Highlighted are the shared steps: Move pushes the stick
 * once per entry, and Highlighted reads the single entry drawn in the highlight style. Each test
 * starts the game itself with Play.Start or Play.NewGame and walks the menus as a player would.
 * Each Move count therefore depends on the entry order that the earlier asserts establish.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class MenuTests
{
	// Moves the menu's highlight down (steps > 0) or up, one push of the stick a step.
	static void Move(int steps)
	{
		// Mathf.Abs means the sign only picks the direction: Move(-1) and Move(1) are each one
		// push, and Move(0) does nothing.
		for (int i = 0; i < Mathf.Abs(steps); i++)
		{
			// A negative Vertical axis is the stick pushed down. The release and the frame after
			// it leave a rest frame between pushes, so each step counts as a separate push.
			Host.SetAxis("Vertical", steps > 0 ? -1f : 1f);
			Host.RunFrame();
			Host.ReleaseAll();
			Host.RunFrame();
		}
	}

	/// <summary>
	/// Single throws unless exactly one drawn GUI item has the PadHoverButton style, so this also
	/// checks that one and only one entry is highlighted.
	/// </summary>
	static string Highlighted()
	{
		return Host.DrawnGUI.Single(i => i.style == "PadHoverButton").text;
	}

	/// <summary>
	/// From New game, one step up wraps to Quit at the end of the list and another reaches Website.
	/// A positive scroll wheel then moves up once more, to Credits.
	/// </summary>
	[Fact]
	public void TheTitleMenuHighlightWrapsAndScrollsAndItsEntriesQuitOpenTheWebsiteAndTheCredits()
	{
		Play.Start();
		Assert.Equal("New game", Highlighted());

		Move(-1);
		Assert.Equal("Quit", Highlighted());
		Play.Press("Fire1");
		Assert.True(Host.QuitRequested);
		// The flag stays set on the host, so it is cleared before the test goes on.
		Host.QuitRequested = false;

		Move(-1);
		Assert.Equal("Website", Highlighted());
		Play.Press("Fire1");
		Assert.Contains(Host.Log, l => l.Contains("http://www.gamestudio.example/"));

		// A positive wheel value moves the highlight like one push up. The release and rest frame
		// are the same as in Move.
		Host.SetAxis("Mouse ScrollWheel", 0.1f);
		Host.RunFrame();
		Host.ReleaseAll();
		Host.RunFrame();
		Assert.Equal("Credits", Highlighted());
		Play.Press("Fire1");
		// The 150 frames give the credits level time to load before its name is read.
		Host.RunFrames(150);
		Assert.Equal("credits", Application.loadedLevelName);
		Play.NoException();
	}

	/// <summary>
	/// Start toggles the pause menu. While paused, the time scale is zero and the played time does
	/// not grow over 30 frames.
	/// </summary>
	[Fact]
	public void StartInPlayOpensThePauseMenuAndStopsTimeStartAgainResumes()
	{
		Play.NewGame();

		Play.Press("Start");
		Host.RunFrame();
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Back to game", Highlighted());
		float played = SaveData.playedTime;
		Host.RunFrames(30);
		Assert.Equal(played, SaveData.playedTime);

		Play.Press("Start");
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		Assert.Equal(1f, Time.timeScale);
		// Once the game resumes, no pause entry is drawn any more.
		Assert.DoesNotContain(Play.Drawn(), t => t == "Back to game");
	}

	/// <summary>
	/// Two steps down from New game open Options. One step up and Fire1 set Language to 0, which is
	/// French here, going by Retour. One step back down and Fire1 flip CameraYFactor to -1, and
	/// Fire2 returns to the title menu, now in French.
	/// </summary>
	[Fact]
	public void ChoosingFrenchInTheOptionsMakesTheMenuFrenchAndTheCameraAxisCanBeInverted()
	{
		Play.Start();
		Move(2);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Contains("Axe Y Camera: Normal", Play.Drawn());

		Move(-1);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(0, PlayerPrefs.GetInt("Language"));
		Assert.Contains("Retour", Play.Drawn());

		Move(1);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(-1f, PlayerPrefs.GetFloat("CameraYFactor"));
		Assert.Contains("Axe Y Camera: Inverse", Play.Drawn());

		Play.Press("Fire2");
		Host.RunFrame();
		Assert.Contains("Nouvelle partie", Play.Drawn());
		// The prefs file holds one tab-separated entry per line: a type letter, the key and the
		// value, here the float -1.
		Assert.Contains("f\tCameraYFactor\t-1", File.ReadAllText("playerprefs.txt"));
	}

	/// <summary>
	/// Slots are numbered from 0, so Move(2) from the first slot picks slot2.sav, and the load
	/// menu's third button then shows that save.
	/// </summary>
	[Fact]
	public void SavingToSlot2AtASavePointWritesTheSlotAndTheLoadMenuShowsItsPlaceAndPlayedTime()
	{
		MainCharacterControl hero = Play.NewGame();
		hero.SetPosition(GameObject.FindGameObjectWithTag("SavePoint").transform.position);
		Host.RunFrames(5);

		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(MenuManager.MenuState.Save, MenuManager.Get().GetState());
		Move(2);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.True(File.Exists("slot2.sav"));
		Assert.True(File.Exists("slot2.sav.png"));
		// 0x89 is the first byte of the PNG signature, so the screenshot file starts as a PNG
		// image.
		Assert.Equal(0x89, File.ReadAllBytes("slot2.sav.png")[0]);
		// This is the label the load menu should show: the place name, then the played time as
		// Utils.FormatSeconds writes it.
		string saved = "Thieves' Guild " + Utils.FormatSeconds(SaveData.playedTime);

		// Fire2 leaves the save menu, Start opens the pause menu, and two steps down reach the
		// entry that opens the load menu.
		Play.Press("Fire2");
		Play.Press("Start");
		Move(2);
		Play.Press("Fire1");
		Host.RunFrame();
		// The first five buttons drawn are the five slots, in slot order.
		string[] slots = Host.DrawnGUI.Where(i => i.kind == "Button").Select(i => i.text).Take(5).ToArray();
		Assert.Equal(new[] { "Empty slot", "Empty slot", saved, "Empty slot", "Empty slot" }, slots);
		// the slot's screenshot is read back from its file (the screen's size), not the 8x8 image of a failed read
		object slot = ((System.Collections.IList)typeof(MenuManager).GetField("saves", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MenuManager.Get()))[2];
		// The private saves list is read by reflection; its index 2 is slot2.
		Assert.Equal(Screen.width, ((Texture2D)slot.GetType().GetField("screenshot").GetValue(slot)).width);
		Play.NoException();
	}

	/// <summary>
	/// The test saves straight to slot1 with the hero at (5,0,5) holding 120 money, then changes
	/// the money and the level. It then loads slot1 through the pause menu, the load entry and the
	/// second slot.
	/// </summary>
	[Fact]
	public void LoadingASlotFromThePauseMenuRestoresTheMoneyTheLevelAndThePlace()
	{
		MainCharacterControl hero = Play.NewGame();
		hero.SetPosition(new Vector3(5f, 0f, 5f));
		Host.RunFrames(5);
		Vector3 place = hero.transform.position;
		SaveData.hero.money = 120;
		MasterManager.mainCameraControl.TakeScreenshot();
		SaveLoadManager.Get().Save("slot1.sav", true);
		// The money is changed after the save, so only the load can bring back 120.
		SaveData.hero.money = 5;
		StoryManager.Get().LoadLevel("greenIsland");
		Host.RunFrames(200);
		Assert.Equal("greenIsland", Application.loadedLevelName);

		Play.Press("Start");
		// Two steps down from Back to game reach the load entry; one step inside the load menu
		// picks slot1.
		Move(2);
		Play.Press("Fire1");
		Move(1);
		Play.Press("Fire1");
		Host.RunFrames(200);

		Assert.Equal("thiefGuild", Application.loadedLevelName);
		Assert.Equal("thiefGuild", SaveData.level);
		Assert.Equal(120, SaveData.hero.money);
		Assert.Equal(GameManager.GameState.Game, GameManager.GetGameState());
		// The hero must be back within 0.1 of where it stood when the save was made.
		Assert.True((MasterManager.player.transform.position - place).magnitude < 0.1f);

		// a level loaded by name keeps the loaded data
		SaveLoadManager.Get().LoadLevel("greenIsland");
		Host.RunFrames(200);
		Assert.Equal("greenIsland", Application.loadedLevelName);
		Assert.Equal(120, SaveData.hero.money);
		Play.NoException();
	}

	[Fact]
	public void ALevelExitTakesTheHeroToItsLevelAtTheEntryOfTheSameIdWhoseZoneIsNamedAndVisited()
	{
		MainCharacterControl hero = Play.NewGame();
		LevelLoader exit = GameObject.FindGameObjectWithTag("LevelLoader").GetComponent<LevelLoader>();
		// One unit below the exit's position is close enough for the exit to offer Go to Green
		// Island.
		hero.SetPosition(exit.transform.position - Vector3.up);
		Host.RunFrames(5);
		Assert.Contains("Go to Green Island", Play.Drawn());

		Play.Press("Fire1");
		Host.RunFrames(250);

		Assert.Equal("greenIsland", Application.loadedLevelName);
		Assert.Equal("greenIsland", SaveData.level);
		// In the new level the entry is found by the same tag. The hero must stand in front of it:
		// within 5 degrees of its forward direction and 1.8 to 2.5 units away on the ground plane.
		Transform entry = GameObject.FindGameObjectWithTag("LevelLoader").transform;
		Vector3 toHero = MasterManager.player.transform.position - entry.position;
		// Height is dropped, so only the ground distance and the angle count.
		toHero.y = 0f;
		Assert.True(Vector3.Angle(entry.forward, toHero) < 5f && toHero.magnitude > 1.8f && toHero.magnitude < 2.5f);
		Assert.Equal("Visited", SaveData.story["greenIslandVisited"]);
		Assert.Contains("Green Island", Play.Drawn());
		Play.NoException();
	}

	[Fact]
	public void WalkingIntoALoadingZoneLoadsItsLevel()
	{
		MainCharacterControl hero = Play.NewGame();
		// The zone is built as a level would hold it: tag LoadingZone, a trigger box, and the
		// level it leads to.
		GameObject zone = new GameObject("zoneToGreenIsland");
		zone.tag = "LoadingZone";
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.AddComponent<LoadingZone>().levelName = "greenIsland";
		zone.transform.position = new Vector3(0f, 1f, 3f);

		// Standing the hero under the zone's centre is enough for the level load to start within
		// 250 frames.
		hero.SetPosition(zone.transform.position - Vector3.up);
		Host.RunFrames(250);

		Assert.Equal("greenIsland", Application.loadedLevelName);
		Assert.Equal("greenIsland", SaveData.level);
		Play.NoException();
	}

	[Fact]
	public void AFileThatIsNotASaveIsRefusedAndTheGameKeepsItsData()
	{
		Play.NewGame();
		SaveData.hero.money = 42;
		// These bytes are not a save. LoadSaveDataOnly must return false and leave the money at
		// the 42 set just before.
		File.WriteAllBytes("slot3.sav", new byte[] { 0, 1, 0, 0, 0, 255, 255, 255, 255, 1, 7, 42, 13, 200 });

		Assert.False(SaveLoadManager.Get().LoadSaveDataOnly("slot3.sav"));
		Assert.Equal(42, SaveData.hero.money);
	}
}

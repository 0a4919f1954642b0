// The HUD, the item and flute wheels, the link device, notifications, missions and the debug keys,
// played from a new game through the game's own managers and read in what OnGUI drew.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

public class HudTests
{
	/// <summary>
	/// Every GUI item drawn last frame with the given image. Each heart, bar or icon is one item,
	/// so counts and widths can be checked.
	/// </summary>
	static GuiItem[] Drawn(string image)
	{
		return Host.DrawnGUI.Where(i => i.image == image).ToArray();
	}

	static bool Shows(string text)
	{
		// Matches a whole drawn text, not a part of one. That is why Shows("10") stays false while
		// only "7" is on screen.
		return Play.Drawn().Contains(text);
	}

	// Holds the axes for one frame, then lets everything go.
	static void Hold(float horizontal, float vertical, string button = null)
	{
		Host.SetAxis("Horizontal", horizontal);
		Host.SetAxis("Vertical", vertical);
		if (button != null)
		{
			Host.SetButton(button, true);
		}
		Host.RunFrame();
		// Releasing after the frame makes each call a single push. The next call then reads as a
		// new direction or a new press.
		Host.ReleaseAll();
	}

	static GameObject Tagged(string name, string tag, Transform parent, Vector3 position)
	{
		GameObject g = new GameObject(name);
		g.tag = tag;
		g.transform.parent = parent;
		// The position is set after the parent, so the object keeps the world position given,
		// whatever the parent's place.
		g.transform.position = position;
		return g;
	}

	[Fact]
	public void TheHudDrawsLifeStaminaAirMoneyAndTheSecondItemAndHidesInMenusAndWithH()
	{
		Play.NewGame();
		SaveData.hero.life = 3;
		SaveData.hero.money = 10;
		SaveData.hero.EnableItem(ItemName.Bo);
		SaveData.hero.EnableItem(ItemName.Arrow);
		SaveData.hero.items[(int)ItemName.Arrow].ammo = 7;
		SaveData.controls.secondary = ItemName.Arrow;
		SaveData.hero.EnableItem(ItemName.Gauntlet);
		SaveData.hero.EnableItem(ItemName.Fins);
		// The climb and swim forces are untouched since the new game, so neither bar is drawn.
		Host.RunFrames(10);
		Assert.Empty(Drawn("forceTex"));
		Assert.Empty(Drawn("swimTex"));
		SaveData.hero.climbForce = SaveData.hero.climbForceMax / 2f;
		SaveData.hero.swimForce = SaveData.hero.swimForceMax / 4f;
		Host.RunFrame();
		// Half the climb force gives about 96 of the 192 pixels, and a quarter of the swim force
		// about 48. The ranges leave room for rounding and the frame's update.
		Assert.InRange(Drawn("forceTex").Single().rect.width, 90f, 110f);	// of 192 when full
		Assert.InRange(Drawn("swimTex").Single().rect.width, 45f, 60f);

		GuiItem[] hearts = Drawn("lifeTex");
		// Five hearts are drawn for a life of 3, and only three of them are white.
		Assert.Equal(5, hearts.Length);
		Assert.Equal(3, hearts.Count(h => h.color == Color.white));
		Assert.Single(Drawn("arrowIcon"));
		Assert.True(Shows("7"));
		// The money is not drawn as soon as it changes. It shows within the next 15 frames.
		Assert.False(Shows("10"));
		Host.RunFrames(15);
		Assert.True(Shows("10"));

		Play.Press("H");
		Assert.Empty(Drawn("lifeTex"));
		// A frame between the two presses, so the second H is read as a new press that shows the
		// HUD again.
		Host.RunFrame();
		Play.Press("H");
		Assert.Equal(5, Drawn("lifeTex").Length);

		Play.Press("Start");
		Host.RunFrames(2);
		Assert.Equal(GameManager.GameState.Menu, GameManager.GetGameState());
		Assert.Empty(Drawn("lifeTex"));
		Play.NoException();
	}

	[Fact]
	public void ASignInReachIsPromptedAndLookedCloselyOnceItsPrerequisiteIsSaid()
	{
		Play.NewGame();
		GameObject sign = new GameObject("sign");
		sign.AddComponent<Text>().prerequisiteDialogKey = "apple";
		// The lookable sits on the hero inside a 4 m trigger box. It is a child of the sign, so
		// its Text is reached through the parent.
		GameObject lookable = Tagged("lookable", "Lookable", sign.transform, MasterManager.player.transform.position);
		lookable.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
		lookable.GetComponent<BoxCollider>().isTrigger = true;
		Host.RunFrames(10);
		Assert.Equal(Action.Look, MasterManager.playerControl.action);
		Assert.True(Shows("Look"));

		// Once the prerequisite dialog is said, the prompt changes from "Look" to "Look closely".
		SaveData.dialogs["apple"] = "Said";
		Host.RunFrames(2);
		Assert.True(Shows("Look closely"));
	}

	[Fact]
	public void TheWeaponWheelSetsAnOwnedItemAndEatsAnAppleAtOnce()
	{
		Play.NewGame();
		SaveData.hero.EnableItem(ItemName.Arrow);
		SaveData.hero.EnableItem(ItemName.Stones);
		Play.Press("Weapon Menu");
		Assert.Equal(GameManager.InGameState.WeaponMenu, GameManager.GetInGameState());
		Assert.True(Cursor.visible);
		Assert.Single(Drawn("stoneIcon"));
		Assert.Empty(Drawn("grapleIcon"));
		Assert.True(Shows("Choose the item"));

		// Right is the grapple, which is not owned. Firing there sets nothing and the wheel stays
		// open.
		Hold(1f, 0f, "Fire1");	// the grapple, not owned
		Assert.Equal(ItemName.None, SaveData.controls.secondary);
		Assert.Equal(GameManager.InGameState.WeaponMenu, GameManager.GetInGameState());
		Hold(0f, 1f);
		// The stick is centred when Fire1 is pressed, yet Stones is chosen. The wheel keeps the
		// last direction held.
		Hold(0f, 0f, "Fire1");
		Assert.Equal(ItemName.Stones, SaveData.controls.secondary);
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());

		SaveData.hero.EnableItem(ItemName.Apple);
		SaveData.hero.items[(int)ItemName.Apple].ammo = 2;
		SaveData.hero.life = 3;
		Host.RunFrames(2);
		Play.Press("Weapon Menu");
		// Up-left is the apple. It is eaten at once: life 3 becomes 4 and ammo 2 becomes 1, and
		// the second item stays Stones.
		Hold(-1f, 1f, "Fire1");
		Assert.Equal(4f, SaveData.hero.life);
		Assert.Equal(1, SaveData.hero.items[(int)ItemName.Apple].ammo);
		Assert.Equal(ItemName.Stones, SaveData.controls.secondary);
		Play.NoException();
	}

	[Fact]
	public void TheFluteWheelOffersOnlyTheLearnedMelodies()
	{
		Play.NewGame();
		SaveData.hero.EnableItem(ItemName.Flute);
		SaveData.controls.secondary = ItemName.Flute;
		SaveData.inventory["musicLia"] = 1;
		SaveData.inventory["musicGrow"] = 1;
		// With the flute in hand, Weapon Menu opens the flute wheel instead of the item wheel.
		Play.Press("Fire2");	// the hero takes the flute
		Play.Press("Weapon Menu");
		Assert.Equal(GameManager.InGameState.FluteMenu, GameManager.GetInGameState());
		Assert.Single(Drawn("musicLiaIcon"));
		Assert.Single(Drawn("musicGrowIcon"));
		Assert.Empty(Drawn("musicSleepIcon"));

		Hold(1f, 1f, "Fire1");	// Sleep, not learned
		Assert.Equal(GameManager.InGameState.FluteMenu, GameManager.GetInGameState());
		// Down-left is Grow. The up-right Sleep was refused above because it is not learned.
		Hold(-1f, -1f, "Fire1");
		Assert.Equal(MusicName.Grow, SaveData.controls.music);
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
	}

	[Fact]
	public void TheLinkDeviceOpensOnceFoundAndMarksAMissionReadWhenOpened()
	{
		Play.NewGame();
		SaveData.hero.EnableMission("theEgg");
		// Without linkFound in the story, Inventory leaves the game in Play.
		Play.Press("Inventory");
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());

		SaveData.story["linkFound"] = string.Empty;
		Host.RunFrame();
		Play.Press("Inventory");
		Assert.Equal(GameManager.InGameState.LinkMenu, GameManager.GetInGameState());
		Assert.True(Shows("Missions"));
		Assert.True(Shows("Inventory"));
		// Fire1 opens the first entry, Missions. The new mission is listed unread with the
		// new-mail icon.
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.True(Shows("The egg"));
		Assert.Single(Drawn("newMailIcon"));
		Assert.False(SaveData.hero.missions[0].read);

		// Opening the mission shows it alone and only then marks it read.
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(MenuSaveData.Menu.SingleMessage, SaveData.menu.linkCurrentMenu);
		Assert.True(Shows("Reward: 50"));
		Assert.True(SaveData.hero.missions[0].read);

		// Each Fire2 backs out one level: the message, then the missions, then the main menu, and
		// the last one closes the link.
		Play.Press("Fire2");
		Host.RunFrame();
		Play.Press("Fire2");
		Host.RunFrame();
		Assert.Equal(MenuSaveData.Menu.Main, SaveData.menu.linkCurrentMenu);
		Play.Press("Fire2");
		Assert.Equal(GameManager.InGameState.Play, GameManager.GetInGameState());
		Play.NoException();
	}

	[Fact]
	public void TheLinkMapShowsTheFloorsFoundPointsAndTheWorld()
	{
		Play.NewGame();
		Transform level = GameObject.FindGameObjectWithTag("Level").transform;
		Tagged("groundFloor", "MapFloor", level, new Vector3(0f, -10f, 0f));
		Tagged("upstairs", "MapFloor", level, new Vector3(0f, 10f, 0f));
		MapPoint point = Tagged("point", "MapPoint", level, new Vector3(10f, 0f, -10f)).AddComponent<MapPoint>();
		point.mapName = "thiefGuild";
		point.nameKey = "greenIsland";
		// The zone is outside the level. With pirateIslandVisited set, its level is named on the
		// world map.
		Tagged("zone", "LoadingZone", null, new Vector3(300f, 0f, 300f)).AddComponent<LoadingZone>().levelName = "pirateIsland";
		SaveData.story["linkFound"] = string.Empty;
		SaveData.story["pirateIslandVisited"] = string.Empty;
		Play.Press("Inventory");
		// Down twice, with a released frame between, moves to the third entry, the map.
		Hold(0f, -1f);
		Hold(0f, 0f);
		Hold(0f, -1f);
		Play.Press("Fire1");
		Host.RunFrame();
		Assert.Equal(MenuSaveData.Menu.Map, SaveData.menu.linkCurrentMenu);
		Assert.True(Shows("Thieves' Guild"));
		// The point's name stays hidden until thiefGuildMap is found.
		Assert.True(Shows("You don't have the map of this place"));

		SaveData.story["thiefGuildMap"] = "Found";
		Host.RunFrame();
		Assert.True(Shows("Green Island"));
		Assert.Equal(2, Drawn("mapAvatarIcon").Length);	// the hero on the map and beside its floor
		// Weapon Menu in the map changes the floor shown. The point's name and the avatar beside
		// the floor both disappear.
		Play.Press("Weapon Menu");
		Assert.Equal(1, HUDManager.Get().GetComponent<MapCamera>().GetFloor());
		Assert.False(Shows("Green Island"));
		Assert.Single(Drawn("mapAvatarIcon"));

		// Holding Block for 120 frames zooms out to the world map.
		Host.SetButton("Block", true);
		Host.RunFrames(120);
		Host.ReleaseAll();
		Host.RunFrame();
		Assert.True(Shows("World map"));
		Assert.True(Shows("Pirate Island"));
		Play.NoException();
	}

	[Fact]
	public void NotificationsShowTheLocationTitleAndTheNewMissionHint()
	{
		Play.NewGame();
		Transform level = Tagged("greenIsland", "Level", null, Vector3.zero).transform;
		// The zone is scaled to 100 around the camera, so the view is inside it. Within 70 frames
		// its level's title shows and the visit is stored.
		Tagged("zone", "Zone", level, Camera.main.transform.position).transform.localScale = new Vector3(100f, 100f, 100f);
		Host.RunFrames(70);
		Assert.True(Shows("Green Island"));
		Assert.True(SaveData.story.ContainsKey("greenIslandVisited"));
		Assert.False(Shows("New mission"));

		SaveData.hero.EnableMission("theBoDojo");
		Host.RunFrame();
		Assert.True(Shows("New mission"));
		// The location title is gone after 600 frames.
		Host.RunFrames(600);
		Assert.False(Shows("Green Island"));
	}

	[Fact]
	public void ACompletedMissionPaysItsRewardOnceWithNotices()
	{
		Play.NewGame();
		SaveData.hero.EnableMission("theEgg");
		Assert.True(SaveData.hero.IsMissionEnabled("theEgg"));
		SaveData.hero.MissionComplete("theEgg");
		// A second completion pays nothing more: the money is 50, not 100.
		SaveData.hero.MissionComplete("theEgg");
		Host.RunFrame();

		Assert.Equal(50, SaveData.hero.money);
		Assert.True(SaveData.hero.IsMissionComplete("theEgg"));
		// A completed mission no longer counts as unread.
		Assert.False(SaveData.hero.HasUnreadMission());
		Assert.Contains("Mission complete!\nMagnetite +50\n", Play.Drawn());
	}

	[Fact]
	public void TheDebugKeysGiveMoneyGodModeItemsMuteInvisibilityAndScreenshots()
	{
		Play.NewGame();
		MasterManager master = MasterManager.Get();
		Play.Press("F4");
		Assert.Equal(1000, SaveData.hero.money);

		// F5 sets life to 100 and enables missions. Its "God mode on" notice is checked after a
		// frame.
		Play.Press("F5");
		Assert.Equal(100f, SaveData.hero.life);
		Assert.True(SaveData.hero.IsMissionEnabled("catsEyes"));
		Play.Press("F6");
		Assert.True(SaveData.hero.items[(int)ItemName.MagneticArrow].enabled);
		Assert.True(SaveData.story.ContainsKey("linkFound"));
		Host.RunFrame();
		Assert.Contains(Play.Drawn(), t => t.StartsWith("God mode on\n"));

		Play.Press("F7");
		// F7, F9 and F10 together leave both the listener volume and the music volume at 0.
		Play.Press("F9");
		Play.Press("F10");
		Host.RunFrame();
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(0f, master.currentMusicVolume);
		Play.Press("I");
		Assert.True(MasterManager.playerControl.invisible);

		Play.Press("F1");
		Play.Press("F2");
		string[] shots = Directory.GetFiles(Environment.CurrentDirectory, "*.png").Select(System.IO.Path.GetFileName).ToArray();
		Assert.Contains(shots, f => f.StartsWith("..\\"));
		Assert.Contains(shots, f => f.StartsWith("E:\\tmp\\screenshots\\"));
		Play.NoException();
	}
}

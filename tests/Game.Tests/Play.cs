// Starts the game as the host does, in a fresh temporary working folder (save files, PlayerPrefs), and runs frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests run one at a time because they share the host, the working directory and static game
/// state.
/// </summary>
public static class Play
{
	public static void Start()
	{
		// A new folder for each start, so no save or PlayerPrefs from an earlier test is found.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.CurrentDirectory = folder;
		Host.Reset();
		Host.LevelContent = Levels.Build;
		Host.LoadFirstLevel("titleMenu");
		// Ten frames let the title menu's OnGUI draw before a test reads Drawn.
		Host.RunFrames(10);
	}

	// Starts a new game from the title menu, as a player does (Fire1 on "New game"), and runs until level
	// "thiefGuild" is loaded, faded in and playing; returns the hero.
	public static MainCharacterControl NewGame()
	{
		Start();
		Press("Fire1");
		Host.RunFrames(200);
		Assert.Equal("thiefGuild", Application.loadedLevelName);
		return MasterManager.playerControl;
	}

	// Holds a virtual button (or key, for a KeyCode name) for one frame, then lets it go.
	public static void Press(string button, int frames = 1)
	{
		KeyCode key;
		// Names that parse as a KeyCode, numeric strings included, go to the keyboard; others,
		// such as "Fire1", are virtual buttons.
		if (Enum.TryParse(button, out key))
		{
			Host.SetKey(key, true);
		}
		else
		{
			Host.SetButton(button, true);
		}
		Host.RunFrames(frames);
		Host.ReleaseAll();
	}

	// A guard (Prefabs/Characters/pirate, its default weapons) as a level holds it, at its post, facing along yaw.
	public static Ia Guard(Vector3 position, float yaw)
	{
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Characters/pirate"), position, Quaternion.Euler(0f, yaw, 0f));
		Ia ia = g.GetComponent<Ia>();
		// The post has no parent, so it stays put when the guard walks away.
		ia.transforms = new[] { new GameObject("guardPost").transform };
		ia.transforms[0].position = position;
		ia.transforms[0].rotation = g.transform.rotation;
		ia.size = 1;
		return ia;
	}

	// A child object at that local position, as a level's hierarchy holds it.
	public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = localPosition;
		return child;
	}

	// No script threw since the start.
	public static void NoException()
	{
		Assert.DoesNotContain(Host.Log, l => l.Contains("Exception"));
	}

	// The texts OnGUI drew in the last frame.
	public static string[] Drawn()
	{
		return Host.DrawnGUI.Select(i => i.text).Where(t => t != null).ToArray();
	}
}

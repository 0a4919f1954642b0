// Starts the game as the host does, in a fresh temporary working folder (save files, PlayerPrefs), and runs frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static void Start()
	{
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.CurrentDirectory = folder;
		Host.Reset();
		Host.LevelContent = Levels.Build;
		Host.LoadFirstLevel("titleMenu");
		Host.RunFrames(10);
	}

	// The texts OnGUI drew in the last frame.
	public static string[] Drawn()
	{
		return Host.DrawnGUI.Select(i => i.text).Where(t => t != null).ToArray();
	}
}

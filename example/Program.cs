// The host program: it does the part of Unity's player that the stand-in leaves to it. It loads the first level
// ("titleMenu"), gives each level its content when it loads (Levels.cs), then runs frames from the lines typed on
// standard input and prints what OnGUI drew after each line; the log is printed as it comes. Each level's content
// holds the host's AnimationEvents (the events and curves of the clips the stand-in does not play).
//
// An input line holds what to hold during its frames, then how many frames to run (1 when no number is given):
//   Vertical=-1 Fire1 3     hold the axis Vertical at -1 and the button Fire1 for 3 frames
//   F4                      press the key F4 (a name that is a Unity KeyCode is a key, any other name a virtual button)
//   Weapon_Menu Mouse_X=1   in a name, _ stands for a space
// Buttons and keys are let go when the next line runs its first frame: to press the same one again, put an empty
// line (a frame with nothing held) in between.
using System;
using System.Globalization;
using UnityEngine;
using UnityStandIn;

public static class Program
{
	public static void Main(string[] args)
	{
		Host.Reset();
		Host.LevelContent = Levels.Build;
		Host.LoadFirstLevel("titleMenu");
		// the title menu comes up after a short delay (MasterManager.DelayedMainMenu)
		Host.RunFrames(10);
		PrintGUI();

		string line;
		while ((line = Console.ReadLine()) != null && !Host.QuitRequested)
		{
			int frames = 1;
			foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				int n;
				string[] pair = token.Split('=');
				if (int.TryParse(token, out n))
				{
					frames = n;
				}
				else if (pair.Length == 2)
				{
					Host.SetAxis(pair[0].Replace('_', ' '), float.Parse(pair[1], CultureInfo.InvariantCulture));
				}
				else
				{
					KeyCode key;
					if (Enum.TryParse(token, out key))
					{
						Host.SetKey(key, true);
					}
					else
					{
						Host.SetButton(token.Replace('_', ' '), true);
					}
				}
			}
			Host.RunFrames(frames);
			Host.ReleaseAll();
			Console.WriteLine("== level " + Application.loadedLevelName + ", frame " + Time.frameCount);
			PrintGUI();
		}
	}

	// Prints what OnGUI drew in the last frame: * marks the highlighted entry of a menu, and the alpha of the GUI colour
	// is printed when below 1; an outlined label (the same text a pixel apart) is printed once. The log is printed by
	// Debug as it comes.
	static void PrintGUI()
	{
		GuiItem last = null;
		foreach (GuiItem item in Host.DrawnGUI)
		{
			string text = item.text ?? item.image;
			if (string.IsNullOrEmpty(text) || (last != null && text == (last.text ?? last.image)
				&& Mathf.Abs(item.rect.x - last.rect.x) <= 2f && Mathf.Abs(item.rect.y - last.rect.y) <= 2f))
			{
				continue;
			}
			last = item;
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0}{1}] {2} @({3:F0},{4:F0} {5:F0}x{6:F0}){7}",
				item.kind, item.style == "PadHoverButton" ? " *" : "", text.Replace("\n", " / "), item.rect.x, item.rect.y,
				item.rect.width, item.rect.height, item.color.a < 1f ? " alpha " + item.color.a.ToString("0.##", CultureInfo.InvariantCulture) : ""));
		}
	}
}

// Stand-in for Unity's Application: level loading at the end of the frame (content from the host), Quit, OpenURL, screenshots (plain C#, not Unity's code).
using System;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public static class Application
	{
		class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		static string s_loadedLevelName = "";
		// Level numbers, given in the order the levels are first loaded (there are no build settings here).
		static readonly List<string> levelNames = new List<string>();
		static readonly List<PendingLoad> pending = new List<PendingLoad>();

		public static string loadedLevelName
		{
			get { return s_loadedLevelName; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static int targetFrameRate { get; set; }

		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static void LoadLevel(string name)
		{
			Queue(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Queue(levelName, true);
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.QuitRequested = true;
		}

		public static void CaptureScreenshot(string filename)
		{
			CaptureScreenshot(filename, 1);
		}

		// Writes a blank PNG of the screen's size (times superSize).
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int factor = superSize > 1 ? superSize : 1;
			Texture2D shot = new Texture2D(Screen.width * factor, Screen.height * factor);
			File.WriteAllBytes(System.IO.Path.Combine(Environment.CurrentDirectory, filename), shot.EncodeToPNG());
		}

		static AsyncOperation Queue(string name, bool additive)
		{
			PendingLoad load = new PendingLoad { name = name, additive = additive, operation = new AsyncOperation() };
			pending.Add(load);
			return load.operation;
		}

		static int LevelIndex(string name)
		{
			int index = levelNames.IndexOf(name);
			if (index < 0)
			{
				levelNames.Add(name);
				index = levelNames.Count - 1;
			}
			return index;
		}

		// End of frame: the queued loads happen (an async one waits while allowSceneActivation is false).
		internal static void ProcessLoads()
		{
			foreach (PendingLoad load in pending.ToArray())
			{
				if (!load.operation.allowSceneActivation)
				{
					continue;
				}
				pending.Remove(load);
				Load(load.name, load.additive);
				load.operation.SetDone();
			}
		}

		// A load: the level's objects go (unless additive or kept), the host builds the new content, its scripts wake,
		// then OnLevelWasLoaded reaches every live script (not for additive loads, as in Unity).
		static void Load(string name, bool additive)
		{
			int index = LevelIndex(name);
			if (!additive)
			{
				Scene.DestroyLevelObjects();
				s_loadedLevelName = name;
			}
			BuildContent(name);
			if (!additive)
			{
				Scene.SendLevelLoaded(index);
			}
		}

		// The first level: its content without OnLevelWasLoaded (Unity sends none for the first scene).
		internal static void LoadFirst(string name)
		{
			s_loadedLevelName = name;
			LevelIndex(name);
			BuildContent(name);
		}

		static void BuildContent(string name)
		{
			Scene.Suspend();
			try
			{
				if (Host.LevelContent != null)
				{
					Host.LevelContent(name);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				Scene.Resume();
			}
		}

		internal static void Reset()
		{
			s_loadedLevelName = "";
			levelNames.Clear();
			pending.Clear();
			targetFrameRate = -1;
			backgroundLoadingPriority = ThreadPriority.Normal;
		}
	}
}

// The host's side of the stand-in: what Unity's player would own (run a frame, set input, give a level's content,
// read what OnGUI drew and the log). Not part of Unity's API (plain C#, written for this project).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandIn
{
	public static class Host
	{
		static GuiItem[] drawn = new GuiItem[0];
		static readonly List<string> log = new List<string>();

		// Builds a level's objects when it loads (the level's name is given); set it after Reset.
		public static Action<string> LevelContent { get; set; }

		// Every log line since Reset (Debug.Log/LogWarning/LogError/LogException, print, caught script exceptions).
		public static List<string> Log
		{
			get { return log; }
		}

		// Whether log lines are also written to the console as they come (default true).
		public static bool LogToConsole { get; set; }

		// The Resources folder; null means "Resources" next to the binaries.
		public static string ResourcesRoot { get; set; }

		// Set by Application.Quit.
		public static bool QuitRequested { get; set; }

		public static int ScreenWidth { get; set; }

		public static int ScreenHeight { get; set; }

		// What OnGUI drew in the last frame.
		public static IReadOnlyList<GuiItem> DrawnGUI
		{
			get { return drawn; }
		}

		static Host()
		{
			LogToConsole = true;
			ScreenWidth = 1280;
			ScreenHeight = 720;
		}

		// A fresh start: every object gone (without messages), time, input, level, resources cache, GUI, log and the
		// host settings back to their defaults, PlayerPrefs read again from the working folder, Random seeded with 0.
		public static void Reset()
		{
			Scene.Reset();
			Coroutines.Reset();
			UnityEngine.Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.Reset();
			Physics.ResetState();
			Holders.Reset();
			UnityEngine.Object.ResetIds();
			UnityEngine.Random.Seed(0);
			log.Clear();
			drawn = new GuiItem[0];
			LevelContent = null;
			ResourcesRoot = null;
			QuitRequested = false;
			LogToConsole = true;
			ScreenWidth = 1280;
			ScreenHeight = 720;
			PlayerPrefs.Load();
		}

		// Loads the first level: LevelContent builds it, then its scripts wake (no OnLevelWasLoaded, as in Unity).
		public static void LoadFirstLevel(string name)
		{
			Application.LoadFirst(name);
		}

		// One frame of 0.02 s: input, Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate), Update, coroutines,
		// the animators' IK pass (OnAnimatorIK), LateUpdate, OnGUI, WaitForEndOfFrame, Destroy, level loads.
		public static void RunFrame()
		{
			UnityEngine.Time.BeginFrame();
			Input.BeginFrame();
			Scene.RunStarts();
			for (int steps = 0; steps < 20 && UnityEngine.Time.NextFixedStep(); steps++)
			{
				UnityEngine.Time.inFixedStep = true;
				try
				{
					Scene.CallAll("FixedUpdate");
					Physics.Simulate(UnityEngine.Time.fixedDeltaTime);
					Coroutines.ResumeFixed();
				}
				finally
				{
					UnityEngine.Time.inFixedStep = false;
				}
			}
			Coroutines.MarkUpdate();
			Scene.CallAll("Update");
			Coroutines.ResumeUpdate();
			Animator.RunIKPass();
			Scene.CallAll("LateUpdate");
			GUI.BeginFrame();
			Scene.CallAll("OnGUI");
			drawn = GUI.Drawn.ToArray();
			Coroutines.ResumeEndOfFrame();
			Scene.ProcessDestroyQueue();
			Application.ProcessLoads();
			Scene.Compact();
			Coroutines.Compact();
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; i++)
			{
				RunFrame();
			}
		}

		public static void SetKey(KeyCode key, bool held)
		{
			Input.SetKey(key, held);
		}

		// A virtual button (Fire1, Jump, ...), as Input.GetButton and Rewired's actions read it.
		public static void SetButton(string name, bool held)
		{
			Input.SetButton(name, held);
		}

		public static void SetAxis(string name, float value)
		{
			Input.SetAxis(name, value);
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.SetMousePosition(position);
		}

		// Lets go every key and button; axes back to 0.
		public static void ReleaseAll()
		{
			Input.ReleaseAll();
		}
	}
}

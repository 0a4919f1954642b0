// Stand-in for Unity's Time: each frame advances a fixed 0.02 s, the physics step, so that each frame runs one
// FixedUpdate as Unity does when the frame rate is the physics rate; runs repeat (plain C#, not Unity's code).
namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameSeconds = 0.02;

		internal static double s_time;
		internal static double s_unscaledTime;
		internal static double s_fixedTime;
		internal static double s_accumulator;
		static float s_deltaTime;
		static int s_frameCount;
		static float s_timeScale = 1f;
		static float s_fixedDeltaTime = 0.02f;
		// True while the fixed steps run: deltaTime and time are then the fixed ones, as in Unity.
		internal static bool inFixedStep;

		public static float time
		{
			get { return (float)(inFixedStep ? s_fixedTime : s_time); }
		}

		public static float deltaTime
		{
			get { return inFixedStep ? s_fixedDeltaTime : s_deltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return s_fixedDeltaTime; }
			set { s_fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value > 0f ? value : 0f; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_unscaledTime; }
		}

		public static int frameCount
		{
			get { return s_frameCount; }
		}

		public static int renderedFrameCount
		{
			get { return s_frameCount; }
		}

		// Starts a frame: 0.02 s more, scaled by timeScale for the game's time.
		internal static void BeginFrame()
		{
			s_frameCount++;
			s_deltaTime = (float)(FrameSeconds * s_timeScale);
			s_unscaledTime += FrameSeconds;
			s_time += FrameSeconds * s_timeScale;
			s_accumulator += FrameSeconds * s_timeScale;
		}

		// True (and consumes one step) while the accumulated scaled time holds a whole fixed step.
		internal static bool NextFixedStep()
		{
			if (s_accumulator + 1e-6 < s_fixedDeltaTime)
			{
				return false;
			}
			s_accumulator -= s_fixedDeltaTime;
			// What is left of the step's float rounding is dropped, so that no frame gets a second step or none
			if (s_accumulator < 1e-6)
			{
				s_accumulator = 0;
			}
			s_fixedTime += s_fixedDeltaTime;
			return true;
		}

		internal static void Reset()
		{
			s_time = 0;
			s_unscaledTime = 0;
			s_fixedTime = 0;
			s_accumulator = 0;
			s_deltaTime = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
			s_fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}
}

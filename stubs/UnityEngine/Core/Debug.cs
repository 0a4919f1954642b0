// Stand-in for Unity's Debug: log lines go to the console and to Host.Log; drawing is not shown (plain C#, not Unity's code).
using System;
using UnityStandIn;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return true; }
		}

		public static void Log(object message)
		{
			Write(Text(message));
		}

		public static void LogWarning(object message)
		{
			Write("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Write("Error: " + Text(message));
		}

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace);
		}

		// Pauses nothing here.
		public static void Break()
		{
			Write("Debug.Break");
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}

		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		static void Write(string line)
		{
			Host.Log.Add(line);
			if (Host.LogToConsole)
			{
				Console.WriteLine(line);
			}
		}
	}
}

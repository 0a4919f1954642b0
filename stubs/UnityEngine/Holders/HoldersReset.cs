// Stand-in plumbing: one call that puts the holders' static state (GUI, render settings, cursor, audio listener, shaders) back to a new run's values (plain C#, written for this project).
namespace UnityStandIn
{
	internal static class Holders
	{
		// Called by Host.Reset
		internal static void Reset()
		{
			UnityEngine.GUI.Reset();
			UnityEngine.RenderSettings.Reset();
			UnityEngine.Cursor.Reset();
			UnityEngine.AudioListener.Reset();
			UnityEngine.Shader.Reset();
		}
	}
}

// Stand-in for Unity's Cursor and CursorLockMode: the visibility and lock state scripts set (plain C#, written for this project).
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None = 0,
		Locked = 1,
		Confined = 2
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }

		internal static void Reset()
		{
			visible = true;
			lockState = CursorLockMode.None;
		}
	}
}

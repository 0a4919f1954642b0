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
		static CursorLockMode lockMode;

		// As Unity: a locked cursor is held at the center of the view, and stays there once let go.
		public static CursorLockMode lockState
		{
			get { return lockMode; }
			set
			{
				lockMode = value;
				if (value == CursorLockMode.Locked)
				{
					Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0f));
				}
			}
		}

		internal static void Reset()
		{
			visible = true;
			lockMode = CursorLockMode.None;
		}
	}
}

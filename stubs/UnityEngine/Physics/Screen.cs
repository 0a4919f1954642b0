// Stand-in for Unity's Screen: the size the host gives (plain C#, not Unity's code).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return UnityStandIn.Host.ScreenWidth; }
		}

		public static int height
		{
			get { return UnityStandIn.Host.ScreenHeight; }
		}
	}
}

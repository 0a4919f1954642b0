// Stand-in for Unity's Light, LensFlare, RenderSettings and FogMode: plain holders of the lighting values scripts set and read (plain C#, written for this project).
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public class Light : Behaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] float m_Intensity = 1f;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}

	public class LensFlare : Behaviour
	{
		[SerializeField] float m_Brightness = 1f;

		public float brightness
		{
			get { return m_Brightness; }
			set { m_Brightness = value; }
		}
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Material skybox { get; set; }

		static RenderSettings()
		{
			Reset();
		}

		// Unity's defaults for a new scene
		internal static void Reset()
		{
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogMode = FogMode.ExponentialSquared;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			skybox = null;
		}
	}
}

// Stand-in for Unity's ParticleSystem and TextMesh: plain holders of the values scripts set, no particles or text are drawn (plain C#, written for this project).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		[SerializeField] float m_EmissionRate = 10f;
		[SerializeField] bool m_EnableEmission = true;
		[SerializeField] Color m_StartColor = Color.white;

		public float emissionRate
		{
			get { return m_EmissionRate; }
			set { m_EmissionRate = value; }
		}

		public bool enableEmission
		{
			get { return m_EnableEmission; }
			set { m_EnableEmission = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}
	}

	public class TextMesh : Component
	{
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}
	}
}

// Stand-in for Unity's Material, Shader and UnityEngine.Rendering.BlendMode: materials keep the properties scripts set and give them back, nothing is rendered (plain C#, written for this project).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

		// The shader of that name (one object per name, as Unity gives the same shader each time)
		public static Shader Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			Shader s;
			if (!s_Found.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_Found[name] = s;
			}
			return s;
		}

		internal static void Reset()
		{
			s_Found.Clear();
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Vector2 m_MainTextureScale = new Vector2(1f, 1f);

		// For the asset loader (a .mat file); scripts use Material(Shader) or Material(Material)
		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			if (source == null)
			{
				return;
			}
			name = source.name;
			shader = source.shader;
			m_MainTextureScale = source.m_MainTextureScale;
			foreach (KeyValuePair<string, Color> p in source.m_Colors)
			{
				m_Colors[p.Key] = p.Value;
			}
			foreach (KeyValuePair<string, float> p in source.m_Floats)
			{
				m_Floats[p.Key] = p.Value;
			}
			foreach (KeyValuePair<string, Vector4> p in source.m_Vectors)
			{
				m_Vectors[p.Key] = p.Value;
			}
			foreach (KeyValuePair<string, Texture> p in source.m_Textures)
			{
				m_Textures[p.Key] = p.Value;
			}
		}

		public Shader shader { get; set; }

		// The "_Color" property
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return m_MainTextureScale; }
			set { m_MainTextureScale = value; }
		}

		// True for a property set on this material, and for the common "_Color" and "_MainTex"
		public bool HasProperty(string name)
		{
			if (name == "_Color" || name == "_MainTex")
			{
				return true;
			}
			return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name);
		}

		public void SetColor(string name, Color color)
		{
			m_Colors[name] = color;
		}

		// White for "_Color" when unset; other unset colors are (0,0,0,0)
		public Color GetColor(string name)
		{
			Color c;
			if (m_Colors.TryGetValue(name, out c))
			{
				return c;
			}
			Vector4 v;
			if (m_Vectors.TryGetValue(name, out v))
			{
				return new Color(v.x, v.y, v.z, v.w);
			}
			return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float f;
			return m_Floats.TryGetValue(name, out f) ? f : 0f;
		}

		public void SetVector(string name, Vector4 vector)
		{
			m_Vectors[name] = vector;
		}

		public void SetTexture(string name, Texture value)
		{
			m_Textures[name] = value;
		}

		public Texture GetTexture(string name)
		{
			Texture t;
			return m_Textures.TryGetValue(name, out t) ? t : null;
		}
	}
}

namespace UnityEngine.Rendering
{
	// Unity's order of blend factors
	public enum BlendMode
	{
		Zero = 0,
		One = 1,
		DstColor = 2,
		SrcColor = 3,
		OneMinusDstColor = 4,
		SrcAlpha = 5,
		OneMinusSrcColor = 6,
		DstAlpha = 7,
		OneMinusDstAlpha = 8,
		SrcAlphaSaturate = 9,
		OneMinusSrcAlpha = 10
	}
}

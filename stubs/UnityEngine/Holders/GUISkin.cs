// Stand-in for Unity's GUISkin, GUIStyle, GUIStyleState and TextAnchor: hold the settings OnGUI reads and sets, named styles found by GetStyle (plain C#, written for this project).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Holds the text settings OnGUI reads; a skin owns four built-in styles plus custom ones
	/// looked up by name without regard to case, and FromJson fills a new skin from JSON, adding
	/// the entries under "styles" as custom styles and writing any other object key's settings into
	/// the style the skin already has by that name.
	/// </summary>
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public string name { get; set; } = "";
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public class GUISkin : Object
	{
		GUIStyle m_button;
		GUIStyle m_label;
		GUIStyle m_toggle;
		GUIStyle m_box;
		// Custom styles by name (Unity looks names up case-insensitively)
		readonly Dictionary<string, GUIStyle> m_custom = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

		public GUISkin()
		{
			m_button = Style("button", TextAnchor.MiddleCenter);
			m_label = Style("label", TextAnchor.UpperLeft);
			m_toggle = Style("toggle", TextAnchor.UpperLeft);
			m_box = Style("box", TextAnchor.UpperCenter);
		}

		public GUIStyle button
		{
			get { return m_button; }
			set { m_button = value ?? new GUIStyle(); }
		}

		public GUIStyle label
		{
			get { return m_label; }
			set { m_label = value ?? new GUIStyle(); }
		}

		public GUIStyle toggle
		{
			get { return m_toggle; }
			set { m_toggle = value ?? new GUIStyle(); }
		}

		// The skin's built-in styles by name, then its custom styles; an unknown name warns as Unity does and gives a fresh style
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = Find(styleName);
			if (s != null)
			{
				return s;
			}
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}

		GUIStyle Find(string styleName)
		{
			if (styleName == null)
			{
				return null;
			}
			// Only button, label, toggle and box are built in here, while a Unity skin also has
			// textField, window and other built-in styles that GetStyle finds by name.
			switch (styleName.ToLowerInvariant())
			{
				case "button": return m_button;
				case "label": return m_label;
				case "toggle": return m_toggle;
				case "box": return m_box;
			}
			GUIStyle s;
			return m_custom.TryGetValue(styleName, out s) ? s : null;
		}

		static GUIStyle Style(string styleName, TextAnchor anchor)
		{
			GUIStyle s = new GUIStyle();
			s.name = styleName;
			s.alignment = anchor;
			s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
			return s;
		}

		// The skin GUI.skin gives when none is set
		internal static GUISkin CreateDefault()
		{
			GUISkin skin = new GUISkin();
			skin.name = "GameSkin";
			return skin;
		}

		// Reads a .guiskin file: {"styles": {"Name": {"fontSize":12,"alignment":"MiddleCenter","textColor":[1,1,1,1]}}, "button":{...}, "label":{...}, "toggle":{...}, "box":{...}}
		internal static GUISkin FromJson(string json)
		{
			GUISkin skin = new GUISkin();
			if (string.IsNullOrWhiteSpace(json))
			{
				return skin;
			}
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				JsonElement root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Object)
				{
					return skin;
				}
				foreach (JsonProperty p in root.EnumerateObject())
				{
					if (p.Name == "styles" && p.Value.ValueKind == JsonValueKind.Object)
					{
						foreach (JsonProperty sp in p.Value.EnumerateObject())
						{
							GUIStyle s = new GUIStyle();
							s.name = sp.Name;
							ReadStyle(s, sp.Value);
							skin.m_custom[sp.Name] = s;
						}
					}
					else if (p.Value.ValueKind == JsonValueKind.Object)
					{
						GUIStyle s = skin.Find(p.Name);
						if (s != null)
						{
							ReadStyle(s, p.Value);
						}
					}
				}
			}
			return skin;
		}

		static void ReadStyle(GUIStyle s, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object)
			{
				return;
			}
			foreach (JsonProperty p in e.EnumerateObject())
			{
				switch (p.Name)
				{
					case "name":
						if (p.Value.ValueKind == JsonValueKind.String)
						{
							s.name = p.Value.GetString();
						}
						break;
					case "fontSize":
						if (p.Value.ValueKind == JsonValueKind.Number)
						{
							s.fontSize = (int)p.Value.GetDouble();
						}
						break;
					case "alignment":
						TextAnchor a;
						if (p.Value.ValueKind == JsonValueKind.String && Enum.TryParse(p.Value.GetString(), true, out a))
						{
							s.alignment = a;
						}
						else if (p.Value.ValueKind == JsonValueKind.Number)
						{
							s.alignment = (TextAnchor)p.Value.GetInt32();
						}
						break;
					case "textColor":
						s.normal.textColor = ReadColor(p.Value, s.normal.textColor);
						break;
					case "normal":
						if (p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("textColor", out JsonElement c))
						{
							s.normal.textColor = ReadColor(c, s.normal.textColor);
						}
						break;
				}
			}
		}

		static Color ReadColor(JsonElement e, Color fallback)
		{
			if (e.ValueKind != JsonValueKind.Array)
			{
				return fallback;
			}
			float[] v = { 0f, 0f, 0f, 1f };
			int i = 0;
			foreach (JsonElement n in e.EnumerateArray())
			{
				if (i < 4 && n.ValueKind == JsonValueKind.Number)
				{
					v[i] = (float)n.GetDouble();
				}
				i++;
			}
			return new Color(v[0], v[1], v[2], v[3]);
		}
	}
}

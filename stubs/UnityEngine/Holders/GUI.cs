// Stand-in for Unity's immediate-mode GUI: records what OnGUI draws so the host can show it; there is no mouse, so no button is ever clicked (plain C#, written for this project).
using System.Collections.Generic;

namespace UnityStandIn
{
	// One thing drawn by OnGUI in the last frame; rect is in screen pixels (GUI.matrix applied), origin top-left
	public class GuiItem
	{
		public string kind;	// "Label", "Box", "Button", "Texture", "Toggle"
		public UnityEngine.Rect rect;
		public string text;
		public string image;
		public string style;
		public UnityEngine.Color color;	// GUI.color when drawn (the tint)

		public override string ToString()
		{
			return kind + " [" + rect.x + "," + rect.y + "," + rect.width + "," + rect.height + "]"
				+ (text != null ? " \"" + text + "\"" : "") + (image != null ? " image=" + image : "") + (style != null ? " style=" + style : "");
		}
	}
}

namespace UnityEngine
{
	public enum ScaleMode
	{
		StretchToFill = 0,
		ScaleAndCrop = 1,
		ScaleToFit = 2
	}

	public class GUI
	{
		static GUISkin s_Skin;
		static GUISkin s_DefaultSkin;
		static Matrix4x4 s_Matrix = Matrix4x4.identity;

		// What OnGUI drew this frame (read by the host through UnityStandIn.Host.DrawnGUI)
		internal static List<UnityStandIn.GuiItem> Drawn = new List<UnityStandIn.GuiItem>();

		public static Color color = Color.white;
		public static int depth;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					if (s_DefaultSkin == null)
					{
						s_DefaultSkin = GUISkin.CreateDefault();
					}
					return s_DefaultSkin;
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_Matrix; }
			set { s_Matrix = value; }
		}

		// Called by the frame loop before the OnGUI calls of a frame: clears the record and the per-frame GUI state
		internal static void BeginFrame()
		{
			Drawn.Clear();
			s_Skin = null;
			s_Matrix = Matrix4x4.identity;
			color = Color.white;
			depth = 0;
		}

		// Forgets everything (Host.Reset)
		internal static void Reset()
		{
			Drawn.Clear();
			s_Skin = null;
			s_DefaultSkin = null;
			s_Matrix = Matrix4x4.identity;
			color = Color.white;
			depth = 0;
		}

		public static void Label(Rect position, string text)
		{
			Label(position, text, skin.label);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", position, text, null, style);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			if (image == null)
			{
				Debug.LogWarning("null texture passed to GUI.DrawTexture");
				return;
			}
			Record("Texture", position, null, image, null);
		}

		public static bool Button(Rect position, string text)
		{
			return Button(position, text, skin.button);
		}

		public static bool Button(Rect position, Texture image)
		{
			return Button(position, image, skin.button);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("Button", position, text, null, style);
			return false;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			Record("Button", position, null, image, style);
			return false;
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			Record("Toggle", position, text, null, style);
			return value;
		}

		static void Record(string kind, Rect position, string text, Texture image, GUIStyle style)
		{
			UnityStandIn.GuiItem item = new UnityStandIn.GuiItem();
			item.kind = kind;
			item.rect = ToScreen(position);
			item.text = text;
			item.image = image != null ? image.name : null;
			item.style = style != null ? style.name : null;
			item.color = color;
			Drawn.Add(item);
		}

		// Screen bounds of a GUI rect under GUI.matrix
		static Rect ToScreen(Rect r)
		{
			Vector2 a = Project(new Vector2(r.x, r.y));
			Vector2 b = Project(new Vector2(r.x + r.width, r.y));
			Vector2 c = Project(new Vector2(r.x, r.y + r.height));
			Vector2 d = Project(new Vector2(r.x + r.width, r.y + r.height));
			float minX = System.Math.Min(System.Math.Min(a.x, b.x), System.Math.Min(c.x, d.x));
			float maxX = System.Math.Max(System.Math.Max(a.x, b.x), System.Math.Max(c.x, d.x));
			float minY = System.Math.Min(System.Math.Min(a.y, b.y), System.Math.Min(c.y, d.y));
			float maxY = System.Math.Max(System.Math.Max(a.y, b.y), System.Math.Max(c.y, d.y));
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}

		// GUI point → screen point (the matrix's x/y rows, z = 0)
		static Vector2 Project(Vector2 p)
		{
			Matrix4x4 m = s_Matrix;
			float w = m.m30 * p.x + m.m31 * p.y + m.m33;
			if (w == 0f)
			{
				w = 1f;
			}
			return new Vector2((m.m00 * p.x + m.m01 * p.y + m.m03) / w, (m.m10 * p.x + m.m11 * p.y + m.m13) / w);
		}

		// a * b (row-major products of the 4x4 elements)
		internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = Matrix4x4.identity;
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++)
					{
						s += a[i, k] * b[k, j];
					}
					r[i, j] = s;
				}
			}
			return r;
		}
	}

	public class GUIUtility
	{
		// Rotates the GUI by angle degrees (clockwise on screen) around a screen point: matrix = T(pivot) * R * T(-pivot) * matrix
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			float rad = angle * (float)System.Math.PI / 180f;
			float c = (float)System.Math.Cos(rad);
			float s = (float)System.Math.Sin(rad);
			Matrix4x4 r = Matrix4x4.identity;
			r.m00 = c;
			r.m01 = -s;
			r.m10 = s;
			r.m11 = c;
			r.m03 = pivotPoint.x - c * pivotPoint.x + s * pivotPoint.y;
			r.m13 = pivotPoint.y - s * pivotPoint.x - c * pivotPoint.y;
			GUI.matrix = GUI.Multiply(r, GUI.matrix);
		}
	}
}

// Stand-in for Unity's Input: keys, virtual buttons, axes and the mouse position, all set by the host (plain C#, not Unity's code).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// What the host holds now; the frame's state is taken from it when a frame starts.
		static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		static readonly HashSet<string> heldButtons = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;

		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
		static HashSet<string> buttons = new HashSet<string>();
		static HashSet<string> previousButtons = new HashSet<string>();

		public static bool GetKeyDown(KeyCode key)
		{
			return keys.Contains(key) && !previousKeys.Contains(key);
		}

		public static bool GetButton(string buttonName)
		{
			return buttons.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return buttons.Contains(buttonName) && !previousButtons.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return !buttons.Contains(buttonName) && previousButtons.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		// No smoothing is modelled, so the raw value is the value the host set.
		public static float GetAxisRaw(string axisName)
		{
			return GetAxis(axisName);
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		// Takes this frame's state from what the host holds: Down/Up hold for the frame where it changed.
		internal static void BeginFrame()
		{
			previousKeys = keys;
			keys = new HashSet<KeyCode>(heldKeys);
			previousButtons = buttons;
			buttons = new HashSet<string>(heldButtons);
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held)
			{
				heldKeys.Add(key);
			}
			else
			{
				heldKeys.Remove(key);
			}
		}

		internal static void SetButton(string name, bool held)
		{
			if (held)
			{
				heldButtons.Add(name);
			}
			else
			{
				heldButtons.Remove(name);
			}
		}

		internal static void SetAxis(string name, float value)
		{
			axes[name] = value;
		}

		internal static void SetMousePosition(Vector3 position)
		{
			mouse = position;
		}

		// Lets go every key and button and puts the axes back to 0.
		internal static void ReleaseAll()
		{
			heldKeys.Clear();
			heldButtons.Clear();
			axes.Clear();
		}

		internal static void Reset()
		{
			ReleaseAll();
			keys = new HashSet<KeyCode>();
			previousKeys = new HashSet<KeyCode>();
			buttons = new HashSet<string>();
			previousButtons = new HashSet<string>();
			mouse = Vector3.zero;
		}
	}
}

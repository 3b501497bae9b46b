// Stand-in for the Unity engine (not Unity itself): keys and mouse as the host presses them.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
		internal static List<KeyValuePair<KeyCode, bool>> pending = new List<KeyValuePair<KeyCode, bool>>();

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		// Horizontal and Vertical come from WASD and the arrows; other axes (a gamepad's) rest at 0.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return Axis(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow);
				case "Vertical":
					return Axis(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow);
				default:
					return 0;
			}
		}

		private static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
		{
			float value = 0;
			if (held.Contains(plus) || held.Contains(plus2))
				value += 1;
			if (held.Contains(minus) || held.Contains(minus2))
				value -= 1;
			return value;
		}

		// Key changes the host made since the last frame take effect as the next frame begins.
		internal static void BeginFrame()
		{
			down.Clear();
			up.Clear();
			foreach (KeyValuePair<KeyCode, bool> change in pending)
			{
				if (change.Value)
				{
					if (held.Add(change.Key))
						down.Add(change.Key);
				}
				else if (held.Remove(change.Key))
				{
					up.Add(change.Key);
				}
			}
			pending.Clear();
		}

		internal static void Clear()
		{
			held.Clear();
			down.Clear();
			up.Clear();
			pending.Clear();
			mousePosition = Vector3.zero;
		}
	}
}

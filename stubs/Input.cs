// A plain stand-in for the Unity engine's Input, written for this project.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keys, mouse buttons, touches and axes as fed by EngineHost. Down/up edges last one Step;
	/// touches stay until the host sets others.</summary>
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_up = new HashSet<KeyCode>();
		internal static Touch[] s_touches = new Touch[0];
		internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static int touchCount { get { return s_touches.Length; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }

		/// <summary>The value the host set for the axis, 0 otherwise.</summary>
		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		internal static void Press(KeyCode key, bool down)
		{
			if (down)
			{
				s_held.Add(key);
				s_down.Add(key);
			}
			else
			{
				s_held.Remove(key);
				s_up.Add(key);
			}
		}

		internal static void EndFrame()
		{
			s_down.Clear();
			s_up.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			s_touches = new Touch[0];
			s_held.Clear();
			s_axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}

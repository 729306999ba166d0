// Stand-in for the Unity engine: input state that the host sets through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 s_MousePosition;
		static bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
		static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
		internal static Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		internal static Touch[] s_Touches = new Touch[0];
		// A device that reports its acceleration once the host sets one.
		internal static Vector3 s_Acceleration;
		internal static bool s_HasAccelerometer;

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		/// <summary>
		/// Only buttons 0 to 2 exist here, and any other index throws, whereas Unity also reads the
		/// extra mouse buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_Down[button]; }
		public static bool GetMouseButtonUp(int button) { return s_Up[button]; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
		/// <summary>
		/// An axis that was never set reads 0 here, whereas Unity throws an ArgumentException for
		/// an axis not set up in the input settings.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 acceleration { get { return s_Acceleration; } }

		internal static void SetButton(int button, bool pressed)
		{
			if (pressed == s_Held[button]) return;
			s_Held[button] = pressed;
			if (pressed) s_Down[button] = true; else s_Up[button] = true;
		}

		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed == s_Keys.Contains(key)) return;
			if (pressed) { s_Keys.Add(key); s_KeysDown.Add(key); }
			else s_Keys.Remove(key);
		}

		// End of frame: the down/up flags were seen for one frame; mouse axes are per-frame deltas.
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
			s_KeysDown.Clear();
			foreach (var k in new List<string>(s_Axes.Keys))
				if (k.StartsWith("Mouse")) s_Axes[k] = 0f;
		}

		internal static void Reset()
		{
			EndFrame();
			for (int i = 0; i < 3; i++) s_Held[i] = false;
			s_Keys.Clear();
			s_Axes.Clear();
			s_Touches = new Touch[0];
			s_MousePosition = Vector3.zero;
			s_Acceleration = Vector3.zero;
			s_HasAccelerometer = false;
		}
	}
}

// Stand-in for the Unity engine: Input. There is no device here: the host (player, tests) sets the state
// through the stand-in-only Set* methods; a press, release or touch set between frames counts for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The phase of a touch.</summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>One finger on the screen.</summary>
	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	/// <summary>The keys the game asks for.</summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	/// <summary>Mouse, touch, key, axis and accelerometer state, as the host last set it.</summary>
	public static class Input
	{
		static readonly bool[] s_Held = new bool[3];
		static readonly int[] s_DownFrame = { -1, -1, -1 }, s_UpFrame = { -1, -1, -1 };
		static readonly Dictionary<KeyCode, int> s_KeyDown = new Dictionary<KeyCode, int>(), s_KeyUp = new Dictionary<KeyCode, int>();
		static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];
		static int s_TouchFrame = -1;

		public static Vector3 mousePosition;
		public static Vector3 acceleration = new Vector3(0f, 0f, -1f);
		public static bool multiTouchEnabled = true;

		/// <summary>The frame a change set now belongs to.</summary>
		static int NextFrame { get { return Time.frameCount + 1; } }

		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_DownFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return s_UpFrame[button] == Time.frameCount; }

		/// <summary>Touches of this frame (the ones the host set for it).</summary>
		public static Touch[] touches { get { return s_TouchFrame == Time.frameCount ? (Touch[])s_Touches.Clone() : new Touch[0]; } }
		public static int touchCount { get { return s_TouchFrame == Time.frameCount ? s_Touches.Length : 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKey(KeyCode key) { return s_KeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { int f; return s_KeyDown.TryGetValue(key, out f) && f == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { int f; return s_KeyUp.TryGetValue(key, out f) && f == Time.frameCount; }

		public static float GetAxis(string axisName) { float v; return s_Axes.TryGetValue(axisName, out v) ? v : 0f; }

		/// <summary>Stand-in only: the pointer position in screen pixels.</summary>
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }

		/// <summary>Stand-in only: presses or releases a mouse button (0 left, 1 right, 2 middle).</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (s_Held[button] == down)
				return;
			s_Held[button] = down;
			if (down)
				s_DownFrame[button] = NextFrame;
			else
				s_UpFrame[button] = NextFrame;
		}

		/// <summary>Stand-in only: the touches of the next frame.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
			s_TouchFrame = NextFrame;
		}

		/// <summary>Stand-in only: presses or releases a key.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down == s_KeysHeld.Contains(key))
				return;
			if (down)
			{
				s_KeysHeld.Add(key);
				s_KeyDown[key] = NextFrame;
			}
			else
			{
				s_KeysHeld.Remove(key);
				s_KeyUp[key] = NextFrame;
			}
		}

		/// <summary>Stand-in only: the value of a named axis.</summary>
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

		/// <summary>With the frame count restarted (Engine.Reset), no key, button or touch of the last run counts.</summary>
		internal static void Reset()
		{
			s_KeyDown.Clear();
			s_KeyUp.Clear();
			s_KeysHeld.Clear();
			for (int i = 0; i < s_Held.Length; i++)
			{
				s_Held[i] = false;
				s_DownFrame[i] = s_UpFrame[i] = -1;
			}
			s_TouchFrame = -1;
		}
	}
}

// Stand-in for UnityEngine.Input, Touch and TouchPhase (Unity engine): the input state is what a host (a program
// or a test) last set with the Set* methods: touches, the mouse, the accelerometer and the joysticks. A button
// set down reads as "down this frame" until the end of the next frame the engine ticks.
using System;

namespace UnityEngine
{
	/// <summary>What a touch is doing.</summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4,
	}

	/// <summary>One finger on the screen.</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		/// <summary>Screen position in pixels, from the bottom left.</summary>
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>The input of the device, as set by the host.</summary>
	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		static Vector3 s_mousePosition;
		static readonly bool[] s_buttons = new bool[3];
		static readonly int[] s_downUntil = { -1, -1, -1 };
		static readonly int[] s_upUntil = { -1, -1, -1 };
		static Vector3 s_acceleration = new Vector3(0f, 0f, -1f);
		static string[] s_joysticks = new string[0];

		// ---- what the game reads ----

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_touches[index];
		}

		/// <summary>The mouse position in screen pixels, from the bottom left.</summary>
		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		/// <summary>Whether the mouse button (0 left, 1 right, 2 middle) is held.</summary>
		public static bool GetMouseButton(int button)
		{
			return s_buttons[CheckButton(button)];
		}

		/// <summary>Whether the mouse button went down this frame.</summary>
		public static bool GetMouseButtonDown(int button)
		{
			return Time.frameCount <= s_downUntil[CheckButton(button)];
		}

		/// <summary>Whether the mouse button went up this frame.</summary>
		public static bool GetMouseButtonUp(int button)
		{
			return Time.frameCount <= s_upUntil[CheckButton(button)];
		}

		/// <summary>The device's acceleration in g (lying flat, face up: 0, 0, -1).</summary>
		public static Vector3 acceleration
		{
			get { return s_acceleration; }
		}

		/// <summary>The names of the joysticks connected.</summary>
		public static string[] GetJoystickNames()
		{
			return (string[])s_joysticks.Clone();
		}

		static int CheckButton(int button)
		{
			if (button < 0 || button >= s_buttons.Length)
			{
				throw new ArgumentException("Invalid mouse button index.");
			}
			return button;
		}

		// ---- what a host sets ----

		/// <summary>Host: the touches on the screen now (none to lift every finger).</summary>
		public static void SetTouches(params Touch[] touches)
		{
			s_touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		/// <summary>Host: moves the mouse.</summary>
		public static void SetMousePosition(Vector3 position)
		{
			s_mousePosition = position;
		}

		/// <summary>Host: presses or releases a mouse button.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			CheckButton(button);
			if (s_buttons[button] == pressed)
			{
				return;
			}
			s_buttons[button] = pressed;
			if (pressed)
			{
				s_downUntil[button] = Time.frameCount + 1;
			}
			else
			{
				s_upUntil[button] = Time.frameCount + 1;
			}
		}

		/// <summary>Host: the accelerometer's reading in g.</summary>
		public static void SetAcceleration(Vector3 value)
		{
			s_acceleration = value;
		}

		/// <summary>Host: the joysticks connected.</summary>
		public static void SetJoystickNames(params string[] names)
		{
			s_joysticks = names != null ? (string[])names.Clone() : new string[0];
		}
	}
}

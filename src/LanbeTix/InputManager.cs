using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// The touches of this frame, read from the engine's Input once a frame (the mouse's left button stands for
	/// finger 0 when no finger touches): their state, positions and movement, the pinch between two fingers and
	/// the accelerometer.
	/// </summary>
	public class InputManager : SingletonMonoBehaviour<InputManager>
	{
		/// <summary>Touch layers of the menus (MenuTouchManager).</summary>
		public static class INDEX
		{
			/// <summary>The layer of the lists and buttons that a system popup blocks.</summary>
			public const int SYSTEM = 1;
		}

		/// <summary>Weight of a new accelerometer reading in the low-pass filter (per 1/60 s).</summary>
		const float LOW_PASS_FACTOR = 1f / 60f;

		readonly List<TouchInfo> m_touches = new List<TouchInfo>();
		readonly Dictionary<int, TouchInfo> m_tracked = new Dictionary<int, TouchInfo>();
		readonly List<int> m_seen = new List<int>();
		int m_frame = -1;
		float m_pinchDistance;
		float m_pinchDelta;
		float m_pinchRatio = 1f;
		Vector3 m_lowPassAcceleration;
		bool m_hasLowPass;

		/// <summary>Whether no finger touches this frame.</summary>
		public static bool isTouchEmpty
		{
			get { return Instance.TouchCount == 0; }
		}

		/// <summary>Number of touches this frame.</summary>
		public static int touchCount
		{
			get { return Instance.TouchCount; }
		}

		/// <summary>Number of touches this frame (those that ended this frame included).</summary>
		public int TouchCount
		{
			get
			{
				Refresh();
				return m_touches.Count;
			}
		}

		/// <summary>The touch at the index this frame (null if there is none).</summary>
		public TouchInfo GetTouchInfo(int index)
		{
			Refresh();
			if (index < 0 || index >= m_touches.Count)
			{
				return null;
			}
			return m_touches[index];
		}

		/// <summary>Whether exactly one finger touches and it has the id.</summary>
		public bool ExistOnlyTouchID(int id)
		{
			Refresh();
			return m_touches.Count == 1 && m_touches[0].id == id;
		}

		/// <summary>Distance between two fingers over that of the frame before (1 when there is no pinch).</summary>
		public float PinchRatio
		{
			get
			{
				Refresh();
				return m_pinchRatio;
			}
		}

		/// <summary>Change in screen pixels of the distance between two fingers since the frame before (0 when there is no pinch).</summary>
		public float PinchDelta
		{
			get
			{
				Refresh();
				return m_pinchDelta;
			}
		}

		/// <summary>The accelerometer's reading.</summary>
		public Vector3 GetTrueAcceleration()
		{
			return Input.acceleration;
		}

		/// <summary>The accelerometer's reading smoothed over the frames.</summary>
		public Vector3 GetLowPassAcceleration()
		{
			Refresh();
			return m_lowPassAcceleration;
		}

		void Update()
		{
			Refresh();
		}

		/// <summary>Reads Input once a frame.</summary>
		void Refresh()
		{
			if (m_frame == Time.frameCount)
			{
				return;
			}
			m_frame = Time.frameCount;
			float dt = Time.unscaledDeltaTime;

			// Fingers that ended on the frame before are gone now.
			List<int> ended = new List<int>();
			foreach (KeyValuePair<int, TouchInfo> pair in m_tracked)
			{
				if (pair.Value.isEnded)
				{
					ended.Add(pair.Key);
				}
			}
			for (int i = 0; i < ended.Count; i++)
			{
				m_tracked.Remove(ended[i]);
			}

			m_touches.Clear();
			m_seen.Clear();
			if (Input.touchCount > 0)
			{
				Touch[] touches = Input.touches;
				for (int i = 0; i < touches.Length; i++)
				{
					Touch t = touches[i];
					bool lifted = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
					Track(t.fingerId, t.position, t.phase == TouchPhase.Began, lifted, dt);
				}
			}
			else
			{
				bool down = Input.GetMouseButton(0);
				bool up = Input.GetMouseButtonUp(0);
				if (down || up || m_tracked.ContainsKey(0))
				{
					Vector3 mouse = Input.mousePosition;
					Track(0, new Vector2(mouse.x, mouse.y), Input.GetMouseButtonDown(0) && !m_tracked.ContainsKey(0), !down, dt);
				}
			}

			// A finger that left without an Ended phase ends where it was last seen.
			foreach (KeyValuePair<int, TouchInfo> pair in m_tracked)
			{
				if (!m_seen.Contains(pair.Key))
				{
					pair.Value.Follow(pair.Value.position, true, dt);
					m_touches.Add(pair.Value);
				}
			}

			UpdatePinch();
			UpdateAcceleration(dt);
		}

		void Track(int id, Vector2 screenPos, bool began, bool lifted, float dt)
		{
			TouchInfo info;
			if (began || !m_tracked.TryGetValue(id, out info))
			{
				info = new TouchInfo(id);
				m_tracked[id] = info;
				info.Begin(screenPos);
			}
			else
			{
				info.Follow(screenPos, lifted, dt);
			}
			m_seen.Add(id);
			m_touches.Add(info);
		}

		void UpdatePinch()
		{
			if (m_touches.Count >= 2 && !m_touches[0].isEnded && !m_touches[1].isEnded)
			{
				float distance = Vector2.Distance(m_touches[0].position, m_touches[1].position);
				bool starting = m_touches[0].isBegan || m_touches[1].isBegan || m_pinchDistance <= 0f;
				m_pinchDelta = starting ? 0f : distance - m_pinchDistance;
				m_pinchRatio = starting ? 1f : distance / m_pinchDistance;
				m_pinchDistance = distance;
			}
			else
			{
				m_pinchDistance = 0f;
				m_pinchDelta = 0f;
				m_pinchRatio = 1f;
			}
		}

		void UpdateAcceleration(float dt)
		{
			Vector3 acc = Input.acceleration;
			if (!m_hasLowPass)
			{
				m_lowPassAcceleration = acc;
				m_hasLowPass = true;
				return;
			}
			float factor = Mathf.Clamp01(LOW_PASS_FACTOR * dt * 60f);
			m_lowPassAcceleration = Vector3.Lerp(m_lowPassAcceleration, acc, factor);
		}
	}
}

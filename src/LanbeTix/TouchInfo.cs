using UnityEngine;

namespace LanbeTix
{
	/// <summary>
	/// One finger (or the mouse) on the screen as the InputManager saw it this frame: its state, where it is
	/// (screen pixels and base-screen coordinates), where it started and how far it moved.
	/// </summary>
	public class TouchInfo
	{
		/// <summary>Length in base pixels a finger must travel for a swipe.</summary>
		const float SWIPE_LENGTH = 40f;

		Vector2 m_startAppPosition;

		/// <summary>The finger's id (0 for the mouse).</summary>
		public int id { get; private set; }

		/// <summary>Began on the frame the finger touched, Moved while it stays, Ended on the frame it lifts.</summary>
		public TouchState state { get; private set; }

		public bool isBegan
		{
			get { return state == TouchState.BEGAN; }
		}

		public bool isMoved
		{
			get { return state == TouchState.MOVED; }
		}

		public bool isEnded
		{
			get { return state == TouchState.ENDED; }
		}

		/// <summary>Position in screen pixels from the bottom left (as Input gives it).</summary>
		public Vector3 nativePosition { get; private set; }

		/// <summary>Position in screen pixels from the bottom left on the frame before.</summary>
		public Vector3 nativePrevPosition
		{
			get { return new Vector3(prevPosition.x, prevPosition.y, 0f); }
		}

		/// <summary>Position in screen pixels.</summary>
		public Vector2 position { get; private set; }

		/// <summary>Position in screen pixels on the frame before.</summary>
		public Vector2 prevPosition { get; private set; }

		/// <summary>Position in screen pixels where the touch began.</summary>
		public Vector2 startPosition { get; private set; }

		/// <summary>Movement in screen pixels since the frame before.</summary>
		public Vector2 delta { get; private set; }

		/// <summary>Position in base-screen coordinates (SystemManager.BaseScreenSize), from the bottom left.</summary>
		public Vector2 appPosition { get; private set; }

		/// <summary>Base-screen x (layout coordinates: from the left).</summary>
		public float x
		{
			get { return appPosition.x; }
		}

		/// <summary>Base-screen y (layout coordinates: from the top).</summary>
		public float y
		{
			get { return SystemManager.BaseScreenSize.y - appPosition.y; }
		}

		/// <summary>Seconds since the touch began.</summary>
		public float touchedTime { get; private set; }

		internal TouchInfo(int id)
		{
			this.id = id;
		}

		/// <summary>Starts the touch at the screen position.</summary>
		internal void Begin(Vector2 screenPos)
		{
			state = TouchState.BEGAN;
			startPosition = screenPos;
			prevPosition = screenPos;
			SetPosition(screenPos);
			m_startAppPosition = appPosition;
			delta = Vector2.zero;
			touchedTime = 0f;
		}

		/// <summary>Follows the touch to the screen position (it moves on, or ends there).</summary>
		internal void Follow(Vector2 screenPos, bool ended, float deltaTime)
		{
			state = ended ? TouchState.ENDED : TouchState.MOVED;
			prevPosition = position;
			SetPosition(screenPos);
			delta = position - prevPosition;
			touchedTime += deltaTime;
		}

		void SetPosition(Vector2 screenPos)
		{
			position = screenPos;
			nativePosition = new Vector3(screenPos.x, screenPos.y, 0f);
			Vector2 scale = SystemManager.AdjustScale;
			appPosition = new Vector2(screenPos.x / scale.x, screenPos.y / scale.y);
		}

		/// <summary>The direction the finger swiped from where it began (None if it moved less than a swipe).</summary>
		public TouchSwipeDirection GetSwipeDirection()
		{
			Vector2 move = appPosition - m_startAppPosition;
			if (move.magnitude < SWIPE_LENGTH)
			{
				return TouchSwipeDirection.None;
			}
			if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
			{
				return move.x > 0f ? TouchSwipeDirection.Right : TouchSwipeDirection.Left;
			}
			return move.y > 0f ? TouchSwipeDirection.Up : TouchSwipeDirection.Down;
		}
	}
}

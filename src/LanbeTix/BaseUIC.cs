using System;
using System.Collections.Generic;
using LanbeTix.Gfx;

namespace LanbeTix
{
	/// <summary>
	/// Base of the UI controllers (UIC) that turn touches on the views of a layout into button events. It keeps one
	/// TouchedInfo per watched view id; a subclass's updateTouchInfo moves their states and calls the event
	/// methods, which call the handler registered for that event (SetEventCallObject).
	/// </summary>
	public abstract class BaseUIC
	{
		/// <summary>A handler of a UIC event: the view id and the touch.</summary>
		public delegate void UICEventerCall(string id, TouchInfo info);

		/// <summary>The touch state of one watched view.</summary>
		public class TouchedInfo
		{
			/// <summary>The view's id in the layout.</summary>
			public string id;

			/// <summary>The state now, and the state before the last update.</summary>
			public eTouchState state = eTouchState.None;
			public eTouchState last_state = eTouchState.None;

			/// <summary>Whether the touch began on the view.</summary>
			public bool is_touch;

			public TouchedInfo(string id)
			{
				this.id = id;
			}

			/// <summary>Back to untouched.</summary>
			public void ResetState()
			{
				state = eTouchState.None;
				is_touch = false;
			}
		}

		/// <summary>Plays the sound effect of a UIC (set by the game; none by default).</summary>
		public static Action<eSEType> onPlaySound;

		/// <summary>The watched views.</summary>
		protected List<TouchedInfo> mTouchedInfoList = new List<TouchedInfo>();

		/// <summary>Whether the controller reacts to touches.</summary>
		protected bool m_is_enable = true;

		/// <summary>The layout whose views are watched.</summary>
		protected Layout m_layout;

		readonly UICEventerCall[] m_eventCall = new UICEventerCall[Enum.GetValues(typeof(eEventType)).Length];

		/// <summary>The layout whose views are watched.</summary>
		public Layout Layout
		{
			get { return m_layout; }
			set { m_layout = value; }
		}

		/// <summary>The sound effect played when the control is used.</summary>
		public eSEType SeType { get; set; }

		/// <summary>Registers the handler of an event.</summary>
		public void SetEventCallObject(eEventType eventType, UICEventerCall eventCall)
		{
			m_eventCall[(int)eventType] = eventCall;
		}

		/// <summary>Starts watching the view with the id.</summary>
		protected void SetTouchedInfo(string id)
		{
			mTouchedInfoList.Add(new TouchedInfo(id));
		}

		/// <summary>Plays the control's sound effect.</summary>
		protected void PlaySound()
		{
			if (SeType != eSEType.None && onPlaySound != null)
			{
				onPlaySound(SeType);
			}
		}

		/// <summary>Updates the touch states from the touch on the view id of root_lay (touch: whether a finger is down).</summary>
		public abstract void updateTouchInfo(bool touch, TouchInfo info, Layout root_lay, string id);

		/// <summary>Puts every watched view back to untouched.</summary>
		public virtual void ResetState()
		{
			for (int i = 0; i < mTouchedInfoList.Count; i++)
			{
				mTouchedInfoList[i].ResetState();
			}
		}

		public virtual void eventTouchIn(string id, TouchInfo info)
		{
			CallEvent(eEventType.TouchIn, id, info);
		}

		public virtual void eventTouchOut(string id, TouchInfo info)
		{
			CallEvent(eEventType.TouchOut, id, info);
		}

		public virtual void eventPressMove(string id, TouchInfo info)
		{
			CallEvent(eEventType.PressMove, id, info);
		}

		public virtual void eventPressMoveOut(string id, TouchInfo info)
		{
			CallEvent(eEventType.PressMoveOut, id, info);
		}

		public virtual void eventTouchReleaseIn(string id, TouchInfo info)
		{
			CallEvent(eEventType.TouchReleaseIn, id, info);
		}

		public virtual void eventTouchReleaseOut(string id, TouchInfo info)
		{
			CallEvent(eEventType.TouchReleaseOut, id, info);
		}

		void CallEvent(eEventType eventType, string id, TouchInfo info)
		{
			UICEventerCall call = m_eventCall[(int)eventType];
			if (call != null)
			{
				call(id, info);
			}
		}
	}
}

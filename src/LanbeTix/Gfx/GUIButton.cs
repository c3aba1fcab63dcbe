/*
 * Drives a GUITexture as a push button through a state machine, and Update calls whichever state
 * method is held in state. Idle waits for the first touch to begin over the texture, then fires
 * onDown, shows textureDown and moves to Down. In Down, ending that touch or moving it off the
 * texture goes through StateUp, which fires onUp, restores textureUp and returns to Idle.
 */
using System;
using UnityEngine;

namespace LanbeTix.Gfx
{
	[RequireComponent(typeof(GUITexture))]
	public class GUIButton : MonoBehaviour
	{
		public System.Action onDown
		{
			get;
			set;
		}
		public System.Action onUp
		{
			get;
			set;
		}

		private System.Action state
		{
			get;
			set;
		}

		public Texture textureUp;
		public Texture textureDown;

		void Start()
		{
			this.GetComponent<GUITexture>().texture = this.textureUp;
			state = StateIdle;
		}

		void Update()
		{
			state();
		}

		private void StateIdle()
		{
			// Only touch index 0 is examined, and nothing happens without a touch.
			if (0 >= InputManager.Instance.TouchCount)
			{
				return;
			}

			TouchInfo t = InputManager.Instance.GetTouchInfo(0);
			if (t.isBegan && this.GetComponent<GUITexture>().HitTest(t.nativePosition))
			{
				if (null != this.onDown)
				{
					this.onDown();
				}
				this.GetComponent<GUITexture>().texture = this.textureDown;
				state = StateDown;
			}
		}

		private void StateDown()
		{
			if (0 >= InputManager.Instance.TouchCount)
			{
				return;
			}

			TouchInfo t = InputManager.Instance.GetTouchInfo(0);
			// A moved touch that stays over the texture keeps the button down. The ended check
			// runs only for touches not reported as moved.
			if (t.isMoved)
			{
				if (!this.GetComponent<GUITexture>().HitTest(t.nativePosition))
				{
					this.StateUp();
				}
			}
			else
			{
				if (t.isEnded)
				{
					this.StateUp();
				}
			}
		}

		private void StateUp()
		{
			if (null != this.onUp)
			{
				this.onUp();
			}
			this.GetComponent<GUITexture>().texture = this.textureUp;
			state = StateIdle;
		}
	}
}

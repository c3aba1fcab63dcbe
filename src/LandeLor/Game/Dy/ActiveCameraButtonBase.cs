/*
 * Two-mode toggle button that drives a parent scene's camera mode. Every animation branches on
 * m_isCameraMode: the k01 names are used when it is false and the k02 names when it is true.
 * OnEnable resets the button to its wait pose in non-camera mode and binds m_scene as the
 * IParentScene. After a decide (Off to OffIdle), the parent is asked for the new mode and is told
 * only if that mode changed. SetEnable toggles touch, and disabling also forces the parent back
 * out of camera mode.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveCameraButtonBase : AnimButtonBaseEx
	{
		/// <summary>
		/// Callbacks the button makes on m_scene. The scene assigned to m_scene must implement this
		/// interface, because the as-cast in OnEnable otherwise leaves m_parent null.
		/// </summary>
		public interface IParentScene
		{
			bool OnClickCamera();
			void SetCameraMode(bool on);
			void SetEnableCameraButton(bool on);
		}

		[SerializeField] private TransitionRoot m_scene;

		private IParentScene m_parent;
		private bool m_isCameraMode;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Applies the same reset as enabling the object, once the base layout setup has run.
			OnEnable();

			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			ForceOffIdle(false);

			m_parent = m_scene as IParentScene;
		}

		public void ForceOffIdle(bool isCameraMode)
		{
			base.ForceOffIdle();

			m_isCameraMode = isCameraMode;
			if (absLyt != null)
			{
				if (m_isCameraMode == false)
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("st_wait_k02");
				}
			}
		}

		protected override void PlayOnAnim()
		{
			if (absLyt != null)
			{
				if (m_isCameraMode == false)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k01", "st_bot_on_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_on_k02", "st_bot_on_k02");
				}
			}
		}

		protected override void PlayExitAnim()
		{
			if (absLyt != null)
			{
				if (m_isCameraMode == false)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k01", "st_bot_off_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_off_k02", "st_bot_off_k02");
				}
			}
		}

		protected override void PlayOffAnim()
		{
			if (absLyt != null)
			{
				if (m_isCameraMode == false)
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
				}
			}
		}

		protected override void OnFinishOnAnim()
		{
			SetState(State.OnIdle);

			if (absLyt != null)
			{
				if (m_isCameraMode == false)
				{
					absLyt.StartSiblingAnimLoop("logo_bot_k01", "loen_bot_k01");
				}
				else
				{
					absLyt.StartSiblingAnimLoop("logo_bot_k02", "loen_bot_k02");
				}
			}
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off
				&& nextState == State.OffIdle)
			{
				// The parent decides the resulting mode, and SetCameraMode is called only on a
				// real change. For example, with m_isCameraMode false, a parent answer of true
				// sets the flag, calls SetCameraMode(true), and switches later animations to k02.
				// An answer of false does nothing.
				bool isCameraMode = m_parent.OnClickCamera();
				if(isCameraMode != m_isCameraMode)
				{
					m_isCameraMode = isCameraMode;
					m_parent.SetCameraMode(m_isCameraMode);
				}
			}
		}

		public void SetEnable(bool on)
		{
			// Repeated calls with the same value do nothing, so the in/out pair is not replayed.
			if (IsEnableTouch != on)
			{
				SetEnableTouch(on);

				if (!on)
				{
					// When the button is disabled in camera mode, the flag is cleared and the
					// parent is switched back first, so later animations use k01 again.
					if (m_isCameraMode)
					{
						m_isCameraMode = false;
						m_parent.SetCameraMode(m_isCameraMode);
					}

					absLyt.StartSiblingAnimGoStop("go_in", "st_in");
				}
				else
				{
					absLyt.StartSiblingAnimGoStop("go_out", "st_out");
				}
			}
		}
	}
}

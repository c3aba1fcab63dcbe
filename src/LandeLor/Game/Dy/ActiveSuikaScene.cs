/*
 * Overlay scene for the attack, roll, stop, camera and end buttons. Each press is forwarded to a
 * public action, and the stop and camera presses also flip a local toggle and play an animation
 * pair that depends on it. InitializeFromLayout must run first to find the three layouts. OnEnable
 * then clears both toggles and returns the stop and camera buttons to their wait pose. The entry
 * and exit transitions start the main layout's in or out animation and yield every frame until it
 * stops playing.
 */
namespace LandeLor.Game.Dy {
	public class ActiveSuikaScene : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste {
		private LanbeTix.Gfx.AbsoluteLayout m_abs;
		private LanbeTix.Gfx.AbsoluteLayout m_absStop;
		private LanbeTix.Gfx.AbsoluteLayout m_absCamera;
		public System.Action onClickAttack;
		public System.Action onClickRollL;
		public System.Action onClickRollR;
		public System.Action onClickStop;
		public System.Action onClickCamera;
		public System.Action onClickEnd;
		/// <summary>
		/// Toggle states for the camera and stop buttons; OnEnable sets both to false so every
		/// enable starts unzoomed and not stopped.
		/// </summary>
		private bool m_isCamera;
		private bool m_isStop;
		[UnityEngine.SerializeField]
		private NumberBase m_time;

		public enum ButtonType
		{
			Attack,
			RollL,
			RollR,
			Stop,
			Camera,
			End
		}

		/// <summary>
		/// Returns true even when an id is not found; a missing id leaves that field null.
		/// </summary>
		public bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_event_btn_hit") as LanbeTix.Gfx.AbsoluteLayout;
			m_absStop = layout.FindViewByExId("sw_ev_btn_stop_go_go") as LanbeTix.Gfx.AbsoluteLayout;
			m_absCamera = layout.FindViewByExId("sw_ev_btn_zoom_zoom_01") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_isCamera = false;
			m_isStop = false;
			// m_abs is null until InitializeFromLayout has run, so an enable before layout setup
			// skips the animation reset.
			if (m_abs != null) {
				m_abs.StartSiblingAnimDefault();
				m_absCamera.StartSiblingAnimGoStop("st_wait_k01");
				m_absStop.StartSiblingAnimGoStop("st_wait_k01");
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			m_abs.StartSiblingAnimIn();
			while (m_abs.IsPlaying()) {
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying()) {
				yield return null;
			}
		}

		public void SetTimer(int time)
		{
			m_time.SetNumber(time);
		}

		/// <summary>
		/// Each branch invokes its action with no null check, so every action for a button type
		/// that can be pressed must be assigned first.
		/// </summary>
		public void OnClick(ButtonType type)
		{
			if (type == ButtonType.Attack) {
				onClickAttack();
			} else if (type == ButtonType.RollL) {
				onClickRollL();
			} else if (type == ButtonType.RollR) {
				onClickRollR();
			} else if (type == ButtonType.Stop) {
				onClickStop();
				// The animation is chosen before the flip: the first press (false) plays the k01
				// pair and sets true, the next plays the k02 pair and sets false.
				if (!m_isStop) {
					m_absStop.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
				} else {
					m_absStop.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
				}
				m_isStop = !m_isStop;
			} else if (type == ButtonType.Camera) {
				onClickCamera();
				// A camera press also moves the main layout in or out, alongside the camera
				// button's own decide animation.
				if (!m_isCamera) {
					m_abs.StartSiblingAnimGoStop("go_in_01", "st_in_01");
					m_absCamera.StartSiblingAnimGoStop("go_bot_decide_k01", "st_bot_decide_k01");
				} else {
					m_abs.StartSiblingAnimGoStop("go_out_01", "st_out_01");
					m_absCamera.StartSiblingAnimGoStop("go_bot_decide_k02", "st_bot_decide_k02");
				}
				m_isCamera = !m_isCamera;
			} else if (type == ButtonType.End) {
				onClickEnd();
			}
		}
	}
}

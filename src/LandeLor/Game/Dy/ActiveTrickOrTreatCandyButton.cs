/*
 * Candy button that detects a swipe that starts on it. Once the button is pressed, Update tracks
 * touch 0 each frame and compares the drag distance and time with thresholds read from the guide.
 * A long enough drag plays a sound and the real off animation, then notifies the guide through
 * OnSwipeCandy. Any other ending plays the exit animation and stops tracking. After one swipe,
 * Update returns at once, including skipping base.Update, until the next OnEnable.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy {
	public class ActiveTrickOrTreatCandyButton : AnimButtonBaseEx {
		[UnityEngine.SerializeField]
		protected ActiveTrickOrTreatGuide m_guide;
		private float m_swipeStartPos;
		private float m_swipeStartTime;
		private bool m_isSwipeCheck;
		private bool m_isSwipeDone;

		protected override void OnEnable()
		{
			base.OnEnable();
			m_isSwipeCheck = false;
			m_isSwipeDone = false;
			// Forcing off idle on enable, together with the cleared flags, lets a re-enabled candy
			// be swiped again.
			ForceOffIdle();
		}

		private bool IsOnButton()
		{
			bool ret = m_state == State.On | m_state == State.OnIdle | m_state == State.Down | m_state == State.DownIdle;
			return ret;
		}

		protected override void Update()
		{
			if (m_isSwipeDone) {
				return;
			}
			// Tracking starts the first frame the state reaches an On or Down state and then
			// continues after the finger leaves the button.
			if (!m_isSwipeCheck && IsOnButton()) {
				m_isSwipeCheck = true;
			}
			if (m_isSwipeCheck) {
				LanbeTix.TouchInfo touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(0);
				// The non-short-circuit | is harmless here because none of the operands
				// dereference touchInfo. This branch also catches a null touch, so touchInfo is
				// non-null in both branches below.
				if (m_state == State.Off | m_state == State.OffIdle | touchInfo == null) {
					PlayExitAnim();
					m_isSwipeCheck = false;
				} else if (IsOnButton()) {
					m_swipeStartPos = touchInfo.appPosition.y;
					m_swipeStartTime = LanbeTix.TimeWrapper.realtimeSinceStartup;
				} else {
					// Example: start y 300, current y 180, swipeMove 100 gives moveDeltaY 120 >
					// 100, a swipe. With less movement, passing swipeSecond since leaving cancels
					// the attempt.
					float past = LanbeTix.TimeWrapper.realtimeSinceStartup - m_swipeStartTime;
					float moveDeltaY = m_swipeStartPos - touchInfo.appPosition.y;
					bool isSwipe = moveDeltaY > m_guide.swipeMove;
					if (isSwipe) {
						GameSound.PlaySE(GameSound.SeID.Menu_Page);
						// Calls the base directly because this class's PlayOffAnim override
						// redirects to the exit animation.
						base.PlayOffAnim();
						FinishSwipe();
					} else if (past > m_guide.swipeSecond) {
						PlayExitAnim();
						m_isSwipeCheck = false;
					}
				}
			}
			base.Update();
		}

		/// <summary>
		/// Any ordinary off request becomes the exit animation, so only a finished swipe reaches
		/// the base off animation.
		/// </summary>
		protected override void PlayOffAnim()
		{
			PlayExitAnim();
		}

		/// <summary>
		/// Every case returns true; pressed states are moved to Exit first.
		/// </summary>
		protected override bool UpdateExitAction()
		{
			switch (m_state) {
			case State.On:
			case State.OnIdle:
			case State.Down:
			case State.DownIdle:
				SetState(State.Exit);
				return true;
			case State.Exit:
				return true;
			case State.Off:
				return true;
			case State.OffIdle:
				return true;
			}
			return true;
		}

		private void FinishSwipe()
		{
			m_isSwipeDone = true;
			m_guide.OnSwipeCandy();
		}
	}
}

/*
 * Guide panel that shows a text and an optional candy layout, and holds the swipe thresholds read
 * by ActiveTrickOrTreatCandyButton. The entry transition takes the text and candy visibility from
 * TransitionArgs before playing the in animation. A completed candy swipe arrives through
 * OnSwipeCandy and is relayed to onSwipeCandy.
 */
using UnityEngine.UI;

namespace LandeLor.Game.Dy {
	public class ActiveTrickOrTreatGuide : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste {
		private LanbeTix.Gfx.AbsoluteLayout m_absGuide;
		private LanbeTix.Gfx.AbsoluteLayout m_absCandy;
		[UnityEngine.SerializeField]
		private Text m_text;
		public System.Action onSwipeCandy;
		/// <summary>
		/// Seconds allowed after the finger leaves the candy before a swipe attempt is dropped.
		/// </summary>
		public float swipeSecond;
		/// <summary>
		/// Minimum drop in touch y, in app coordinates, that counts as a swipe.
		/// </summary>
		public float swipeMove;

		public bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_absGuide = layout.FindViewByExId("root_ev3_guidetxt_guide_txt") as LanbeTix.Gfx.AbsoluteLayout;
			m_absCandy = layout.FindViewByExId("root_ev3_guidetxt_candy") as LanbeTix.Gfx.AbsoluteLayout;
			// Called directly so the default animation reset runs now that the layout exists;
			// OnEnable skips it while m_absGuide is null.
			OnEnable();
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_absGuide != null) {
				m_absGuide.StartSiblingAnimDefault();
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			// TransitionArgs must hold a string at index 0 and a bool at index 1, or these casts
			// throw.
			m_text.text = (string)TransitionArgs[0];
			m_absCandy.enabled = (bool)TransitionArgs[1];
			m_absGuide.StartSiblingAnimIn();
			while (m_absGuide.IsPlaying()) {
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_absGuide.StartSiblingAnimOut();
			while (m_absGuide.IsPlaying()) {
				yield return null;
			}
		}

		public void OnSwipeCandy()
		{
			// With no subscriber, a swipe is silently ignored.
			if (onSwipeCandy != null) {
				onSwipeCandy();
			}
		}
	}
}

/*
 * Transition root for the maid cafe button screen. Layout setup finds m_abs, and enabling resets
 * it to its default animation once found. The entry and exit transitions play the in or out
 * animation and finish when playback stops. Buttons report through OnClick, which maps Eat to
 * onClickEat and End to onClickEnd; the delegate for the pressed type must be assigned. SetTimer
 * only forwards a number to m_time.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveMaidCafeScene : TransitionRoot, ILayoutUGUIPaste
	{
		public enum ButtonType
		{
			Eat,
			End,
		}

		[SerializeField] NumberBase m_time;

		private AbsoluteLayout m_abs;

		public System.Action onClickEat;
		public System.Action onClickEnd;

		public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_event2_btn_eat") as AbsoluteLayout;

			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_abs != null)
			{
				m_abs.StartSiblingAnimDefault();
			}
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			m_abs.StartSiblingAnimIn();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}

		public void SetTimer(int time)
		{
			m_time.SetNumber(time);
		}

		public void OnClick(ButtonType type)
		{
			switch(type)
			{
				case ButtonType.Eat:
					onClickEat();
					break;

				case ButtonType.End:
					onClickEnd();
					break;
			}
		}
	}
}

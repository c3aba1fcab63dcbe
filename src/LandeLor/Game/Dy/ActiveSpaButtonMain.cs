/*
 * Transition root for the spa buttons. Entry first shows or hides the hear button, and then both
 * entry and exit play m_abs's in or out animation until it stops. OnClick maps Hear to onClickHear
 * and End to onClickEnd.
 */
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSpaButtonMain : TransitionRoot, ILayoutUGUIPaste
	{
		public enum ButtonType
		{
			Hear,
			End,
		}

		[UnityEngine.SerializeField] private ActiveSpaButton m_hearButton;

		private AbsoluteLayout m_abs;

		public System.Action onClickHear;
		public System.Action onClickEnd;

		public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_event5_btn_end") as AbsoluteLayout;
			// Applies the default-pose reset now that m_abs is set, because an OnEnable that runs
			// while m_abs is null skips it.
			OnEnable();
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
			// With no transition arguments the hear button is shown; otherwise the first argument
			// must be a bool, and false hides the button.
			bool isHear = true;
			if(TransitionArgs != null)
			{
				isHear = (bool)TransitionArgs[0];
			}
			m_hearButton.SetVisible(isHear);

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

		public void OnClick(ButtonType type)
		{
			switch(type)
			{
				case ButtonType.Hear:
					onClickHear();
					break;

				case ButtonType.End:
					onClickEnd();
					break;
			}
		}
	}
}

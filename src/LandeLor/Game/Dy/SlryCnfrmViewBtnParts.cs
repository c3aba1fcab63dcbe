/*
 * Button part on the salary confirmation view. The change from Off to OffIdle counts as a press.
 * The configured type then selects the view's close, help or item handler, and that handler
 * forwards to the callback set by SalaryConfirm.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using TransitionStep = SelectConversationManager.TransitionStep;

namespace LandeLor.Game.Dy
{
	public class SlryCnfrmViewBtnParts : AnimButtonBaseEx
	{
		//--------------------------------------------------------
		// Member.
		//--------------------------------------------------------
		// PartstO.
		public enum PartsType
		{
			Illegal,
			Close,
			Help,
			Item,
		}

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		private SlryCnfrmView m_root;

		//--------------------------------------------------------
		// R[obN.
		//--------------------------------------------------------
		// XeC悪XVlu.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// Other state changes get only the base handling.
			base.CallbackChangeState(preState, nextState);

			// State ؑ֕ω.
			if (
				preState == State.Off
				&& nextState == State.OffIdle
				)
			{
				CallbackDecide();
			}
		}

		//--------------------------------------------------------
		// AN.
		//--------------------------------------------------------
		// {^菈.
		private void CallbackDecide()
		{
			// Does nothing without a view reference, or when the type is left as Illegal.
			if (null == m_root)
			{
				return;
			}

			switch(m_partsType)
			{
			case PartsType.Close:
				{
					m_root.OnClick_Close();
				}
				break;
			case PartsType.Help:
				{
					m_root.OnClick_Help();
				}
				break;
			case PartsType.Item:
				{
					m_root.OnClick_Item();
				}
				break;
			}
		}
	}
}

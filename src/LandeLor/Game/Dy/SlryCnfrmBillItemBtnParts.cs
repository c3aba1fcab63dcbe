/*
 * Button part on a salary list row. When its animated state changes from Off to OffIdle, it treats
 * that as a press and, for the Detail type, calls the row's OnClick_Detail.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using TransitionStep = SelectConversationManager.TransitionStep;

namespace LandeLor.Game.Dy
{
	public class SlryCnfrmBillItemBtnParts : AnimButtonBaseEx
	{
		//--------------------------------------------------------
		// Member.
		//--------------------------------------------------------
		// PartstO.
		public enum PartsType
		{
			Illegal,
			Detail,
		}

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		private SlryCnfrmBillItem m_root;

		//--------------------------------------------------------
		// R[obN.
		//--------------------------------------------------------
		// XeC悪XVlu.
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			// Base handling runs first. The press is recognised only on the step from Off to
			// OffIdle, not on other state changes.
			base.CallbackChangeState(preState, nextState);

			// State ؑ֕ω.
			if (
				preState == AnimButtonBaseEx.State.Off
				&& nextState == AnimButtonBaseEx.State.OffIdle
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
			// A part without its row reference does nothing when pressed, and so does one left as
			// Illegal.
			if (null == m_root)
			{
				return;
			}

			switch(m_partsType)
			{
			case PartsType.Detail:
				{
					m_root.OnClick_Detail();
				}
				break;
			}
		}
	}
}

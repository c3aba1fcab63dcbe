/*
 * Button that, when its state moves from Off to OffIdle, calls the result screen's next handler if
 * its type is Next.
 */
using UnityEngine;
using LandeLor.Game.Menu;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	public class ResUsrViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Next
		}

		[SerializeField]
		private ResUsrViewBtnParts.PartsType m_partsType;

		[SerializeField]
		private ResUsrView m_root;

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				this.CallbackDecide();
			}
		}

		/// <summary>
		/// Does nothing without a root view; Illegal does nothing either.
		/// </summary>
		private void CallbackDecide()
		{
			if (this.m_root == null)
			{
				return;
			}
			if (this.m_partsType == ResUsrViewBtnParts.PartsType.Next)
			{
				this.m_root.OnClick_Next();
			}
		}
	}
}

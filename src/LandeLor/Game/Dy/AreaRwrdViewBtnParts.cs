/*
 * Back button for AreaRwrdView; when its state changes from Off to OffIdle it calls
 * m_root.OnClick_Back, and it does nothing when m_root is unset or the type is not Back.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class AreaRwrdViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Back,
		}

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private AreaRwrdView m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}
			switch (m_partsType)
			{
				case PartsType.Back:
					m_root.OnClick_Back();
					break;

			}
		}
	}
}

/*
 * Banner button that passes the tap to its QstSelBannerItem when the button reaches its Off state;
 * the Illegal type or a missing root does nothing.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class QstSelBannerBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal,
			Banner,
		}

		[SerializeField]
		PartsType m_partsType = PartsType.Illegal;

		[SerializeField]
		QstSelBannerItem m_root = null;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (nextState == State.Off)
			{
				CallbackDecide();
			}
		}

		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}

			switch (m_partsType)
			{
				case PartsType.Banner:
					m_root.OnClick_Banner();
				break;
			}
		}
	}
}

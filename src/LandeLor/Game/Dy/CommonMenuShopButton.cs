/*
 * Forwards a completed press of this animated button, from Off to OffIdle, to the common menu's
 * OnClick_MC handler.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuShopButton : AnimButtonBaseEx
	{
		[SerializeField]
		CommonMenu m_commonMenu;
		
		public CommonMenuShopButton() { }

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off && nextState == State.OffIdle)
			{
				m_commonMenu.OnClick_MC();
			}
		}
	}
}

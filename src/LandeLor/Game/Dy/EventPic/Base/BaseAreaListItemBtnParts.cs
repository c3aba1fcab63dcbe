/*
 * Relays a completed button press to its owning list item: the change from Off to OffIdle fires
 * CallbackDecide, which calls OnClick_Select on m_master_item when it is set.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventPic.Base
{
	public class BaseAreaListItemBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private BaseAreaListItem m_master_item;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// The base state handling runs first. Only the Off to OffIdle change counts as a
			// decided press.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		protected virtual void CallbackDecide()
		{
			if (!(m_master_item == null))
			{
				m_master_item.OnClick_Select();
			}
		}
	}
}

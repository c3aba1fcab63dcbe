/*
 * Button part of an MC list item. When its state changes from Off to OffIdle it calls the item's
 * OnClick_Item; without an item it does nothing.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ShpMCListItemBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private ShpMCListItem m_root;

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 状態変更時にコールされるコールバック関数
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState == State.Off && nextState == State.OffIdle )
				CallbackDecide();
		}
		private void CallbackDecide()
		{
			if (m_root == null)
				return;
			
			m_root.OnClick_Item();
		}
	}
}

/*
 * Button part of a crystal item. After the base state handling, the Off to OffIdle transition
 * calls the item's OnClick_Select, unless no item is assigned.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	// Class : クリスタ情報アイテムのボタンパーツ
	public class CrystalItemBtnParts : AnimButtonBaseEx
	{
		[UnityEngine.SerializeField]
		CrystalItem m_root;
		// コールバック :状態変化.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		// コールバック :
		private void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}
			m_root.OnClick_Select();
		}
	}
}

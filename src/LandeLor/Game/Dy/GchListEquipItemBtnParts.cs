/*
 * Treats the button's change from Off to OffIdle as a tap and forwards it to the wrapped
 * GchListEquipItem's OnClick_Item, so the item's onClickItem listener receives its index.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class GchListEquipItemBtnParts : AnimButtonBaseEx
	{
		//ラップしている装備アイテムの参照
		[SerializeField]
		GchListEquipItem m_root;

		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			//◆ボタンのタップ
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// ラップしている装備アイテムのタップ処理を呼ぶ。
		/// </summary>
		private void CallbackDecide()
		{
			// When no wrapped item is assigned, the tap is ignored.
			if (m_root == null)
			{
				return;
			}

			m_root.OnClick_Item();
		}
	}
}

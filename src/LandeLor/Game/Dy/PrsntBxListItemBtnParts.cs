/*
 * Button part for one present list item. When its state moves from Off to OffIdle, it forwards the
 * press to its PrsntBxListItem; it does nothing if none is assigned.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// プレゼントボタン一つ分のパーツ
	/// </summary>
	public class PrsntBxListItemBtnParts : AnimButtonBaseEx
	{
		[SerializeField]
		private PrsntBxListItem m_root = null;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if ((preState == State.Off) && (nextState == State.OffIdle))
			{
				this.CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (m_root == null) return;

			m_root.OnClick_Present();
		}
	}
}

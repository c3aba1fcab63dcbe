/*
 * Close button part of ShpMCView: an Off to OffIdle state change on a Close-type part calls the
 * root's OnClick_Close, which invokes its onClickClose if set. Illegal, or a missing root, does
 * nothing.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class ShpMCViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Close,			// 詳細閉じるボタン
		}

		[SerializeField]
		private PartsType m_partsType;

		[SerializeField]
		private ShpMCView m_root;

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			switch(preState)
			{
				case State.Off:
					// 無効からオフ中に切り替わったとき、ボタンの処理を行う
					if(nextState == State.OffIdle)
					{
						CallbackDecide();
					}
					break;
			}
		}

		private void CallbackDecide()
		{
			if(m_root == null)
			{
				return;
			}

			switch(m_partsType)
			{
				// 詳細を閉じる
				case PartsType.Close:
					m_root.OnClick_Close();
					break;
			}
		}
	}
}

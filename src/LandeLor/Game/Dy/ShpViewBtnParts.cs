/*
 * Layout button part of the shop view. A Close part passes a state change from Off to OffIdle on
 * to ShpView.OnClick_Close, which raises the view's onClickClose delegate.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ レイアウトボタンパーツ View:ShpView / Btn:ShpViewBtnParts 
	/// </summary>
	public class ShpViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツタイプ
		/// </summary>
		[System.Serializable]
		public enum PartsType
		{
			Illegal = 0,    // 不正値
			Close,
		}

		[SerializeField]
		private PartsType m_partsType;

		[SerializeField]
		private ShpView m_root;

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
			// With no root, or with an Illegal part type, the press is ignored.
			if (m_root == null)
			{
				return;
			}
			switch (m_partsType)
			{
				case PartsType.Close:
					m_root.OnClick_Close();
					break;
			}
		}
	}
}

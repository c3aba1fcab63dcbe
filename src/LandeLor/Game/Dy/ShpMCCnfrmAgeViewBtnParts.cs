/*
 * Button part of the age confirmation board. When its state goes from Off to OffIdle, an Age part
 * sends its configured age type to the board as an int. A Close part asks the board to close.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ購入年齢確認 ボタンパーツ View名:ShpMCCnfrmAgeView / Btn名:ShpMCCnfrmAgeViewBtnParts 
	/// </summary>
	public class ShpMCCnfrmAgeViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツタイプ
		/// </summary>
		[System.Serializable]
		public enum PartsType
		{
			Illegal = 0,        // 不正値

			Age,				// 年齢選択

			Close,				// 閉じる
		}

		[SerializeField]
		private PartsType m_partsType;

		[SerializeField]
		private ShpMCCnfrmAgeView m_root;

		/// <summary>
		/// The age an Age part sends; it stays BirthType.Under16 unless set in the inspector.
		/// </summary>
		[SerializeField]
		private BirthType m_ageType = BirthType.Under16;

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
			if( m_root == null ) {
				return;
			}

			switch (m_partsType )
			{
			case PartsType.Age:
				m_root.OnClick_Age((int)m_ageType);
				break;
			case PartsType.Close:
				m_root.OnClick_Close();
				break;
			}
		}
	}
}

/*
 * A button on a member row. When the button goes from DownIdle to Off, meaning it was released
 * after a press, it calls the row handler that matches its configured type.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面 メンバー要素アイテム　ボタンパーツ
	/// </summary>
	public class MmbrCnfrmMemberItemBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			/// <summary>
			/// The default value; CallbackDecide has no case for it, so the button does nothing.
			/// </summary>
			Illegal,
			Cure,				//回復
			History,			//履歴
			FriendshipLv,		//交友レベル
		}

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		private MmbrCnfrmMemberItem m_root = null;				//親


		public PartsType partsType{ get{ return m_partsType; } }


		/// <summary>
		/// 状態が変化した際の挙動
		/// </summary>
		/// <param name="preState">変更前の状態</param>
		/// <param name="nextState">変更後の状態</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only this transition counts as a click; other state changes just run the base
			// behaviour.
			if(preState == State.DownIdle && nextState == State.Off)
			{
				CallbackDecide();
			}
		}
		/// <summary>
		/// ボタンを押した際の処理
		/// </summary>
		private void CallbackDecide()
		{
			// With no parent row assigned, the click is ignored.
			if(m_root == null){ return; }
			switch(m_partsType)
			{
			case PartsType.Cure:		m_root.OnClick_Cure();			break;
			case PartsType.History:		m_root.OnClick_History();		break;
			case PartsType.FriendshipLv:		m_root.OnClick_FriendshipLv();		break;
			}
		}
	}
}

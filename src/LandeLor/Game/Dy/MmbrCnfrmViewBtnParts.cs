/*
 * A button on the member view. When the button goes from DownIdle to Off, meaning it was released
 * after a press, it calls the view's close, help or team-cure handler according to its configured
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// メンバー確認画面　ビュー　ボタンパーツ
	/// </summary>
	public class MmbrCnfrmViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			/// <summary>
			/// The default value; CallbackDecide has no case for it, so the button does nothing.
			/// </summary>
			Illegal,
			Close,				//閉じる
			Help,				//ヘルプ
			TeamCure,			//チーム回復
		}

		[SerializeField]
		private PartsType m_partsType = PartsType.Illegal;
		[SerializeField]
		private MmbrCnfrmView m_root = null;				//親


		/// <summary>
		/// MmbrCnfrmView reads this to hide the team-cure button on appear.
		/// </summary>
		public PartsType partsType{ get{ return m_partsType; } }


		/// <summary>
		/// 状態が変化した際の挙動
		/// </summary>
		/// <param name="preState">変更前の状態</param>
		/// <param name="nextState">変更後の状態</param>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// Only a release after a press counts as a click.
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
			// With no parent view assigned, the click is ignored.
			if(m_root == null){ return; }
			switch(m_partsType)
			{
			case PartsType.Close:		m_root.OnClick_Close();			break;
			case PartsType.Help:		m_root.OnClick_Help();			break;	
			case PartsType.TeamCure:	m_root.OnClick_TeamCure();		break;	// チーム回復
			}
		}
	}
}

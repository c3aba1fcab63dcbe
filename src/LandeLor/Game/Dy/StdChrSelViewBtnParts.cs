/*
 * Button part for the character-select view: each instance carries a part type set in the
 * inspector. When its animation state goes from Off to OffIdle, it calls the matching OnClick
 * method on the root view, while page arrow types take no action and their visibility is set by
 * the root view's UpdateArrowButton.
 */
using LanbeTix;
using UnityEngine;

// 学園：成長
namespace LandeLor.Game.Dy
{
	public class StdChrSelViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			/// <summary>
			/// Illegal is 0 and has no case in CallbackDecide, so an unset part does nothing when
			/// pressed.
			/// </summary>
			Illegal			= 0x00,	// 範囲外
			Album,					// 記録
			Profile,				// プロフィール
			Crystal,				// クリスタル
			Equip,					// 装備
			Clothe,					// 服
			PageLeftArrow,			// ページ送り左矢印
			PageRightArrow,			// ページ送り右矢印
			CharaLeftArrow,			// キャラ選択左矢印
			CharaRightArrow,		// キャラ選択右矢印
		}
		
		//===============================================
		//		シリアライズ変数
		//===============================================
		[SerializeField] PartsType m_partsType; // ボタンの「性質」
		/// <summary>
		/// When null, every press is ignored.
		/// </summary>
		[SerializeField] StdChrSelView m_root;			// ルートUIView
		
		//==============================
		//		添字(プロパティ)
		//==============================
		public PartsType partsType		{ get { return m_partsType; } }

		protected override void CallbackChangeState( State preState, State nextState )
		{
			base.CallbackChangeState( preState, nextState );
			// Only the Off to OffIdle transition triggers the action; other transitions just run
			// the base handling.
			if( preState == State.Off )
			{
				if( nextState == State.OffIdle )
				{
					CallbackDecide();
				}
			}
		}

		// 遷移用
		private void CallbackDecide()
		{
			if( m_root == null )
			{
				return;
			}

			// Types with no case of their own, such as Illegal, fall through with no action.
			switch( m_partsType )
			{
			case	PartsType.Album:
				m_root.OnClick_Album();
				break;
			case	PartsType.Profile:
				m_root.OnClick_Profile();
				break;
			case	PartsType.Crystal:
				m_root.OnClick_Crystal();
				break;
			case	PartsType.Equip:
				m_root.OnClick_Equip();
				break;
			case	PartsType.Clothe:
				m_root.OnClick_Clothe();
				break;
			case	PartsType.PageLeftArrow:
				break;
			case	PartsType.PageRightArrow:
				break;
			case	PartsType.CharaLeftArrow:
				m_root.OnClick_CharaLeftArrow();
				break;
			case	PartsType.CharaRightArrow:
				m_root.OnClick_CharaRightArrow();
				break;
			}
		}
	}
}

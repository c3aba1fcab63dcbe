/*
 * Back button part for the detailed gacha result item: when its button state moves from Off to
 * OffIdle, it calls the root item's OnClick_Back, which passes the click on through that item's
 * onClickBack action.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class GchRsltMltDetailItemBtnParts : AnimButtonBaseEx
	{
		//************************************************************
		// エディタの設定項目
		//************************************************************
		// パーツ種別
		[SerializeField]
		PartsType									m_partsType			= PartsType.Illegal;
		/// <summary>
		/// The item that receives the decision; if it is left null, the press does nothing.
		/// </summary>
		[SerializeField]
		GchRsltMltDetailItem					m_root				= null;

		//************************************************************
		// 定数
		//************************************************************
		// パーツ種別
		public enum PartsType
		{
			/// <summary>
			/// Illegal is the default and matches no case in CallbackDecide, so an unset part never
			/// acts.
			/// </summary>
			Illegal	= 0,
			Back,
		};

		//************************************************************
		/*!
		 * @brief				ステートが変った時のコールバック
		 * @param	preState	前のステート
		 * @param	nextState	次のステート
		 */
		//************************************************************
		protected override void CallbackChangeState( State preState, State nextState )
		{
			// The base state handling runs first, and the decision is added on top.
			base.CallbackChangeState( preState, nextState );

			// 画面遷移の瞬間に呼びたいため、Offから移行したタイミングで判定
			if( preState == State.Off && nextState == State.OffIdle )
			{
				CallbackDecide();
			}
		}

		//************************************************************
		/*!
		 * @brief		選択時のコールバック
		 */
		//************************************************************
		private void CallbackDecide()
		{
			if( m_root == null ){ return; }

			// Only Back is handled; any other part type is ignored.
			switch( m_partsType )
			{
			case PartsType.Back:		m_root.OnClick_Back();			break;
			}
		}
	}
}

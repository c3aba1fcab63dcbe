/*
 * Window listing support-member history. It opens by restarting its view and playing the main
 * appear. Its close button records in EndTransition which screen should follow, then closes the
 * window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================================
	/** @brief 応援メンバー詳細 */
	//==============================================================
	public class FriendHistoryWindow : BaseWindow
	{
		[SerializeField] private FriendHistoryWindowView m_myView = null;

		public List<NetFriendGetEffectFriendHist.datHistory> HistoryMemList { get; set; }

		/// @brief  画面遷移
		public UIAssetManager.Type EndTransition = UIAssetManager.Type.UNDEFINED;


		//=========================================================
		/** オープン */
		//=========================================================
		protected override IEnumerator Co_Open()
		{
			if( !m_myView.isReady )
			{
				m_myView.Setup( null );
				while( !m_myView.isReady ) yield return null;
			}
			// Reset on each open, so a value from an earlier close does not remain.
			this.EndTransition = UIAssetManager.Type.UNDEFINED;
			m_myView.Restart();
			while( m_myView.doRefreshing ) yield return null;

			m_myView.AppearMain();
			while( m_myView.isPlayTransition ) yield return null;
		}

		//=========================================================
		/** クローズ */
		//=========================================================
		protected override IEnumerator Co_Close()
		{
			// The main leave animation is awaited before the view is cleared.
			m_myView.LeaveMain();
			while( m_myView.isPlayTransition ) yield return null;

			m_myView.Clear();
			while( m_myView.doRefreshing ) yield return null;			
		}


		//=========================================================
		/** ウインドウボタン押下: @note Showした親タッチで押下する */
		//=========================================================
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			switch( _cate )
			{
			case BaseMenuBtnParts.CategoryType.CloseWindow:
				// 閉じるボタン
				this.EndTransition = ( _index == 0 ) ? UIAssetManager.Type.PREV : UIAssetManager.Type.EVENT_BIG03_ROOT_MENU_TOP;
				CloseOwn();
				break;
			}
		}
	}
}

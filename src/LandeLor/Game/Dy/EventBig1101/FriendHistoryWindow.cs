/*
 * Shows a friend history window and records where the flow should go once it closes. EndTransition
 * is reset to UNDEFINED on every open and is set only by the close buttons. Code that reads it
 * after the window closes can therefore tell which button ended it, or that neither did.
 */
using System.Collections;
using LandeLor.Game.Common;
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Dy.EventBig1101
{
	public class FriendHistoryWindow : BaseWindow
	{
		[SerializeField]
		FriendHistoryWindowView m_myView = null;

		public List<Net.NetFriendGetEffectFriendHist.datHistory> HistoryMemList { get; set; }

		public UIAssetManager.Type EndTransition = UIAssetManager.Type.UNDEFINED;

		//-----------------------------------
		protected override IEnumerator Co_Open()
		{
			if ( ! m_myView.isReady )
			{
				m_myView.Setup( null );
				while (! m_myView.isReady ){ yield return null; }
			}
			// The reset comes before Restart, so a destination left over from an earlier open
			// never carries into this one.
			this.EndTransition = UIAssetManager.Type.UNDEFINED;
			m_myView.Restart();
			while( m_myView.doRefreshing ){ yield return null; }

			m_myView.AppearMain();
			while ( m_myView.isPlayTransition ){ yield return null; }
		}

		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveMain();
			while ( m_myView.isPlayTransition ){ yield return null; }
			m_myView.Clear();
			while( m_myView.doRefreshing ){ yield return null; }
		}

		public override void OnClick_Execute(
			BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			switch ( _cate )
			{
			// Index 0 leads to the info window; any other index, not only 1, leads home.
			case BaseMenuBtnParts.CategoryType.CloseWindow:
				// 0番目の閉じるボタンは、1任務一覧へ戻る 1番目はホーム（メニュー）画面へ戻る
				this.EndTransition = _index == 0 ? UIAssetManager.Type.WaveEventNabeguInfoWindow : UIAssetManager.Type.DyHome;
				this.CloseOwn();
				break;
			}
		}
	}
}

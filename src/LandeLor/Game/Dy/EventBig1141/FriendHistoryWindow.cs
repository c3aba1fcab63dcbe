/*
 * Window that shows friend history entries from HistoryMemList. It records in EndTransition where
 * to go after it closes, based on which close button was pressed. Open and close follow the same
 * view setup, restart, transition and clear steps as the other 1141 windows.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141
{
	public class FriendHistoryWindow : BaseWindow
	{
		[UnityEngine.SerializeField]
		FriendHistoryWindowView m_myView;

		public UIAssetManager.Type EndTransition = UIAssetManager.Type.UNDEFINED;



		public List<NetFriendGetEffectFriendHist.datHistory> HistoryMemList { get; set; }




		#region open/close
		protected override IEnumerator Co_Open()
		{
			if(!m_myView.isReady)
			{
				m_myView.Setup(null);
				while(!m_myView.isReady){ yield return null; }
			}

			// Reset on every open, so a choice from a previous close is not reused; a close by any
			// other path leaves it UNDEFINED.
			EndTransition = UIAssetManager.Type.UNDEFINED;

			m_myView.Restart();
			while(m_myView.doRefreshing){ yield return null; }
			m_myView.AppearMain();
			while(m_myView.isPlayTransition){ yield return null; }
		}

		protected override IEnumerator Co_Close()
		{
			m_myView.LeaveMain();
			while(m_myView.isPlayTransition){ yield return null; }
			m_myView.Clear();
			while(m_myView.doRefreshing){ yield return null; }
		}


		#region →View
		public override void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
			switch( _cate )
			{
			case BaseMenuBtnParts.CategoryType.CloseWindow:
				// Index 0 means the previous screen, and any other index means CampusEvent0. Other
				// categories are ignored and leave the window open.
				EndTransition = ( _index == 0 ) ? UIAssetManager.Type.PREV : UIAssetManager.Type.CampusEvent0;
				CloseOwn();
				break;
			}
		}
		#endregion
		#endregion
	}
}

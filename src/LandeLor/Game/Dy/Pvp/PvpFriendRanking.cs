/*
 * Friend variant of the PvP ranking list: it sets its own animation root and empty-list text, and
 * fills each row from the inherited user list. getListItemInfo supplies the friend ranking
 * settings from the detail screen's shared setting.
 */
using System;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	/* PVP詳細画面 友達ランキング 要素パーツ */
	public class PvpFriendRanking : PvpRanking
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_list_friend_list") as AbsoluteLayout;

			// The empty message starts blank and hidden; its text is loaded only if the day
			// message bank exists.
			if( m_emptyMessage != null ){
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				if( MessageManager.Instance.IsExistBank( "day" ) ){
					m_emptyMessage.text = MessageManager.Instance.GetMessage("day", "event_big_friend_ranking_empty_message");
				}
			}

			return true;
		}

		/// リスト項目更新
		public override void OnUpdateItem_PvpDetailFriendRankingListItem(
			int id,int dataIndex,GameObject go
		)
		{
			// Rows whose index falls outside the user list are hidden, and a row is marked as the
			// player's own when its user ID matches the logged-in user.
			bool hasData = m_userList != null && (0 <= dataIndex && dataIndex < m_userList.Count);
			go.SetActive(hasData);
			if (go.activeSelf)
			{
				NetPvpRankingUserData userData = m_userList[dataIndex];
				PvpFriendRankingListItem item = go.GetComponent< PvpFriendRankingListItem >();
				item.index = dataIndex;
				item.isOwn = userData.userID == UserData.Instance.userID;
				item.userData = userData;
				item.UpdateDisplay();
			}
		}

		protected override PvpDetailSetting.ListPageItemInfo getListItemInfo()
		{
			return PvpDetail.DetailRoot.DetailSetting.FriendRankingItemInfo;
		}
	}

}

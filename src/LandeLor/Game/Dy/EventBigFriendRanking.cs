/*
 * Friend ranking page that reuses the EventBigRanking list code but uses the friend list layout, a
 * friend-specific empty message and the friend item settings. getListItemInfo returns
 * FriendRankingItemInfo, so the base Co_Restart sizes the scroll from it and registers the
 * OnUpdateItem_ handler named after that asset. Each handler fills a recycled row from m_userList
 * at the row's dataIndex and hides rows outside the list.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベント 大型 フレンド ランキング
	public class EventBigFriendRanking : EventBigRanking
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		// メンバ関数定義
		//--------------------------------------------------------------------------------
		// レイアウト初期化
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			// The base initialization runs first and sets the ranking layout and message. The
			// lines after it overwrite both, so this order has to stay.
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_list_friend_list") as AbsoluteLayout;

			if (m_emptyMessage)
			{
				// The label is cleared before the lookup, so if the day message bank is missing it
				// stays blank rather than keeping the base ranking text.
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				if (Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					m_emptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "event_big_friend_ranking_empty_message");
				}
			}

			return true;
		}

		// アイテム更新
		public virtual void OnUpdateItem_EventScoreRankingListItem(int id, int dataIndex, GameObject go)
		{
			// Rows past the end of m_userList are deactivated, for example dataIndex 5 when there
			// are four users, so recycled objects from a longer list do not show old entries.
			bool viewFlg = (m_userList != null) &&
				(0 <= dataIndex && dataIndex < m_userList.Count);

			go.SetActive(viewFlg);
			if (go.activeSelf)
			{
				var targetData = m_userList[dataIndex];

				EventScoreRankingListItem scoreListItem = go.GetComponent<EventScoreRankingListItem>();
				scoreListItem.index = dataIndex;
				// Marks the logged-in player's own row by comparing user IDs.
				scoreListItem.isOwn = (targetData.userID == UserData.Instance.userID);
				scoreListItem.userData = targetData;
				scoreListItem.isViewRankNo = true;
				// Unlike the EventBigRanking version of this handler, this one also shows the rank
				// group.
				scoreListItem.isViewRankGrp = true;
				scoreListItem.UpdateDisplay();
			}
		}

		// アイテム更新
		public override void OnUpdateItem_EventBigFriendRankingListItem(int id, int dataIndex, GameObject go)
		{
			bool viewFlg = (m_userList != null) &&
				(0 <= dataIndex && dataIndex < m_userList.Count);

			go.SetActive(viewFlg);
			if (go.activeSelf)
			{
				var targetData = m_userList[dataIndex];

				EventBigRankingListItem rankingListItem = go.GetComponent<EventBigRankingListItem>();
				rankingListItem.index = dataIndex;
				rankingListItem.isOwn = (targetData.userID == UserData.Instance.userID);
				rankingListItem.userData = targetData;
				rankingListItem.UpdateDisplay();
			}
		}

		// アイテム更新
		public override void OnUpdateItem_EventBigFriendRanking2ListItem(int id, int dataIndex, GameObject go)
		{
			bool viewFlg = (m_userList != null) &&
				(0 <= dataIndex && dataIndex < m_userList.Count);

			go.SetActive(viewFlg);
			if (go.activeSelf)
			{
				var targetData = m_userList[dataIndex];

				EventBigFriendRanking2ListItem rankingListItem = go.GetComponent<EventBigFriendRanking2ListItem>();
				rankingListItem.index = dataIndex;
				rankingListItem.isOwn = (targetData.userID == UserData.Instance.userID);
				rankingListItem.userData = targetData;
				rankingListItem.UpdateDisplay();
			}
		}

		// アイテム設定情報(使うのはこっち)
		protected override EventDetailSetting.ListPageItemInfo getListItemInfo()
		{
			// Chooses the friend entry of the shared detail settings. Co_Restart uses it for the
			// item asset and the number of items.
			return EventBigDetail.DetailRoot.DetailSetting.FriendRankingItemInfo;
		}
	}
}

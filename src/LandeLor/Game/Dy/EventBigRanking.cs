/*
 * Base of the ranking-style detail pages, and also the top ranking page itself. Co_Restart builds
 * the UnlimitedScroll from the settings returned by getListItemInfo and hooks up the OnUpdateItem_
 * method named after the item asset. Co_Rebuild sizes the content to m_userList, and the scroll
 * calls that handler for each visible row. Subclasses change the layout in InitializeFromLayout,
 * override getListItemInfo, and fill in the row handler for their asset; the empty virtual
 * handlers here are left for them to override.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	// イベント 大型 ランキング
	// ベースのベース
	public class EventBigRanking : EventBigDetailMenuBase
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		//--------------------------------------------------------------------------------
		// 外部プロパティ
		//--------------------------------------------------------------------------------
		// 戻る押下
		public System.Action onClickBack { set; get; }             // 戻る押下
		// 遊びに行く押下
		public System.Action onClickGoEvent { set; get; }          // 遊びに行く押下

		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------

		[SerializeField]
		protected Text m_emptyMessage = null;

		[SerializeField]
		protected UnlimitedScroll m_scroll = null;

		//--------------------------------------------------------------------------------
		// メンバ関数
		//--------------------------------------------------------------------------------
		// レイアウト初期化
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// The ranking list layout drives the in/out animation. Subclasses replace it after
			// calling this method.
			m_animInOutAbs = layout.FindViewByExId("root_1_list_ranking_list") as AbsoluteLayout;

			if (m_emptyMessage)
			{
				// The label is cleared first so it stays blank if the day bank is missing.
				// Co_Rebuild switches it on later.
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				if (Singleton<MessageManager>.Instance != null && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					m_emptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "event_big_ranking_empty_message");
				}
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// The refresh count is held for the whole restart and released after the scroll has
			// initialized.
			AddRefreshCount();

			EventDetailSetting.ListPageItemInfo itemInfo = getListItemInfo();
			var itemData = new ScrollItemData();
			// One item per line. itemNum is the number of row objects to create, which is 23 by
			// default in ListPageItemInfo.
			itemData.numPerLine = 1;
			itemData.itemNum = itemInfo.ScrollItemNum;
			itemData.assetID = itemInfo.ItemAsset;
			// A new handler object replaces the old one before registering, so the listener below
			// is attached to a fresh handler.
			m_scroll.onUpdateItem = new UnlimitedScroll.OnUpdateItem();
			m_scroll.RegistItemBase(itemData);
			// The handler is found by name: the EventBigRankingListItem asset resolves to
			// OnUpdateItem_EventBigRankingListItem, so any new asset type needs a public method
			// whose name matches.
			m_scroll.RegistListenerRuntime(this, "OnUpdateItem_" + itemInfo.ItemAsset.ToString());
			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}
				
		public override IEnumerator Co_Clear()
		{
			// The refresh count is held until the scroll has finished clearing.
			AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Clear());
			SubRefreshCount();
		}

		// 再構築
		protected override IEnumerator Co_Rebuild()
		{
			// The empty message shows only when m_userList is empty. The content height is the
			// item height times the user count, so 10 users of 80 units give 800.
			m_emptyMessage.enabled = m_userList.Count <= 0;

			Vector2 size = m_scroll.GetItemSize();
			size.y *= m_userList.Count;
			m_scroll.UpdateContentSize(size);
			yield break;
		}

		//--------------------------------------------------------------------------------
		// スクロール用処理
		//--------------------------------------------------------------------------------
		// アイテム更新
		public virtual void OnUpdateItem_EventBigRankingListItem(int id, int dataIndex, GameObject go)
		{
			// Indices out of range deactivate the row, so recycled objects past the end of the
			// list stay hidden.
			bool viewFlg = (m_userList != null) &&
				(0 <= dataIndex && dataIndex < m_userList.Count);

			go.SetActive(viewFlg);
			if (go.activeSelf)
			{
				var targetData = m_userList[dataIndex];

				EventBigRankingListItem rankingListItem = go.GetComponent<EventBigRankingListItem>();
				rankingListItem.index = dataIndex;
				// Marks the logged-in player's own row by comparing user IDs.
				rankingListItem.isOwn = (targetData.userID == UserData.Instance.userID);
				rankingListItem.userData = targetData;
				rankingListItem.UpdateDisplay();
			}
		}

		// アイテム更新
		public virtual void OnUpdateItem_EventBigFriendRankingListItem(int id, int dataIndex, GameObject go)
		{
		}

		// アイテム更新
		public virtual void OnUpdateItem_EventScoreRankingListItem(int id, int dataIndex, GameObject go)
		{
			bool viewFlg = (m_userList != null) &&
				(0 <= dataIndex && dataIndex < m_userList.Count);

			go.SetActive(viewFlg);
			if (go.activeSelf)
			{
				var targetData = m_userList[dataIndex];

				EventScoreRankingListItem scoreListItem = go.GetComponent<EventScoreRankingListItem>();
				scoreListItem.index = dataIndex;
				scoreListItem.isOwn = (targetData.userID == UserData.Instance.userID);
				scoreListItem.userData = targetData;
				scoreListItem.isViewRankNo = true;				
				// This page shows the rank number but not the rank group.
				scoreListItem.isViewRankGrp = false;
				scoreListItem.UpdateDisplay();
			}
		}

		// アイテム更新
		public virtual void OnUpdateItem_EventBigFriendRanking2ListItem(int id, int dataIndex, GameObject go)
		{
		}

		// アイテム更新
		public virtual void OnUpdateItem_EventBigHistoryItem(int id, int dataIndex, GameObject go)
		{
		}

		// アイテム設定情報(使うのはこっち)
		protected virtual EventDetailSetting.ListPageItemInfo getListItemInfo()
		{
			// Subclasses override this to pick the friend or history settings. Co_Restart reads it
			// each time it runs.
			return EventBigDetail.DetailRoot.DetailSetting.TopRankingItemInfo;
		}
	}
}

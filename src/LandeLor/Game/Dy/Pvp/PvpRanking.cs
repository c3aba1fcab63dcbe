/*
 * Shows the top PvP ranking as a scroll list that reuses a fixed number of item objects.
 * Co_Restart sets up the scroll from the list-item settings and registers an update method by
 * name. Co_Rebuild then sizes the content to the user list and toggles the empty message. The
 * scroll calls the update method with a data index, and that method either fills a
 * PvpRankingPvpListItem or hides rows past the end of the list.
 */
namespace LandeLor.Game.Dy.Pvp
{
	using UnityEngine.UI;
	using LanbeTix;
	using LandeLor.Game.Common;

	public class PvpRanking : PvpDetailMenuBase {
		[UnityEngine.SerializeField]
		protected UnlimitedScroll m_scroll;
		[UnityEngine.SerializeField]
		protected Text m_emptyMessage;

		// override -----------------------------------
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = layout.FindViewByExId("root_1_list_ranking_list") as LanbeTix.Gfx.AbsoluteLayout;
			// The empty message starts blank and hidden; its text comes from the day bank only
			// when that bank exists.
			if(this.m_emptyMessage != null) {
				this.m_emptyMessage.text = string.Empty;
				this.m_emptyMessage.enabled = false;
				if(MessageManager.Instance != null && MessageManager.Instance.IsExistBank("day")){
					this.m_emptyMessage.text = MessageManager.Instance.GetMessage("day", "event_big_ranking_empty_message");
				}
			}
			return true;
		}

		public new System.Action onClickBack { get; set; }
		public new System.Action onClickGoEvent { get; set; }
		
		public override System.Collections.IEnumerator Co_Restart() {
			// Paired with SubRefreshCount after the scroll initialisation, so the count stays
			// raised across the yield.
			this.AddRefreshCount();
			PvpDetailSetting.ListPageItemInfo listItemInfo = this.getListItemInfo();
			ScrollItemData scrollData = new ScrollItemData();
			scrollData.numPerLine = 1;
			scrollData.itemNum = listItemInfo.ScrollItemNum;
			scrollData.assetID = listItemInfo.ItemAsset;
			this.m_scroll.onUpdateItem = new UnlimitedScroll.OnUpdateItem();
			this.m_scroll.RegistItemBase(scrollData);
			// The listener is found by a name built from the asset type, so the handler must be a
			// method named OnUpdateItem_ followed by that type's name, like the two methods below.
			this.m_scroll.RegistListenerRuntime(this, "OnUpdateItem_" + listItemInfo.ItemAsset.ToString());
			yield return this.StartCoroutine(this.m_scroll.Co_Initialize());
			this.SubRefreshCount();
		}

		public override System.Collections.IEnumerator Co_Clear() {
			this.AddRefreshCount();
			yield return this.StartCoroutine(this.m_scroll.Co_Clear());
			this.SubRefreshCount();
		}

		protected override System.Collections.IEnumerator Co_Rebuild() {
			this.m_emptyMessage.enabled = (this.m_userList.Count <= 0);
			UnityEngine.Vector2 itemSize = this.m_scroll.GetItemSize();
			// Content height is one item's height times the user count; for example, 10 users with
			// 50-unit rows give 500. The width stays one item's width.
			itemSize.y *= this.m_userList.Count;
			this.m_scroll.UpdateContentSize(itemSize);
			yield break;
		}

		public virtual void OnUpdateItem_PvpDetailRankingListItem(int id, int dataIndex, UnityEngine.GameObject go) {
			// Rows whose dataIndex falls outside the user list are hidden, because the scroll
			// holds ScrollItemNum items however many users there are.
			bool isActiveScroll = this.m_userList != null && (0 <= dataIndex && dataIndex < this.m_userList.Count);
			go.SetActive(isActiveScroll);
			if(go.activeSelf) {
				LandeLor.Net.NetPvpRankingUserData userData = this.m_userList[dataIndex];
				PvpRankingPvpListItem rankingItem = go.GetComponent<PvpRankingPvpListItem>();
				rankingItem.index = dataIndex;
				// Marks the local player's own entry by comparing user IDs.
				rankingItem.isOwn = userData.userID == LandeLor.Game.Common.UserData.Instance.userID;
				rankingItem.userData = userData;
				rankingItem.UpdateDisplay();
			}
		}

		public virtual void OnUpdateItem_PvpDetailFriendRankingListItem(int id, int dataIndex, UnityEngine.GameObject go) {
		}

		protected virtual PvpDetailSetting.ListPageItemInfo getListItemInfo() {
			// Uses the top-ranking settings by default; a subclass can override this to point the
			// same screen at another list's item settings.
			return PvpDetail.DetailRoot.DetailSetting.TopRankingItemInfo;
		}
	}
}

/*
 * History page that shows one row per entry of a sub-ranking result, instead of the user list used
 * by the other ranking pages. The owner passes the network result with SetHistoryNetBase; Rebuild
 * then sizes the scroll and turns the empty message on or off from get_history_data_count. Only a
 * NetEventGetSubAllRanking result gives rows; any other NetBase, or none, counts as zero entries.
 * Appearing and leaving play in/out animations on the history root and hold the transition count
 * until the history list layout stops playing.
 */
using System.Collections;
using System.Collections.Generic;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	// イベント大型 履歴
	public class EventBigHistory : EventBigRanking
	{
		//--------------------------------------------------------------------------------
		// メンバ変数定義
		//--------------------------------------------------------------------------------
		LandeLor.Net.NetBase m_net_history = null;

		// 内部参照
		AbsoluteLayout m_absLytControl = null;

		//--------------------------------------------------------------------------------
		// 継承関数
		//--------------------------------------------------------------------------------
		// レイアウト初期化
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_list_history_layout_root") as AbsoluteLayout;
			// Puts the root into its default animation state right after it is found, before
			// Co_AppearMain plays the in animation.
			m_animInOutAbs.StartAllAnimDefault();

			// 履歴が空の時の通知用
			m_absLytControl = layout.FindViewByExId("root_1_list_history_list") as AbsoluteLayout;
			if (m_emptyMessage)
			{
				m_emptyMessage.text = string.Empty;
				m_emptyMessage.enabled = false;
				if (Singleton<MessageManager>.Instance != null && Singleton<MessageManager>.Instance.IsExistBank("day"))
				{
					m_emptyMessage.text = Singleton<MessageManager>.Instance.GetMessage("day", "event_big_ranking_empty_message");
				}
			}

			return true;
		}

		// 再構築
		protected override IEnumerator Co_Rebuild()
		{
			// The empty message shows when there are no history entries. The scroll content height
			// is the item height times the entry count, so 5 entries of 100 units give 500.
			m_emptyMessage.enabled = (get_history_data_count() <= 0);

			UnityEngine.Vector2 size = m_scroll.GetItemSize();
			size.y *= get_history_data_count();
			m_scroll.UpdateContentSize(size);
			yield break;
		}

		// メイン表示
		protected override IEnumerator Co_AppearMain()
		{
			// The transition count is raised for the whole animation and lowered only once the
			// list layout stops playing, so the count stays balanced only if both coroutines run
			// to the end.
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimIn();

			// One frame passes before polling. The loop then waits on the list layout, not on the
			// root that was animated.
			yield return null;
			while (m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimOut();

			yield return null;
			while (m_absLytControl.IsPlaying()) {
				yield return null;
			}
			SubTransitionCount();
		}

		//--------------------------------------------------------------------------------
		// スクロール用処理
		//--------------------------------------------------------------------------------
		// アイテム更新
		public override void OnUpdateItem_EventBigHistoryItem(int id, int dataIndex, UnityEngine.GameObject go)
		{
			// The row is hidden when no result is set or when dataIndex is past the entry count.
			bool viewFlg = (m_net_history != null) &&
				(0 <= dataIndex && dataIndex < get_history_data_count());

			go.SetActive(viewFlg);
			// Rows are filled only from a NetEventGetSubAllRanking result; the retData entry at
			// dataIndex becomes the row's subData.
			if (go.activeSelf && m_net_history is LandeLor.Net.NetEventGetSubAllRanking)
			{
				var targetData = (m_net_history as LandeLor.Net.NetEventGetSubAllRanking).retData[dataIndex];

				EventBigHistoryListItem historyListItem = go.GetComponent<EventBigHistoryListItem>();
				historyListItem.index = dataIndex;
				historyListItem.subData = targetData;
				historyListItem.UpdateDisplay();
			}
		}

		//--------------------------------------------------------------------------------
		// 内部からコントロールする
		//--------------------------------------------------------------------------------
		// 更新するデータ設定
		public void SetHistoryNetBase(LandeLor.Net.NetBase _net_history)
		{
			m_net_history = _net_history;
		}

		// データ数取得
		private int get_history_data_count()
		{
			// Returns retData.Count for a NetEventGetSubAllRanking and 0 for null or any other
			// type. Co_Rebuild and the row handler both use this count, so they agree on the
			// number of rows.
			if (m_net_history == null)	{
				return 0;
			} else if (m_net_history is LandeLor.Net.NetEventGetSubAllRanking) {
				return (m_net_history as LandeLor.Net.NetEventGetSubAllRanking).retData.Count;
			}
			return 0;
		}

		// アイテム設定情報
		protected override EventDetailSetting.ListPageItemInfo getListItemInfo()
		{
			// Chooses the history entry of the shared detail settings for Co_Restart.
			return EventBigDetail.DetailRoot.DetailSetting.HistoryItemInfo;
		}
	}
}

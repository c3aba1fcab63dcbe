/*
 * Drives the quest selection list screen. Co_Rebuild takes the regular and event quest lists,
 * converts the event quests and puts them first, and fills a scroll view whose items are drawn per
 * index through OnUpdateItem. When the database holds event banners, it first loads a banner above
 * the list. Touches on quest items and on the banner are passed to the touchQuest and
 * onClickBanner delegates. Show and hide pair the screen-wide sibling animation with a staggered
 * appear or leave of each item in a fixed order, and Co_Clear frees the banner so the next rebuild
 * loads it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>シーンダイバークエスト選択メイン用ビュー.</summary>
	public class QstSelView : UIObject
	{
		//--------------------------------------------------------------
		// Type
		//--------------------------------------------------------------
		/// <summary>リストアイテム種別.</summary>
		private enum ListItemType
		{
			/// <summary>バナー.</summary>
			Banner = 0,

			/// <summary>カテゴリ.</summary>
			Category,
		}

		//--------------------------------------------------------------
		// UI
		//--------------------------------------------------------------
		/// <summary>バナー挿入位置レイアウトルート.</summary>
		[SerializeField]
		private RectTransform m_attachBanner;

		/// <summary>バナーアイテム.</summary>
		private CmnBannerItem m_bannerItem;

		/// <summary>スクロール制御.</summary>
		[SerializeField]
		private UnuniformUnlimitedScroll m_scroll;

		//--------------------------------------------------------------
		// Member
		//--------------------------------------------------------------
		/// <summary>再構築中フラグ.</summary>
		private bool m_isRebuilding = false;

		/// <summary>クエストデータリスト.</summary>
		private List<NetBattleGetQuest.QuestData> m_questDataList = null;

		/// <summary>リストアイテム遷移の間隔.</summary>
		[Range(0f, 20f)]
		[SerializeField]
		private float m_transitionItemInterval = 0.05f;

		//--------------------------------------------------------------
		// Property
		//--------------------------------------------------------------
		/// <summary>再構築中フラグの取得.</summary>
		public bool isRebuilding
		{
			get { return m_isRebuilding; }
		}

		/// <summary>クエストタッチイベント.</summary>
		public System.Action<int, int> touchQuest { get; set; }

		/// <summary>バナータッチイベント.</summary>
		public System.Action<NetEventBannerData> onClickBanner { get; set; }

		//--------------------------------------------------------------
		// パブリック関数
		//--------------------------------------------------------------
		/// <summary>ViewBase.InitializeFromLayout用のオーバーライド.
		/// LayoutからUnityへの初期化時に一度だけ呼ばれる.</summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// This root layout is the target of the show and hide animations in Co_Show and
			// Co_Hide, so the lookup must succeed before those run.
			m_animInOutAbs = layout.FindViewByExId("root_1_quest_select_list") as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimDefault();
			return true;
		}

		/// <summary>Windowの再起動.</summary>
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount below, so the count stays raised for as long as this
			// coroutine waits on the scroll view.
			AddRefreshCount();

			// Initialize
			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		/// <summary>シーン用初期化.</summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// Clear
			yield return StartCoroutine(m_scroll.Co_Clear());

			if (m_bannerItem != null)
			{
				var target = m_bannerItem.gameObject;

				// The prefab goes back to the asset manager before Release and the field is
				// cleared. With the field null, the next Co_SetupBanner loads a new banner instead
				// of reusing this one.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnBannerItem, target));

				m_bannerItem.Release();
				m_bannerItem = null;
			}

			SubRefreshCount();
		}

		/// <summary>バナー生成.</summary>
		private IEnumerator Co_SetupBanner()
		{
			var database = SingletonBehaviour<Database>.Instance;
			// With no event banners the whole banner step is skipped, so no banner item is loaded
			// or attached.
			if (database.school.eventBannerList.Count <= 0)
			{
				yield break;
			}

			if (m_bannerItem == null)
			{
				// The load is asynchronous. The callback assigns m_bannerItem and the loop below
				// polls once per frame until it is set, so Co_Rebuild also waits on it.
				GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnBannerItem, (loadGo) =>
				{
					m_bannerItem = loadGo.GetComponent<CmnBannerItem>();
				});

				while (m_bannerItem == null)
				{
					yield return null;
				}
			}

			if (!m_bannerItem.isReady)
			{
				// Setup runs only while the item reports not ready, and the loop then waits until
				// it is.
				m_bannerItem.Setup(null);

				while (!m_bannerItem.isReady)
				{
					yield return null;
				}
			}

			// A banner left under an inactive parent gets that parent re-enabled, so the banner is
			// active in the hierarchy before it rebuilds and scrolls.
			if (!m_bannerItem.gameObject.activeInHierarchy
				&& m_bannerItem.transform.parent != null)
			{
				m_bannerItem.transform.parent.gameObject.SetActive(true);
			}

			// A rebuild already in progress is not restarted. In both cases the loop below waits
			// for it to end before the banner is attached.
			if (!m_bannerItem.isRebuilding)
			{
				m_bannerItem.Rebuild(database.school.eventBannerList);
			}

			while (m_bannerItem.isRebuilding)
			{
				yield return null;
			}

			// The banner is attached only when it has no parent yet. The layout runtime is looked
			// up on this object first, then among its parents, and the banner goes under the
			// layout view backing m_attachBanner.
			if (m_bannerItem.transform.parent == null)
			{
				var lytRuntime = this.GetComponent<LayoutUGUIRuntime>();
				if (lytRuntime == null)
				{
					lytRuntime = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(this.transform);
				}
				var attachAbs = lytRuntime.FindViewBase(m_attachBanner) as AbsoluteLayout;
				DyUtility.SetParent(m_attachBanner.transform, attachAbs, m_bannerItem.transform, false);
			}

			if (m_bannerItem != null)
			{
				m_bannerItem.StartAutoScroll();
			}
		}

		/// <summary>ダイバークエストテーブルデータを元に画面を再構築.</summary>
		public void Rebuild(
			  List<NetBattleGetQuest.QuestData> _questDataList
			, List<NetEventGetEventQuest.EvQuestData> _eventQuestDataList
		)
		{
			StartCoroutine(Co_Rebuild(_questDataList, _eventQuestDataList));
		}

		/// <summary>ダイバークエストテーブルデータを元に画面を再構築.</summary>
		public IEnumerator Co_Rebuild(
			  List<NetBattleGetQuest.QuestData> _questDataList
			, List<NetEventGetEventQuest.EvQuestData> _eventQuestDataList
		)
		{
			// isRebuilding reads true from here until the scroll items are reset, including the
			// frames spent waiting on the banner.
			m_isRebuilding = true;

			// 再構築
			// 構築用リスト作成
			if( m_questDataList == null ){
				m_questDataList = new List<NetBattleGetQuest.QuestData>();
			}
			m_questDataList.Clear();
			// The banner is prepared before the list is built, so the scroll contents are filled
			// only after the banner is loaded and rebuilt.
			yield return StartCoroutine( Co_SetupBanner() );
			// イベントクエストをQuestDataにコンバートして先頭に

			if (_eventQuestDataList != null)
			{
				// Event quests become QuestData entries ahead of the regular quests, and null
				// entries are skipped. For example, 2 event quests and 3 regular quests give 5
				// entries, with the events at indices 0 and 1.
				for (int idx = 0; idx < _eventQuestDataList.Count; idx++)
				{
					var evQd = _eventQuestDataList[idx];
					if (evQd == null)
					{
						continue;
					}
					var qd = new NetBattleGetQuest.QuestData();

					qd.questType = evQd.questType;
					qd.eventID = evQd.eventID;
					qd.startDate = evQd.startDate;
					qd.endDate = evQd.endDate;
					qd.campaignList.AddRange(evQd.campaignList);
					// Converted event quests are always unlocked and never marked new.
					qd.UnlockedFlag = true;
					qd.NewFlag = false;

					m_questDataList.Add(qd);
				}
			}

			// カテゴリを追加.
			m_questDataList.AddRange(_questDataList);

			// リストアイテムの種別.
			List<int> itemPlaceList = new List<int>();
			// Every entry becomes a Category item. The banner is not part of this map; it is
			// attached separately under m_attachBanner.
			for (int i = 0; i < m_questDataList.Count; i++)
			{
				itemPlaceList.Add((int)ListItemType.Category);
			}

			// リストアイテムを配置、アップデート.
			m_scroll.SetItemMap(itemPlaceList);
			m_scroll.UpdateContentSize();

			// カテゴリボタンの状態リセット.
			for (int i = 0; i < m_scroll.GetItemCount(1); i++)
			{
				// Group 1 matches the Category value written into the item map above. Each live
				// category item has its button state reset after the map changes.
				GameObject go = m_scroll.GetItem(1, i);

				if (go != null)
				{
					var item = go.GetComponent<QstSelCategoryItem>();

					item.ResetButton();
				}
			}

			m_isRebuilding = false;
		}

		/// <summary>
		/// 遷移処理.
		/// </summary>
		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();

			yield return StartCoroutine(Co_TransitionSub(true));

			SubTransitionCount();
		}

		/// <summary>
		/// 遷移処理.
		/// </summary>
		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();

			yield return StartCoroutine(Co_TransitionSub(false));

			SubTransitionCount();
		}

		/// <summary>
		/// 遷移処理.
		/// </summary>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			// The show animation plays to the end before the items start appearing. Co_Hide uses
			// the reverse order: items leave first, then the hide animation plays.
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			yield return StartCoroutine(Co_TransitionSub(true));

			SubTransitionCount();
		}

		/// <summary>
		/// 遷移処理.
		/// </summary>
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			yield return StartCoroutine(Co_TransitionSub(false));

			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 遷移処理.
		/// </summary>
		private IEnumerator Co_TransitionSub(bool _isAppear)
		{
			// リストアイテム遷移開始.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				GameObject go = m_scroll.GetItem(i);

				// Only active items take part, which leaves out items that OnUpdateItem hid for
				// indices past the end of the quest list.
				if (go != null && go.activeSelf)
				{
					var uiObj = go.GetComponent<UIObject>();

					if (_isAppear)
					{
						uiObj.AppearMain();
					}
					else
					{
						uiObj.LeaveMain();
					}

					// Each started item is followed by a wait of m_transitionItemInterval seconds.
					// With 10 active items and the default 0.05, the last item starts 0.45 s after
					// the first, and the waiting pass begins at 0.5 s.
					yield return new WaitForSeconds(m_transitionItemInterval);
				}
			}

			// リストアイテム遷移待機.
			for (int i = 0; i < m_scroll.GetItemCount(); i++)
			{
				// This second pass waits until every active item has finished its transition, so
				// the caller resumes only after all items have settled.
				GameObject go = m_scroll.GetItem(i);

				if (go != null && go.activeSelf)
				{
					var uiObj = go.GetComponent<UIObject>();

					while (uiObj.isPlayTransition)
					{
						yield return null;
					}
				}
			}
		}

		/// <summary>
		/// アイテム更新コールバック.
		/// </summary>
		public void OnUpdateItem(int id, int index, int groupIndex, GameObject go)
		{
			// The scroll view can ask for indices beyond the quest list, or ask before any
			// rebuild. Those items are hidden and left untouched.
			go.SetActive(m_questDataList != null
					   && 0 <= index && index < m_questDataList.Count);
			if (!go.activeSelf)
			{
				return;
			}

			// id is the item type written into the item map in Co_Rebuild, so only Category items
			// are filled here.
			var listItemType = (ListItemType)id;
			var qd = m_questDataList[index];

			switch (listItemType)
			{
				case ListItemType.Category:
					var item = go.GetComponent<QstSelCategoryItem>();
					item.questData = qd;
					item.UpdateDisp();
					// Each update sets the data, redraws the item and wires its click to
					// OnClick_Quest, which passes questType and eventID on to touchQuest.
					item.OnClickQuest = OnClick_Quest;
					break;
			}
		}

		//--------------------------------------------------------------
		// コールバック.
		//--------------------------------------------------------------
		/// <summary>クエストのタッチコールバック.</summary>
		private void OnClick_Quest(int questType, int eventID)
		{
			if (touchQuest != null)
			{
				touchQuest(questType, eventID);
			}
		}

		/// <summary>バナーのタッチコールバック.</summary>
		public void OnClick_Banner(NetEventBannerData _banner)
		{
			if (onClickBanner != null)
			{
				onClickBanner(_banner);
			}
		}
	}
}

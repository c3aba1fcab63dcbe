/*
 * Shows a paged list of other users' comments inside a scroll view, with a pager row at the end.
 * Co_Refresh keeps its own copy of the page numbers and user data, then gives the scroll an item
 * map with one Comment entry per user plus one trailing Page entry. OnUpdateItem fills a given
 * item GameObject according to its entry type from that stored data and points the item's button
 * callbacks at this view's OnClick_ methods, which pass them on to the public Action properties.
 * Show, Hide, Appear and Leave run the frame animation and a staggered per-item transition through
 * Co_ListTransition. m_isAppeared is set only after the appear transition ends, and OnUpdateItem
 * reads it so that refilled items start in the matching state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ちゃれんじコメント画面.
	/// </summary>
	public class ChrCmmntView : UIObject
	{
        /// <summary>
        /// リストアイテムタイプ.
        /// </summary>
        private enum ListItemType
        {
            /// <summary>
            /// コメント.
            /// </summary>
            Comment,

            /// <summary>
            /// ページ.
            /// </summary>
            Page,
        }

        /// <summary>
        /// 表示が空の時のメッセージ.
        /// </summary>
        [SerializeField]
        private Text m_uiEmptyMessage = null;

        /// <summary>
        /// スクロール.
        /// </summary>
        [SerializeField]
        private UnuniformUnlimitedScroll m_scroll = null;

        /// <summary>
        /// カレントページ.
        /// </summary>
        private int m_currentPage;

        /// <summary>
        /// 最大ページ.
        /// </summary>
        private int m_maxPage;

        /// <summary>
        /// 表示済みかどうか.
        /// </summary>
        private bool m_isAppeared;

        /// <summary>
        /// 更新中かどうか.
        /// </summary>
        private bool m_isRefreshing;

        /// <summary>
        /// トランジションのアイテム間の間隔.
        /// </summary>
        [Range(0f, 20f),SerializeField]
        private float m_transitionItemInterval = 0.05f;

        /// <summary>
        /// ユーザーデータリスト.
        /// </summary>
        private List<OtherUserData> m_userDataList = new List<OtherUserData>();

        /// <summary>
        /// 更新中かどうか.
        /// </summary>
        public bool isRefreshing
        {
            get
            {
                return m_isRefreshing;
            }
        }

        /// <summary>
        /// 応援ボタン押下コールバック.
        /// </summary>
        public Action<int, string> onClickCheer
        { get; set; }

        /// <summary>
        /// 全員応援ボタン押下コールバック.
        /// </summary>
        public Action onClickCheerAll
        { get; set; }

        /// <summary>
        /// ちゃれんじ参加ボタン押下コールバック.
        /// </summary>
        public Action<int, string> onClickApply
        { get; set; }

        /// <summary>
        /// 前ページボタン押下コールバック.
        /// </summary>
        public Action onClickPagePrev
        { get; set; }

        /// <summary>
        /// 次ページボタン押下コールバック.
        /// </summary>
        public Action onClickPageNext
        { get; set; }

        /// <summary>
        /// レイアウトから初期化.
        /// </summary>
		/// <param name="layout">レイアウト.</param>
        /// <param name="uvMan">UVリストマネージャ―.</param>
        /// <returns>初期化できたらtrue.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base setup runs first, then the frame animation is looked up. Co_Clear, Co_Show
			// and Co_Hide call m_animInOutAbs without a null check, so this ExId must exist in the
			// layout.
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_menu_comment_back") as AbsoluteLayout;

			// The empty-list message stays hidden until Co_Refresh sets it from the user count.
			m_uiEmptyMessage.enabled = false;

			// viewのenable切り替えで描画を行うとバッチが通らないので強制的にdisableにする.
            ViewBase viewBtn = layout.FindViewByExId("root_1_menu_comment_frdview_btn");
            // If the layout has no such button view, nothing is disabled.
            if (viewBtn != null)
            {
                viewBtn.enabled = false;
            }

			// Reports success whatever the base call returned.
			return true;
		}

        /// <summary>
        /// 再開時コルーチン.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Restart()
        {
            // AddRefreshCount and SubRefreshCount are paired around the scroll's initialization,
            // so the count only drops after that coroutine has finished.
            AddRefreshCount();

            // The empty text is read from MessageManager under category "day" each time the view
            // restarts, and then hidden again.
            m_uiEmptyMessage.text = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("day", "friend_comment_empty");
            m_uiEmptyMessage.enabled = false;

            yield return StartCoroutine(m_scroll.Co_Initialize());

            SubRefreshCount();
        }
        
        /// <summary>
        /// クリアコルーチン.
        /// </summary>
        /// <returns></returns>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            yield return StartCoroutine(m_scroll.Co_Clear());

            // Once the scroll is cleared, the frame animation is reset by using the default label
            // for both its go and stop parts.
            m_animInOutAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);

            SubRefreshCount();
        }
        
        /// <summary>
        /// 更新.
        /// </summary>
        /// <param name="_page">カレントページ.</param>
        /// <param name="_maxPage">最大ページ.</param>
        /// <param name="_dataList">ユーザーデータリスト.</param>
        public void Refresh(int _page, int _maxPage, List<OtherUserData> _dataList)
        {
            // Starts the refresh and does not wait for it. Callers that need the result should
            // yield on Co_Refresh or poll isRefreshing.
            StartCoroutine(Co_Refresh(_page, _maxPage, _dataList));
        }

        /// <summary>
        /// 更新.
        /// </summary>
        /// <param name="_page">カレントページ.</param>
        /// <param name="_maxPage">最大ページ.</param>
        /// <param name="_dataList">ユーザーデータリスト.</param>
        public IEnumerator Co_Refresh(int _page, int _maxPage, List<OtherUserData> _dataList)
        {
            // isRefreshing stays true from here until one frame after the new item map has been
            // applied.
            m_isRefreshing = true;

            m_currentPage = _page;
            m_maxPage = _maxPage;

            // The view keeps its own list, so later changes to the caller's list do not affect the
            // display. A null list counts as empty.
            m_userDataList.Clear();
            if (_dataList != null)
            {
                m_userDataList.AddRange(_dataList);
            }

            // The empty message shows only when there are no users.
            m_uiEmptyMessage.enabled = m_userDataList.Count <= 0;

            // The map holds int values of ListItemType. For example, 3 users give [0, 0, 0, 1]:
            // three Comment entries and the Page entry. The Page entry is appended even for an
            // empty list, so the map is never empty, and OnUpdateItem hides that pager when there
            // are no users.
            List<int> itemPlaceList = new List<int>();
            for (int i = 0; i < m_userDataList.Count; i++)
            {
                itemPlaceList.Add((int)ListItemType.Comment);
            }
            itemPlaceList.Add((int)ListItemType.Page);

            // The map is replaced before the content size is recomputed, so the scroll's extent
            // matches the new entry count.
            m_scroll.SetItemMap(itemPlaceList);
            m_scroll.UpdateContentSize();

            // Waits one frame before clearing isRefreshing.
            yield return null;

            m_isRefreshing = false;
        }
        
        /// <summary>
        /// 表示コルーチン.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Co_AppearSub()
        {
            // m_isAppeared becomes true only after every item has finished appearing. Items filled
            // by OnUpdateItem during the transition are therefore told false.
            AddTransitionCount();
            yield return StartCoroutine(Co_ListTransition(true));
            m_isAppeared = true;
            SubTransitionCount();
        }

        /// <summary>
        /// 退場コルーチン.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Co_LeaveSub()
        {
            AddTransitionCount();
            yield return StartCoroutine(Co_ListTransition(false));
            // m_isAppeared is cleared only after the items have left.
            m_isAppeared = false;
            SubTransitionCount();
        }

        /// <summary>
        /// 表示コルーチン.
        /// </summary>
        protected override IEnumerator Co_Show()
        {
            AddTransitionCount();

            // Showing runs in a fixed order: the frame animation plays and is polled every frame
            // until it stops, and only then do the items appear.
            m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            yield return StartCoroutine(Co_ListTransition(true));

            SubTransitionCount();
        }

        /// <summary>
        /// 非表示コルーチン.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator Co_Hide()
        {
            AddTransitionCount();

            // Hiding runs in the reverse order of Co_Show: the items leave first, then the frame
            // plays its hide animation and stops on the "st_stop_01" label.
            yield return StartCoroutine(Co_ListTransition(false));

            m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }
            SubTransitionCount();
        }

        /// <summary>
        /// リスト切り替えコルーチン.
        /// </summary>
        /// <param name="_isAppear">出現ならtrue.</param>
        /// <returns></returns>
        private IEnumerator Co_ListTransition(bool _isAppear)
        {
            // First pass: starts each active item's transition and waits m_transitionItemInterval
            // seconds before the next one, so the items cascade. With 5 visible items at 0.05 s,
            // the last one starts about 0.2 s after the first. Null or inactive slots are skipped
            // with no wait.
            for (int i = 0; i < m_scroll.GetItemCount(); i++)
            {
                var go = m_scroll.GetItem(i);

                if (go != null && go.activeInHierarchy)
                {
                    // Every active slot is expected to carry a UIObject; if one has none, item is
                    // null and the call below throws.
                    var item = go.GetComponent<UIObject>();

                    if (_isAppear)
                    {
                        item.AppearMain();
                    }
                    else
                    {
                        item.LeaveMain();
                    }

                    yield return new WaitForSeconds(m_transitionItemInterval);
                }
            }

            // Second pass: waits until each active item reports that its transition is no longer
            // playing. The coroutine ends only when all of them have settled.
            for (int i = 0; i < m_scroll.GetItemCount(); i++)
            {
                var go = m_scroll.GetItem(i);

                if (go != null && go.activeInHierarchy)
                {
                    var item = go.GetComponent<UIObject>();

                    while (item.isPlayTransition)
                    {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// アイテムのアップデート.
        /// </summary>
        /// <param name="id">アイテムのID</param>
        /// <param name="indexOfAll">リスト全体に占める割当インデックス.</param>
        /// <param name="index">実際のリストインデックス.</param>
        /// <param name="go">更新アイテムのGameObject.</param>
        public void OnUpdateItem(int id, int indexOfAll, int index, GameObject go)
        {
            // id is the int that Co_Refresh stored in the item map, cast back to ListItemType.
            ListItemType type = (ListItemType)id;

            if (type == ListItemType.Comment)
            {
                // Comment slots whose index is outside the current user list are deactivated
                // rather than filled. For example, index 3 with 3 users is hidden.
                go.SetActive(0 <= index && index < m_userDataList.Count);
                if (go.activeSelf)
                {
                    var userData = m_userDataList[index];

                    var item = go.GetComponent<ChrCmmntListItem>();
                    item.userData = userData;
                    item.UpdateDisplay();
                    // Passes the view's current appeared state, so an item filled after the view
                    // has appeared matches the items already on screen.
                    item.SetAppeared(m_isAppeared);
                    // The callbacks are assigned, not added, so refilling a recycled item replaces
                    // its earlier handlers instead of stacking them.
                    item.onClickCheer = OnClick_Cheer;
                    item.onClickApply = OnClick_Apply;
                }
            }
            else if (type == ListItemType.Page)
            {
                // The pager is active only in slot 0 and only when at least one user exists. With
                // an empty list, only the empty message is shown.
                go.SetActive(index == 0 && 0 < m_userDataList.Count);
                if (go.activeSelf)
                {
                    var item = go.GetComponent<ChrCmmntPageListItem>();
                    item.currentPage = m_currentPage;
                    item.maxPage = m_maxPage;
                    item.UpdateDisplay();
                    item.onClickPagePrev = OnClick_PagePrev;
                    item.onClickPageNext = OnClick_PageNext;
                }
            }
        }

        /// <summary>
        /// 応援ボタン押下コールバック.
        /// </summary>
        /// <param name="userID">応援ユーザID.</param>
        /// <param name="nickname">応援ユーザニックネーム.</param>
        public void OnClick_Cheer(int userID, string nickname)
        {
            // Each OnClick_ handler calls its public Action when one is set and does nothing
            // otherwise. Items hold these methods rather than the Actions themselves, so
            // reassigning an Action later takes effect without refilling any items.
            if (onClickCheer != null)
            {
                onClickCheer(userID, nickname);
            }
        }

        /// <summary>
        /// ちゃれんじ参加ボタン押下コールバック.
        /// </summary>
        /// <param name="userID">参加申請対象のユーザID.</param>
        /// <param name="nickname">参加申請対象のユーザニックネーム.</param>
        public void OnClick_Apply(int userID, string nickname)
        {
            if (onClickApply != null)
            {
                onClickApply(userID, nickname);
            }
        }
 
        /// <summary>
        /// ページ前ボタンの押下コールバック.
        /// </summary>
        public void OnClick_PagePrev()
        {
            if (onClickPagePrev != null)
            {
                onClickPagePrev();
            }
        }

        /// <summary>
        /// ページ次ボタンの押下コールバック.
        /// </summary>
        public void OnClick_PageNext()
        {
            if (onClickPageNext != null)
            {
                onClickPageNext();
            }
        }
    }
}

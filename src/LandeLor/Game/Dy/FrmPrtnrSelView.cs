/*
 * Runs the partner selection screen. It keeps its own copy of the partner list, fills the scroll
 * slots through OnUpdateItem, and shows team plus partner totals in the status panel. Button parts
 * and list items call the OnClick_ methods, which update local state and then pass the event on
 * through the public callbacks. Entry and exit animate the frame and the visible items in a fixed
 * order, starting items one after another at a set interval. The result is kept in m_isAppeared,
 * so items bound later start in the matching pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>パートナー選択画面</summary>
    public class FrmPrtnrSelView : UIObject
    {
        [SerializeField]
        private UnlimitedScroll m_scroll;

        [SerializeField]
        private FrmAreaInfo m_areaInfo;               //マップ情報表示クラス

        [SerializeField]
        private FrmTotalStatus m_totalParam;          //合計ステータス表示クラス

        [SerializeField]
        private List<FrmPrtnrSelViewBtnParts> m_btnPartsList;  //ボタン群

        [SerializeField]
        private FrmPrtnrSelViewBtnParts m_btnSwitchView;  //表示切り替えボタン

        /// <summary>
        /// This view owns this copy. SetPartnerDataList refills it, and OnUpdateItem,
        /// GetPartnerData and Rebuild read it.
        /// </summary>
        private List<OtherUserData> m_partnerDataList = new List<OtherUserData>();

        /// <summary>
        /// Stays -1 until a partner is picked; selectedPartnerData then gives null unless some
        /// entry really has user ID -1.
        /// </summary>
        private int m_selectedPartnerUserID = -1;     //選択中のパートナーのユーザーID
        /// <summary>
        /// Becomes true when the entry transition finishes and false when either exit finishes;
        /// OnUpdateItem passes it to each item it binds.
        /// </summary>
        private bool m_isAppeared = false;
        private bool m_isRefreshing = false;

        /// <summary>アイテム当たりの移行開始待ち秒数</summary>
        [Range(0, 20)]
        [SerializeField]
        private float m_transitionItemInterval = 0.05f;

        /// <summary>決定ボタン押下時コールバック</summary>
        public System.Action onClickDecide { get; set; }
        /// <summary>リロードボタン押下時コールバック</summary>
        public System.Action onClickReload { get; set; }
        /// <summary>パートナー選択時コールバック</summary>
        public System.Action<int> onClickPartner { get; set; }
        /// <summary>戻るボタン押下時の処理コールバック</summary>
        public System.Action onClickBack { get; set; }

        /// <summary>Layoutからの初期化（必ず実行されます）</summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            // The screen's frame animation target; the entry and exit coroutines play their
            // go/stop animation pairs on it.
            m_animInOutAbs = layout.FindViewByExId("root_formation_frame") as AbsoluteLayout;

            return true;
        }

        /// <summary>再開処理</summary>
        public override IEnumerator Co_Restart()
        {
            // The refresh counter brackets the scroll work, so the increment and the decrement
            // must stay paired around the yield.
            AddRefreshCount();
            yield return StartCoroutine(m_scroll.Co_Initialize());
            SubRefreshCount();
        }

        /// <summary>終了処理（Setupで作成したデータの後処理をする）</summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();
            yield return StartCoroutine(m_scroll.Co_Clear());
            SubRefreshCount();
        }

        /// <summary>パートナーデータリストセット</summary>
        public void SetPartnerDataList(List<OtherUserData> _partnerList)
        {
            // The entries are copied, so adding to or removing from the caller's list later does
            // not affect this view. The scroll content size follows the count only when Rebuild
            // runs.
            m_partnerDataList.Clear();
            m_partnerDataList.AddRange(_partnerList);
        }

        /// <summary>選択中のパートナーのユーザーID</summary>
        public int selectedPartnerUserID
        {
            get { return m_selectedPartnerUserID; }
        }
        /// <summary>選択中のパートナーのデータ</summary>
        public OtherUserData selectedPartnerData
        {
            // It is looked up again on every read, so it becomes null if the selected user is
            // missing from the current list.
            get { return GetPartnerData(selectedPartnerUserID); }
        }

        public ComFriendItem.ViewType currentViewType
        {
            // Falls back to Comment when no switch button is assigned.
            get { return (m_btnSwitchView != null) ? m_btnSwitchView.viewType : ComFriendItem.ViewType.Comment; }
        }
        public bool isRefreshing
        {
            get { return m_isRefreshing; }
        }

        /// <summary>リビルド</summary>
        public void Rebuild()
        {
            // Co_Rebuild has no yield before its end, so StartCoroutine runs it fully within this
            // call and isRefreshing is already false on return.
            StartCoroutine(Co_Rebuild());
        }

        /// <summary>リビルド</summary>
        private IEnumerator Co_Rebuild()
        {
            m_isRefreshing = true;

            //スクロールを戻す
            m_scroll.ResetPosition();

            //切り替えボタンはパラメータ表示で初期化
            m_btnSwitchView.viewType = ComFriendItem.ViewType.Parameter;

            //コンテンツサイズ更新
            Vector2 size = m_scroll.GetItemSize();
            // The content height is one item height per partner; for example, an item 120 high and
            // 5 partners give 600, and the width stays the item width.
            size.y *= m_partnerDataList.Count;
            m_scroll.UpdateContentSize(size);

            m_isRefreshing = false;
            yield break;
        }
        

        /// <summary>
        /// A linear search that returns the first entry with the given user ID, or null when none
        /// matches or the list is null.
        /// </summary>
        public OtherUserData GetPartnerData(int userID)
        {
            if (m_partnerDataList != null)
            {
                for (int i = 0; i < m_partnerDataList.Count; ++i)
                {
                    if (m_partnerDataList[i].userID == userID)
                    {
                        return m_partnerDataList[i];
                    }
                }
            }
            return null;
        }

        /**************/
        /* 継承 */
        /**************/
        // メイン入場開始時の処理
        protected override IEnumerator Co_AppearMain()
        {
            // The four base entry and exit hooks finish at once; the animated transitions run
            // through AppearFromFormation, LeaveToFormation and Leave instead.
            yield break;
        }
        // サブ入場開始時の処理
        protected override IEnumerator Co_AppearSub()
        {
            yield break;
        }

        // メイン退場開始時の処理
        protected override IEnumerator Co_LeaveMain()
        {
            yield break;
        }
        // サブ退場開始時の処理
        protected override IEnumerator Co_LeaveSub()
        {
            yield break;
        }
        
        /// <summary>編成画面から入場（編成画面→パートナー選択）</summary>
        public void AppearFromFormation()
        {
            StartCoroutine(Co_AppearFromFormation());
        }
        /// <summary>編成画面から入場（編成画面→パートナー選択）コルーチン版</summary>
        private IEnumerator Co_AppearFromFormation()
        {
            // The transition counter stays raised until every animation below has finished.
            AddTransitionCount();

            //まずは画面を入場する
            m_animInOutAbs.StartSiblingAnimGoStop("go_in_02", "st_in_02");
            // The frame must finish its entry before any item starts, so no item animates while
            // the frame is still moving in.
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            //アイテムを移行する
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                // Inactive slots are skipped because OnUpdateItem turns off slots with no partner
                // behind them; each active slot is expected to carry a PrtnrListItem.
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    item.AppearMain();

                    // Only active items add a delay, so the total stagger grows with the number of
                    // bound partners, not the number of slots.
                    yield return new WaitForSeconds(m_transitionItemInterval);
                }
            }
            //移行が終わるまで待つ
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    // The items are waited on in order, but the loop ends only when every active
                    // item has stopped its transition.
                    while (item.isPlayTransition)
                    {
                        yield return null;
                    }
                }
            }

            //アニメフラグ設定
            m_isAppeared = true;

            SubTransitionCount();
        }

        /// <summary>編成画面へ戻る</summary>
        public void LeaveToFormation()
        {
            StartCoroutine(Co_LeaveToFormation());
        }
        /// <summary>編成画面へ戻る</summary>
        private IEnumerator Co_LeaveToFormation()
        {
            // Exit is the entry order in reverse: items leave one by one, then the frame plays its
            // own exit.
            AddTransitionCount();

            //アイテムを退場する
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    item.LeaveMain();

                    yield return new WaitForSeconds(m_transitionItemInterval);
                }
            }
            //アイテムの退場が終わるまで待つ
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    while (item.isPlayTransition)
                    {
                        yield return null;
                    }
                }
            }
            //残った画面を退場する
            m_animInOutAbs.StartSiblingAnimGoStop("go_out_02", "st_out_02");
            // m_isAppeared becomes false only after the frame animation ends, so items rebound
            // during the exit still start in the appeared pose.
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }
            //アニメフラグ設定
            m_isAppeared = false;

            SubTransitionCount();
        }

        /// <summary>退場する</summary>
        public void Leave()
        {
            StartCoroutine(Co_Leave());
        }

        /// <summary>退場する(コルーチン版）</summary>
        private IEnumerator Co_Leave()
        {
            // The same steps as LeaveToFormation except for the frame animation pair played at the
            // end.
            AddTransitionCount();

            //アイテムを退場する
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    item.LeaveMain();

                    yield return new WaitForSeconds(m_transitionItemInterval);
                }
            }

            //アイテムの退場が終わるまで待つ
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    while (item.isPlayTransition)
                    {
                        yield return null;
                    }
                }
            }

            //残った画面を退場する
            m_animInOutAbs.StartSiblingAnimGoStop("go_out_03", "st_out_03");

            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            //アニメフラグ設定
            m_isAppeared = false;

            SubTransitionCount();
        }


        /// <summary>パートナーキャラ表示</summary>
        /// <param name="_userID"></param>
        public void RefreshPartner(int _userID)
        {
            // The ID is stored even when no partner matches; partnerData then becomes null and the
            // totals show the team alone.
            m_selectedPartnerUserID = _userID;
            OtherUserData otherUserData = GetPartnerData(_userID);
            m_totalParam.partnerData = otherUserData;
            m_totalParam.UpdateDisplay();
        }

        private void RefreshViewType()
        {
            // Only active items are updated here; slots bound later get currentViewType in
            // OnUpdateItem.
            for (int i = 0; i < m_scroll.GetItemCount(); ++i)
            {
                GameObject go = m_scroll.GetItem(i);
                if (go.activeSelf)
                {
                    PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                    item.viewType = currentViewType;
                    item.UpdateDisplay();
                }
            }
        }
        /**********************/
        /*** UIイベント通知 ***/
        /**********************/
        public void OnUpdateItem(int id, int dataIndex, GameObject go)
        {
            // The scroll calls this for each slot it binds. The slot is shown only when dataIndex
            // is inside the list: with 3 partners, indices 0 to 2 show and 3 hides.
            go.SetActive(m_partnerDataList != null && 0 <= dataIndex && dataIndex < m_partnerDataList.Count);
            if (go.activeSelf)
            {
                PrtnrListItem item = go.GetComponent<PrtnrListItem>();
                OtherUserData partnerData = m_partnerDataList[dataIndex];
                // These setters take effect only once the item's inner friend item is loaded;
                // PrtnrListItem ignores them before that.
                item.useType = ComFriendItem.UseType.PartnerList;
                item.viewType = currentViewType;
                item.eventID = Database.Instance.school.joinOpenEventData.EventID;
                item.userData = partnerData;
                item.UpdateDisplay();
                // Sets the item to the pose that matches the screen state, so items scrolled into
                // view after entry already look shown.
                item.SetAppeared(m_isAppeared);
                // This is assigned on every bind, so a reused slot always reports to this view.
                item.onClickSelect = OnClick_Partner;
            }
        }

        /// <summary>決定ボタン</summary>
        public void OnClick_Decide()
        {
            onClickDecide?.Invoke();
        }

        /// <summary>リロードボタン</summary>
        public void OnClick_Reload()
        {
            onClickReload?.Invoke();
        }

        /// <summary>パートナー選択</summary>
        public void OnClick_Partner(int _userID)
        {
            // The status panel is updated before the listeners run, so they already see the new
            // selectedPartnerUserID.
            RefreshPartner(_userID);
            onClickPartner?.Invoke(_userID);
        }

        /// <summary>戻るボタン押下時のコールバック</summary>
        public void OnClick_Back()
        {
            onClickBack?.Invoke();

        }

        /// <summary>表示切り替え</summary>
        public void OnClick_ViewSwitch()
        {
            // The switch button has already moved to its next view type before calling here, and
            // the items read that type through currentViewType.
            RefreshViewType();
        }
    }
}

/*
 * Runs a horizontally paging banner carousel that can scroll itself. Rebuild restarts Co_Rebuild,
 * which copies the banner data and loads more CmnBannerListItem prefabs only when there are more
 * banners than pooled items. It then rebuilds each item with its data one after another, sizes the
 * scroll content to one banner width per banner and registers the step-over callback.
 * m_currentIndex is shared by the arrow buttons, the auto-scroll in Update and the scroll's
 * step-over callback. The first two move it and ask the scroll to page, while OnCallback_StepOver
 * sets it to the page actually reached, restarts the timer, updates the page light and keeps only
 * the current banner and its neighbours active. Release returns every pooled item to
 * UIAssetManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LanbeTix.Script;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// バナーアイテム.
    /// </summary>
    public class CmnBannerItem : UIObject
    {
        /// <summary>
        /// スクロールサポート.
        /// </summary>
        [SerializeField]
        private LayoutUGUIScrollSupport m_scrollSp = null;

        /// <summary>
        /// スクロール.
        /// </summary>
        [SerializeField]
        private SnapScrollRect m_uiScrollRect = null;

        /// <summary>
        /// ページライト.
        /// </summary>
        [SerializeField]
        private PageLight m_uiPageLight = null;

        /// <summary>
        /// ページ切り替えアニメ.
        /// </summary>
        private AbsoluteLayout m_animSwitchPageAbs = null;

        /// <summary>
        /// ボタンリスト.
        /// </summary>
        [SerializeField]
        private List<CmnBannerItemBtnParts> m_btnList = null;

        /// <summary>
        /// 現在のインデックス.
        /// </summary>
        private int m_currentIndex = 0;

        /// <summary>
        /// リビルドコルーチン管理.
        /// </summary>
        private IEnumerator m_work = null;
        
        /// <summary>
        /// バナーリスト.
        /// </summary>
        private List<CmnBannerListItem> m_bannerList = new List<CmnBannerListItem>();

        /// <summary>
        /// データリスト.
        /// </summary>
        private List<NetEventBannerData> m_dataList = new List<NetEventBannerData>();

        /// <summary>
        /// バナーを押下時のコールバック.
        /// </summary>
        private Action<NetEventBannerData> m_onClickBanner = null;

        /// <summary>
        /// 自動スクロール中かどうか.
        /// </summary>
        private bool m_StartAutoScroll = false;

        /// <summary>
        /// 経過時間タイマー.
        /// </summary>
        private ElapsedTimer m_ElapsedTime = null;

        /// <summary>
        /// リビルド中かどうか.
        /// </summary>
        private bool m_isRebuilding = false;

        /// <summary>
        /// バナーを押下時のコールバック.
        /// </summary>
        public Action<NetEventBannerData> onClickBanner
        {
            get
            {
                return m_onClickBanner;
            }
            set
            {
                m_onClickBanner = value;
            }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="layout">レイアウト.</param>
        /// <param name="uvMan">UVリストマネージャ.</param>
        /// <returns></returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
            m_animInOutAbs = layout.FindViewByExId("root_quest_select_btn_ctg_sclobj_btn") as AbsoluteLayout;

            // The page-switch animation may be missing from the layout; Co_Rebuild checks it for
            // null before use.
            m_animSwitchPageAbs = layout.FindViewByExId("swtbl_banner_page_01") as AbsoluteLayout;

            return true;
		}

        /// <summary>
        /// 更新.
        /// </summary>
        protected override void Update()
        {
            // Update does nothing unless auto-scroll is on and there is data. StartAutoScroll
            // creates the timer before it sets the flag, so m_ElapsedTime exists whenever this
            // point is passed.
            if (!m_StartAutoScroll)
            {
                return;
            }

            if (m_dataList == null || m_dataList.Count <= 0)
            {
                return;
            }

            // After each automatic step the timer restarts. OnCallback_StepOver restarts it too,
            // so a manual page change also delays the next automatic step.
            if (m_ElapsedTime.IsElapsed(5))
            {
                OnClick_Next();
                StartTimer();
            }
        }

        /// <summary>
        /// タイマーの開始.
        /// </summary>
        private void StartTimer()
        {
            // The timer is created once and reused; each call restarts it.
            if (m_ElapsedTime == null)
            {
                m_ElapsedTime = new ElapsedTimer();
            }
            m_ElapsedTime.Begin();
        }

        /// <summary>
        /// 自動スクロールの開始.
        /// </summary>
        public void StartAutoScroll()
        {
            // Calling this while auto-scroll is already running does not restart the timer.
            if (!m_StartAutoScroll)
            {
                StartTimer();
                m_StartAutoScroll = true;
            }
        }

        /// <summary>
        /// 自動スクロールの停止.
        /// </summary>
        public void StopAutoScroll()
        {
            m_StartAutoScroll = false;
        }

        /// <summary>
        /// セットアップ コルーチン.
        /// </summary>
        /// <param name="src">カテゴリーのプレファブ.</param>
        /// <returns></returns>
        protected override IEnumerator Co_Setup(GameObject src = null)
        {
            // Setup only waits until the layout runtime reports ready.
            while (!layoutRuntime.IsReady)
            {
                yield return null;
            }
        }

        /// <summary>
        /// リビルド中かどうか.
        /// </summary>
        public bool isRebuilding
        {
            get
            {
                return m_isRebuilding;
            }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Rebuild(List<NetEventBannerData> _bannerList)
        {
            // Any rebuild still running is stopped before the new one starts, so only the latest
            // banner list is applied.
            if (m_work != null)
            {
                StopCoroutine(m_work);
            }

            m_work = Co_Rebuild(_bannerList);
            StartCoroutine(m_work);
        }

        /// <summary>
        /// 初期化（コルーチン）.
        /// </summary>
        public IEnumerator Co_Rebuild(List<NetEventBannerData> _bannerList)
        {
            m_isRebuilding = true;

            m_currentIndex = 0;

            // Auto-scroll is switched off and Co_Rebuild never switches it back on, so the owner
            // has to call StartAutoScroll again after a rebuild.
            StopAutoScroll();

            m_scrollSp.ContentSize = Vector2.zero;
            // The scroll is reset to normalized (0, 1), the left and top edge, which matches index
            // 0.
            m_uiScrollRect.SetNormalizedPosition(new Vector2(0f, 1f));
            m_currentIndex = 0;

            m_dataList.Clear();
            // A null banner list makes AddRange throw.
            m_dataList.AddRange(_bannerList);

            // Only the shortfall is loaded. For example, 4 banners with 2 pooled items give
            // diffCount 2. With 1 banner and 3 pooled items, diffCount is -2: nothing is loaded or
            // freed, and the extra items are skipped by the loop below.
            var diffCount = m_dataList.Count - m_bannerList.Count;

            if (0 < diffCount)
            {
                yield return StartCoroutine(Co_AddBannerItem(diffCount));
            }

            // Pooled items beyond the data count are not rebuilt and keep their previous content.
            for (int i = 0; i < m_bannerList.Count; i++)
            {
                var item = m_bannerList[i];

                if(i < m_dataList.Count)
                {
                    var data = m_dataList[i];

                    item.Rebuild(data);
                    // Each item finishes its rebuild before the next one starts. Each item's
                    // rebuild also waits for GameAssetManager to be idle before it loads.
                    while (item.isRebuilding)
                    {
                        yield return null;
                    }


                    // 作り直したバナーのアニメを再生する

                    item.PlayAnim();
                }
            }
         
            // The width comes from the first pooled item and the height is forced to 0, so the
            // content is one row. With 3 banners each 540 wide, it would be 1620 by 0.
            Vector2 bannerSize = Vector2.zero;
            if (0 < m_bannerList.Count)
            {
                bannerSize = m_bannerList[0].size;
                bannerSize.y = 0f;
            }

            m_scrollSp.ContentSize = new Vector2(bannerSize.x * m_dataList.Count, bannerSize.y);
            // One horizontal page per banner.
            m_uiScrollRect.horizontalPages = m_dataList.Count;
            m_uiScrollRect.onStepOverHorizontal = OnCallback_StepOver;

            // The arrow buttons show only when there are at least 2 banners.
            UpdateArrowButton(1 < m_dataList.Count);
            
            // With no banners, the page light is disabled and set to 0 pages at index 0, and the
            // page-switch animation is disabled.
            if (m_dataList.Count <= 0)
            {
                if (m_uiPageLight != null)
                {
                    m_uiPageLight.enabled = false;
                    m_uiPageLight.SetPageMax(m_dataList.Count);
                    m_uiPageLight.SetPage(m_currentIndex);
                }

                if (m_animSwitchPageAbs != null)
                {
                    m_animSwitchPageAbs.enabled = false;
                }
            }
            else if (m_animSwitchPageAbs != null && m_dataList.Count > 0)
            {
                if (m_uiPageLight != null)
                {
                    m_uiPageLight.enabled = true;
                }
                m_animSwitchPageAbs.enabled = true;
                // The animation frame is the banner count minus one, used for both go and stop.
                // For example, 3 banners select frame 2.
                int frame = m_dataList.Count - 1;
                m_animSwitchPageAbs.StartSiblingAnimGoStop(frame, frame);
            }

            // m_currentIndex is 0 here, so items 0 and 1 end up active.
            SetItemActiveUpdate();

            m_isRebuilding = false;
        }

        /// <summary>
        /// アイテムのアクティブ状態のアップデート.
        /// </summary>
        private void SetItemActiveUpdate()
        {
            // Keeps the current banner and its two neighbours active, clamped to the list. With 4
            // items and index 0, prev clamps to 0 and next is 1, so items 0 and 1 are active and 2
            // and 3 are not. At index 3, prev is 2 and next clamps to 3.
            int length = m_bannerList.Count;

            // 前のインデックス
            int prevIndex = m_currentIndex - 1;
            if (prevIndex < 0)
            {
                prevIndex = 0;
            }

            // 現在のインデックス
            int currentIndex = m_currentIndex;

            // 次のインデックス
            int nextIndex = m_currentIndex + 1;
            if (nextIndex >= length)
            {
                nextIndex = length - 1;
            }

            for (int i = 0; i < m_bannerList.Count; i++)
            {
                CmnBannerListItem go = m_bannerList[i];
                if (i == prevIndex || i == currentIndex || i == nextIndex)
                {
                    // Only items that were inactive replay their animation; banners that stay
                    // active keep playing.
                    if (!go.gameObject.activeSelf)
                    {
                        go.gameObject.SetActive(true);
                        go.PlayAnim();
                    }
                }
                else
                {
                    go.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// リリース.
        /// </summary>
        public void Release()
        {
            if (m_bannerList != null)
            {
                // Each item releases its own layout before its prefab goes back to UIAssetManager.
                // Because the list is cleared, the next Rebuild loads every item again.
                for (int i = 0; i < m_bannerList.Count; i++)
                {
                    m_bannerList[i].Release();
                    GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnBannerListItem, m_bannerList[i].gameObject);
                }
            }
            m_bannerList.Clear();

            m_isRebuilding = false;
        }

        /// <summary>
        /// バナーアイテムの追加処理.
        /// </summary>
        /// <param name="_addCount">追加数.</param>
        /// <returns></returns>
        private IEnumerator Co_AddBannerItem(int _addCount)
        {
            for (int i = 0; i < _addCount; i++)
            {
                CmnBannerListItem item = null;
                // The loaded object arrives through the callback, and item is used only after the
                // load coroutine has finished.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnBannerListItem,
                    (GameObject loadObj) =>
                    {
                        item = loadObj.GetComponent<CmnBannerListItem>();
                    }, true));

                // Each item's press is routed to this carousel's OnClick_Banner, which acts on the
                // current index rather than on the item that was pressed.
                item.onClickBanner = OnClick_Banner;

                // Each item is centred in its own slot. At width 540, the third item (2 already
                // pooled) goes at x = 270 + 1080 = 1350, and at half its height on y.
                m_scrollSp.AddView(item.gameObject, item.size.x * 0.5f + item.size.x * m_bannerList.Count, item.size.y * 0.5f);
                
                m_bannerList.Add(item);
            }
        }

        /// <summary>
        /// 矢印ボタンの状態切り替え.
        /// </summary>
        /// <param name="_isVisible">矢印ボタンの表示フラグ</param>
        private void UpdateArrowButton(bool _isVisible)
        {
            // Only parts whose type is Arrow are shown or hidden.
            for (int i = 0; i < m_btnList.Count; i++)
            {
                var btn = m_btnList[i];
                if (btn.partsType == CmnBannerItemBtnParts.PartsType.Arrow)
                {
                    btn.SetVisible(_isVisible);
                }
            }

        }

        /// <summary>
        /// バナーのスクロール時のコールバック.
        /// </summary>
        /// <param name="_prev">前のページ</param>
        /// <param name="_next">次のページ</param>
        public void OnCallback_StepOver(int _prev, int _next)
        {
            // The index reported by the scroll replaces whatever the arrows or the auto-scroll
            // set.
            m_currentIndex = _next;
            StartTimer();

            if (m_uiPageLight != null)
            {
                m_uiPageLight.SetPage(m_currentIndex);
            }

            SetItemActiveUpdate();
        }

        /// <summary>
        /// バナー押下.
        /// </summary>
        public void OnClick_Banner()
        {
            // The scene's talk manager callback is passed only when the scene and its TalkManager
            // both exist; otherwise null is passed.
            Action<bool> funcActionLink = null;
            if ((DyScene.Instance != null) && (DyScene.Instance.TalkManager != null))
            {
                funcActionLink = DyScene.Instance.TalkManager.NoticeCallback;
            }

            // Runs the banner at the current index, so this throws when the data list is empty.
            DyUtility.ExecuteBanner(m_dataList[m_currentIndex], funcActionLink);
        }

        /// <summary>
        /// 左ボタン押下.
        /// </summary>
        public void OnClick_Prev()
        {
            // Wraps backwards: from index 0 it moves to the last banner.
            m_currentIndex--;
            if (m_currentIndex < 0)
            {
                m_currentIndex = m_dataList.Count - 1;
            }

            m_uiScrollRect.ScrollToPageHorizontal(m_currentIndex);
        }

        /// <summary>
        /// 右ボタン押下.
        /// </summary>
        public void OnClick_Next()
        {
            // Wraps forwards: with 3 banners, index 2 moves to 0. The step-over callback then sets
            // the index from the page the scroll reaches.
            m_currentIndex++;
            if (m_dataList.Count <= m_currentIndex)
            {
                m_currentIndex = 0;
            }

            m_uiScrollRect.ScrollToPageHorizontal(m_currentIndex);
        }
    }
}

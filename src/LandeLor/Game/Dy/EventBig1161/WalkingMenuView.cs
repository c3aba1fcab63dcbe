/*
 * Drives an event's walking-screen menu: it loads character list items and a chance-count effect
 * from prefabs into layout slots, then copies public property values into the UI whenever Refresh
 * is called. InitializeFromLayout only looks up views by ID, and Co_Restart then builds the loaded
 * objects, so it must finish before Refresh, which reads the item list unchecked. Update polls
 * touch input each frame and forwards taps to onClickScreenTap while tapping is enabled. A single
 * bonus-timer coroutine is tracked so that Refresh can replace it and Co_Clear can stop it, and
 * Co_Clear releases every prefab Co_Restart loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1161
{
    public class WalkingMenuView : BaseMenuView
    {
        #region EditorSettings
        /// <summary>
        /// Co_SetupCharaItem creates one list item per entry and parents it under that entry, so
        /// this count caps how many members can be shown.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_attachCharaList;
        [SerializeField]
        private ReplaceTextFont m_rpltxtEventPoint;
        [SerializeField]
        private Text m_uiBonusTime;
        [SerializeField]
        private Text m_uiFloorCount;
        #endregion

        #region MemberVariables
        private List<CmnCharaListItem> m_charaItemList;
        /// <summary>
        /// Created non-null so that Refresh can read its Count even if SetMember was never called.
        /// </summary>
        private List<CharacterData> m_memberCharaDataList = new List<CharacterData>();

        private ViewBase m_viewBonusTimeRoot;
        /// <summary>
        /// Handle of the running Co_WatchBonusTime, kept so it can be stopped; null when no timer
        /// is running.
        /// </summary>
        private IEnumerator m_workWatchBonus;
        private AbsoluteLayout m_absLytBonusTimeStart;

        private AbsoluteLayout m_absLytBar;

        private AbsoluteLayout m_absLytWonderChanceCount;
        private BaseTeamEffectUIObject m_wonderChanceCountEffectUI;

        private ViewBase m_viewTapGuide;
        private ViewBase m_viewReturnButton;

        /// <summary>
        /// Gates the tap polling in Update; Co_Restart resets it to false, so
        /// SetEnableScreenTap(true) is needed after each restart.
        /// </summary>
        private bool m_isEnableScreenTap;
        /// <summary>
        /// True from the start of the appear transition until the leave transition has fully
        /// finished.
        /// </summary>
        private bool m_isVisible;
        #endregion

        #region Properties
        public System.Action onClickScreenTap { get; set; }
        public bool isVisible { get { return m_isVisible; } }
        public int eventPoint { get; set; }
        public int barProgress { get; set; }
        public int wonderChanceCount { get; set; }
        /// <summary>
        /// Compared with TimeUtility.GetCurrentTime(); zero or less means no bonus, and Refresh
        /// then hides the bonus view.
        /// </summary>
        public long bonusTimeEndDate { get; set; }
        /// <summary>
        /// Write-only and applied to the text at once, unlike the other values, which wait for
        /// Refresh.
        /// </summary>
        public int floorCount { set { if (m_uiFloorCount != null) m_uiFloorCount.text = value.ToString(); } }
        /// <summary>
        /// Read only by Refresh, which enables or disables the return button to match.
        /// </summary>
        public bool IsDisplayReturnButton { private get; set; }

        public float GaugeTimeScale { set { if (m_absLytBar != null) m_absLytBar.SetSiblingAnimTimeScale(value); } }
        #endregion

        #region Methods
        #region Accsessor
        /// <summary>
        /// The entries are added to this view's own list, so later changes to the caller's list do
        /// not affect it; null just leaves the list empty.
        /// </summary>
        public void SetMember(List<CharacterData> _dataList)
        {
            m_memberCharaDataList.Clear();

            if (_dataList != null)
            {
                m_memberCharaDataList.AddRange(_dataList);
            }
        }
        #endregion

        #region Initializer
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        { 
            // レイアウトから初期化.
            base.InitializeFromLayout(layout, uvMan);

            // アバター用AbsoluteLayoutビュー取得してセット.
            m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as AbsoluteLayout;

            m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");

            // ゲージ.
            m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;
            // feverアイコン.
            m_absLytWonderChanceCount = layout.FindViewByExId("root_ptr_icon_up") as AbsoluteLayout;



            m_viewReturnButton = layout.FindViewByExId("root_ptr_btn_return");

            m_viewBonusTimeRoot = layout.FindViewByExId("root_ptr_bonus");
            m_absLytBonusTimeStart = layout.FindViewByExId("sw_ptr_mov_bonus_base_01") as AbsoluteLayout;
            return true;
        }

        /// <summary>
        /// キャラ設定.
        /// </summary>
        private IEnumerator Co_SetupCharaItem()
        {
            // One item per attach slot, added in slot order, so item i always sits under slot i.
            m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);

            for (int i = 0; i < m_attachCharaList.Count; ++i)
            {
                // リストの最大数生成.
                CmnCharaListItem item = null;
                // Waits for the prefab load; the callback stores the component in item before it
                // is configured.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS,
                    (GameObject _loadObj) =>
                    {
                        item = _loadObj.GetComponent<CmnCharaListItem>();
                    }));

                item.useType = CmnCharaListItem.UseType.Result;
                item.isForceShowCondition = true;
                item.showMode = DyConst.ParamDispMode.Condition;
                item.SetEnableTouch(false);
                m_charaItemList.Add(item);

                // 指定ビューにペアレント.
                RectTransform attachRT = m_attachCharaList[i];
                // Finds the layout view that owns the slot's RectTransform so the item is parented
                // through the layout system.
                AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
                DyUtility.SetParent(attachRT, attachAbs, item.rectTransform, false);
            }
        }

        /// <summary>
        /// フィーバー設定.
        /// </summary>
        private IEnumerator Co_SetupWonderChanceCount()
        {
            GameObject loadGmObj = null;
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1161InfoWonderChance,
            (GameObject loadObj) =>
            {
                loadGmObj = loadObj;
            }));

            // If the load returns nothing, the effect field stays null and Refresh skips the
            // chance display.
            if (null != loadGmObj)
            {
                m_wonderChanceCountEffectUI = loadGmObj.GetComponent<BaseTeamEffectUIObject>();

                // 非表示の初期化を行っておく.
                m_wonderChanceCountEffectUI.DisableUI();

                RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytWonderChanceCount);
                DyUtility.SetParent(rtfAttach, m_absLytWonderChanceCount, loadGmObj.transform, false);
            }
        }
        #endregion

        #region In/Out
        protected override IEnumerator Co_AppearMain()
        {
            // Set before the base appear runs, so isVisible already reads true during the
            // in-animation.
            m_isVisible = true;
            yield return StartCoroutine(base.Co_AppearMain());
        }

        protected override IEnumerator Co_LeaveMain()
        {
            // The transition count brackets the whole leave, and visibility is cleared only after
            // the base leave finishes.
            AddTransitionCount();
            yield return StartCoroutine(base.Co_LeaveMain());
            m_isVisible = false;
            SubTransitionCount();
        }
        #endregion

        #region GameCycle
        protected override void Update()
        {
            if (m_isEnableScreenTap == false)
            {
                return;
            }


            // Taps that land on a UI object, such as the return button, are ignored; only touch
            // index 0 is read.
            if (LanbeTix.Utility.IsPointerOverGameObject() == false)
            {
                LanbeTix.TouchInfo info = LanbeTix.InputManager.Instance.GetTouchInfo(0);
                if (info != null)
                {
                    if (DyConst.IsTap(info))
                    {
                        OnClick_ScreenTap();
                    }
                }
            }
        }

        /// <summary>
        /// Co restart.
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // シーンがモーダルを閉じるまで処理を待つ.
            AddRefreshCount();

            // Order is character items, point text, chance effect, then state reset; the refresh
            // count is held across all of it.
            yield return StartCoroutine(Co_SetupCharaItem());

            if (null != m_rpltxtEventPoint)
            {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Restart());
            }

            yield return StartCoroutine(Co_SetupWonderChanceCount());

            m_isEnableScreenTap = false;
            m_isVisible = false;

            // Only resets the value; the point text is not redrawn until Refresh.
            eventPoint = 0;

            SetVisibleTapGuide(false);

            SubRefreshCount();
        }

        /// <summary>
        /// Co unload.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            AddRefreshCount();

            if (null != m_charaItemList)
            {
                for (int i = 0; i < m_charaItemList.Count; ++i)
                {
                    // Each item is freed with the same asset type it was loaded with.
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItemList[i].gameObject));
                }
                m_charaItemList.Clear();
                // Set to null, so Co_Restart must run again before the next Refresh.
                m_charaItemList = null;
            }

            if (null != m_rpltxtEventPoint)
            {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Clear());
            }

            if (m_wonderChanceCountEffectUI != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.EvBig1161InfoWonderChance, m_wonderChanceCountEffectUI.gameObject));
            }

            if (m_workWatchBonus != null)
            {
                // Stops a still-running timer so it cannot write to the text after clearing.
                StopCoroutine(m_workWatchBonus);
                m_workWatchBonus = null;
            }

            SubRefreshCount();
        }
        #endregion


        #region Refresh
        /// <summary>
        /// Refresh.
        /// </summary>
        public void Refresh()
        {
            refleshPoint();

            // キャラ.
            for (int i = 0; i < m_charaItemList.Count; ++i)
            {
                CmnCharaListItem item = m_charaItemList[i];

                // データがある分だけ表示.
                if (i < m_memberCharaDataList.Count)
                {
                    CharacterData data = m_memberCharaDataList[i];
                    item.gameObject.SetActive(true);

                    item.characterData = data;
                    item.UpdateDisplay();
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }

            if (m_absLytBar != null)
            {
                // Passes barProgress as both arguments, whereas PlayProgress goes from barProgress
                // to a new value.
                m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
            }

            if (m_wonderChanceCountEffectUI != null)
            {
                // A count of zero or less hides the effect; a positive count shows it with that
                // number.
                if (wonderChanceCount <= 0)
                {
                    m_wonderChanceCountEffectUI.DisableUI();
                }
                else
                {
                    m_wonderChanceCountEffectUI.EnableUI();
                    m_wonderChanceCountEffectUI.SetValue(wonderChanceCount);
                }
            }


            // ボーナス時間テキスト更新.
            if (0 < bonusTimeEndDate && m_uiBonusTime != null)
            {
                // The old timer is stopped before a new one starts, so repeated Refresh calls
                // never leave two timers writing the text.
                if(m_workWatchBonus != null)
                {
                    StopCoroutine(m_workWatchBonus);
                }
                m_workWatchBonus = Co_WatchBonusTime();
                StartCoroutine(m_workWatchBonus);
            }
            else
            {
                m_viewBonusTimeRoot.enabled = false;
            }

            // Puts the bonus-start banner back on its default label after any earlier
            // Co_BonusTimeStartDisplay.
            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT);

            if(m_viewReturnButton != null)
            {
                m_viewReturnButton.enabled = IsDisplayReturnButton;
            }
        }

        private void refleshPoint()
        {
            // Appends the image-font character registered for "pt" after the number, so eventPoint
            // 120 gives "120" followed by that glyph.
            int charaNo_pt = (int)UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;
            m_rpltxtEventPoint.uiText.text = eventPoint.ToString() + (char)charaNo_pt;
        }

        #endregion

        #region Progress
        /// <summary>
        /// ゲージ表示更新.
        /// </summary>
        public void PlayProgress(int _st,int _ed)
        {
            if (m_absLytBar != null)
            {
                m_absLytBar.StartSiblingAnimGoStop(_st,_ed);
            }
        }
        /// <summary>
        /// Animates from the current barProgress to _ed without updating barProgress, so the caller
        /// must set it to keep later Refresh calls in step.
        /// </summary>
        public void PlayProgress(int _ed)
        {
            PlayProgress(barProgress, _ed);
        }
        #endregion

        #region Buff
        /// <summary>
        /// ボーナス時間表示.
        /// </summary>
        private IEnumerator Co_WatchBonusTime()
        {
            // The time is sampled before the loop and again after each frame's yield.
            long nowDate = TimeUtility.GetCurrentTime();
            m_viewBonusTimeRoot.enabled = true;
            while (true)
            {
                // For example, with end 1000 and now 940 the remainder is 60, which is formatted
                // into the text; once now reaches 1000 the loop ends.
                long remainDate = bonusTimeEndDate - nowDate;
                if(remainDate <= 0)
                {
                    // 終了.
                    break;
                }

                // 残り時間更新.
                m_uiBonusTime.text = DyUtility.GetRemainingTimeText(remainDate);

                yield return null;
                nowDate = TimeUtility.GetCurrentTime();
            }

            // On expiry the view is hidden and the handle is cleared, so a later Refresh or
            // Co_Clear does not stop a finished coroutine.
            m_viewBonusTimeRoot.enabled = false;
            m_workWatchBonus = null;
        }

        /// <summary>
        /// Plays the banner from its in-start to its out-end label and waits until it stops, then
        /// returns it to the default label; callers can yield on this to wait for the whole effect.
        /// </summary>
        public IEnumerator Co_BonusTimeStartDisplay()
        {
            // 演出IN再生.
            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_IN_START,ViewBase.ANIMLABEL_OUT_END);
            while (m_absLytBonusTimeStart.IsPlaying())
            {
                yield return null;
            }

            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT);

            yield break;
        }
        #endregion

        #region TapGuide
        /// <summary>
        /// タップガイド表示切替.
        /// </summary>
        /// <param name="_isVisible">表示状態指定.</param>
        public void SetVisibleTapGuide(bool _isVisible)
        {
            if (m_viewTapGuide != null)
            {
                m_viewTapGuide.enabled = _isVisible;
            }
        }

        /// <summary>
        /// スクリーンタップ可能切替.
        /// </summary>
        /// <param name="_isEnable">Is enable.</param>
        public void SetEnableScreenTap(bool _isEnable)
        {
            m_isEnableScreenTap = _isEnable;
        }

        /// <summary>
        /// スクリーンタップコールバック.
        /// </summary>
        public void OnClick_ScreenTap()
        {
            // Does nothing when no callback is set.
            if (null != onClickScreenTap)
            {
                onClickScreenTap();
            }
        }
        #endregion

        #endregion
    }
}

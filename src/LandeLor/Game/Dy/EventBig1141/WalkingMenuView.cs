/*
 * Drives a Unity menu for a walking event screen that shows the collected member characters, an
 * event point total, a progress gauge, a wonder chance count and a bonus-time countdown.
 * InitializeFromLayout finds the layout views by ex id. Co_Restart then loads one character item
 * per anchor and the wonder chance icon prefab, and resets the view state. Callers set the
 * properties and members and call Refresh to push them into the views. Co_Clear frees the loaded
 * prefabs and stops the countdown, and Update forwards screen taps to onClickScreenTap only while
 * tapping is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1141
{
    public class WalkingMenuView : BaseMenuView
    {
        /// <summary>
        /// Anchor rect transforms that each receive one loaded character item, so their count sets
        /// how many members can be shown at once.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_attachCharaList;

        [SerializeField]
        private ReplaceTextFont m_rpltxtEventPoint;

        [SerializeField]
        private Text m_uiBonusTime;

        [SerializeField]
        private Text m_uiFloorCount;

        /// <summary>
        /// Built by Co_SetupCharaItem in the same order as m_attachCharaList and set to null by
        /// Co_Clear; Refresh expects Co_Restart to have filled it.
        /// </summary>
        private List<CmnCharaListItem> m_charaItemList;

        /// <summary>
        /// Copy of the list given to SetMember; Refresh shows member i in character item i.
        /// </summary>
        private List<CharacterData> m_memberCharaDataList = new List<CharacterData>();

        public Action onClickScreenTap { get; set; }

        private ViewBase m_viewBonusTimeRoot;

        /// <summary>
        /// The running countdown coroutine, kept so Refresh and Co_Clear can stop it before
        /// restarting it or on clear.
        /// </summary>
        private IEnumerator m_workWatchBonus;

        private AbsoluteLayout m_absLytBonusTimeStart;

        private AbsoluteLayout m_absLytBar;

        private AbsoluteLayout m_absLytWonderChanceCount;
        private LandeLor.Game.Dy.EventCommon.BaseTeamEffectUIObject m_wonderChanceCountEffectUI;

        private ViewBase m_viewTapGuide;

        private ViewBase m_viewReturnButton;

        /// <summary>
        /// Read every frame by Update; Co_Restart sets it to false until SetEnableScreenTap(true)
        /// is called.
        /// </summary>
        private bool m_isEnableScreenTap;

        /// <summary>
        /// True from the start of the appear animation until the leave animation has finished;
        /// Co_Restart resets it to false.
        /// </summary>
        private bool m_isVisible;
        public bool isVisible
        {
            get { return m_isVisible; }
        }

        /// <summary>
        /// Only stored here; the text shows the value at the next Refresh.
        /// </summary>
        public int eventPoint { get; set; }

        /// <summary>
        /// Gauge position that Refresh holds the bar at and that the one-argument PlayProgress
        /// starts from.
        /// </summary>
        public int barProgress { get; set; }

        public int wonderChanceCount { get; set; }

        /// <summary>
        /// Write-only, and it updates the floor text at once rather than waiting for Refresh.
        /// </summary>
        public int floorCount
        {
            set
            {
                if (m_uiFloorCount != null)
                {
                    m_uiFloorCount.text = value.ToString();
                }
            }
        }

        public bool IsDisplayReturnButton { private get; set; }

        /// <summary>
        /// Sets the playback speed of the gauge bar's sibling animations; ignored when the bar view
        /// was not found.
        /// </summary>
        public float GaugeTimeScale
        {
            set
            {
                if (m_absLytBar != null)
                {
                    m_absLytBar.SetSiblingAnimTimeScale(value);
                }
            }
        }

        /// <summary>
        /// ボーナスタイムの終了日時
        /// </summary>
        public long bonusTimeEndDate { get; set; }

        /// <summary>
        /// 集めたメンバーをセットする
        /// </summary>
        public void SetMember(List<CharacterData> _dataList)
        {
            // Clearing first means a null list leaves no members, so the next Refresh hides every
            // character item.
            m_memberCharaDataList.Clear();

            if (_dataList != null)
            {
                m_memberCharaDataList.AddRange(_dataList);
            }
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public void Refresh()
        {
            refleshPoint();
            // Items past the member count are hidden; for example, 4 anchors with 2 members show
            // items 0 and 1 and hide items 2 and 3.
            for (int i = 0; i < m_charaItemList.Count; ++i)
            {
                var charaItem = m_charaItemList[i];

                if (i < m_memberCharaDataList.Count)
                {
                    var charaData = m_memberCharaDataList[i];

                    charaItem.gameObject.SetActive(true);
                    charaItem.characterData = charaData;
                    charaItem.UpdateDisplay();
                }
                else
                {
                    charaItem.gameObject.SetActive(false);
                }
            }

            if(m_absLytBar != null)
            {
                // Giving the same start and end holds the gauge at barProgress with no movement
                // between values.
                m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
            }

            if(m_wonderChanceCountEffectUI != null)
            {
                // A count of zero or less hides the icon, and a positive count shows it with that
                // number.
                if(wonderChanceCount <= 0)
                {
                    m_wonderChanceCountEffectUI.DisableUI();
                }
                else
                {
                    m_wonderChanceCountEffectUI.EnableUI();
                    m_wonderChanceCountEffectUI.SetValue(wonderChanceCount);
                }
            }

            // The countdown runs only for a positive end date with a text to write to; the
            // previous coroutine is stopped first so that two loops never write the same text.
            if ((0 < bonusTimeEndDate) && (m_uiBonusTime != null))
            {
                if (m_workWatchBonus != null)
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

            // Returns the bonus-time start banner to its default label on every refresh.
            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT);

            if (m_viewReturnButton != null)
            {
                m_viewReturnButton.enabled = IsDisplayReturnButton;
            }
        }

        private void refleshPoint()
        {
            // Looks up the image-font character registered under "pt" and appends it after the
            // number, so 120 points shows as "120" followed by that glyph.
            var att = UGuiImgFontAssetManager.GetExtCharaInfo("pt");
            var str = (char)(att.ExtCharaNo);
            m_rpltxtEventPoint.uiText.text =  this.eventPoint.ToString() + str;
        }

        /// <summary>
        /// ゲージの進行
        /// </summary>
        public void PlayProgress(int _st, int _ed)
        {
            if (m_absLytBar != null)
            {
                m_absLytBar.StartSiblingAnimGoStop(_st, _ed);
            }
        }

        /// <summary>
        /// Animates from the stored barProgress to _ed; barProgress itself is not updated, so
        /// callers must set it to keep Refresh in step.
        /// </summary>
        public void PlayProgress(int _ed)
        {
            PlayProgress(barProgress, _ed);
        }

        private IEnumerator Co_WatchBonusTime()
        {
            var nowDate = TimeUtility.GetCurrentTime();
            m_viewBonusTimeRoot.enabled = true;

            while (true)
            {
                // Remaining time is the end date minus the current time; for an end of 1000 and a
                // now of 900, 100 is passed to GetRemainingTimeText, and once it reaches 0 or less
                // the loop ends.
                var remainDate = bonusTimeEndDate - nowDate;

                if (remainDate <= 0)
                {
                    break;
                }

                m_uiBonusTime.text = DyUtility.GetRemainingTimeText(remainDate);

                // Waits one frame, then reads the clock again, so the text updates every frame.
                yield return null;

                nowDate = TimeUtility.GetCurrentTime();
            }

            m_viewBonusTimeRoot.enabled = false;
            // Clearing the field tells Refresh and Co_Clear that no countdown is running.
            m_workWatchBonus = null;
        }

        /// <summary>
        /// Plays the banner from in-start to out-end, waits frame by frame until it stops, then
        /// resets it to default; callers can yield on it to wait for the whole display.
        /// </summary>
        public IEnumerator Co_BonusTimeStartDisplay()
        {
            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_IN_START, ViewBase.ANIMLABEL_OUT_END);

            while (m_absLytBonusTimeStart.IsPlaying())
            {
                yield return null;
            }

            m_absLytBonusTimeStart.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT);
        }

        public void SetVisibleTapGuide(bool _isVisible)
        {
            if (m_viewTapGuide != null)
            {
                m_viewTapGuide.enabled = _isVisible;
            }
        }

        public void SetEnableScreenTap(bool _isEnable)
        {
            m_isEnableScreenTap = _isEnable;
        }
        public void OnClick_ScreenTap()
        {
            if (onClickScreenTap != null) onClickScreenTap();
        }

        protected override void Update()
        {
            if (m_isEnableScreenTap == false) return;
            // Taps that land on a UI object are skipped, so a button press is not also counted as
            // a screen tap; only touch index 0 is checked.
            if (Utility.IsPointerOverGameObject() == false)
            {
                TouchInfo ti = InputManager.Instance.GetTouchInfo(0);
                if (ti != null)
                {
                    if (DyConst.IsTap(ti))
                    {
                        OnClick_ScreenTap();
                    }
                }
            }
        }

        /// <summary>
        /// メニューを初期状態にセットアップ
        /// </summary>
        public override IEnumerator Co_Restart()
        {
            // The refresh count brackets the setup, which runs step by step: character items, then
            // point text, then the wonder icon, then the state resets.
            this.AddRefreshCount();
            yield return StartCoroutine(Co_SetupCharaItem());
            if (m_rpltxtEventPoint != null)
            {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Restart());
            }
            yield return StartCoroutine(Co_SetupWonderChanceCount());
            this.m_isEnableScreenTap = false;
            this.m_isVisible = false;
            // Resets only the stored value; the point text changes at the next Refresh.
            this.eventPoint = 0;
            this.SetVisibleTapGuide(false);
            this.SubRefreshCount();
        }

        /// <summary>
        /// メニューに現れるアニメーション
        /// </summary>
        protected override IEnumerator Co_AppearMain()
        {
            this.m_isVisible = true;
            yield return StartCoroutine(base.Co_AppearMain());
        }

        /// <summary>
        /// メニューから消えるアニメーション
        /// </summary>
        protected override IEnumerator Co_LeaveMain()
        {
            // The transition count brackets the whole leave animation, and isVisible turns false
            // only after that animation ends.
            this.AddTransitionCount();
            yield return StartCoroutine(base.Co_LeaveMain());
            this.m_isVisible = false;
            this.SubTransitionCount();
        }

        /// <summary>
        /// 生成したオブジェクトをクリアする
        /// </summary>
        public override IEnumerator Co_Clear()
        {
            this.AddRefreshCount();
            if (m_charaItemList != null)
            {
                for (int i = 0; i < m_charaItemList.Count; ++i)
                {
                    // Each item is returned under the same asset type it was loaded with in
                    // Co_SetupCharaItem.
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS,
                                                              m_charaItemList[i].gameObject));
                }
                m_charaItemList.Clear();
                m_charaItemList = null;
            }

            if (m_rpltxtEventPoint != null)
            {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Clear());
            }

            if(m_wonderChanceCountEffectUI != null)
            {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.EvBig1141InfoWonderChance, m_wonderChanceCountEffectUI.gameObject));
            }

            if(m_workWatchBonus != null)
            {
                StopCoroutine(m_workWatchBonus);
                m_workWatchBonus = null;
            }

            SubRefreshCount();
        }

        /// <summary>
        /// キャラアイテムのセットアップ
        /// </summary>
        private IEnumerator Co_SetupCharaItem()
        {
            // Loads one item per anchor, one after another; the load callback sets item before the
            // yield returns, so the code below can configure it.
            m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);
            for (int i = 0; i < m_attachCharaList.Count; ++i)
            {
                CmnCharaListItem item = null;
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, (_loadObj) =>
                {
                    item = _loadObj.GetComponent<CmnCharaListItem>();
                }, true));

                // Items are set to show the condition parameter, and touch is turned off on them.
                item.useType = CmnCharaListItem.UseType.Result;
                item.isForceShowCondition = true;
                item.showMode = DyConst.ParamDispMode.Condition;
                item.SetEnableTouch(false);

                m_charaItemList.Add(item);
                var attachRT = m_attachCharaList[i];
                // Finds the layout view that owns the anchor and attaches the item under it
                // without keeping world position.
                var attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
                DyUtility.SetParent(attachRT, attachAbs, item.rectTransform, false);
            }
        }

        private IEnumerator Co_SetupWonderChanceCount() {
            GameObject loadGmObj = null;
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1141InfoWonderChance, (_loadObj) => {
                loadGmObj = _loadObj;
            }, true));

            if(loadGmObj != null) {
                m_wonderChanceCountEffectUI = loadGmObj.GetComponent<LandeLor.Game.Dy.EventCommon.BaseTeamEffectUIObject>();
                // The icon starts hidden until a Refresh sees a positive wonder chance count.
                m_wonderChanceCountEffectUI.DisableUI();
                var rtfAttach = layoutRuntime.FindRectTransform(m_absLytWonderChanceCount);
                DyUtility.SetParent(rtfAttach, m_absLytWonderChanceCount, loadGmObj.transform, false);
            }
        }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            // Views are found by ex id after the base setup, and the method returns true whatever
            // the base call returned.
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as AbsoluteLayout;
            m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");
            m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;
            m_absLytWonderChanceCount = layout.FindViewByExId("root_ptr_icon_up") as AbsoluteLayout;
            m_viewReturnButton = layout.FindViewByExId("root_ptr_btn_return");
            m_viewBonusTimeRoot = layout.FindViewByExId("root_ptr_bonus");
            m_absLytBonusTimeStart = layout.FindViewByExId("sw_ptr_mov_bonus_base_01") as AbsoluteLayout; 

            return true;

        }
    }
}

/*
 * Drives an event menu screen that shows party member character cards, a message frame, an
 * event-point text with a "pt" glyph, a progress bar and a count badge. InitializeFromLayout
 * caches layout views by ex-id. Co_Restart loads the prefabs and resets state, and Co_Clear frees
 * them. Between the two, callers set SetMember, eventPoint, barProgress and wonderChanceCount,
 * then call Refresh to push the values into the views. Leaving can run in one pass (Co_LeaveMain)
 * or in two steps (LeaveNext1, then LeaveNext2) that keep the bar parts on screen until the second
 * step. When enabled, Update polls for a screen tap and forwards it to onClickScreenTap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1101
{
    public class ActivityMenuView : BaseMenuView {
        [SerializeField]
        private RectTransform m_attachMessage;
        [SerializeField]
        private List<RectTransform> m_attachCharaList;
        [SerializeField]
        private ReplaceTextFont m_rpltxtEventPoint;
        /// <summary>
        /// Member data copied in by SetMember; entry i feeds character slot i in Refresh.
        /// </summary>
        List<CharacterData> m_memberCharaDataList = new List<CharacterData> ();
        /// <summary>
        /// Holds one item per m_attachCharaList entry, built in Co_SetupCharaItem. It is null
        /// before Co_Restart and after Co_Clear, so Refresh is only usable between the two.
        /// </summary>
        private List<CmnCharaListItem> m_charaItemList;
        private MessageFrame m_msgFrame;
        private AbsoluteLayout m_absLytBar;
        private AbsoluteLayout m_absLytWonderChanceCount;
        private BaseTeamEffectUIObject m_wonderChanceCountEffectUI;
        private LanbeTix.Gfx.ViewBase m_viewTapGuide;
        /// <summary> Root で leave させず、個別に leave させる子を管理 </summary>
        private List<LanbeTix.Gfx.ViewBase> m_absLytExtLeaveList = new List<LanbeTix.Gfx.ViewBase>();
        /// <summary>
        /// Gates the tap polling in Update. Co_Restart resets it to false, so callers must call
        /// SetEnableScreenTap(true) after every restart.
        /// </summary>
        private bool m_isEnableScreenTap = false;
        /// <summary>
        /// Set true at the start of appear and false only at the end of Co_LeaveMain. LeaveNext1
        /// and LeaveNext2 do not change it.
        /// </summary>
        private bool m_isVisible = false;

        /// <summary> 画面タップ時のコールバック </summary>
        public System.Action onClickScreenTap { get; set; }

        /// <summary>
        /// Each lookup may yield null, yet the method still returns true. Only the bar and the tap
        /// guide are null-checked where they are used.
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
            base.InitializeFromLayout(layout, uvMan);

            // The parent of this view is the root whose children LeaveNext1 animates out.
            m_animInOutAbs = layout.FindViewByExId("root_ptr_chara") as AbsoluteLayout;

            m_viewTapGuide = layout.FindViewByExId("root_ptr_msg");

            m_absLytBar = layout.FindViewByExId("swfrm_ptr_bar_anim_load_bar_01") as AbsoluteLayout;

            // 個別に leave させる子
            m_absLytExtLeaveList = new List<LanbeTix.Gfx.ViewBase> ();
            // These two children are skipped by LeaveNext1 and animated out only by LeaveNext2.
            m_absLytExtLeaveList.Add (layout.FindViewByExId("root_ptr_bar_base"));
            m_absLytExtLeaveList.Add (layout.FindViewByExId("root_ptr_bar"));
            // ポイント数値の表示は無効化
            {
                var viewEventPointNum = layout.FindViewByExId("sw_ptr_event_point_num");
                if (viewEventPointNum != null) {
                    viewEventPointNum.enabled = false;
                }
            }

            // Attach point for the count badge loaded in Co_SetupWonderChanceCount.
            m_absLytWonderChanceCount = layout.FindViewByExId("root_ptr_icon_up") as AbsoluteLayout;

            return true;
        }

        /// <summary>
        /// Reads touch 0 each frame, but only while screen tap is enabled and
        /// Utility.IsPointerOverGameObject returns false.
        /// </summary>
        protected override void Update() {
            if (false == m_isEnableScreenTap) {
                return;
            }
            if (false == Utility.IsPointerOverGameObject()) {
                TouchInfo touch = InputManager.Instance.GetTouchInfo(0);
                if (null != touch && DyConst.IsTap(touch)) {
                    OnClick_ScreenTap();
                }
            }
        }


        // 外部呼び出し

        // セットアップメソッド一括
        public override IEnumerator Co_Restart() {
            // Steps run in sequence, each waiting for the previous load: character items, message
            // frame, event-point text, count badge. Flags are reset only after all of them finish.
            AddRefreshCount();

            yield return StartCoroutine(Co_SetupCharaItem());
            yield return StartCoroutine(Co_SetupMessageFrame());
            if (null != m_rpltxtEventPoint) {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Restart());
            }
            yield return StartCoroutine(Co_SetupWonderChanceCount());
            
            m_isEnableScreenTap = false;
            m_isVisible = false;
            // Only eventPoint is reset here; the next Refresh shows 0 until a caller sets a new
            // value.
            eventPoint = 0;
            SetVisibleTapGuide(false);

            SubRefreshCount();
        }

        // クリアメソッド一括
        public override IEnumerator Co_Clear() {
            // Frees each loaded prefab one at a time, waiting for each release before the next.
            AddRefreshCount();

            if (null != m_charaItemList) {
                for (int i = 0; i < m_charaItemList.Count; ++i) {
                    yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItemList[i].gameObject));
                }
                // The list is dropped so that the next Co_Setup call builds a new one.
                m_charaItemList.Clear();
                m_charaItemList = null;
            }

            if (m_msgFrame != null) {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.MessageFrame, m_msgFrame.gameObject));
                m_msgFrame = null;
            }

            if (null != m_rpltxtEventPoint) {
                yield return StartCoroutine(m_rpltxtEventPoint.Co_Clear());
            }

            if(null != m_wonderChanceCountEffectUI) {
                yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.EvBig1101InfoWonderChance, m_wonderChanceCountEffectUI.gameObject));
            }

            SubRefreshCount();
        }

        private IEnumerator Co_SetupCharaItem() {
            // The item for slot i is configured and attached before slot i+1 starts loading.
            m_charaItemList = new List<CmnCharaListItem>(m_attachCharaList.Count);
            for (int i = 0; i < m_attachCharaList.Count; ++i) {
                CmnCharaListItem item = null;
                // The callback sets item during the load coroutine, so item is only read after the
                // yield returns.
                yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, (GameObject _loadObj) => {
                    item = _loadObj.GetComponent<CmnCharaListItem>();
                }
                , true));
                // Every card is set to result display with its condition forced visible.
                item.useType = CmnCharaListItem.UseType.Result;
                item.isForceShowCondition = true;
                item.showMode = DyConst.ParamDispMode.Condition;
                item.SetEnableTouch(false); // タッチ無効化

                m_charaItemList.Add(item);

                var attachRT = m_attachCharaList[i];
                // Parents the item under the AbsoluteLayout that the runtime maps to this
                // RectTransform.
                var attachAbs = layoutRuntime.FindViewBase(attachRT) as AbsoluteLayout;
                DyUtility.SetParent (attachRT, attachAbs, item.rectTransform, false);
            }
        }

        private IEnumerator Co_SetupMessageFrame() {
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.MessageFrame, (GameObject _loadObj) => {
                m_msgFrame = _loadObj.GetComponent<MessageFrame>();
            }, true));

            // The frame is centred horizontally and placed at the local y of m_attachMessage.
            m_msgFrame.SetFramePositionX(0f);
            m_msgFrame.SetFramePositionY(m_attachMessage.localPosition.y);
        }

        private IEnumerator Co_SetupWonderChanceCount() {
            GameObject loadGmObj = null;
            yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1101InfoWonderChance, (GameObject loadObj) => { 
                    loadGmObj = loadObj;
                }, true)
            );
            // The badge is only set up when the load returns an object; otherwise Refresh skips
            // the count.
            if(null != loadGmObj) {
                m_wonderChanceCountEffectUI = loadGmObj.GetComponent<BaseTeamEffectUIObject>();
                m_wonderChanceCountEffectUI.DisableUI(); // 初期状態ではオフ
                // Attaches the badge under the RectTransform of the "root_ptr_icon_up" view.
                RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytWonderChanceCount);
                DyUtility.SetParent(rtfAttach, m_absLytWonderChanceCount, loadGmObj.transform, false);
            }
        }


        // ===== 画面制御メソッド =====
        protected override IEnumerator Co_AppearMain() {
            // Set before the base animation runs, so isVisible already reads true while the view
            // is appearing.
            m_isVisible = true;
            // 基底をそのまま処理
            yield return StartCoroutine(base.Co_AppearMain());
        }

        protected override IEnumerator Co_LeaveMain() {
            AddTransitionCount();
            // The decision is kept so that the wait after the base leave matches whether the frame
            // was actually asked to leave.
            bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
            if(doLeaveMsgFrame) {
                m_msgFrame.LeaveMain();
            }
            // 基底をそのまま処理
            yield return StartCoroutine(base.Co_LeaveMain());
            // The whole leave ends only when both the base animation and the frame's transition
            // are done.
            if(doLeaveMsgFrame) {
                while (m_msgFrame.isPlayTransition) {
                    yield return null;
                }
            }
            m_isVisible = false;
            SubTransitionCount();
        }

        #region 画面演出分割
        /// <summary> 演出・ポインタ排除 隠し1 </summary>
        public void LeaveNext1() {
            StartCoroutine (Co_LeaveNext1 ());
        }
        /// <summary>
        /// First leave step: every child of the root except the entries in m_absLytExtLeaveList
        /// starts its out animation. The coroutine waits one frame, then waits while m_animInOutAbs
        /// plays; the other children are not polled.
        /// </summary>
        protected IEnumerator Co_LeaveNext1 () {
            AddTransitionCount();
            bool doLeaveMsgFrame = !m_msgFrame.IsClosedMessage();
            if(doLeaveMsgFrame) {
                m_msgFrame.LeaveMain();
            }

            // アニメ本体終了待機
            if (null != m_animInOutAbs && null != m_animInOutAbs.Parent) {
                var absLytRoot = m_animInOutAbs.Parent as AbsoluteLayout;
                for (int i = 0; i < absLytRoot.viewCount; ++i) {
                    // 個別に leave させるものは除外
                    var vb = absLytRoot[i];
                    // Matching is by reference against each entry of the exclusion list.
                    bool bPlayLeave = true;
                    for (int k = 0; k < m_absLytExtLeaveList.Count; ++k) {
                        if (vb == m_absLytExtLeaveList[k]) {
                            bPlayLeave = false;
                            break;
                        }
                    }
                    if (bPlayLeave && null != vb) {
                        vb.StartAnimOut ();
                    }
                }
                yield return null;
                while (m_animInOutAbs.IsPlaying()) {
                    yield return null;
                }
            }

            if(doLeaveMsgFrame) {
                while (m_msgFrame.isPlayTransition) {
                    yield return null;
                }
            }
            SubTransitionCount();
        }

        /// <summary> 演出・ポインタ排除 隠し2 </summary>
        public void LeaveNext2() {
            StartCoroutine (Co_LeaveNext2 ());
        }
        protected IEnumerator Co_LeaveNext2 () {
            AddTransitionCount();
            // Second leave step: all non-null entries start their out animations, and only the
            // first non-null one is waited on. If no entry is non-null, the step finishes without
            // waiting.
            if (null != m_absLytExtLeaveList) {
                LanbeTix.Gfx.ViewBase waitVB = null;
                foreach (var vb in m_absLytExtLeaveList) {
                    if (null != vb) {
                        vb.StartAnimOut ();
                        if (null == waitVB) {
                            waitVB = vb;
                        }
                    }
                }
                // アニメ本体終了待機
                if (null != waitVB) {
                    yield return null;
                    while (waitVB.IsPlaying ()) {
                        yield return null;
                    }
                }
            }
            SubTransitionCount();
        }
        #endregion

        public MessageFrame msgFrame {
            get { return m_msgFrame; }
        }

        public bool isVisible {
            get { return m_isVisible; }
        }
        /// <summary>
        /// Refresh reads this value; setting it does not update the display by itself.
        /// </summary>
        public int eventPoint { get; set; }

        /// <summary>
        /// Refresh passes this value as both arguments to StartSiblingAnimGoStop; PlayProgress
        /// takes separate start and end values.
        /// </summary>
        public int barProgress { get; set; }

        // ワンダーチャンスの応援状況で使用する
        public int wonderChanceCount { get; set; }

        // ===== パーツデータアクセサ =====

        public void SetMember(List<CharacterData> _dataList) {
            // Copies the entries into this view's own list, so later edits to the caller's list do
            // not reach it. A null argument leaves the list empty.
            m_memberCharaDataList.Clear();
            if(null != _dataList) {
                m_memberCharaDataList.AddRange(_dataList);
            }
        }

        /// <summary>
        /// Needs Co_Restart to have run first, because m_charaItemList must exist. For example,
        /// with 3 slots and 2 members, slots 0 and 1 show the members and slot 2 is hidden. With 5
        /// members, only the first 3 are shown.
        /// </summary>
        public void Refresh() {
            // ポイント表示リフレッシュ
            refleshPoint();
			
            // キャラアイテム数分リフレッシュ
            for (int i = 0; i < m_charaItemList.Count; ++i) {
                CmnCharaListItem charaItem = m_charaItemList[i];
                if (i < m_memberCharaDataList.Count) {
                    CharacterData charaData = m_memberCharaDataList[i];
                    charaItem.gameObject.SetActive(true);
                    charaItem.characterData = charaData;
                    charaItem.UpdateDisplay();
                }
                else {
                    charaItem.gameObject.SetActive(false);
                }
            }

            // ゲージ表示リフレッシュ
            if (m_absLytBar != null) {
                // Skipped when the layout had no bar view.
                m_absLytBar.StartSiblingAnimGoStop(barProgress, barProgress);
            }

            // ワンダーチャンス応援数
            if(null != m_wonderChanceCountEffectUI) {
                // Example: a count of 0 or below hides the badge, while a count of 2 shows it with
                // the value 2.
                if(wonderChanceCount <= 0) {
                    m_wonderChanceCountEffectUI.DisableUI();
                } else {
                    m_wonderChanceCountEffectUI.EnableUI();
                    m_wonderChanceCountEffectUI.SetValue(wonderChanceCount);
                }
            }
        }

        private void refleshPoint() {
            // The glyph is the character whose code is the ExtCharaNo registered for "pt". For
            // example, eventPoint 150 becomes "150" followed by that glyph.
            int icon_imoji_no = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;
            m_rpltxtEventPoint.uiText.text = eventPoint.ToString() + ((char)icon_imoji_no).ToString();
        }

        public void PlayProgress (int _st, int _ed) {
            if (m_absLytBar != null) {
                m_absLytBar.StartSiblingAnimGoStop (_st, _ed);
            }
        }

        /// <summary> スコアバー 更新中ですか？ </summary>
        public bool IsPlayProgress () {
            // Returns false when no bar view was found.
            bool ret = false;
            if (m_absLytBar != null) {
                ret = m_absLytBar.IsPlaying ();
            }
            return ret;
        }

        /// <summary> タップのガイドメッセージの表示・非表示 </summary>
        public void SetVisibleTapGuide(bool _isVisible) {
            if(null != m_viewTapGuide) {
                m_viewTapGuide.enabled = _isVisible;
            }
        }

        /// <summary> 画面タップの有効化 </summary>
        public void SetEnableScreenTap(bool _isEnable) {
            m_isEnableScreenTap = _isEnable;
        }

        // ===== クリックハンドラー =====

        public void OnClick_ScreenTap() {
            // Public, so other code can trigger the same path; it does nothing while no callback
            // is set.
            if(null != onClickScreenTap) {
                onClickScreenTap();
            }
        }
    }
}

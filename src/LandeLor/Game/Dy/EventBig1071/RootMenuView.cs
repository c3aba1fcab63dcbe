/*
 * Drives the event's root menu. SetSengokuInfo stores a server result, and Refresh then writes the
 * event-point texts, the boss and active-event buttons and the AP indicators from it.
 * Co_AppearMain also starts a per-frame countdown to the special quest end time from that result,
 * so SetSengokuInfo should run before the view appears. PlayEncountBoss plays the rare-boss
 * encounter movie over a loaded mask and runs the callback when both are done. Appear, leave, show
 * and hide each wrap their animation wait in the transition counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.EventBig1071
{
    /// <summary>怪し城ビューの処理</summary>
    public class RootMenuView : BaseMenuView
    {
        [SerializeField]
        private ReplaceTextFont m_rptxtEvPointTotal;
        [SerializeField]
        private ReplaceTextFont m_rptxtEvPointHave;
        [SerializeField]
        private BaseMenuBtnParts m_bossBtn;
        [SerializeField]
        private BaseMenuBtnParts m_ActEvBtn;
        [SerializeField]
        private Text m_txtSpQuestTime;
        
        /// <summary>
        /// Rare boss marker, shown only when the server flags a rare boss.
        /// </summary>
        private ViewBase m_vbRareBoss;
        private ViewBase m_vbSpQuestTime;
        private AbsoluteLayout m_absLytEncountRareBoss;
        private AbsoluteLayout m_absLytControl;
        private List<ViewBase> m_vbAPs;
        private Rect[] m_apUVs;

        /// <summary>
        /// Special quest end time. A negative value means no countdown; -1 stays until
        /// SetSengokuInfo runs.
        /// </summary>
        private long m_SpQuestTime = -1;
        
        private int m_nowAP;
        private bool m_bExistBoss;
        private bool m_bRareBoss;
        private bool m_bOpenActEvent;

        public int eventPointTotal { get; private set; }
        public int eventPointHave { get; private set; }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
            // Puts the menu into its default animation state right away, before any appear.
            m_animInOutAbs.StartAllAnimDefault();
            
            m_absLytControl = layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;
            
            m_vbRareBoss = layout.FindViewByExId("root_area_select_boss");
            m_vbSpQuestTime = layout.FindViewByExId("root_area_select_sp_que_time");
            
            m_absLytEncountRareBoss = layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;
            // The encounter movie stays disabled except while PlayEncountBoss runs.
            m_absLytEncountRareBoss.enabled = false;
            
            m_vbAPs = new List<ViewBase>();
            // Collects AP indicators 1 to 9 in order, stopping at the first missing one.
            for (int iApIdx = 0; iApIdx < 9; ++iApIdx)
            {
                string exId = string.Format("sw_area_select_ap_ap_{0}_tc", (iApIdx + 1));
                ViewBase vbAp = layout.FindViewByExId(exId);
                if (vbAp == null)
                {
                    break;
                }
                m_vbAPs.Add(vbAp);
            }

            return true;
        }

        /// <summary>
        /// リスタートの処理
        /// </summary>
        public override IEnumerator Co_Restart()
        {
			AddRefreshCount();

			// Points stay 0 until the next SetSengokuInfo.
			eventPointTotal = 0;
			eventPointHave = 0;

            if( null != m_rptxtEvPointHave) 
            {
                yield return StartCoroutine(m_rptxtEvPointHave.Co_Restart());
            }
            if(null != m_rptxtEvPointTotal)
            {
                yield return StartCoroutine(m_rptxtEvPointTotal.Co_Restart());
            }

			SubRefreshCount();
		}
        
        /// <summary>
        /// クリアの処理.
        /// </summary>
        public override IEnumerator Co_Clear()
        {
			AddRefreshCount();

            if( null != m_rptxtEvPointHave) 
            {
                yield return StartCoroutine(m_rptxtEvPointHave.Co_Clear());
            }
            if(null != m_rptxtEvPointTotal)
            {
                yield return StartCoroutine(m_rptxtEvPointTotal.Co_Clear());
            }

			SubRefreshCount();
		}

		/// <summary>開始.</summary>
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
            
            // Not awaited. The countdown runs on its own and turns itself off when the time
            // passes.
            StartCoroutine(co_worker_spquest_time());
            
            m_animInOutAbs.StartAllAnimIn();
            
            yield return null;
            
            // Appear finishes when the heading animation stops, not when the whole root stops.
            while (m_absLytControl.IsPlaying()) {
                yield return null;
            }
			SubTransitionCount();
            yield return null;
		}

		/// <summary>終了.</summary>
		protected override IEnumerator Co_LeaveMain()
        {
			AddTransitionCount();

            m_animInOutAbs.StartAllAnimOut();
            
            yield return null;
            
            while (m_absLytControl.IsPlaying()) {
                yield return null;
            }
			SubTransitionCount();
            yield return null;
        }


		/// <summary>表示.</summary>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>非表示.</summary>
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			// Hides with the stop state "st_stop_01" rather than a hide stop label.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}
        
        /// <summary>ボス出現の演出を再生.</summary>
        public void PlayEncountBoss(Action _callback = null)
        {
            StartCoroutine(Co_PlayEncountBoss(_callback));
        }
        
        /// <summary>ボス出現の演出を再生する.</summary>
        private IEnumerator Co_PlayEncountBoss(Action _callback) 
        {
            CmnMenuMask tmpMask = null;
            // LoadPrefab delivers the mask through the callback; the loop below polls each frame
            // until it arrives.
            GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, _loadGO => {
                tmpMask = _loadGO.GetComponent<CmnMenuMask>();
            });
            while (tmpMask == null) { yield return null; }
            RectTransform rtTrf = layoutRuntime.FindRectTransform(m_absLytEncountRareBoss);
            int index = rtTrf.GetSiblingIndex();
            if (null != tmpMask)
            {
                tmpMask.transform.SetParent(rtTrf.transform.parent, false);
                // The mask takes the movie's sibling index, which pushes the movie one step later,
                // so the mask draws just behind it.
                tmpMask.transform.SetSiblingIndex(index);
            }
            m_absLytEncountRareBoss.enabled = true;
            AbsoluteLayout absCtrl = m_absLytEncountRareBoss.FindViewByExId("sw_area_select_mov_boss_txt") as AbsoluteLayout;
            m_absLytEncountRareBoss.StartAllAnimGoStop("go_in", "st_out");
			yield return null;
            tmpMask.AppearMain();
            // The wait follows the movie's text child, not the whole movie.
            while (absCtrl.IsPlaying())
            {
                yield return null;
            }
            tmpMask.LeaveMain();
            // The do-while yields at least one frame, so LeaveMain has begun before
            // isPlayTransition is checked.
            do
            {
                yield return null;
            } while (tmpMask.isPlayTransition);
            // The mask is released and the movie disabled before the callback, so the callback
            // sees the menu back in its normal state.
            GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);
            m_absLytEncountRareBoss.enabled = false;
            if (null != _callback)
            {
                _callback();
            }
        }
        
        /// <summary>怪し城情報の登録.</summary>
        public void SetSengokuInfo(LandeLor.Net.NetEventGetSengokuInfo _netResult)
        {
            // A boss exists when the server returns any boss area. The flags count as set only
            // when equal to 1.
            m_bExistBoss = _netResult.retBossArea.Length > 0;
            m_bRareBoss = (_netResult.retFlagExistRareBoss == 1) ? true : false;
            m_nowAP = _netResult.retAP;
			eventPointTotal = _netResult.retEP;
			eventPointHave = _netResult.retHaveEP;
            m_bOpenActEvent = _netResult.retActiveEventFlag == 1;
            m_SpQuestTime = _netResult.retSpQuestEnd;
        }
        
        /// <summary>状態の更新</summary>
        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }
        
        /// <summary>状態の更新</summary>
        private IEnumerator Co_Refresh()
        {
			isRefreshing_ = true;
			
			// Appends the image font's "pt" extended character after each number, so 120 shows as
			// "120" followed by that glyph.
			int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;
			m_rptxtEvPointHave.uiText.text = eventPointHave.ToString() + (char)ptChar;
			m_rptxtEvPointTotal.uiText.text = eventPointTotal.ToString() + (char)ptChar;

            update_state_boss_button();

            m_ActEvBtn.SetVisible(m_bOpenActEvent);
            
            for (int iApIdx = 0; iApIdx < m_vbAPs.Count; ++iApIdx)
            {
                // Shows the first m_nowAP indicators. With m_nowAP 3, indicators 0 to 2 are on and
                // the rest are off; a value above the indicator count shows them all.
                m_vbAPs[iApIdx].enabled = (m_nowAP > iApIdx) ? true : false;
            }

			isRefreshing_ = false;

			yield break;
		}
        
        /// <summary>秘伝書降臨終了までの時間を表示するワーカ.</summary>
        private IEnumerator co_worker_spquest_time()
        {
            // A negative end time hides the countdown and ends at once.
            if(0 > m_SpQuestTime) {
                m_vbSpQuestTime.enabled = false;
                yield break;
            }
            while(true) {
                long currentUnixTime = TimeUtility.GetCurrentTime();
                // Updates the text every frame until the current time passes the end time. Both
                // values are compared in the units TimeUtility.GetCurrentTime returns.
                if(m_SpQuestTime < currentUnixTime) {
                    break;

                }
                string strRemTime = DyUtility.GetRemainingTimeText(m_SpQuestTime - currentUnixTime);
                m_vbSpQuestTime.enabled = true;
                m_txtSpQuestTime.text = strRemTime;
                yield return null;
            }
            // After the end time the countdown is hidden.
            m_vbSpQuestTime.enabled = false;
        }


		/// <summary>
		/// レアボスの状態を更新する.
		/// </summary>
		private void update_state_boss_button()
        {
            m_vbRareBoss.enabled = m_bRareBoss;
            // With a boss, the button goes idle and takes touches. Without one, it shows the
            // impossible state and takes no touches.
            if(m_bExistBoss) {
                m_bossBtn.ForceOffIdle();

            } else {
                m_bossBtn.SetImpossibleTouch();
            }
            m_bossBtn.SetEnableTouch(m_bExistBoss);
        }



    }
}

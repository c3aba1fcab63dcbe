/*
 * Screen for picking a shooting area in an event, with an optional bonus-time countdown. The owner
 * passes data in through SetEventData and SetAreaList, then calls Refresh, which only prepares the
 * countdown coroutine when the bonus end time is still ahead. Co_AppearMain is what actually
 * starts that coroutine, so Refresh has to run before the view appears. The countdown clears the
 * shared m_workWatchBonus field when it finishes, and Co_Clear stops it and clears it too. Button
 * parts among its children call the OnClick_ methods, which forward the area type to whatever
 * callbacks the owner has set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// Appear, leave, show and hide each wrap their animation in AddTransitionCount and
    /// SubTransitionCount.
    /// </summary>
    public class AreaSelectView : UIObject
    {
        public Action<Const.ShootingAreaType> onClickArea { get; set; }
        public Action<Const.ShootingAreaType> onClickReward { get; set; }
        public Action onClickBack { get; set; }
        
        [SerializeField]
        private Text m_txtBonusTime;
        private AbsoluteLayout m_absLytControl;
        private AbsoluteLayout m_absLytBonusTime;

        /// <summary>
        /// Holds the countdown enumerator between Refresh, which creates it, and Co_AppearMain,
        /// which starts it; it is null when no countdown is pending or running.
        /// </summary>
        private IEnumerator m_workWatchBonus;

        /// <summary>
        /// End of the bonus period, in the same units as Utility.GetCurrentUnixTime, because the
        /// two are subtracted directly.
        /// </summary>
        public long bonusEndDate { get; private set; }

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            
            // アニメ制御に使うものを取得.
            m_animInOutAbs = layout.FindViewByExId("root_1_shoot_layout_root") as AbsoluteLayout;
            // Puts the in/out layout into its default animation state before the first appear.
            m_animInOutAbs.StartAllAnimDefault();
            
            // 制限時間.
            m_absLytBonusTime = layout.FindViewByExId("root_1_shoot_bonus_time") as AbsoluteLayout;
            
            // モード説明
            m_absLytControl = layout.FindViewByExId("root_1_shoot_heading") as AbsoluteLayout;

            return true;
        }
        
        public override IEnumerator Co_Restart()
        {
            // Passing true also finds button parts on inactive children, so every button is forced
            // back to OffIdle.
            var btns = GetComponentsInChildren<AreaSelectViewBtnParts>(true);
            foreach (var btn in btns)
            {
                btn.ForceOffIdle();
            }

            yield break;
        }

        public override IEnumerator Co_Clear()
        {
            // Stopping the coroutine and nulling the field means a later appear will not resume
            // the old countdown; Refresh must create a new one.
            if (m_workWatchBonus != null)
            {
                StopCoroutine(m_workWatchBonus);
                m_workWatchBonus = null;
            }

            yield break;
        }

        protected override IEnumerator Co_AppearMain()
        {
            AddTransitionCount();
            
            m_animInOutAbs.StartAllAnimIn();
            // The bonus layout is hidden first. Unity runs a started coroutine up to its first
            // yield inside StartCoroutine, so a pending countdown turns the layout back on at
            // once.
            m_absLytBonusTime.enabled = false;
            
            if (m_workWatchBonus != null)
            {
                StartCoroutine(m_workWatchBonus);
            }
            
            yield return null;
            
            // The wait runs until the heading layout's animation stops, not the in/out root's.
            while (m_absLytControl.IsPlaying())
            {
                yield return null;
            }
            
            SubTransitionCount();
            
            yield return null;
        }

        protected override IEnumerator Co_LeaveMain()
        {
            AddTransitionCount();
            
            m_animInOutAbs.StartAllAnimOut();
            yield return null;
            
            while (m_absLytControl.IsPlaying())
            {
                yield return null;
            }
            
            SubTransitionCount();

            yield return null;
        }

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

        protected override IEnumerator Co_Hide()
        {
            AddTransitionCount();

            // Hide ends on the fixed stop label "st_stop_01", whereas show uses the class
            // constants.
            m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            SubTransitionCount();
        }

        public void SetEventData(long _bonusEndDate)
        {
            bonusEndDate = _bonusEndDate;
        }
        
        private List<NetCampusGetShootingList.AreaData> shootAreaList;
        public void SetAreaList(List<NetCampusGetShootingList.AreaData> _list)
        {
            // Makes a shallow copy, so later changes to the caller's list do not affect this view;
            // a null list throws from the List constructor.
            shootAreaList = new List<NetCampusGetShootingList.AreaData>(_list);
        }

        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }

        private IEnumerator Co_Refresh()
        {
            isRefreshing_ = true;
            
            long nowDate = Utility.GetCurrentUnixTime();
            
            // ボーナスタイム残り時間.
            if (nowDate < bonusEndDate)
            {
                // カウントダウン
                m_workWatchBonus = Co_WatchBonusTime();
            }
            
            isRefreshing_ = false;
            yield break;
        }

        private IEnumerator Co_WatchBonusTime()
        {
            long nowDate = Utility.GetCurrentUnixTime();
            string remainDateText = string.Empty;
            m_absLytBonusTime.enabled = true;
            // The layout is enabled and animated in even when the time has already run out; in
            // that case the loop exits at once and the out animation follows right away.
            m_absLytBonusTime.StartAllAnimIn();
            
            while (true)
            {
                // Recomputed every frame. For example, with end 1000 and now 940, the value 60 is
                // passed to DyUtility.GetRemainingTimeText.
                long remainDate = bonusEndDate - nowDate;
                if (remainDate <= 0)
                {
                    break;
                }
                
                remainDateText = DyUtility.GetRemainingTimeText(remainDate);
                if (m_txtBonusTime != null)
                {
                    m_txtBonusTime.text = remainDateText;
                }

                yield return null;
                
                // 現在時刻を更新.
                nowDate = Utility.GetCurrentUnixTime();
            }
            
            m_absLytBonusTime.StartAllAnimOut();
            // Clearing the field on natural completion keeps a later appear from restarting a
            // finished enumerator.
            m_workWatchBonus = null;
        }

        public void Rebuild()
        {
            StartCoroutine(Co_Rebuild());
        }
        
        private IEnumerator Co_Rebuild()
        {
            yield break;
        }

        public void OnClick_Area(Const.ShootingAreaType _area)
        {
            // A press with no callback set does nothing.
            if (onClickArea != null)
            {
                onClickArea(_area);
            }
        }
        
        public void OnClick_Reward(Const.ShootingAreaType _area)
        {
            if (onClickReward != null)
            {
                onClickReward(_area);
            }
        }
        
        public void OnClick_Back()
        {
            if (onClickBack != null)
            {
                onClickBack();
            }
        }
    }
}

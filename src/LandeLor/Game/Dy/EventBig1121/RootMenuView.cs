/*
 * Drives the event's top menu. SetRankingInfo and SetSpringInfo only store server results; nothing
 * on screen changes until Refresh runs Co_Refresh, which writes rank, points, seal count, AP pips,
 * bonus counts and the boss and active-event indicators from the stored values. Appearing starts a
 * per-frame countdown for the limited quest alongside the in animation. Show, hide, appear and
 * leave each wait on a layout animation while holding a transition count. PlayEncountBoss plays a
 * boss animation over a temporarily loaded mask and calls back once both have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1121
{
	public class RootMenuView : BaseMenuView
	{

		[SerializeField] private ReplaceTextFont	m_rptxtRank				= null;
		[SerializeField] private ReplaceTextFont	m_rptxtEvPointTotal		= null;

		[SerializeField] private Text				m_txtSealHave			= null;
		[SerializeField] private BaseMenuBtnParts	m_bossBtn				= null;

		[SerializeField] private Text				m_txtSpQuestTime		= null;

		[SerializeField] private Text				m_txtWonderChanceMine	= null;
		[SerializeField] private Text				m_txtWonderChanceFriend	= null;

		/// <summary>
		/// Reset to zero in Co_Restart and filled by SetRankingInfo; Co_Refresh shows a value of 0
		/// or below as a glyph instead of a number.
		/// </summary>
		public int rankNo { get; private set; }
		public int eventPointTotal { get; private set; }
		/// <summary>
		/// Filled from the spring info's exchange EP value.
		/// </summary>
		public int sealHave { get; private set; }

        private ViewBase            m_vbBoss;
        private ViewBase            m_vbRareBoss;
        private ViewBase            m_vbSpQuestTime;

        //=============================//

        private AbsoluteLayout 		m_absLytEncountBoss;
        private AbsoluteLayout 		m_absLytEncountRareBoss;
        private AbsoluteLayout 		m_absLytExistBoss;
        private AbsoluteLayout 		m_absLytExistRareBoss;

        private AbsoluteLayout      m_absLytWonderChance;
        private AbsoluteLayout      m_absLytActiveEvent;

        private AbsoluteLayout      m_absLytControl;

        /// <summary>
        /// AP pip views in order; Co_Refresh enables the first m_nowAP of them.
        /// </summary>
        private List<ViewBase>      m_vbAPs;
        private ViewBase            m_vbFixRichBoxMinePlus;
        private ViewBase            m_vbFixRichBoxFriendPlus;
        private ViewBase            m_vbFixRichBoxFriendMax;

        private Rect[]              m_apUVs;

        private int                 m_nowAP = 0;
        private bool                m_bExistBoss = false;
        private bool                m_bExistRareBoss = false;
        private bool				m_bOpenActEvent = false;

        /// <summary>
        /// Raw bonus counts as received. Co_Refresh works on clamped copies, so these keep the true
        /// values, and they also drive the chance animation.
        /// </summary>
        private int		m_fixRichBoxMine = 0;
        private int     m_fixRichBoxFriend = 0;
        private int     m_fixRichBoxFriendMax = 0;

        /// <summary>
        /// フリークエストの表示終了時間、-1のときは、フリークエスト表示なし.
        /// </summary>
        private long	m_SpQuestTime = -1;

		//=============================//
		//
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// 開始アニメは全部同時に再生する.
			m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

            m_absLytControl = layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;

            m_vbBoss = layout.FindViewByExId("root_area_select_boss");
            m_vbRareBoss = layout.FindViewByExId("root_area_select_boss_sp");

            m_vbSpQuestTime = layout.FindViewByExId("root_area_select_sp_que_time");

            //=============================//

            m_absLytEncountBoss = layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;
            m_absLytEncountRareBoss = layout.FindViewByExId("root_area_select_mov_boss_sp") as AbsoluteLayout;
            // The boss encounter layouts stay disabled until Co_PlayEncountBoss turns one of them
            // on for its run.
            m_absLytEncountBoss.enabled = false;
            m_absLytEncountRareBoss.enabled = false;

            m_absLytExistBoss = layout.FindViewByExId("area_sel_area_03_icon_anim_ic") as AbsoluteLayout;
            m_absLytExistRareBoss = layout.FindViewByExId("area_sel_area_03_icon_sp_anim_ic") as AbsoluteLayout;
            // The boss, rare boss, bonus-chance and active-event indicators all start hidden;
            // Co_Refresh decides their visibility from the stored server values.
            m_absLytExistBoss.enabled = false;
            m_absLytExistRareBoss.enabled = false;

            m_absLytWonderChance = layout.FindViewByExId("area_select_bonus_anim_chance") as AbsoluteLayout;
            m_absLytWonderChance.enabled = false;

            m_vbFixRichBoxMinePlus = layout.FindViewByExId("sw_area_select_bonus_count_plus");
            m_vbFixRichBoxFriendPlus = layout.FindViewByExId("sw_area_select_bonus_count_friend_plus");
            m_vbFixRichBoxFriendMax = layout.FindViewByExId("sw_area_select_bonus_count_max");

            m_absLytActiveEvent = layout.FindViewByExId("area_sel_active_icon_anim_ic") as AbsoluteLayout;
			m_absLytActiveEvent.enabled = false;

            m_vbAPs = new List<ViewBase>();
            // Looks up the views ap_1 to ap_9 and stops at the first missing one. A layout with
            // fewer pips therefore yields a shorter list, and Co_Refresh only touches the pips it
            // found.
            for (int i = 0; i < 9; i++)
            {
                string viewExId = string.Format("sw_area_select_ap_ap_{0}_tc", i + 1);
                var apView = layout.FindViewByExId(viewExId);
                if(null == apView)
                {
                    break;
                }

                m_vbAPs.Add(apView);
            }

			return(true);
		}

		public override IEnumerator Co_Restart()
		{
			// 初期化処理をここに.

			AddRefreshCount();

			// Zeroed so that a refresh before new ranking data shows the no-rank glyph and zero
			// points.
			rankNo = 0;
			eventPointTotal = 0;
			sealHave = 0;

			if(null != m_rptxtRank)
			{
				yield return StartCoroutine(m_rptxtRank.Co_Restart());
			}
			if(null != m_rptxtEvPointTotal)
			{
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Restart());
			}

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			// 終了処理をここに.

			AddRefreshCount();

			if(null != m_rptxtRank)
			{
				yield return StartCoroutine(m_rptxtRank.Co_Clear());
			}
			if(null != m_rptxtEvPointTotal)
			{
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Clear());
			}

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			// 出現中に.

			AddTransitionCount();

			// The countdown runs on its own and is not awaited. It ends by itself when the quest
			// time passes, or at once when there is no time to show.
			StartCoroutine(co_worker_spquest_time());

            m_animInOutAbs.StartAllAnimIn();
			// One frame passes before the loop checks the animation.
			yield return null;
            // The transition ends when the heading layout stops playing; the rest of the root is
            // not waited on.
            while (m_absLytControl.IsPlaying()) 
			{
				yield return null;
			}
			SubTransitionCount();

            yield return null;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			// 隠れ中に.

			AddTransitionCount();
			// 終了再生.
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

            // 表示アニメをゴー停止再生.
            m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
            // Waits on the whole root layout, unlike appear and leave, which wait on the heading
            // layout.
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            SubTransitionCount();
        }

        protected override IEnumerator Co_Hide()
        {
            AddTransitionCount();

            // 隠すアニメをゴー停止再生.
            m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
            while (m_animInOutAbs.IsPlaying())
            {
                yield return null;
            }

            SubTransitionCount();
        }

        public void PlayEncountBoss(bool _isRare, Action _callback = null)
        {
            // Runs without waiting; _callback, when given, is the only signal that the animation
            // has finished.
            StartCoroutine(Co_PlayEncountBoss(_isRare, _callback));
        }
        private IEnumerator Co_PlayEncountBoss(bool _isRare, Action _callback)
        {
            // The rare flag picks which encounter layout plays; both were disabled when the layout
            // was bound.
            AbsoluteLayout encountBoss = _isRare ? m_absLytEncountRareBoss : m_absLytEncountBoss;

            var assetManager = GameManager.Instance.uiAssetManager;

            // ボス出現マスク.
            CmnMenuMask tmpMask = null;

            // The mask arrives through the load callback, so the loop below polls every frame
            // until the callback has set it.
            assetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, (GameObject _loadGO) =>
            {
                tmpMask = _loadGO.GetComponent<CmnMenuMask>();
            });

            while (null == tmpMask)
            {
                yield return null;
            }

            var rtTrf = layoutRuntime.FindRectTransform(encountBoss);
            int index = rtTrf.GetSiblingIndex();

            if (null != tmpMask)
            {
                // Inserting the mask at the encounter layout's sibling index pushes that layout
                // one place later, so in UI draw order the mask sits just beneath the encounter
                // animation.
                tmpMask.transform.SetParent(rtTrf.transform.parent, false);
                tmpMask.transform.SetSiblingIndex(index);
            }

            encountBoss.enabled = true;

            //animation.
            var absCtrl = encountBoss.FindViewById("txt") as AbsoluteLayout;

            // Plays from go_in to the st_out stop label; completion is judged by the txt child
            // layout, not the whole encounter layout.
            encountBoss.StartAllAnimGoStop("go_in", "st_out");
            yield return null;

            tmpMask.AppearMain();
            while (absCtrl.IsPlaying())
            {
                yield return null;
            }

            tmpMask.LeaveMain();
            // The do-while yields at least one frame after LeaveMain before checking
            // isPlayTransition, then waits until the mask's leave transition finishes.
            do
            {
                yield return null;
            } while (tmpMask.isPlayTransition);

            // そのあとで閉じる.
            assetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);

            // そのあとで閉じる.
            encountBoss.enabled = false;

            // 終わったら.
            if(null != _callback)
            {
				_callback();
            }
        }

        public MenuSetting menuSetting { get; set; }

        public void SetRankingInfo(NetEventGetRanking _netResult)
        {
            this.rankNo           = _netResult.retRank;
            this.eventPointTotal  = _netResult.retTotalPoint;
        }

        /// <summary>
        /// Stores server state only; call Refresh to redraw.
        /// </summary>
        public void SetSpringInfo(NetEventGetSpringInfo _netResult)
        {
            // A boss counts as present when the boss area array is non-empty. The rare flag only
            // has an effect together with that, because the rare indicators require both.
            m_bExistBoss = 0 < _netResult.retBossArea.Length;
            m_bExistRareBoss = _netResult.retFlagExistBoss == 1;
            m_nowAP = _netResult.retAP;

            this.sealHave = _netResult.retExchangeEP;

            m_fixRichBoxMine = _netResult.retWonderChanceMine;
            m_fixRichBoxFriend = _netResult.retWonderChanceFriend;
            m_fixRichBoxFriendMax = _netResult.retWonderChanceFriendMax;

            // A negative end time means no limited quest countdown is shown.
            m_SpQuestTime = _netResult.retLimitedQuestEndDate;

			// Any character ID of 0 or more turns on the active-event indicator; a negative ID
			// keeps it hidden.
			m_bOpenActEvent = 0 <= _netResult.retActiveEventCharaID;
        }

        //=============================//

        public void Refresh()
        {
            StartCoroutine(Co_Refresh());
        }

        private IEnumerator Co_Refresh()
        {
            // Raised for the whole refresh; the body never yields, so the flag is cleared again in
            // the same frame.
            isRefreshing_ = true;

            // Clamping works on local copies, so the stored counts stay unclamped for later
            // refreshes and for the chance indicator.
            int fixRichBoxMine = m_fixRichBoxMine;
            int fixRichBoxFriend = m_fixRichBoxFriend;

            bool isFixRichBoxMineOver = false;
            bool isFixRichBoxFriendOver = false;
            // Uses the unclamped friend count; for example, a max of 10 and a count of 10 give
            // true even if display clamping later lowers the number shown.
            bool isFixRichBoxFriendMax = m_fixRichBoxFriendMax <= fixRichBoxFriend;
            
            // Without menuSetting, or with rounding turned off, counts are shown as they are and
            // the plus markers stay hidden.
            if(null != menuSetting)
            {
                if(menuSetting.isRoundFixRichBoxMineCount)
                {
                    fixRichBoxMine = GetClampNumber(fixRichBoxMine, menuSetting.fixRichBoxMineRoundDigit, out isFixRichBoxMineOver);
                }

                if(menuSetting.isRoundFixRichBoxFriendCount)
                {
                    fixRichBoxFriend = GetClampNumber(fixRichBoxFriend, menuSetting.fixRichBoxFriendRoundDigit, out isFixRichBoxFriendOver);
                }
            }

			if(null != m_rptxtRank)
			{
				if(0 < rankNo)
				{
					m_rptxtRank.uiText.text = rankNo.ToString() + "位";
				}
				else
				{
					// A rank of 0 or below is shown as the image-font glyph registered as out.
					int ungetChar = ((int)UGuiImgFontAssetManager.GetExtCharaInfo("out").ExtCharaNo);
					m_rptxtRank.uiText.text = ((char)ungetChar).ToString();
				}
			}

			{
				int pointChar = ((int)UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo);
				if(null != m_rptxtEvPointTotal)
				{
					// The total is followed by the pt glyph from the image font.
					m_rptxtEvPointTotal.uiText.text = eventPointTotal.ToString() + ((char)pointChar);
				}
			}

			if(m_txtSealHave != null)
			{
				m_txtSealHave.text = sealHave.ToString();
			}

            update_state_boss_button();

            for (int i = 0; i < m_vbAPs.Count; i++)
            {
                // Pips light for indices below m_nowAP; for example, 3 lights the first three, 0
                // or a negative value lights none, and values beyond the list light all of them.
                m_vbAPs[i].enabled = m_nowAP > i;
            }

            if(null != m_txtWonderChanceMine)
            {
                m_txtWonderChanceMine.text = GetRichBoxCountText(fixRichBoxMine, false);
            }
            if(null != m_txtWonderChanceFriend)
            {
                m_txtWonderChanceFriend.text = GetRichBoxCountText(fixRichBoxFriend, isFixRichBoxFriendMax);
            }

            if(null != m_vbFixRichBoxMinePlus)
            {
                m_vbFixRichBoxMinePlus.enabled = isFixRichBoxMineOver;
            }
            if(null != m_vbFixRichBoxFriendPlus)
            {
                m_vbFixRichBoxFriendPlus.enabled = isFixRichBoxFriendOver;
            }
            if(null != m_vbFixRichBoxFriendMax)
            {
                m_vbFixRichBoxFriendMax.enabled = isFixRichBoxFriendMax;
            }

            if(null != m_absLytExistBoss)
            {
                // The normal and rare boss markers are exclusive. Normal needs a boss without the
                // rare flag, rare needs both, and a rare flag with no boss area shows neither.
                m_absLytExistBoss.enabled = m_bExistBoss && !m_bExistRareBoss;
                if(m_absLytExistBoss.enabled)
                {
                    m_absLytExistBoss.StartSiblingAnimLoop("lo_");
                }
            }

            if(null != m_absLytExistRareBoss)
            {
                m_absLytExistRareBoss.enabled = m_bExistBoss && m_bExistRareBoss;
                if(m_absLytExistRareBoss.enabled)
                {
                    m_absLytExistRareBoss.StartSiblingAnimLoop("lo_");
                }
            }

            if(null != m_absLytWonderChance)
            {
                // Uses the raw stored counts, so the chance animation runs whenever their sum is
                // positive, even when the displayed values were clamped.
                m_absLytWonderChance.enabled = 0 < m_fixRichBoxMine + m_fixRichBoxFriend;
                if(m_absLytWonderChance.enabled)
                {
                    m_absLytWonderChance.StartSiblingAnimLoop("lo_");
                }
            }

            if(null != m_absLytActiveEvent)
            {
                m_absLytActiveEvent.enabled = m_bOpenActEvent;
                if(m_absLytActiveEvent.enabled)
                {
                    m_absLytActiveEvent.StartSiblingAnimLoop("lo_");
                }
            }

            isRefreshing_ = false;
            yield break;
        }

        private IEnumerator co_worker_spquest_time()
        {
            // A negative end time hides the countdown at once and ends the worker.
            if(m_SpQuestTime < 0)
            {
                m_vbSpQuestTime.enabled = false;
                yield break;
            }

            for(; ; )
            {
                long currentUnixTime = TimeUtility.GetCurrentTime();
                // The loop ends once the current time is strictly past the end time, so at the
                // exact end second one more update still shows the remaining text for zero.
                if(m_SpQuestTime < currentUnixTime)
                {
                    break;
                }

                string strRemTime = DyUtility.GetRemainingTimeText(m_SpQuestTime - currentUnixTime);
                m_vbSpQuestTime.enabled = true;
                m_txtSpQuestTime.text = strRemTime;

                // The remaining time is recomputed and redrawn once per frame.
                yield return null;
            }
            m_vbSpQuestTime.enabled = false;
        }

        private void update_state_boss_button()
        {
            // Follows the same exclusive rule as the indicator icons in Co_Refresh.
            m_vbBoss.enabled = m_bExistBoss && !m_bExistRareBoss;
            m_vbRareBoss.enabled = m_bExistBoss && m_bExistRareBoss;

            // NOTE: ボス表示ボタンのタッチ状態を制御する.
            if (m_bExistBoss)
            {
                m_bossBtn.ForceOffIdle();
            }
            else
            {
                m_bossBtn.SetImpossibleTouch();
            }
            // Touch is enabled only when a boss exists; otherwise the button is also set to
            // impossible-touch before touch is turned off.
            m_bossBtn.SetEnableTouch(m_bExistBoss);
        }

        /// <summary>
        /// Caps a number at the largest value with _maxDigit digits, that is 10 to the power
        /// _maxDigit minus 1. For _maxDigit 3 and 1234 the cap is 999, _isOver is true and 999 is
        /// returned, while 42 stays 42. A digit count of 0 or less gives a cap of 0, so any
        /// positive number counts as over.
        /// </summary>
        private int GetClampNumber(int _number, int _maxDigit, out bool _isOver)
        {
            int number = 1;
            for (int i = 0; i < _maxDigit; i++)
            {
                number *= 10;
            }
            number -= 1;
            _isOver = number < _number;

            if(_isOver)
            {
                return number;
            }
            return _number;
        }

        /// <summary>
        /// 集めたチョコの中でつかう落とし物の数を表示するテキストを取得する.
        /// </summary>
        /// <param name="_count">落とし物のカウント</param>
        /// <param name="_isMax">最大値かどうか</param>
        /// <returns></returns>
        private string GetRichBoxCountText(int _count, bool _isMax = false)
        {
            // Formats the count into the use_choco_num message when the event bank exists;
            // otherwise the bare number is returned.
            if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1121"))
            {
                string useChocoNum = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1121", "use_choco_num");
                return string.Format(useChocoNum, _count);
            }
            return _count.ToString();
        }
	}
}

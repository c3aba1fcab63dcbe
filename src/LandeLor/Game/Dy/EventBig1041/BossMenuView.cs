/*
 * Drives the boss panel of event 1041. It reads a server boss record (bossInfo), shows the boss
 * level, the battle costs, the AP icons and the countdowns, and sends button presses out through
 * the public Action callbacks. InitializeFromLayout must run first, because it builds the AP icon
 * UV rects and the countdown headers that Refresh and the timer coroutines use. Refresh redraws
 * from bossInfo and restarts the AP recovery countdown at once. It also prepares the boss escape
 * countdown, which Co_AppearMain starts when the panel appears. The battle handlers compare AP
 * with each cost and either request a battle or offer AP recovery in a yes/no popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1041
{
	public class BossMenuView : BaseMenuView
	{
		public System.Action<string> onClick_SystemPopup{ get; set; }
		public System.Action<BossMenuViewBtnParts.CategoryType,int,int> onClick_BattleSelect{ get; set; }
		public System.Action onClick_ApRecover{ get; set; }
		public System.Action onNotifyTimeExpired{ get; set; }
		public System.Action onNotifyApRecovered{ get; set; }

		[SerializeField]ManualNumberDigit	m_uiBossLevelNum = null;
		[SerializeField]UnityEngine.UI.Text	m_uiBattleCostText = null;
		[SerializeField]UnityEngine.UI.Text	m_uiPowerBattleCostText = null;
		[SerializeField]private List<RawImageEx> m_uiApList = null;
		private enum AP
		{
			ON = 0,
			OFF,
		}
		/// <summary>
		/// UV rects for the lit and unlit AP icon, indexed by the AP enum and filled in
		/// InitializeFromLayout.
		/// </summary>
		private Rect[] m_apUVs;

		[SerializeField]UnityEngine.UI.Text	m_uiRecoverTime = null;
		[SerializeField]UnityEngine.UI.Text	m_uiBossTime = null;

		[SerializeField]RawImageEx m_uiRevoverBaseImage = null;

		[SerializeField]UnityEngine.UI.Text	m_uiRecoverMaxTime = null;
		[SerializeField]RawImageEx m_uiRecoverMaxBaseImage = null;
		
		[SerializeField]RawImageEx m_uiFormidableEnemyImage = null;

		private string m_boss_time_header = string.Empty;
		private string m_recover_time_header = string.Empty;
		private string m_recover_max_time_header = string.Empty;

		[SerializeField]private List<BossMenuViewBtnParts> m_btnParts = null;

		public NetEventGetSpaBossInfo.bossInfoData bossInfo { get; set; }
		
		/// <summary>
		/// While bossInfo is null, the date properties return -1 and the count properties return 0.
		/// Co_Refresh and SetApRefresh treat a negative date as no timer.
		/// </summary>
		public long endDate{ get { if( bossInfo != null ){ return bossInfo.retBossEscapeDate; } return -1; } }
		public long recoverDate { get { if( bossInfo != null ){ return bossInfo.retApRecoverDate; } return -1; } }
		public long recoverMaxDate { get { if( bossInfo != null ){ return bossInfo.retApRecoverMaxDate; } return -1; } }
		public int ap { get { if( bossInfo != null ){ return bossInfo.retAp; } return 0;} }
		public int apMax { get { if( bossInfo != null ){ return bossInfo.retApMax; } return 0;} }
		public int costBattle{ get { if( bossInfo != null ){ return bossInfo.retCostBattle; } return 0;} }
		public int costPowerBattle{ get { if( bossInfo != null ){ return bossInfo.retCostPowerBattle; } return 0;} }
		/// <summary>
		/// The level is defeats plus one, capped at 999: 0 defeats give level 1, and 999 or more
		/// defeats give 999.
		/// </summary>
		public int bossLevel{ get { if( bossInfo != null ){ 
					int ret = (bossInfo.retDefeatNum+1);
					if(ret >= 1000){ ret = 999; }
					return ret;
				} return 0;} }
		/// <summary>
		/// True only while the escape date lies in the future. With no bossInfo, endDate is -1, so
		/// the remaining time is negative and this is false.
		/// </summary>
		public bool rareBoss{ get { return GetBossRemainTime() > 0 ? true : false; } }
		public void Refresh(){ StartCoroutine(Co_Refresh()); }
		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;
			
			m_uiBossLevelNum.SetNumber(bossLevel);
			m_uiBattleCostText.text = costBattle.ToString();
			m_uiPowerBattleCostText.text = costPowerBattle.ToString();

			// Icon i is lit when i <= ap-1, so the first ap icons light up. With ap 3 and five
			// icons, indices 0-2 are on and 3-4 are off; ap 0 leaves all of them off.
			int now_ap = (ap-1);
			if(m_uiApList != null){
				for(int i = 0; i < m_uiApList.Count; ++ i){
					m_uiApList[i].uvRect = m_apUVs[(int)AP.OFF];
					if(now_ap >= i){ m_uiApList[i].uvRect = m_apUVs[(int)AP.ON]; }
				}
			}

			m_uiBossTime.text = string.Empty;
			m_uiRecoverTime.text = string.Empty;

			m_uiFormidableEnemyImage.enabled = rareBoss;
			m_uiBossTime.enabled = rareBoss;
			SetApRefresh();

			// The escape countdown is only created here. Co_AppearMain starts it, so it begins
			// ticking when the panel appears.
			if(endDate >= 0){ m_bossTimeWorker = Co_RemTimeWork(); }
			// Any running recovery countdown is stopped before it is replaced, so one coroutine
			// writes the recovery text.
			if(m_recoverTimeWorker != null){ StopCoroutine(m_recoverTimeWorker); m_recoverTimeWorker = null; }
			if(recoverDate >= 0){ m_recoverTimeWorker = Co_RecoverTimeWork(); }
			if(m_recoverTimeWorker != null){ StartCoroutine(m_recoverTimeWorker); }

			isRefreshing_ = false;
			yield break;
		}

		public void SetApRefresh()
		{
			// The recovery time text, its base image and every Recover button are shown only while
			// AP is below the maximum. The max-recovery row also needs a non-negative
			// recoverMaxDate. With no bossInfo both counts are 0, so all of them are hidden.
			bool a_bool = ap < apMax ? true : false;
			m_uiRevoverBaseImage.enabled = a_bool;
			m_uiRecoverTime.enabled = a_bool;

			bool b_bool = a_bool;
			if(recoverMaxDate < 0){ b_bool = false; }

			m_uiRecoverMaxBaseImage.enabled = b_bool;
			m_uiRecoverMaxTime.enabled = b_bool;

			if( m_btnParts != null ){
				for( int i = 0; i < m_btnParts.Count; ++ i ){
					if( m_btnParts[i].partsType == BossMenuViewBtnParts.PartsType.Recover ){
						m_btnParts[i].enabled = a_bool;
						m_btnParts[i].SetVisible(a_bool);
					}
				}
			}
		}

		private IEnumerator m_bossTimeWorker = null;
		private IEnumerator m_recoverTimeWorker = null;
		private long GetNowDate()
		{
			return LandeLor.Game.Common.TimeUtility.GetCurrentTime();
		}

		public long GetBossRemainTime()
		{
			long remainDate = endDate - GetNowDate();
			return remainDate;
		}

		private IEnumerator Co_RemTimeWork()
		{
			long nowDate = GetNowDate();
			string remainDateText = string.Empty;

			// Each frame writes the header plus the remaining time as formatted by DyUtility. Once
			// the escape date passes, the text is cleared, onNotifyTimeExpired fires and the
			// worker reference is released.
			while(nowDate < endDate)
			{
				long remainDate = GetBossRemainTime();
				remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainDate);
				if(m_uiBossTime != null){ m_uiBossTime.text = m_boss_time_header + remainDateText; }
				yield return null;

				nowDate = GetNowDate();
			}
			m_uiBossTime.text = string.Empty;
			if(onNotifyTimeExpired != null){ onNotifyTimeExpired(); }
			m_bossTimeWorker = null;
			yield break;
		}

		private IEnumerator Co_RecoverTimeWork()
		{
			long nowDate = GetNowDate();

			string remainDateText = string.Empty;
			string remainMaxDateText = string.Empty;

			// Each frame updates the full-recovery and next-recovery countdowns against one
			// sampled current time. After the recovery date passes, it waits one more frame and
			// then raises onNotifyApRecovered.
			while(nowDate < recoverDate)
			{
				if( recoverMaxDate >= 0 ){
					long remainMaxDate = recoverMaxDate - nowDate;
					remainMaxDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainMaxDate);
					if(m_uiRecoverMaxTime != null){ m_uiRecoverMaxTime.text = m_recover_max_time_header + remainMaxDateText; }
				}

				if( recoverDate >= 0 )
				{
					long remainDate = recoverDate - nowDate;
					remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainDate);
					if(m_uiRecoverTime != null){ m_uiRecoverTime.text = m_recover_time_header + remainDateText; }
					yield return null; 

					nowDate = GetNowDate();
				}
			}
			yield return null;
			if( onNotifyApRecovered != null && recoverDate >= 0 )
			{
				onNotifyApRecovered();
			}
			m_recoverTimeWorker = null;
		}
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_ev_ap_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			// The array length follows the AP enum's member count, so ON and OFF each get a slot.
			m_apUVs = new Rect[Utility.EnumCount<AP>()];
			{
				TexUVData tmp_uvdata = uvMan.GetUVData("ap_ap_on");
				m_apUVs[(int)AP.ON] = LayoutUGUIUtility.MakeUnityUVRect(tmp_uvdata);
				tmp_uvdata = uvMan.GetUVData("ap_ap_off");
				m_apUVs[(int)AP.OFF] = LayoutUGUIUtility.MakeUnityUVRect(tmp_uvdata);
			}

			// If the bank is missing, the headers stay empty and the countdowns show only the time
			// text.
			MessageBank bank = MessageManager.Instance.GetBank("big_event_1041");
			if( bank != null )
			{
				m_boss_time_header = bank.GetMessageByLabel("boss_appeartime_header");
				m_recover_time_header = bank.GetMessageByLabel("boss_recovertime_header");
				m_recover_max_time_header = bank.GetMessageByLabel("boss_recovermaxtime_header");
			}

			return true;
		}
		public override IEnumerator Co_Restart()
		{
			// Only brackets an empty block with the refresh counter; no state is rebuilt here.
			AddRefreshCount();
			{
			}
			SubRefreshCount();
			yield break;
		}
		
		public override IEnumerator Co_Clear()
		{
			yield break;
		}
		
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			{
				m_animInOutAbs.StartAllAnimIn();
				if( m_bossTimeWorker != null ){ StartCoroutine(m_bossTimeWorker); }
			}
			SubTransitionCount();
			yield return null;
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimOut();
			yield return null;
			// The worker references are cleared so that a later appear starts only a countdown
			// created by a fresh Refresh.
			m_recoverTimeWorker = null;
			m_bossTimeWorker = null;
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();
			{
				// アニメ開始.
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}
		
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			{
				// アニメ開始.
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
				while (m_animInOutAbs.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}

		public void onClick_Detail()
		{
			if(onClick_SystemPopup != null){ onClick_SystemPopup.Invoke("Detail_BossMenu"); }
		}
		
		public void onClick_Recover()
		{
			// At full AP the recover request is refused, and the system popup shows its own
			// message label instead.
			if( ap < apMax ){
				if(onClick_ApRecover != null){ onClick_ApRecover.Invoke(); }
			} else {
				//余分な回復ができません.
				if(onClick_SystemPopup != null){ onClick_SystemPopup.Invoke("boss_unnecessary_ap_recovered"); }
			}
		}

		private IEnumerator Co_BattleApNotEnoughPopup(System.Action<bool> _callback)
		{
			string msg = null;

			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1041");
			if (msgBank == null)
			{
				yield break;
			}

			msg = msgBank.GetMessageByLabel("boss_not_enough_ap");

			bool isYes = false;
			PopupWindow	sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, msg);
			// Button index 1 is taken as Yes, matching Yes as the second button set up above. The
			// choice is reported only in onClosed, after the window has closed.
			sysPop.onClick = (int _idx) =>
			{
				sysPop.onClick = null;
				isYes = _idx == 1;
			};
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if( _callback != null )
				{
					_callback( isYes );
				}
			};
			sysPop.Open();

			// Keeps this coroutine alive until the popup closes, so the caller's yield returns
			// after the callback has set its result.
			while (sysPop.visible)
			{
				yield return null;
			}
		}
		
		private IEnumerator Co_BattleApNotEnough()
		{
			// Starts true and is overwritten only by the popup's close callback. Recovery is
			// requested only when this is true and a handler is set.
			bool isRecover = true;

			yield return StartCoroutine(Co_BattleApNotEnoughPopup((ret) => { isRecover = ret; }));

			if( onClick_ApRecover != null )
			{
				if( isRecover )
				{
					onClick_ApRecover();
				}
			}
		}
		
		public void onClick_Battle()
		{
			// The battle goes ahead when AP covers the cost, passing the category, the cost and
			// the current AP. For example, ap 2 against cost 3 opens the not-enough popup instead.
			if( ap >= costBattle ){
				if(onClick_BattleSelect != null){ onClick_BattleSelect.Invoke(BossMenuViewBtnParts.CategoryType.Battle,costBattle,ap); }
			} else {
				//ここで回復押させる
				StartCoroutine( Co_BattleApNotEnough() );
			}
		}
		
		public void onClicl_PowerBattle()
		{
			// Same rule as onClick_Battle, using the power-battle cost and category.
			if( ap >= costPowerBattle ){
				if(onClick_BattleSelect != null){ onClick_BattleSelect.Invoke(BossMenuViewBtnParts.CategoryType.PowerBattle,costPowerBattle,ap); }
			} else {
				//ここで回復押させる
				StartCoroutine( Co_BattleApNotEnough() );
			}
		}
	}
}

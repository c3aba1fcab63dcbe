/*
 * Drives the event's top area-select menu. InitializeFromLayout looks up the layout views once,
 * SetRankingInfo and SetXmasInfo store server results, and Refresh then pushes that stored state
 * onto the digit counters, rank panels, boss and present buttons and AP gauge segments. Appear,
 * leave, show and hide coroutines play the root layout's in/out animations and hold the transition
 * counter while they wait. PlayEncountBoss plays a separate one-shot boss encounter animation over
 * a loaded mask and reports completion through an optional callback.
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

namespace LandeLor.Game.Dy.EventBig1051
{
	public class RootMenuView : BaseMenuView
	{
		[SerializeField]
		private ManualNumberDigit m_numEvRankNo;

		[SerializeField]
		private ManualNumberDigit m_numEvPoint;

		[SerializeField]
		private ManualNumberDigit m_numEvItem;

		[SerializeField]
		private RawImageEx m_imgRankNo;

		[SerializeField]
		private RawImageEx m_imgPoint;

		[SerializeField]
		private BaseMenuBtnParts m_bossBtn;

		[SerializeField]
		private BaseMenuBtnParts m_presentBtn;

		private ViewBase m_vbRankKengai;

		private ViewBase m_vbRankNo;

		private ViewBase m_vbRareBoss;

		private ViewBase m_vbItemHave;

		private AbsoluteLayout m_absLytEncountRareBoss;

		private AbsoluteLayout m_absLytControl;

		/// <summary>
		/// Gauge segment views in layout order; segment i is lit when m_nowAP is greater than i.
		/// </summary>
		private List<ViewBase> m_vbAPs;

		private Rect[] m_apUVs;

		private int m_nowAP;

		private bool m_bExistRareBoss;

		/// <summary>
		/// Server-supplied EP value; the present button is shown only when it is exactly zero.
		/// </summary>
		private int m_remActiveEventEP;

		private int m_activeEventTicketNum;

		private List<int> m_activeEventCharaIds;

		public int rankNo
		{
			get;
			private set;
		}

		public int eventPoint
		{
			get;
			private set;
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = (layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout);
			this.m_animInOutAbs.StartAllAnimDefault();
			this.m_absLytControl = (layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout);
			this.m_vbRankNo = layout.FindViewByExId("sw_area_select_point_base_rank");
			this.m_vbRankKengai = layout.FindViewByExId("sw_area_select_point_base_kengai");
			this.m_vbRareBoss = layout.FindViewByExId("root_area_select_boss");
			this.m_vbItemHave = layout.FindViewByExId("root_area_select_ev_item_have");
			this.m_absLytEncountRareBoss = (layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout);
			this.m_absLytEncountRareBoss.enabled = false;
			this.m_vbAPs = new List<ViewBase>();
			// Collects up to nine gauge segments using 1-based ids and stops at the first missing
			// one, so the list length follows the layout.
			for (int i = 0; i < 9; i++)
			{
				string exId = string.Format("sw_area_select_ap_ap_{0}_tc", i + 1);
				ViewBase viewBase = layout.FindViewByExId(exId);
				if (viewBase == null)
				{
					break;
				}
				this.m_vbAPs.Add(viewBase);
			}
			// The point and rank label images keep their prefab UV rect when the texture has no
			// matching entry.
			TexUVData UVData = uvMan.GetUVData("area_sel_pt");
			if (UVData != null)
			{
				this.m_imgPoint.uvRect = LayoutUGUIUtility.MakeUnityUVRect(UVData);
			}
			UVData = uvMan.GetUVData("area_sel_rank");
			if (UVData != null)
			{
				this.m_imgRankNo.uvRect = LayoutUGUIUtility.MakeUnityUVRect(UVData);
			}
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// Only the cached numbers are reset; nothing is redrawn until Refresh runs.
			this.rankNo = 0;
			this.eventPoint = 0;
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			this.AddTransitionCount();
			this.m_animInOutAbs.StartAllAnimIn();
			// Waits one frame after starting the animations, then polls the heading layout rather
			// than the root layout to decide when the transition ends.
			yield return null;
			while (this.m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield return null;
			yield break;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			this.AddTransitionCount();
			this.m_animInOutAbs.StartAllAnimOut();
			yield return null;
			while (this.m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield return null;
			yield break;
		}

		protected override IEnumerator Co_Show()
		{
			this.AddTransitionCount();
			this.m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			// Show and hide poll the root layout itself, unlike appear and leave.
			while (this.m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_Hide()
		{
			this.AddTransitionCount();
			this.m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (this.m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield break;
		}

		public void PlayEncountBoss(Action _callback = null)
		{
			base.StartCoroutine(this.Co_PlayEncountBoss(_callback));
		}

		private IEnumerator Co_PlayEncountBoss(Action _callback)
		{
			CmnMenuMask tmpMask = null;
			// The prefab loads asynchronously; the load callback sets tmpMask, and the loop below
			// polls until it does.
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, delegate(GameObject _loadGO)
			{
				tmpMask = _loadGO.GetComponent<CmnMenuMask>();
			});
			while (tmpMask == null)
			{
				yield return null;
			}
			RectTransform rtTrf = this.layoutRuntime.FindRectTransform(this.m_absLytEncountRareBoss);
			// Inserting the mask at the boss layout's sibling index pushes that layout one place
			// later, so the mask draws just beneath the boss animation and above earlier siblings.
			int index = rtTrf.GetSiblingIndex();
			if (null != tmpMask)
			{
				tmpMask.transform.SetParent(rtTrf.transform.parent, false);
				tmpMask.transform.SetSiblingIndex(index);
			}
			this.m_absLytEncountRareBoss.enabled = true;
			AbsoluteLayout absCtrl = this.m_absLytEncountRareBoss.FindViewByExId("sw_area_select_mov_boss_txt") as AbsoluteLayout;
			this.m_absLytEncountRareBoss.StartAllAnimGoStop("go_in", "st_out");
			yield return null;
			// The mask fades in while the boss text animation plays, and fades out only after that
			// text layout stops.
			tmpMask.AppearMain();
			while (absCtrl.IsPlaying())
			{
				yield return null;
			}
			tmpMask.LeaveMain();
			// The do-while always yields at least one frame before checking isPlayTransition, so
			// LeaveMain gets a frame to begin its transition.
			do
			{
				yield return null;
			}
			while (tmpMask.isPlayTransition);
			// The mask is freed and the encounter layout disabled before the callback runs, so the
			// callback sees the menu back in its normal state.
			GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);
			this.m_absLytEncountRareBoss.enabled = false;
			if (_callback != null)
			{
				_callback();
			}
			yield break;
		}

		public void SetRankingInfo(NetEventGetRanking _netResult)
		{
			this.rankNo = _netResult.retRank;
			this.eventPoint = _netResult.retTotalPoint;
		}

		public void SetXmasInfo(NetEventGetXmasInfo _netResult)
		{
			// Any flag value other than 1 counts as no rare boss.
			this.m_bExistRareBoss = (_netResult.retFlagExistRareBoss == 1);
			this.m_remActiveEventEP = _netResult.retRemOpenActiveEventEP;
			this.m_nowAP = _netResult.retAP;
		}

		public void Refresh()
		{
			base.StartCoroutine(this.Co_Refresh());
		}

		/// <summary>
		/// Runs to completion within one frame; isRefreshing_ is set and cleared with no yield in
		/// between.
		/// </summary>
		private IEnumerator Co_Refresh()
		{
			this.isRefreshing_ = true;
			this.m_numEvRankNo.SetNumber(this.rankNo, false);
			// A rank of zero or below shows the m_vbRankKengai panel instead of the numbered rank
			// panel.
			this.m_vbRankKengai.enabled = (this.rankNo <= 0);
			this.m_vbRankNo.enabled = (this.rankNo > 0);
			this.m_numEvPoint.SetNumber(this.eventPoint, false);
			this.update_state_boss_button();
			// The held-item panel is always hidden here, though its counter is still updated.
			this.m_vbItemHave.enabled = false;
			this.m_numEvItem.SetNumber(this.m_activeEventTicketNum, false);
			this.m_presentBtn.SetVisible(0 == this.m_remActiveEventEP);
			int idx = 0;
			// Example: m_nowAP 3 with nine segments enables segments 0 to 2 and disables 3 to 8;
			// an AP at or above the segment count lights them all.
			while (idx < this.m_vbAPs.Count)
			{
				this.m_vbAPs[idx].enabled = (this.m_nowAP > idx);
				idx++;
			}
			this.isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// Updates only the item counter; the stored count is also what the next Refresh displays.
		/// </summary>
		public void RefreshEventTicketNum(int _ticket)
		{
			this.m_activeEventTicketNum = _ticket;
			this.m_numEvItem.SetNumber(this.m_activeEventTicketNum, false);
		}

		private void update_state_boss_button()
		{
			// The touch mode is chosen first and SetEnableTouch then applies the same flag, the
			// same order the stage buttons use.
			this.m_vbRareBoss.enabled = this.m_bExistRareBoss;
			if (this.m_bExistRareBoss)
			{
				this.m_bossBtn.ForceOffIdle();
			}
			else
			{
				this.m_bossBtn.SetImpossibleTouch();
			}
			this.m_bossBtn.SetEnableTouch(this.m_bExistRareBoss);
		}
	}
}

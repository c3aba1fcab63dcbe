/*
 * Shows the event's area buttons with their clear counts and bonus countdowns, plus the player's
 * point total and rank. InitializeFromLayout pairs each numbered layout button with the m_Btns
 * entry at the same position. SetEventArea, called by AreaSelect before the screen appears,
 * decides which buttons are enabled and what they show, and Co_AppearMain then plays them in and
 * starts countdowns. Selections come back from the buttons through NotifySelected and go on to
 * AreaSelect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class AreaSelectView : UIObject
	{
		/// <summary>
		/// Per-button state filled by SetEventArea; m_time_namako_end stays -1 until an area
		/// supplies its end time.
		/// </summary>
		private class ButtonData
		{
			public bool m_b_enable;

			public int m_clear_num;

			public AreaSelectViewBtn m_btn;

			public long m_time_namako_end = -1L;
		}

		public List<AreaSelectViewBtn> m_Btns;

		public AreaSelectViewBtn m_infoBtn;

		[SerializeField]
		private ManualNumberDigit PointMNDigit;

		[SerializeField]
		private ManualNumberDigit RankingMNDigit;

		[SerializeField]
		private RawImageEx ImageUnPt;

		[SerializeField]
		private RawImageEx ImageUnRank;

		private List<ButtonData> m_BtnDatas;

		private AreaSelect m_areaSelect;

		private AbsoluteLayout m_absLytRootPointRank;

		private AbsoluteLayout m_absLytHeading;

		private AbsoluteLayout m_absLytBG;

		private AbsoluteLayout m_absLytRank;

		private ViewBase m_viewRankKengai;

		private bool m_b_rank_enabled;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = (layout.FindViewByExId("root_1_area_select_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartSiblingAnimDefault();
			m_areaSelect = GetComponent<AreaSelect>();
			// Looks up root_1_area_select_btn_01, _02 and so on until an id is missing, so m_Btns
			// needs at least as many entries as the layout has buttons; button 01 goes to index 0.
			// Each button's image takes the btn_area region with the same number when both exist.
			int num = 1;
			AbsoluteLayout absoluteLayout = null;
			m_BtnDatas = new List<ButtonData>();
			do
			{
				absoluteLayout = (layout.FindViewByExId($"root_1_area_select_btn_{num:D2}") as AbsoluteLayout);
				if (absoluteLayout != null)
				{
					ButtonData buttonData = new ButtonData();
					buttonData.m_b_enable = false;
					buttonData.m_btn = m_Btns[num - 1];
					RawImageEx componentInChildren = m_Btns[num - 1].GetComponentInChildren<RawImageEx>();
					TexUVData uVData = uvMan.GetUVData($"btn_area_{num:D2}");
					if (uVData != null && null != componentInChildren)
					{
						componentInChildren.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uVData);
					}
					m_BtnDatas.Add(buttonData);
					num++;
					continue;
				}
				break;
			}
			while (absoluteLayout != null);
			TexUVData uVData2 = uvMan.GetUVData("area_sel_pt");
			if (uVData2 != null)
			{
				ImageUnPt.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uVData2);
			}
			uVData2 = uvMan.GetUVData("area_sel_rank");
			if (uVData2 != null)
			{
				ImageUnRank.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uVData2);
			}
			m_absLytRootPointRank = (layout.FindViewByExId("root_1_area_select_point_rank") as AbsoluteLayout);
			m_absLytHeading = (layout.FindViewByExId("root_1_area_select_heading") as AbsoluteLayout);
			m_absLytBG = (layout.FindViewByExId("root_1_area_select_bg") as AbsoluteLayout);
			m_absLytRank = (layout.FindViewByExId("sw_area_select_point_base_rank") as AbsoluteLayout);
			m_viewRankKengai = layout.FindViewByExId("sw_area_select_point_base_kengai");
			m_absLytRootPointRank.FindViewByExId("sw_pt_runk_txt_num_txt_tc");
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			foreach (ButtonData btnData in m_BtnDatas)
			{
				// Resets every button's parent layout, enabled or not, and the info button to
				// their default animation state.
				btnData.m_btn.absLyt.Parent.StartAnimDefault();
			}
			m_infoBtn.absLyt.Parent.StartAnimDefault();
			SubRefreshCount();
			yield return null;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			SubRefreshCount();
			yield return null;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			long unixTmNow = Utility.GetCurrentUnixTime();
			m_absLytBG.StartAllAnimIn();
			m_absLytHeading.StartAllAnimIn();
			// The rank view is shown only when SetEventArea received a rank above zero; otherwise
			// the alternative view is shown.
			m_absLytRank.enabled = m_b_rank_enabled;
			m_viewRankKengai.enabled = !m_b_rank_enabled;
			m_absLytRootPointRank.StartAllAnimIn();
			foreach (ButtonData btnData in m_BtnDatas)
			{
				if (btnData.m_b_enable)
				{
					btnData.m_btn.absLyt.Parent.StartAnimIn();
					// A countdown is hidden when the area has no end time or that time has already
					// passed. The clear count text is set for each enabled button.
					if (btnData.m_time_namako_end <= 0 || unixTmNow >= btnData.m_time_namako_end)
					{
						btnData.m_btn.DisableNamako();
					}
					btnData.m_btn.TextClearNum.text = $"{btnData.m_clear_num}回クリア";
				}
			}
			m_infoBtn.absLyt.Parent.StartAnimIn();
			// Countdowns start one frame after the in-animations and use the time taken at the
			// start, so only areas still in their bonus window get one.
			yield return null;
			foreach (ButtonData btnData in m_BtnDatas)
			{
				if (btnData.m_b_enable && btnData.m_time_namako_end > 0 && unixTmNow < btnData.m_time_namako_end)
				{
					btnData.m_btn.StartNamako(btnData.m_time_namako_end);
				}
			}
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			// Only enabled buttons play out, since the others never played in.
			foreach (ButtonData btnData in m_BtnDatas)
			{
				if (btnData.m_b_enable)
				{
					btnData.m_btn.absLyt.Parent.StartAnimOut();
				}
			}
			m_infoBtn.absLyt.Parent.StartAnimOut();
			m_absLytRootPointRank.StartAllAnimOut();
			m_absLytHeading.StartAllAnimOut();
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		public void SetEventArea(List<NetEventGetEventArea.EvAreaData> _areaList, int _point, int _rank)
		{
			if (_areaList == null)
			{
				return;
			}
			// Buttons take areas by position: with 3 areas and 5 buttons, buttons 0 to 2 are
			// enabled and 3 and 4 are disabled, and areas beyond the button count are ignored. A
			// null list leaves everything unchanged, points and rank included.
			for (int i = 0; i < m_BtnDatas.Count; i++)
			{
				NetEventGetEventArea.EvAreaData evAreaData = null;
				if (_areaList.Count > i)
				{
					evAreaData = _areaList[i];
				}
				ButtonData btnData = m_BtnDatas[i];
				if (btnData != null)
				{
					if (evAreaData != null)
					{
						btnData.m_b_enable = true;
						btnData.m_time_namako_end = evAreaData.endBonusTime;
						btnData.m_clear_num = (int)evAreaData.completeNum;
					}
					else
					{
						btnData.m_b_enable = false;
					}
				}
			}
			PointMNDigit.SetNumber(_point, false);
			RankingMNDigit.SetNumber(_rank, false);
			m_b_rank_enabled = (_rank > 0);
		}

		public void NotifySelected(int _areaIndex)
		{
			// Selections made before the view is ready or during a transition are dropped.
			if (isReady && !isPlayTransition)
			{
				m_areaSelect.NotifySelected(_areaIndex);
			}
		}
	}
}

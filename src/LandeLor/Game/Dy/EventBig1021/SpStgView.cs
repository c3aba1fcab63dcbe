/*
 * Shows the special stage screen as a fixed set of area and reward buttons, one per area, instead
 * of a scrolling list. InitializeFromLayout builds the rank rectangle table, numbers the buttons
 * by position and finds each area's completion marker. SetStageList stores a copy of the areas.
 * Co_Restart then writes the stage name, high score, rank image and completion marker into the
 * button at each area's index. Transitions animate the layout root and wait on the heading
 * layout's playback.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1021
{
	public class SpStgView : BaseStgView
	{
		[UnityEngine.SerializeField]
		private List<CommonStgBtnParts> m_areaBtns;
		[UnityEngine.SerializeField]
		private List<CommonStgBtnParts> m_rewardBtns;

		private List<NetBattleGetStage.AreaData> m_area_list;
		private List<ViewBase> m_vbCompletes;
		private AbsoluteLayout m_absLytControl = null;
		private string m_strStageID = null;

		private UnityEngine.Rect[] m_rankUVs;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = (layout.FindViewByExId("root_1_stg_01_sp_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartAllAnimDefault();
			m_absLytControl = (layout.FindViewByExId("root_1_stg_01_sp_heading") as AbsoluteLayout);

			// Same rank table as the main list rows: one rectangle per rank enum value, empty when
			// a key is missing.
			m_rankUVs = new UnityEngine.Rect[Utility.EnumCount<DyConst.BattleRankType>()];
			for (int i = 0; i < m_rankUVs.Length; ++i)
			{
				string key = string.Format("stg_sel_btn_list_rank{0}", i);
				TexUVData uv = uvMan.GetUVData(key);
				if (uv != null)
				{
					m_rankUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
				}
				else
				{
					m_rankUVs[i] = new UnityEngine.Rect(0f, 0f, 0f, 0f);
				}
			}
			for (int i = 0; i < m_areaBtns.Count; ++i)
			{
				m_areaBtns[i].AreaIndex = i;
			}
			for (int i = 0; i < m_rewardBtns.Count; ++i)
			{
				m_rewardBtns[i].AreaIndex = i;
			}
			m_vbCompletes = new List<ViewBase>();
			for (int i = 0; i < m_areaBtns.Count; ++i)
			{
				// Markers are found in list layouts with a one-based suffix, so marker i belongs
				// to area button i.
				var rootLayoutName = string.Format("root_1_stg_01_sp_list{0}", i + 1);
				var vbLinks = layout.FindViewByExId(rootLayoutName) as AbsoluteLayout;
				m_vbCompletes.Add(vbLinks.FindViewByExId("sw_stg_01_sp_sel_ic_reword_comp"));
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			SubRefreshCount();
			int idx = 0;
			// Areas are matched to buttons by position, so SetStageList must have run and the area
			// list must be no longer than the button and marker lists.
			while(idx < m_area_list.Count)
			{
				var ad = m_area_list[idx];
				var btn = m_areaBtns[idx];
                // The area number is passed one-based.
                btn.m_txtStageName.text = DyUtility.GetBigEventStageName(1022, idx + 1, 1);
				btn.m_uiScore.SetNumber(ad.highScore);
				if (ad.isCleared)
				{
					btn.m_imgRank.uvRect = m_rankUVs[(int)ad.rank];
				}
				else
				{
					btn.m_imgRank.uvRect = m_rankUVs[(int)DyConst.BattleRankType.Illegal];
				}
				m_vbCompletes[idx].enabled = ad.IsViewComplete();
				++idx;
			}
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimIn();
				while (m_absLytControl.IsPlaying() == true)
				{
					yield return null;
				}
			}
			SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimOut();
				while (m_absLytControl.IsPlaying() == true)
				{
					yield return null;
				}
			}
			SubTransitionCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}

		public void SetStageList(string _strStageId, List<NetBattleGetStage.AreaData> _areaLiat)
		{
			m_strStageID = string.Copy(_strStageId);
			// Unlike the main list, locked areas are kept, so indices line up with the fixed
			// buttons.
			m_area_list = new List<NetBattleGetStage.AreaData>();
			for (int i = 0; i < _areaLiat.Count; ++i)
			{
				var ad = _areaLiat[i];
				m_area_list.Add(ad);
			}
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
		}
	}
}

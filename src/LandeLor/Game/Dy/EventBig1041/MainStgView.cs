/*
 * Shows the event 1041 stage list in a reusable scroll. Rebuild stores a copy of the area data and
 * sizes the scroll content, and OnUpdateItem fills each visible row's StageItem from that copy.
 * Co_Restart and Co_Clear initialise and clear the scroll under the refresh counter. Appear,
 * leave, show and hide play the root animations and wait on the heading layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1041
{
	public class MainStgView : BaseMenuView
	{
		[SerializeField]
		private UnlimitedScroll m_scroll = null;
		private List<LandeLor.Net.NetBattleGetStage.AreaData> m_area_list = null;
		private AbsoluteLayout	m_absLytControl;  //見出し付きレイアウト.

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_1_stg_01_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			m_absLytControl = layout.FindViewByExId("root_1_stg_01_heading") as AbsoluteLayout;
			return true;
		}
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();
			yield return StartCoroutine(m_scroll.Co_Initialize());
			SubRefreshCount();
		}
		
		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimIn();
				// Waits one frame after starting the animation before polling the heading layout's
				// IsPlaying.
				yield return null;

				while (m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimOut();
				yield return null;

				while (m_absLytControl.IsPlaying())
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
			yield return StartCoroutine(m_scroll.Co_Clear());
			SubRefreshCount();
		}
		
		public void Rebuild( List<LandeLor.Net.NetBattleGetStage.AreaData> _areaLiat )
		{
			// The copy keeps later changes to the caller's list from altering the rows.
			m_area_list = new List<LandeLor.Net.NetBattleGetStage.AreaData>(_areaLiat);
			StartCoroutine(Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// The content height is one item height per area, so five areas give five item
			// heights; the width keeps the item's own value.
			var size = m_scroll.GetItemSize();
			size.y *= m_area_list.Count;
			m_scroll.UpdateContentSize( size );

			isRefreshing_ = false;
			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			StageItem tmp = _go.GetComponent<StageItem>();
			// Before the first Rebuild there is no data, so the row is left untouched.
			if (m_area_list == null)
			{
				return;
			}

			// Rows whose index falls outside the list are deactivated; with 5 areas, index 5 is
			// hidden.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_area_list.Count);
			if (_go.activeSelf)
			{
				tmp.areaData = m_area_list[_dataIndex];
				tmp.BtnBattleArea.AreaIndex = _dataIndex;
				tmp.FlagUnlocked = tmp.areaData.isUnlocked;
				tmp.FlagNormalStage = true;
				tmp.LockMsg = string.Empty;

				// Stage numbers are 1-based, so data index 0 is stage 1.
				tmp.StageName = DyUtility.GetBigEventStageName(1041, _dataIndex+1,1);

				tmp.UpdateDisplay();

				// CallEnableView runs one frame after the row is filled.
				StartCoroutine( co_deferred_view(tmp) );
			}
		}

		private IEnumerator co_deferred_view(StageItem _itm)
		{
			yield return null;
			_itm.CallEnableView();
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();
			{
				// アニメ開始
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
				while (m_absLytControl.IsPlaying())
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
				// アニメ開始
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
				while (m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
		}
	}
}

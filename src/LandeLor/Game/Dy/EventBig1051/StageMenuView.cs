/*
 * Shows the stage list for one stage group in an UnlimitedScroll. Rebuild stores a copy of the
 * area list and resizes the scroll content. OnUpdateItem fills a given item GameObject for a data
 * index, using that list and the StageMenu on the same object, and shows the item's control view
 * one frame later. Appear, leave, show and hide play the root layout's animations and hold the
 * transition count until the list layout stops.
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
	public class StageMenuView : BaseMenuView
	{
		[SerializeField]
		private UnlimitedScroll m_scroll;

		private StageMenu m_masterMenu;

		private List<NetBattleGetStage.AreaData> m_area_list;

		private AbsoluteLayout m_absLytControl;

		private int m_event_point;

		private long m_netServerTime = -1L;

		public string strLockEP = string.Empty;

		/// <summary>
		/// Used as every row's lock message; it is not set in this class.
		/// </summary>
		public string strLockPreArea = string.Empty;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			this.m_animInOutAbs = (layout.FindViewByExId("root_1_stg_layout_root") as AbsoluteLayout);
			this.m_animInOutAbs.StartAllAnimDefault();
			this.m_absLytControl = (layout.FindViewByExId("root_1_stg_list") as AbsoluteLayout);
			this.m_masterMenu = base.GetComponent<StageMenu>();
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			this.AddRefreshCount();
			// The scroll must finish initializing before the refresh count is released.
			yield return base.StartCoroutine(this.m_scroll.Co_Initialize());
			this.SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			this.AddTransitionCount();
			if (this.m_animInOutAbs != null)
			{
				this.m_animInOutAbs.StartAllAnimIn();
				yield return null;
				while (this.m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			this.SubTransitionCount();
			yield break;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			this.AddTransitionCount();
			if (this.m_animInOutAbs != null)
			{
				this.m_animInOutAbs.StartAllAnimOut();
				yield return null;
				while (this.m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			this.SubTransitionCount();
			yield break;
		}

		public override IEnumerator Co_Clear()
		{
			this.AddRefreshCount();
			yield return base.StartCoroutine(this.m_scroll.Co_Clear());
			this.SubRefreshCount();
			yield break;
		}

		public void Rebuild(List<NetBattleGetStage.AreaData> _areaLiat)
		{
			this.m_netServerTime = TimeUtility.GetCurrentTime();
			// Copies the list so that later changes to the caller's list do not alter the rows.
			this.m_area_list = new List<NetBattleGetStage.AreaData>(_areaLiat);
			base.StartCoroutine(this.Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			this.isRefreshing_ = true;
			// Content height is the item height times the area count, with the width unchanged.
			// Example: 120-high items and 5 areas give a height of 600.
			Vector2 size = this.m_scroll.GetItemSize();
			size.y *= (float)this.m_area_list.Count;
			this.m_scroll.UpdateContentSize(size);
			this.isRefreshing_ = false;
			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			StageMenuItem component = _go.GetComponent<StageMenuItem>();
			// Before the first Rebuild, the item is left untouched.
			if (this.m_area_list == null)
			{
				return;
			}
			// Indices outside the list deactivate the item instead of filling it.
			_go.SetActive(0 <= _dataIndex && _dataIndex < this.m_area_list.Count);
			if (_go.activeSelf)
			{
				component.areaData = this.m_area_list[_dataIndex];
				component.BtnBattleArea.BtnIndex = _dataIndex;
				component.FlagUnlocked = component.areaData.isUnlocked;
				// StageIdx is the 0-based stage-group index used to pick the row background; the
				// name lookup takes 1-based area and group numbers.
				component.StageIdx = this.m_masterMenu.StageIndex;
				component.StageName = DyUtility.GetBigEventStageName(1051, _dataIndex + 1, this.m_masterMenu.StageIndex + 1);
				component.LockMsg = this.strLockPreArea;
				component.UpdateDisplay();
				// The control view is enabled on the next frame, after UpdateDisplay has run.
				base.StartCoroutine(this.co_deferred_view(component));
			}
		}

		private IEnumerator co_deferred_view(StageMenuItem _itm)
		{
			yield return null;
			_itm.CallEnableView();
			yield break;
		}

		protected override IEnumerator Co_Show()
		{
			this.AddTransitionCount();
			this.m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (this.m_absLytControl.IsPlaying())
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
			while (this.m_absLytControl.IsPlaying())
			{
				yield return null;
			}
			this.SubTransitionCount();
			yield break;
		}
	}
}

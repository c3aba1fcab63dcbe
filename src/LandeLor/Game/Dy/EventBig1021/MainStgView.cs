/*
 * Shows the main stage list as a scrolling list of MainStgSelItm rows built from the unlocked
 * areas. SetStageList stores a filtered copy of the areas. Rebuild sizes the scroll content to one
 * item height per area. The scroll's item callback OnUpdateItem binds each visible row to its area
 * by data index. Appear, leave, show and hide play layout animations and hold a transition count
 * while waiting on the heading layout's playback.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1021
{
	public class MainStgView : BaseStgView
	{
		[UnityEngine.SerializeField]
		private UnlimitedScroll m_scroll;
		private List<NetBattleGetStage.AreaData> m_area_list = null;
		private AbsoluteLayout m_absLytControl = null;
		private string m_strStageID = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// Animations start on the layout root, but completion is polled on the heading layout,
			// so the heading's timeline sets how long transitions wait.
			m_animInOutAbs = (layout.FindViewByExId("root_1_stg_01_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartAllAnimDefault();
			m_absLytControl = (layout.FindViewByExId("root_1_stg_01_heading") as AbsoluteLayout);

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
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

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		public void SetStageList(string _strStageId, List<NetBattleGetStage.AreaData> _areaLiat)
		{
			m_strStageID = string.Copy(_strStageId);
			// Locked areas are dropped, so the data indices and AreaIndex values count only
			// unlocked areas. For example, areas locked, unlocked, unlocked give indices 0 and 1
			// to the second and third.
			m_area_list = new List<NetBattleGetStage.AreaData>();
			for (int i = 0; i < _areaLiat.Count; ++i)
			{
				var ad = _areaLiat[i];
				if (!ad.isUnlocked) continue;
				m_area_list.Add(ad);
			}
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// SetStageList must have run first. Height is item height times area count, so 3 areas
			// of height 120 give 360, and the width stays the item width.
			var size = m_scroll.GetItemSize();
			size.y *= m_area_list.Count;

			m_scroll.UpdateContentSize(size);

			isRefreshing_ = false;
			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, UnityEngine.GameObject _go)
		{
			var item = _go.GetComponent<MainStgSelItm>();
			if(m_area_list == null)
			{
				return;
			}
			// Rows whose index is outside the list are hidden instead of bound.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_area_list.Count);
			if (_go.activeSelf)
			{
				item.areaData = m_area_list[_dataIndex];
				item.m_areaButton.AreaIndex = _dataIndex;
				item.m_rewardButton.AreaIndex = _dataIndex;
				// The stage number is passed one-based.
				item.StageName = DyUtility.GetBigEventStageName(1021, _dataIndex + 1, 1);
				item.UpdateDisplay();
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

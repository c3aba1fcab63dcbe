/*
 * Drives the adventure-map screen of this event. It finds the layout parts and buttons, loads the
 * search-result view as a child, and keeps the point bar, the bonus countdown and the execute
 * button's look in step with the latest explore progress. The owning AdventureMap pushes progress
 * through UpdateDispInfo and runs co_processs_update_infomation, which loops every frame until
 * Co_LeaveMain asks it to stop and waits for it to end. StartDispExecuteButton shows the Execute
 * and Canel buttons and keeps them touchable only while the map waits for control, and their
 * clicks come back through NotifiedClickButton. Search results are shown by
 * co_process_search_result, and the player's choice is read from SearchResultSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class AdventureMapView : UIObject
	{
		/// <summary>
		/// Button roles. Each AdventureMapViewBtn carries one and is keyed by it in m_btns, and
		/// co_process_search_result casts the integer reported by the search view back to this
		/// type.
		/// </summary>
		public enum ButtonType
		{
			Execute = 0,
			Canel = 1,
			Battle = 2,
			RunAway = 3,
			Ok = 4,
			Num = 5,
			None = -1
		}

		[SerializeField]
		private ManualNumberDigit PointMNDigit;

		[SerializeField]
		private Text TextNamakoTime;

		private AdventureMap m_advmap;

		private SearchResultView m_search_result;

		private Dictionary<ButtonType, AdventureMapViewBtn> m_btns;

		private AbsoluteLayout m_absLytTimeNamako;

		private AbsoluteLayout m_absLytBarNamako;

		private AbsoluteLayout m_absLytBarBase;

		private AbsoluteLayout m_absLytBar;

		private AbsoluteLayout m_absLytBarPoint;

		private AbsoluteLayout m_absLytBarPointPt;

		/// <summary>
		/// Holds the last progress passed to UpdateDispInfo. It is null until the first call, so
		/// the first update draws no bar animation.
		/// </summary>
		private NetExploreGetProgress.ResultProgress m_viewing_progress;

		/// <summary>
		/// Images under the Execute button; their uvRect is swapped between the two entries of
		/// m_execute_btn_uvs.
		/// </summary>
		private List<RawImageEx> m_execute_btn_imgs;

		/// <summary>
		/// Index 0 is the btn_search_01 region, used while no bonus is running; index 1 is
		/// btn_search_02, used while the bonus end time is still ahead.
		/// </summary>
		private List<Rect> m_execute_btn_uvs;

		/// <summary>
		/// Set while co_processs_update_infomation runs; Co_LeaveMain waits on it.
		/// </summary>
		private bool m_b_running_process_update_infomation;

		/// <summary>
		/// Set by Co_LeaveMain so the update loop exits after its current frame; the loop clears it
		/// again.
		/// </summary>
		private bool m_b_request_end_update_infomation;

		/// <summary>
		/// Stays None until a search-result view reports a choice.
		/// </summary>
		private ButtonType m_search_result_select = ButtonType.None;

		public SearchResultView SearchResutView
		{
			get
			{
				return m_search_result;
			}
		}

		public ButtonType SearchResultSelect
		{
			get
			{
				return m_search_result_select;
			}
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_advmap = GetComponent<AdventureMap>();
			m_animInOutAbs = (layout.FindViewByExId("root_1_map_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartAllAnimDefault();
			m_btns = new Dictionary<ButtonType, AdventureMapViewBtn>();
			// Inactive children are included. Each button's type must be unique, since
			// Dictionary.Add throws on a repeated key, and an Execute button must exist or the
			// lookup below throws.
			AdventureMapViewBtn[] componentsInChildren = GetComponentsInChildren<AdventureMapViewBtn>(true);
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				m_btns.Add(componentsInChildren[i].m_ButtonType, componentsInChildren[i]);
			}
			RawImageEx[] componentsInChildren2 = m_btns[ButtonType.Execute].GetComponentsInChildren<RawImageEx>(true);
			m_execute_btn_imgs = new List<RawImageEx>(componentsInChildren2);
			m_absLytTimeNamako = (layout.FindViewByExId("root_1_map_namako_time") as AbsoluteLayout);
			m_absLytBarNamako = (layout.FindViewByExId("root_1_map_bar_namako") as AbsoluteLayout);
			m_absLytBarBase = (layout.FindViewByExId("root_1_map_bar_base") as AbsoluteLayout);
			m_absLytBar = (layout.FindViewByExId("root_1_map_bar") as AbsoluteLayout);
			m_absLytBarPoint = (layout.FindViewByExId("swfrm_map_bar_anim_point") as AbsoluteLayout);
			m_absLytBarPointPt = (layout.FindViewByExId("sw_map_bar_point_point") as AbsoluteLayout);
			m_execute_btn_uvs = new List<Rect>();
			Rect uV = LayoutUGUIUtility.MakeUnityUVRect(uvMan.GetUVData("btn_search_01"));
			Rect uV2 = LayoutUGUIUtility.MakeUnityUVRect(uvMan.GetUVData("btn_search_02"));
			m_execute_btn_uvs.Add(uV);
			m_execute_btn_uvs.Add(uV2);
			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			yield return StartCoroutine(base.Co_Setup(src));
		}

		public override IEnumerator Co_Restart()
		{
			// Both update-loop flags are reset and every button is hidden and locked before the
			// search-result prefab is loaded, so no state carries over into a restarted screen.
			AddRefreshCount();
			m_b_request_end_update_infomation = false;
			m_b_running_process_update_infomation = false;
			foreach (KeyValuePair<ButtonType, AdventureMapViewBtn> btn in m_btns)
			{
				btn.Value.SetEnableTouch(false);
				btn.Value.SetVisible(false);
			}
			m_search_result = null;
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1001SearchResult, delegate(GameObject loadObj)
			{
				m_search_result = loadObj.GetComponent<SearchResultView>();
			}, true));
			// This runs after the load coroutine has finished, so the callback has already set
			// m_search_result. The view is placed under the animated root so it moves with the
			// screen.
			DyUtility.SetParent(base.transform, m_animInOutAbs, m_search_result.transform, false);
			SubRefreshCount();
			yield return null;
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			// Needs Co_Restart to have loaded the search view; the reference is dropped after the
			// prefab is freed.
			yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.EvBig1001SearchResult, m_search_result.gameObject));
			m_search_result = null;
			SubRefreshCount();
			yield return null;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			// Clears any earlier search result each time the screen appears.
			m_search_result.ClearView();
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
			// Asks the update loop to stop, then waits for it to finish so the screen does not
			// leave while the loop still drives layouts.
			m_b_request_end_update_infomation = true;
			while (m_b_running_process_update_infomation)
			{
				yield return null;
			}
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();
			SubTransitionCount();
			yield return null;
		}

		public void UpdateDispInfo(NetExploreGetProgress.ResultProgress _result)
		{
			long currentUnixTime = Utility.GetCurrentUnixTime();
			NetExploreGetProgress.ResultProgress resultProgress = new NetExploreGetProgress.ResultProgress(_result);
			if (m_viewing_progress != null)
			{
				// Bar positions are percentages in integer math: with 2 of 10 before and 5 of 10
				// now, the bar animates from 20 to 50. When the old maximum is not above zero, the
				// animation runs from 0 to 1.
				int num = 0;
				int num2 = 1;
				if (m_viewing_progress.exploreMax > 0)
				{
					num = m_viewing_progress.exploreNum * 100 / m_viewing_progress.exploreMax;
					num2 = _result.exploreNum * 100 / _result.exploreMax;
				}
				StartCoroutine(co_process_bar_animation(num, num2));
			}
			m_viewing_progress = resultProgress;
		}

		private IEnumerator co_process_bar_animation(int _start, int _end)
		{
			// All siblings of the point layout run at half speed during the move and are set back
			// to normal speed once it stops. The point marker then plays from st_wait to st_out.
			AbsoluteLayout absParent = m_absLytBarPoint.Parent as AbsoluteLayout;
			int vCnt = absParent.viewCount;
			for (int idx = 0; idx < vCnt; idx++)
			{
				absParent[idx].TimeScale = 0.5f;
			}
			m_absLytBarPoint.StartSiblingAnimGoStop(_start, _end);
			while (m_absLytBarPoint.IsPlaying())
			{
				yield return null;
			}
			for (int idx = 0; idx < vCnt; idx++)
			{
				absParent[idx].TimeScale = 1f;
			}
			m_absLytBarPointPt.StartSiblingAnimGoStop("st_wait", "st_out");
		}

		/// <summary>
		/// Shows the time left until _end_time as minutes and two-digit seconds; for example, 125
		/// seconds gives 2 and 05. Once the end has passed, the text is emptied.
		/// </summary>
		private void update_namako_rem_time(long _now_time, long _end_time)
		{
			long num = _end_time - _now_time;
			string text = string.Empty;
			if (num >= 0)
			{
				long num2 = num / 60L;
				long num3 = num % 60L;
				text = $"あと {num2}：{num3:D2}";
			}
			if (null != TextNamakoTime)
			{
				TextNamakoTime.text = text;
			}
		}

		public IEnumerator co_processs_update_infomation()
		{
			// Marks the loop as running; both flags are cleared only after the loop exits.
			m_b_running_process_update_infomation = true;
			long unixTmNow = Utility.GetCurrentUnixTime();
			m_animInOutAbs.StartAllAnimIn();
			// If the bonus is already over, the bonus bar and timer are reset to their default
			// state before the first frame.
			if (m_viewing_progress.endBonusTime < unixTmNow)
			{
				m_absLytBarNamako.StartAllAnimDefault();
				m_absLytTimeNamako.StartAllAnimDefault();
			}
			update_namako_rem_time(unixTmNow, m_viewing_progress.endBonusTime);
			// Places the bar point directly at the current percentage without animating; for
			// example, 3 of 8 gives frame 37.
			int iFrame = 0;
			if (m_viewing_progress.exploreMax > 0)
			{
				iFrame = m_viewing_progress.exploreNum * 100 / m_viewing_progress.exploreMax;
			}
			m_absLytBarPoint.StartSiblingAnimGoStop(iFrame, iFrame);
			yield return null;
			while (true)
			{
				unixTmNow = Utility.GetCurrentUnixTime();
				update_namako_rem_time(unixTmNow, m_viewing_progress.endBonusTime);
				// While the bonus runs, the execute button uses its second texture region and the
				// bonus bar replaces the normal bar; otherwise the reverse. In-animations start
				// only on hidden layouts, and out-animations only on visible layouts that are not
				// already playing, so running this every frame does not restart them.
				if (m_viewing_progress.endBonusTime > unixTmNow)
				{
					foreach (RawImageEx execute_btn_img in m_execute_btn_imgs)
					{
						execute_btn_img.uvRect = m_execute_btn_uvs[1];
					}
					if (!m_absLytBarNamako.IsVisible)
					{
						m_absLytBarNamako.StartAllAnimIn();
					}
					if (!m_absLytTimeNamako.IsVisible)
					{
						m_absLytTimeNamako.StartAllAnimIn();
					}
					if (m_absLytBarBase.IsVisible && !m_absLytBarBase.IsPlaying())
					{
						m_absLytBarBase.StartAllAnimOut();
					}
					if (m_absLytBar.IsVisible && !m_absLytBar.IsPlaying())
					{
						m_absLytBar.StartAllAnimOut();
					}
				}
				else
				{
					foreach (RawImageEx execute_btn_img2 in m_execute_btn_imgs)
					{
						execute_btn_img2.uvRect = m_execute_btn_uvs[0];
					}
					if (m_absLytBarNamako.IsVisible && !m_absLytBarNamako.IsPlaying())
					{
						m_absLytBarNamako.StartAllAnimOut();
					}
					if (m_absLytTimeNamako.IsVisible && !m_absLytTimeNamako.IsPlaying())
					{
						m_absLytTimeNamako.StartAllAnimOut();
					}
					if (!m_absLytBarBase.IsVisible)
					{
						m_absLytBarBase.StartAllAnimIn();
					}
					if (!m_absLytBar.IsVisible)
					{
						m_absLytBar.StartAllAnimIn();
					}
				}
				// The event point counter is refreshed every frame from the stored progress, so
				// values passed in later through UpdateDispInfo appear here.
				PointMNDigit.SetNumber((int)m_viewing_progress.eventPoint, false);
				// The stop request is checked only after a frame's work, so at least one full
				// update always runs.
				if (!m_b_request_end_update_infomation)
				{
					yield return null;
					continue;
				}
				break;
			}
			m_b_request_end_update_infomation = false;
			m_b_running_process_update_infomation = false;
		}

		public void StartDispExecuteButton()
		{
			StartCoroutine(co_process_control_buttons());
		}

		/// <summary>
		/// Shows Execute and then Canel, and stops early if either is missing from m_btns. Touch is
		/// enabled only after both intro animations end and is disabled once AdventureMap no longer
		/// waits for control; Execute then goes to its hidden state and Canel plays out.
		/// </summary>
		private IEnumerator co_process_control_buttons()
		{
			AdventureMapViewBtn exeBtn = null;
			AbsoluteLayout parentExeBtnView = null;
			if (!m_btns.TryGetValue(ButtonType.Execute, out exeBtn))
			{
				yield break;
			}
			exeBtn.SetVisible(true);
			exeBtn.ForceOffIdle();
			parentExeBtnView = (exeBtn.absLyt.Parent as AbsoluteLayout);
			parentExeBtnView.StartAllAnimIn();
			AdventureMapViewBtn retBtn = null;
			AbsoluteLayout parentRetBtnView = null;
			if (!m_btns.TryGetValue(ButtonType.Canel, out retBtn))
			{
				yield break;
			}
			retBtn.SetVisible(true);
			retBtn.ForceOffIdle();
			parentRetBtnView = (retBtn.absLyt.Parent as AbsoluteLayout);
			parentRetBtnView.StartAllAnimIn();
			while (parentExeBtnView.IsPlaying() || parentRetBtnView.IsPlaying())
			{
				yield return null;
			}
			// Execute loops its logo animation while it is touchable.
			exeBtn.absLyt.StartSiblingAnimLoop("logo_bot_01");
			exeBtn.SetEnableTouch(true);
			retBtn.SetEnableTouch(true);
			while (m_advmap.IsWaitingControl())
			{
				yield return null;
			}
			exeBtn.SetEnableTouch(false);
			retBtn.SetEnableTouch(false);
			parentExeBtnView.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);
			parentRetBtnView.StartAllAnimOut();
		}

		/// <summary>
		/// Resets the selection to None, starts the result view and waits until its callback
		/// reports zero or more. The value is then stored as a ButtonType for callers polling
		/// SearchResultSelect.
		/// </summary>
		public IEnumerator co_process_search_result(NetExploreExecute.ResultData _result)
		{
			m_search_result_select = ButtonType.None;
			int endResult = -1;
			m_search_result.StartView(_result.ResultType, delegate(int r)
			{
				endResult = r;
			}, _result.ResultItemID, _result.ResultItemNum);
			while (endResult < 0)
			{
				yield return null;
			}
			m_search_result_select = (ButtonType)endResult;
		}

		public void NotifiedClickButton(ButtonType _type)
		{
			// Clicks count only while AdventureMap waits for control and the view is ready with no
			// transition running. Types other than Execute and Canel are ignored.
			if (m_advmap.IsWaitingControl() && isReady && !isPlayTransition)
			{
				switch (_type)
				{
				case ButtonType.Execute:
					m_advmap.OnSearchExecute();
					break;
				case ButtonType.Canel:
					m_advmap.OnSearchCancel();
					break;
				}
			}
		}
	}
}

/*
 * Hosts the scrolling stage list of the character quest screen and its button-mode label.
 * SetAreaList stores a copy of the stage data, and Rebuild sizes the scroll content to fit that
 * data. The scroll then calls OnUpdateItem for each recycled row to bind the matching AreaData and
 * the root menu's CharaId. The appear, leave, show and hide coroutines start animations on the
 * root layout and wait until the list layout stops playing, counting themselves as transitions
 * while they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using Network = LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class ChrQstStageSelectView : UIObject
	{
		[SerializeField]
		UnlimitedScroll m_scroll;
		[SerializeField]
		ChrQstStageSelectBtnParts m_btnChange;
		[SerializeField]
		RawImageEx m_imgMode;
		AbsoluteLayout m_absLytControl;

		List<Network.NetBattleGetStage.AreaData> m_areaList;

		ChrQstStageSelect m_root_menu;

		public ChrQstStageSelect RootMenu { get { return m_root_menu; } }

		Rect[] m_showModeUVs = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_2_chara_episode_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			m_absLytControl = layout.FindViewByExId("root_2_chara_episode_select_list") as AbsoluteLayout;

			// The root menu is taken from the same GameObject, so this view must sit on the same
			// object as its ChrQstStageSelect.
			m_root_menu = GetComponent<ChrQstStageSelect>() as ChrQstStageSelect;

			// Holds two mode labels, keys stg_sel_btn_kirikae_txt_01 and _02, which ChangeBtnMode
			// indexes by eBtnMode value.
			m_showModeUVs = new Rect[2];
			for (var i = 0; i < m_showModeUVs.Length; ++i)
			{
				var uvData = uvMan.GetUVData(string.Format("stg_sel_btn_kirikae_txt_{0:D2}", i + 1));
				m_showModeUVs[i] = uvData.MakeUnityUVRect();
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{//　出てくる
			AddTransitionCount();

			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimIn();
				// The wait polls m_absLytControl, not the layout whose animation was started.
				while (m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{// 消えていく
			AddTransitionCount();

			if (m_animInOutAbs != null)
			{
				m_animInOutAbs.StartAllAnimOut();
				while (m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (m_absLytControl.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (m_absLytControl.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		public void SetAreaList(List<Network.NetBattleGetStage.AreaData> _list)
		{
			// The list is copied, so later changes to the caller's list do not shift the rows.
			m_areaList = new List<Network.NetBattleGetStage.AreaData>(_list);
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// Content height is one row's height times the stage count; for example, 120 × 5
			// stages gives 600. The width stays at one item's width.
			var size = m_scroll.GetItemSize();
			size.y *= m_areaList.Count;

			m_scroll.UpdateContentSize(size);

			isRefreshing_ = false;

			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			ChrQstStageSelectListItem qstStageSelectListItem = _go.GetComponent<ChrQstStageSelectListItem>();

			if (null == m_areaList)
			{
				return;
			}

			// Rows scrolled past either end of the data are deactivated instead of bound. For
			// example, with 5 stages, data index 5 or -1 hides the row.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_areaList.Count);

			if (_go.activeSelf)
			{
				var areaData = m_areaList[_dataIndex];
				qstStageSelectListItem.AreaDat = areaData;
				qstStageSelectListItem.CharaId = m_root_menu.CharaId;
				qstStageSelectListItem.UpdateDisplay();

			}
		}

		/// <summary>
		/// ボタンモード切り替え
		/// </summary>
		public void ChangeBtnMode(ChrQstStageSelect.eBtnMode _btnMode)
		{
			// Inactive rows are included so that recycled rows show the right mode when they
			// reappear.
			var itemList = GetComponentsInChildren<ChrQstStageSelectListItem>(true);

			for (var i = 0; i < itemList.Length; ++i)
			{
				var dispItem = itemList[i];
				if (null == dispItem)
				{
					continue;
				}

				dispItem.SwitchMode(_btnMode);
			}
			m_imgMode.uvRect = m_showModeUVs[(int)_btnMode];
		}

	}


}

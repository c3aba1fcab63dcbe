/*
 * List view for character selection. SetStageList copies the stage list, Rebuild sizes the scroll
 * content to its count, and OnUpdateItem binds each visible row to one entry. Appear, leave, show
 * and hide each start an animation on the root layout and wait on the inner list layout, holding
 * the transition count while they run so the base class can report that a transition is playing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	public class ChrQstSelectView : UIObject
	{
		[SerializeField]
		private UnlimitedScroll	m_scroll;
		private AbsoluteLayout	m_absLytControl;
		
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_chara_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			// Inner list layout whose IsPlaying ends each animation wait below, while the
			// animations themselves are started on m_animInOutAbs.
			m_absLytControl= layout.FindViewByExId("root_1_chara_select_list") as AbsoluteLayout;

			return (true);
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
			if(m_animInOutAbs != null) {
				m_animInOutAbs.StartAllAnimIn();
				while(m_absLytControl.IsPlaying()) yield return null;
			}
			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			// リスト終了演出
			AddTransitionCount();
			if(m_animInOutAbs != null) {
				m_animInOutAbs.StartAllAnimOut();
				while(m_absLytControl.IsPlaying()) yield return null;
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
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL,ANIM_ST_SHOW_LABEL);
			while(m_absLytControl.IsPlaying()) yield return null;
			SubTransitionCount();
		}
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL,"st_stop_01");
			while(m_absLytControl.IsPlaying()) yield return null;
			SubTransitionCount();
		}

		private List<NetBattleGetCharacterStage.CharacterStage> m_stageList = null;

		public void SetStageList(List<NetBattleGetCharacterStage.CharacterStage> _list)
		{
			// Copies the list so the view keeps its own order and count apart from the network
			// result.
			m_stageList = new List<NetBattleGetCharacterStage.CharacterStage>(_list);
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// リスト再構築
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			var size        = m_scroll.GetItemSize();
			// Needs SetStageList first; content height is item height times entry count, e.g. 5
			// characters with height 100 give 500.
			size.y *= m_stageList.Count;
			m_scroll.UpdateContentSize(size);

			isRefreshing_ = false;
			yield break;
		}

		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			var item = _go.GetComponent<ChrQstSelectListItem>();

			// Before a list is set, slots are left in their current state rather than hidden.
			if(m_stageList == null) return;

			// Indices outside the list hide the slot; only a slot shown here reads a stage entry.
			_go.SetActive( (0 <= _dataIndex) && (_dataIndex < m_stageList.Count) );
			if ( _go.activeSelf )
			{
				var stageDat = m_stageList[_dataIndex];

				item.CharaId	= stageDat.CharaID;
				item.UnlockedFlag = stageDat.UnlockedFlag;
				item.NewFlag	= stageDat.NewFlag;
				item.UpdateDisplay();
			}
		}
	}

}

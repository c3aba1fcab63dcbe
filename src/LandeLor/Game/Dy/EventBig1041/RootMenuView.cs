/*
 * Shows the event 1041 area select screen: the player's rank and points, the event ticket count, a
 * rare boss marker and the active event's character icons. Callers store server results with
 * SetRankingInfo and SetSpaInfo, then call Refresh, which redraws everything from those stored
 * values. PlayEncountBoss plays the rare boss encounter movie over a loaded mask and reports
 * completion through its callback. Co_Restart zeroes rank and points, so the next Refresh shows
 * the out-of-rank view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix.Gfx;


namespace LandeLor.Game.Dy.EventBig1041
{
	public class RootMenuView : BaseMenuView
	{
		[SerializeField]private ManualNumberDigit m_numEvRankNo = null;
		[SerializeField]private ManualNumberDigit m_numEvPoint = null;
		[SerializeField]private ManualNumberDigit m_numEvItem = null;

		[SerializeField]private RawImageEx m_imgRankNo;			// ポイントランキング画像
		[SerializeField]private RawImageEx m_imgPoint;			// ポイント画像

		public int rankNo{ get; private set;}
		public int eventPoint{ get; private set;}
		
		[SerializeField]private LandeLor.Game.Common.TextureLoader.CharaPackType m_CharaIconType = LandeLor.Game.Common.TextureLoader.CharaPackType.IconMini;
		[SerializeField]private List<LoadImageIcon> m_loadimgCharaIconList = null;
		private ViewBase				m_vbRankKengai;
		private ViewBase				m_vbRankNo;
		private ViewBase				m_vbOnsenImp;
		private ViewBase				m_vbRareBoss;
		private AbsoluteLayout			m_absLytEncountRareBoss;
		private AbsoluteLayout			m_absLytControl;

		private bool					m_bExistRareBoss = false;
		private bool					m_bRareBossFirst = false;
		private int						m_activeEventType = 0;
		private int						m_activeEventTicketNum = 0;
		private List<int>				m_activeEventCharaIds = null;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			m_absLytControl = layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;

			m_vbRankNo = layout.FindViewByExId("sw_area_select_point_base_rank");
			m_vbRankKengai = layout.FindViewByExId("sw_area_select_point_base_kengai");
			m_vbRareBoss = layout.FindViewByExId("root_area_select_boss");
			m_vbOnsenImp = layout.FindViewByExId("sw_area_select_onsen_icon_imp");
			m_absLytEncountRareBoss = layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;
			// The encounter layout stays disabled until Co_PlayEncountBoss enables it, and that
			// coroutine disables it again at the end.
			m_absLytEncountRareBoss.enabled = false;

			TexUVData tmp_uvdata = uvMan.GetUVData("area_sel_pt");
			// A missing UV entry leaves that image's current uvRect in place.
			if(tmp_uvdata != null)
				m_imgPoint.uvRect = LayoutUGUIUtility.MakeUnityUVRect(tmp_uvdata);
			tmp_uvdata = uvMan.GetUVData("area_sel_rank");	
			if(tmp_uvdata != null)
				m_imgRankNo.uvRect = LayoutUGUIUtility.MakeUnityUVRect(tmp_uvdata);

			return true;
		}
		public override IEnumerator Co_Restart()
		{
			rankNo = 0;
			eventPoint = 0;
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

				yield return null;

				// The heading layout, not the root, decides when the appear and leave transitions
				// end; show and hide wait on the root instead.
				while (m_absLytControl.IsPlaying())
				{
					yield return null;
				}
			}
			SubTransitionCount();
			yield return null;
		}
		
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			
			m_animInOutAbs.StartAllAnimOut();

			yield return null;

			while (m_absLytControl.IsPlaying())
			{
				yield return null;
			}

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

		public void PlayEncountBoss(Action _callback = null)
		{
			StartCoroutine(Co_PlayEncountBoss(_callback));
		}

		private IEnumerator Co_PlayEncountBoss(Action _callback)
		{
			//マスク.
			CmnMenuMask tmpMask = null;
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, (_loadGO) =>
			                                               {
				tmpMask = _loadGO.GetComponent<CmnMenuMask>();
			});
			
			// LoadPrefab reports the mask through its callback, so this polls each frame until the
			// mask has been set.
			while (tmpMask == null)
			{
				yield return null;
			}

			RectTransform rtTrf = layoutRuntime.FindRectTransform(m_absLytEncountRareBoss);
			int index = rtTrf.GetSiblingIndex();

			if(null != tmpMask){
				// Placing the mask at the movie's sibling index under the same parent pushes the
				// movie one slot later, so the movie draws over the mask.
				tmpMask.transform.SetParent(rtTrf.transform.parent, false);
				tmpMask.transform.SetSiblingIndex(index);
			}

			m_absLytEncountRareBoss.enabled = true;
			AbsoluteLayout tmpEventBossMovieTextCtrl = m_absLytEncountRareBoss.FindViewByExId("sw_area_select_mov_boss_txt") as AbsoluteLayout;
			// Plays go_in and then holds at st_out. The wait below follows the text child layout,
			// not the whole movie.
			m_absLytEncountRareBoss.StartAllAnimGoStop("go_in", "st_out");

			yield return null;
			tmpMask.AppearMain();
			while (tmpEventBossMovieTextCtrl.IsPlaying())
			{
				yield return null;
			}
			tmpMask.LeaveMain();
			// The do-while yields at least one frame, so LeaveMain can start before
			// isPlayTransition is read.
			do{ yield return null; }while(tmpMask.isPlayTransition);

			GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);
			m_absLytEncountRareBoss.enabled = false;

			// The callback runs only after the mask has been freed and the movie disabled.
			if( _callback != null )
			{
				_callback();
			}
		}

		public void SetRankingInfo(NetEventGetRanking _netResult)
		{
			rankNo = _netResult.retRank;
			eventPoint = _netResult.retTotalPoint;
		}

		public void SetSpaInfo(NetEventGetSpaInfo _netResult)
		{
			// A flag equal to 1 means true, and any other value is false. The character IDs are
			// copied into a new list.
			m_bExistRareBoss = _netResult.retFlagExistRareBoss == 1 ? true : false;
			m_bRareBossFirst = _netResult.retFlagRareBossFirst == 1 ? true : false;
			m_activeEventType = _netResult.retActiveEventType;
			m_activeEventCharaIds = new List<int>(_netResult.retActiveEventCharaIDs);
			m_activeEventTicketNum = _netResult.retActiveEventItemNum;
		}
		
		public void Refresh(){ StartCoroutine(Co_Refresh()); }
		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;
			
			m_numEvRankNo.SetNumber(rankNo);
			// A rank of 0 or below shows the out-of-rank view instead of the rank digits, as
			// happens after Co_Restart.
			m_vbRankKengai.enabled = rankNo <= 0;
			m_vbRankNo.enabled = rankNo > 0;

			m_numEvPoint.SetNumber(eventPoint);

			// This icon view is enabled only for a negative event type.
			m_vbOnsenImp.enabled = m_activeEventType < 0;
			m_vbRareBoss.enabled = m_bExistRareBoss;

			m_numEvItem.SetNumber(m_activeEventTicketNum);

			// Every slot is cleared and hidden first, so slots not reused below stay empty.
			foreach( LoadImageIcon ldImg in m_loadimgCharaIconList )
			{
				ldImg.RemoveImage();
				ldImg.isVisible = false;
			}

			if( m_activeEventType == 1 )
			{
				// The slot offset depends on the character count: one character uses slot 0, two
				// use slots 1-2, three use slots 3-5, and any other count starts at slot 0. The
				// list must therefore hold at least offset plus count entries, for example six for
				// three characters.
				int offset = 0;
				switch(m_activeEventCharaIds.Count)
				{
				case 2:
					offset = 1;
					break;
				case 3:
					offset = 3;
					break;
				}

				List<LoadImageIcon> loads = new List<LoadImageIcon>();
				for( int i = 0 ; i < m_activeEventCharaIds.Count ; i++ )
				{
					int listIdx = offset + i;

					m_loadimgCharaIconList[listIdx].SetCharacterImage(m_CharaIconType, m_activeEventCharaIds[i]);
					loads.Add(m_loadimgCharaIconList[listIdx]);
				}
			}

			isRefreshing_ = false;
			yield break;
		}

		public void RefreshEventTicketNum(int _ticket)
		{
			m_activeEventTicketNum = _ticket;
			m_numEvItem.SetNumber(m_activeEventTicketNum);
		}
	}
}

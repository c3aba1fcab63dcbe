/*
 * Displays points and ranks for up to two entries taken from relationalNetData, the first and the
 * latter. It switches title and state images between Active and Deactive UV rects according to
 * netData.retEndFlag and the number of entries. InitializeFromLayout looks up the rank views and
 * fills the UV rect dictionaries. UpdateDisplay reads those views and dictionaries, so it relies
 * on initialization having run first. The click handlers forward to base-class delegates when they
 * are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	public class EventDetail2SeqScoreRankItem : EventBigDetailItemBase
	{
		#region EnumEditor
		/// <summary>
		/// The keys choose which of the two UV variants an image shows.
		/// </summary>
		enum eOpenState
		{
			Active		= 0,
			Deactive	= 1,
		}
		#endregion

		#region SerializeField
		[SerializeField] Text m_txtPoint1st;
		[SerializeField] Text m_txtPoint2nd;
		[SerializeField] Text m_txtRank1st;
		[SerializeField] Text m_txtRank2nd;
		[SerializeField] RawImageEx m_imgTitle1st;
		[SerializeField] RawImageEx m_imgTitle2nd;
		[SerializeField] RawImageEx m_imgState1st;
		[SerializeField] RawImageEx m_imgState2nd;
		#endregion

		#region Variables
		/// <summary>
		/// These layout views are shown only when their entry's rank is above 0.
		/// </summary>
		ViewBase m_vbImgRankFirst;
		ViewBase m_vbImgRankSecond;

		ViewBase m_comingSoonView;
		ViewBase m_completeView;
		ViewBase m_nextRewardRootView;
		/// <summary>
		/// Each dictionary gets exactly one Active and one Deactive rect in InitializeFromLayout,
		/// so the ContainsKey checks in UpdateDisplay pass after initialization.
		/// </summary>
		Dictionary<eOpenState, Rect> m_title1stRects;
        Dictionary<eOpenState, Rect> m_title2ndRects;
        Dictionary<eOpenState, Rect> m_openStateRects;
		#endregion

		#region Functions
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{
			// The base initialization runs first. The lookups below assume the layout and the UV
			// atlas contain each named entry.
			base.InitializeFromLayout(layout, uvMan);
			// 個人のランク
			m_vbImgRankFirst = layout.FindViewByExId("root_top_list_highscore_rank_txt_first");
			Debug.Assert(null != m_vbImgRankFirst);
			m_vbImgRankSecond = layout.FindViewByExId("root_top_list_highscore_rank_txt_latter");
			Debug.Assert(null != m_vbImgRankSecond);
            m_title1stRects = new Dictionary<eOpenState, Rect>();
			m_title2ndRects = new Dictionary<eOpenState, Rect>();
			m_openStateRects = new Dictionary<eOpenState, Rect>();
			TexUVData uvData = null;
			uvData = uvMan.GetUVData("top_list_point_held_01");
			Debug.Assert(uvData != null, "top_list_point_held_01 not found");
			// The "held" rects are used for the two state images.
			m_openStateRects.Add(eOpenState.Active, uvData.MakeUnityUVRect());
			uvData = uvMan.GetUVData("top_list_point_held_02");
			Debug.Assert(uvData != null, "top_list_point_held_02 not found");
			m_openStateRects.Add(eOpenState.Deactive, uvData.MakeUnityUVRect());

			// The insertion order does not matter, because each rect is keyed by state.
			uvData = uvMan.GetUVData("top_list_point_latter_02");
			Debug.Assert(uvData != null, "top_list_point_latter_02 not found");
			m_title2ndRects.Add(eOpenState.Deactive,uvData.MakeUnityUVRect());
			uvData = uvMan.GetUVData("top_list_point_first_02");
			Debug.Assert(uvData != null, "top_list_point_first_02 not found");
			m_title1stRects.Add(eOpenState.Deactive,uvData.MakeUnityUVRect());

			uvData = uvMan.GetUVData("top_list_point_latter_01");
			Debug.Assert(uvData != null, "top_list_point_latter_01 not found");
			m_title2ndRects.Add(eOpenState.Active, uvData.MakeUnityUVRect());
			uvData = uvMan.GetUVData("top_list_point_first_01");
			Debug.Assert(uvData != null, "top_list_point_first_01 not found");
			m_title1stRects.Add(eOpenState.Active, uvData.MakeUnityUVRect());

			return true;
		}

		public override void UpdateDisplay()
		{
			// Nothing is updated without relational data, so the previous display stays as it was.
			if(relationalNetData == null)
			{
				return;
			}
			if(relationalNetData.Count < 1)
			{
				return;
			}
			// viewData[0] is treated as the first entry and viewData[1], when it exists, as the
			// second.
			List<int> viewData = new List<int>(relationalNetData.Keys);
			int reqEventID = netData.reqEventID;
			// ポイント
			// 1位
			if (null != m_txtPoint1st)
            {
				// A rank of 0 or below shows "―" instead of the points. For example, rank 3 with
				// 1200 points shows "1200", and rank 0 shows "―".
				int retRank = relationalNetData[viewData[0]].retRank;
				string strPoint = retRank > 0 ? relationalNetData[viewData[0]].retTotalPoint.ToString() : "―";
				m_txtPoint1st.text = strPoint;
			}
			// 2位 同点などの場合2つ表示する 
			if(null != m_txtPoint2nd)
            {
				// With a single entry, nextRank is 0, so the second slot shows "―" and, further
				// down, its rank view is hidden.
				int nextRank = (viewData.Count > 1) ? relationalNetData[viewData[1]].retRank : 0;
                string strPoint = nextRank > 0 ? relationalNetData[viewData[1]].retTotalPoint.ToString() : "―";
                m_txtPoint2nd.text = strPoint;
			}
			// 順位
			// 1位
			if (null != m_txtRank1st)
			{
				int retRank = relationalNetData[viewData[0]].retRank;
				// The rank text comes from the base getRankText, and the rank view is enabled only
				// for a positive rank.
				m_txtRank1st.text = getRankText(retRank);
				if (m_vbImgRankFirst != null)
				{
					m_vbImgRankFirst.enabled = (retRank > 0);
				}
			}

			// 2位 同点などの場合2つ表示する 
			if(null != m_txtRank2nd)
            {
				int nextRank = (viewData.Count > 1) ? relationalNetData[viewData[1]].retRank : 0;
                m_txtRank2nd.text = getRankText(nextRank);
				if (m_vbImgRankSecond != null)
				{
					m_vbImgRankSecond.enabled = (nextRank > 0);
				}
			}

			// 順位の右側
			int retEndFlag = netData.retEndFlag;
			long curTimeUnix = Utility.GetCurrentUnixTime();
			// 終了済み
			if(retEndFlag == 1)
            {
				// One entry: the first title is Active and the second is Deactive, the first state
				// image is Active and shown, and the second state image is hidden. A count above 2
				// matches neither branch and changes no images.
				if (viewData.Count == 1)
				{
					if(null != m_imgTitle1st && m_title1stRects.ContainsKey(eOpenState.Active))
                    {
						m_imgTitle1st.uvRect = m_title1stRects[eOpenState.Active];
					}

					if(null != m_imgTitle2nd && m_title2ndRects.ContainsKey(eOpenState.Deactive))
                    {
						m_imgTitle2nd.uvRect = m_title2ndRects[eOpenState.Deactive];
					}

					if(null != m_imgState1st && m_openStateRects.ContainsKey(eOpenState.Active))
                    {
						m_imgState1st.uvRect = m_openStateRects[eOpenState.Active];
						// Visibility is switched on the layout view that wraps the image's rect,
						// not on the image component itself.
						ViewBase vbImgState1st = m_layoutRuntime.FindViewBase(m_imgState1st.rectTransform);
						if (vbImgState1st != null)
						{
							vbImgState1st.enabled = true;
						}
					}

					if(null != m_imgState2nd)
                    {
						ViewBase vbImgState2nd = m_layoutRuntime.FindViewBase(m_imgState2nd.rectTransform);
						if (vbImgState2nd != null)
						{
							vbImgState2nd.enabled = false;
						}
                    }
                }
                else if(viewData.Count == 2)
                {
					// Two entries: the first title and state are Deactive and the second title and
					// state are Active, with both state images shown.
					if (null != m_imgTitle1st && m_title1stRects.ContainsKey(eOpenState.Deactive))
					{
						m_imgTitle1st.uvRect = m_title1stRects[eOpenState.Deactive];
					}

					if (null != m_imgTitle2nd && m_title2ndRects.ContainsKey(eOpenState.Active))
					{
						m_imgTitle2nd.uvRect = m_title2ndRects[eOpenState.Active];
					}

					if (null != m_imgState1st && m_openStateRects.ContainsKey(eOpenState.Deactive))
					{
						m_imgState1st.uvRect = m_openStateRects[eOpenState.Deactive];
						ViewBase vbImgState1st = m_layoutRuntime.FindViewBase(m_imgState1st.rectTransform);
						if (vbImgState1st != null)
						{
							vbImgState1st.enabled = true;
						}
					}

					if (null != m_imgState2nd && m_openStateRects.ContainsKey(eOpenState.Active))
					{
						m_imgState2nd.uvRect = m_openStateRects[eOpenState.Active];

						ViewBase vbImgState2nd = m_layoutRuntime.FindViewBase(m_imgState2nd.rectTransform);
						if (vbImgState2nd != null)
						{
							vbImgState2nd.enabled = true;
						}
                    }
                }
			}
			// 終了時間前
			else if(retEndFlag < 0)
            {
				if (null != m_imgTitle1st && m_title1stRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgTitle1st.uvRect = m_title1stRects[eOpenState.Deactive];
				}

				if (null != m_imgTitle2nd && m_title2ndRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgTitle2nd.uvRect = m_title2ndRects[eOpenState.Deactive];
				}
				if (null != m_imgState1st && m_openStateRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgState1st.uvRect = m_openStateRects[eOpenState.Deactive];
					ViewBase vbImgState1st = m_layoutRuntime.FindViewBase(m_imgState1st.rectTransform);
					if (vbImgState1st != null)
					{
						vbImgState1st.enabled = true;
					}
				}

				if (null != m_imgState2nd && m_openStateRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgState2nd.uvRect = m_openStateRects[eOpenState.Deactive];
					ViewBase vbImgState2nd = m_layoutRuntime.FindViewBase(m_imgState2nd.rectTransform);
					if (vbImgState2nd != null)
					{
						vbImgState2nd.enabled = true;
					}
				}

			}
			// 終了時間後
			else if(retEndFlag == 0)
            {
				if (null != m_imgTitle1st && m_title1stRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgTitle1st.uvRect = m_title1stRects[eOpenState.Deactive];
				}

				if (null != m_imgTitle2nd && m_title2ndRects.ContainsKey(eOpenState.Deactive))
				{
					m_imgTitle2nd.uvRect = m_title2ndRects[eOpenState.Deactive];
				}
				if (null != m_imgState1st )
				{
					ViewBase vbImgState1st = m_layoutRuntime.FindViewBase(m_imgState1st.rectTransform);
					if (vbImgState1st != null)
					{
						vbImgState1st.enabled = false;
					}
				}

				if (null != m_imgState2nd)
				{
					ViewBase vbImgState2nd = m_layoutRuntime.FindViewBase(m_imgState2nd.rectTransform);
					if (vbImgState2nd != null)
					{
						vbImgState2nd.enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// This and the handlers below only call their delegate when it is assigned; otherwise a
		/// click does nothing.
		/// </summary>
		public override void OnClick_PointReward()
		{
            if(onClickWebRewardPoint != null)
            {
				onClickWebRewardPoint();
			}
		}

		public override void OnClick_RankingReward()
        {
			if(onClickWebRewardRank != null)
            {
				onClickWebRewardRank();
			}
		}

		public override void OnClick_Ranking()
        {
            if(onClickRanking != null)
            {
				onClickRanking();
			}
		}

		public override void OnClick_FriendRanking()
        {
            if(onClickFriendRanking != null)
            {
				onClickFriendRanking();
			}
		}
		#endregion
	}
}

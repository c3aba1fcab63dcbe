/*
 * The event's top menu. It shows rank, event points, the score-ranking percentage, score gain,
 * earned points, an open-number image, the bonus area button and a live countdown to endDate.
 * SetInfomation only stores values; Refresh paints them and creates the countdown coroutine, which
 * starts running on the next appear. Button parts call OnClick_Execute and OnClick_Desc, which
 * pass the category to the assigned callbacks. When the countdown reaches endDate, it raises
 * onNotifyTimeExpired.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1021
{
	public class RootMenuView : UIObject
	{
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_uiRankNum;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_uiEventPointNum;
		[UnityEngine.SerializeField]
		private RawImageEx m_imgRankNo;
		[UnityEngine.SerializeField]
		private RawImageEx m_imgPoint;
		[UnityEngine.SerializeField]
		private RawImageEx m_imgOpenNo;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtTerm;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_numUpScore;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_numGetPt;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_numTopPer1;
		[UnityEngine.SerializeField]
		private ManualNumberDigit m_numTopPer2;

        private ViewBase m_vbRankKengai;
        private ViewBase m_vbRankNo;
        private ViewBase m_vbBonusArea;
        /// <summary>
        /// Appear and leave wait on this heading layout's playback, while show and hide wait on the
        /// root.
        /// </summary>
        private AbsoluteLayout m_absLytControl = null;
		/// <summary>
		/// Countdown created by Refresh and started by Co_AppearMain; it sets this back to null
		/// when the end time is reached.
		/// </summary>
		private IEnumerator m_remTimeWorker = null;
		private List<ViewBase> m_vbListEnableTopPer;
		private List<ViewBase> m_vbListDisableTopPer;

		/// <summary>
		/// Index 0 holds the rectangle for key num_01. A missing key is skipped instead of padded,
		/// which moves later entries down.
		/// </summary>
		private List<UnityEngine.Rect> m_uvOpenNoTbl;
		private bool m_b_open_bonus_area = false;

		public Action<RootMenuViewBtnParts.CategoryType> onClickExecute { get; set; }
		public Action<RootMenuViewBtnParts.CategoryType> onClickDesc { get; set; }
		public Action onClickDetail { get; set; }
		public Action onNotifyTimeExpired { get; set; }

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = (layout.FindViewByExId("root_1_area_select_layout_root") as AbsoluteLayout);
			m_animInOutAbs.StartAllAnimDefault();
			m_absLytControl = (layout.FindViewByExId("root_1_area_select_heading") as AbsoluteLayout);

			m_vbRankNo = layout.FindViewByExId("sw_area_select_point_base_rank");
			m_vbRankKengai = layout.FindViewByExId("sw_area_select_point_base_kengai");
			m_vbBonusArea = layout.FindViewByExId("root_1_area_select_btn_01_sp");

			m_vbListEnableTopPer = new List<ViewBase>();
			m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_per_base"));
			m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_num_per_1"));
			m_vbListEnableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_num_per_2"));

			m_vbListDisableTopPer = new List<ViewBase>();
			m_vbListDisableTopPer.Add(layout.FindViewByExId("sw_ev_common_score_score_non"));

			TexUVData uv_tmp = uvMan.GetUVData("area_sel_pt");
			if (uv_tmp != null)
			{
				m_imgPoint.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv_tmp);
			}
			uv_tmp = uvMan.GetUVData("area_sel_rank");
			if (uv_tmp != null)
			{
				m_imgRankNo.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv_tmp);
			}
			m_uvOpenNoTbl = new List<UnityEngine.Rect>();
			// Nine keys, area_sel_03_num_01 to area_sel_03_num_09, are tried.
			for (int i = 0; i < 9;++i)
			{
				string key = string.Format("area_sel_03_num_{0:D2}", (i + 1));
				TexUVData uv = uvMan.GetUVData(key);
				if (uv != null)
				{
					m_uvOpenNoTbl.Add(LayoutUGUIUtility.MakeUnityUVRect(uv));
				}
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// Only the stored rank and point values go to zero; the digits on screen change at the
			// next Refresh.
			rank = 0;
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
			m_animInOutAbs.StartAllAnimIn();
			// The countdown from the last Refresh begins when the menu appears; without a Refresh
			// there is none to start.
			if(m_remTimeWorker != null)
			{
				StartCoroutine(m_remTimeWorker);
			}
			yield return null;
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimOut();
			yield return null;
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
			yield return null;
		}

		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
			while (m_animInOutAbs.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
		}

		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
			while (m_animInOutAbs.IsPlaying() == true)
			{
				yield return null;
			}
			SubTransitionCount();
		}

		/// <summary>
		/// Once per frame this recomputes the time left from the current Unix time and shows it as
		/// text. At endDate it writes the end text, raises onNotifyTimeExpired and clears the
		/// worker field. If endDate has already passed on entry, the loop is skipped and the end
		/// text shows at once.
		/// </summary>
		private IEnumerator Co_RemTimeWork()
		{
			long nowDate = Utility.GetCurrentUnixTime();
			string remainDateText = string.Empty;

			// カウントダウン演出
			while (nowDate < endDate)
			{
				long remainDate = endDate - nowDate;
				remainDateText = DyUtility.GetRemainingTimeText(remainDate);
				if (m_txtTerm != null)
				{
					m_txtTerm.text = remainDateText;
				}
				yield return null;
				nowDate = Utility.GetCurrentUnixTime();
			}
			m_txtTerm.text = "終了";
			if(onNotifyTimeExpired != null)
			{
				onNotifyTimeExpired();
			}
			m_remTimeWorker = null;
		}

		public int openNo { get; private set; }
		public int rank { get; private set; }
		public int eventPoint { get; private set; }
		public long endDate { get; private set; }
		public int topPer { get; private set; }
		public int upScore { get; private set; }
		public int getEvPt { get; private set; }

		public void SetInfomation(
			int _openNo,
			int _rank,
		 	int _eventPoint,
			long _enddate,
			int _topPer,
			int _upScore,
			int _getEvPt,
			bool _flag_openBonusArea
			)
		{
			openNo = _openNo;
			rank = _rank;
			eventPoint = _eventPoint;
			endDate = _enddate;
			topPer = _topPer;
			upScore = _upScore;
			getEvPt = _getEvPt;

			m_b_open_bonus_area = _flag_openBonusArea;
		}

		public void Refresh()
		{
			StartCoroutine(Co_Refresh());
		}

		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			m_uiRankNum.SetNumber(rank);
			m_uiEventPointNum.SetNumber(eventPoint);
			// The percentage is split into the remainder by 100 and the quotient, so 1234 shows 34
			// and 12. At zero or below, the old digits stay and the percentage parts are hidden
			// below.
			if(topPer > 0)
			{
				m_numTopPer1.SetNumber(topPer % 100, true);
				m_numTopPer2.SetNumber(topPer / 100);
			}
			m_numGetPt.SetNumber(getEvPt);
			m_numUpScore.SetNumber(upScore);
			m_remTimeWorker = Co_RemTimeWork();

			m_vbBonusArea.enabled = m_b_open_bonus_area;
			// Rank zero or below shows the kengai view in place of the rank view.
			m_vbRankKengai.enabled = (rank <= 0);
			m_vbRankNo.enabled = (rank > 0);
			// openNo indexes the table directly, so it must be below the table's count, at most 0
			// to 8.
			m_imgOpenNo.uvRect = m_uvOpenNoTbl[openNo];
			foreach (var vb in m_vbListEnableTopPer)
			{
				if(vb != null)
				{
					vb.enabled = (topPer > 0);
				}
			}
			foreach (var vb in m_vbListDisableTopPer)
			{
				if (vb != null)
				{
					vb.enabled = (topPer <= 0);
				}
			}

			isRefreshing_ = false;
			yield break;
		}

		public void OnClick_Execute(RootMenuViewBtnParts.CategoryType _cat)
		{
			if (onClickExecute != null)
			{
				onClickExecute(_cat);
			}
		}

		public void OnClick_Desc(RootMenuViewBtnParts.CategoryType _cat)
		{
			if(onClickDesc != null)
			{
				onClickDesc(_cat);
			}
		}
	}
}

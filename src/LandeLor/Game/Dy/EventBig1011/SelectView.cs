/*
 * Shows the event's area select screen: ticket count, ranking, event points and a running
 * countdown while a bonus period lasts, and forwards play, description and detail taps to
 * callbacks. Data is stored with SetEventData and SetRankEventPoint, then Refresh writes it to the
 * number displays and, if the bonus has not ended, prepares a countdown coroutine. Only the appear
 * animation starts that coroutine, so Refresh must run before the view appears for the countdown
 * to show, and Co_Clear stops it. Co_Restart zeroes all stored values and loads the shared
 * background if needed.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;


namespace LandeLor.Game.Dy.EventBig1011 {
	public class SelectView : UIObject {
		/// <summary>
		/// 持ってるカード枚数.
		/// </summary>
		public int haveCard { get; private set; }
		/// <summary>
		/// ボーナス開催終了時間.
		/// </summary>
		public long bonusEndDate { get; private set; }
		/// <summary>
		/// ランキング順位.
		/// </summary>
		public int rank { get; private set; }
		/// <summary>
		/// イベントポイント.
		/// </summary>
		public int eventPoint { get; private set; }

		[SerializeField]
		private Text m_uiRestBonusDate;

		[SerializeField]
		private ManualNumberDigit m_uiTicketNum;
		[SerializeField]
		private ManualNumberDigit m_uiRankNum;
		[SerializeField]
		private ManualNumberDigit m_uiEventPointNum;

		[SerializeField]
		private RawImageEx m_imgRankNo;
		[SerializeField]
		private RawImageEx m_imgPoint;


		// ボーナス表示関連.
		private IEnumerator m_workWatchBonus = null;
		/// <summary>
		/// These views are found by ID in InitializeFromLayout. The animation and countdown
		/// coroutines use them directly, so the layout must provide every one of these IDs.
		/// </summary>
		private ViewBase m_vbRankKengai;
		private ViewBase m_vbRankNo;
		private AbsoluteLayout m_absLytBonusTime;
		private AbsoluteLayout m_absLytControl;
		private ViewBase m_vbBonusUp01;
		private ViewBase m_vbBonusUp02;

		public Action<SelectViewBtnParts.CategoryType> onClickPlay { get; set; }
		public Action<SelectViewBtnParts.CategoryType> onClickDesc { get; set; }
		public Action onClickDetail { get; set; }

		/// <summary>
		/// レイアウト情報から初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_area_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			// 情報表示部分のレイアウト.
			m_absLytBonusTime = layout.FindViewByExId("root_1_area_select_bonus_time") as AbsoluteLayout;
			m_absLytControl = layout.FindViewByExId("root_1_area_select_heading") as AbsoluteLayout;
			m_vbRankNo = layout.FindViewByExId("sw_area_select_point_base_rank");
			m_vbRankKengai = layout.FindViewByExId("sw_area_select_point_base_kengai");
			m_vbBonusUp01 = layout.FindViewByExId("root_1_area_select_ic_bonus_01");
			m_vbBonusUp02 = layout.FindViewByExId("root_1_area_select_ic_bonus_02");

			// ポイントUV.
			TexUVData texData = uvMan.GetUVData("area_sel_pt");
			// If a UV name is not found, the image keeps its current rectangle.
			if(texData != null) {
				m_imgPoint.uvRect = LayoutUGUIUtility.MakeUnityUVRect(texData);
			}
			// ランクNoUV.
			texData = uvMan.GetUVData("area_sel_rank");
			if(texData != null) {
				m_imgRankNo.uvRect = LayoutUGUIUtility.MakeUnityUVRect(texData);
			}

			return true;
		}

		/// <summary>
		/// 再初期化
		/// </summary>
		public override IEnumerator Co_Restart() {
			// After this reset, rank 0 shows the m_vbRankKengai view and an end time of 0 prepares
			// no countdown. The new values show only once data is set again and Refresh runs.
			haveCard = 0;
			bonusEndDate = 0;

			rank = 0;
			eventPoint = 0;

			// 共通背景.
			if(!CommonBG.IsValid()) {
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.EvBig1011CommonBG, (loadObj) => {
					CommonBG.Instance = loadObj.GetComponent<CommonBG>();
				}, true));

				TransitionManager.SetCanvasBack(CommonBG.Instance.gameObject);
			}

			yield break;
		}
		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear() {
			// Stopping the coroutine here keeps the countdown from running on after the view is
			// cleared.
			if(m_workWatchBonus != null) {
				StopCoroutine(m_workWatchBonus);
				m_workWatchBonus = null;
			}
			yield break;
		}

		/// <summary>
		/// インアニメーション
		/// </summary>
		protected override IEnumerator Co_AppearMain() {
			AddTransitionCount(); {
				// 入りアニメ開始.
				m_animInOutAbs.StartAllAnimIn();

				// ランク有無による表示切り替え.
				m_vbRankKengai.enabled = rank <= 0;
				m_vbRankNo.enabled = rank > 0;

				// The bonus views start hidden. The countdown coroutine turns them on itself, so
				// they stay off when no bonus is active.
				m_absLytBonusTime.enabled = false;
				m_vbBonusUp01.enabled = false;
				m_vbBonusUp02.enabled = false;

				// ボーナス時間の表示.
				if(m_workWatchBonus != null) {
					// Only Co_Refresh prepares this coroutine. If Refresh has not run, or the
					// bonus had already ended when it ran, no countdown starts.
					StartCoroutine(m_workWatchBonus);
				}

				// アニメーション終了待機.
				yield return null;
				while(m_absLytControl.IsPlaying()) {
					yield return null;
				}
			} SubTransitionCount();

			yield return null;
		}
		/// <summary>
		/// アウトアニメーション
		/// </summary>
		protected override IEnumerator Co_LeaveMain() {
			AddTransitionCount(); {
				m_animInOutAbs.StartAllAnimOut();

				// アニメーション終了待機.
				yield return null;
				while(m_absLytControl.IsPlaying()) {
					yield return null;
				}
			} SubTransitionCount();

			yield return null;
		}
		/// <summary>
		/// 表示.
		/// </summary>
		protected override IEnumerator Co_Show() {
			AddTransitionCount(); {
				// Show and hide wait on the whole root layout, while the in and out animations
				// wait only on the heading layout.
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);
				while(m_animInOutAbs.IsPlaying()) {
					yield return null;
				}
			} SubTransitionCount();
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		protected override IEnumerator Co_Hide() {
			AddTransitionCount(); {
				m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");
				while(m_animInOutAbs.IsPlaying()) {
					yield return null;
				}
			} SubTransitionCount();
		}

		/// <summary>
		/// 再表示
		/// </summary>
		public void Refresh() {
			StartCoroutine(Co_Refresh());
		}
		private IEnumerator Co_Refresh() {
			isRefreshing_ = true;

			// 表示更新.
			m_uiTicketNum.SetNumber(haveCard, false);
			m_uiRankNum.SetNumber(rank, false);
			m_uiEventPointNum.SetNumber(eventPoint, false);

			// ボーナス表示の如何.
			long nowDate = Utility.GetCurrentUnixTime();
			// The watcher is only created here; it starts in Co_AppearMain. An end time already
			// reached, or 0, prepares nothing.
			if(nowDate < bonusEndDate) {
				// 時間の表示
				m_workWatchBonus = Co_WatchBonusTime();
			}

			isRefreshing_ = false;
			yield break;
		}
		private IEnumerator Co_WatchBonusTime() {
			long nowDate = Utility.GetCurrentUnixTime();
			string remainDateText = string.Empty;

			m_absLytBonusTime.enabled = true;
			m_absLytBonusTime.StartAllAnimIn();
			m_vbBonusUp01.enabled = true;
			m_vbBonusUp02.enabled = true;
			while(true) {
				// The remaining time is recomputed each frame from the end time. With an end of
				// 1000 and a current time of 940, 60 is formatted for display, and once the clock
				// reaches 1000 the loop ends.
				long remainDate = bonusEndDate - nowDate;
				if(remainDate <= 0) {
					break;
				}

				// 表示の更新.
				remainDateText = DyUtility.GetRemainingTimeText(remainDate);

				if(m_uiRestBonusDate != null) {
					m_uiRestBonusDate.text = remainDateText;
				}
				yield return null;

				// 時間更新.
				nowDate = Utility.GetCurrentUnixTime();
			}


			// After the period ends, the bonus layout plays its out animation, the bonus icons are
			// hidden and the reference is cleared, so Co_Clear finds nothing to stop.
			m_absLytBonusTime.StartAllAnimOut();
			m_vbBonusUp01.enabled = false;
			m_vbBonusUp02.enabled = false;
			m_workWatchBonus = null;
		}

		#region Data
		/// <summary>
		/// イベントの情報を更新.
		/// </summary>
		public void SetEventData(int _haveCard, long _bonusEndDate) {
			// This only stores the values; nothing is shown until Refresh runs.
			haveCard = _haveCard;
			bonusEndDate = _bonusEndDate;
		}

		/// <summary>
		/// イベント情報を更新.
		/// </summary>
		public void SetRankEventPoint(int _rank, int _eventPoint) {
			rank = _rank;
			eventPoint = _eventPoint;
		}
		#endregion
		#region Callbacks
		/// <summary>
		/// Each handler calls its callback only when one is set.
		/// </summary>
		public void OnClick_Play(SelectViewBtnParts.CategoryType _cat) {
			if(onClickPlay != null) {
				onClickPlay(_cat);
			}
		}

		public void OnClick_Desc(SelectViewBtnParts.CategoryType _cat) {
			if(onClickDesc != null) {
				onClickDesc(_cat);
			}
		}
		public void OnClick_Detail() {
			if(onClickDetail != null) {
				onClickDetail();
			}
		}
		#endregion
	}
}

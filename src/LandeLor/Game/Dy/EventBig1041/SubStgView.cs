/*
 * Shows the stage list in an UnlimitedScroll. Rebuild stores a copy of the stage list and sizes
 * the scroll content to one item height per stage. The scroll then calls OnUpdateItem for each
 * recycled item, which fills a StageItem from the matching stage. An item is unlocked when the
 * current time lies within its stage's start and end dates, and it shows its start date as the
 * lock message. Appear, leave, show and hide start animations on the root layout and then wait
 * until the heading layout stops playing.
 */
using Database			= LandeLor.Game.Common.Database;
using UIAssetManager	= LandeLor.Game.Common.UIAssetManager;
using Assets			= LandeLor.Game.Common.OpenEventSettingAssetManager;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Common;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1041
{
	public class SubStgView : BaseMenuView
	{
		[SerializeField]
		private UnlimitedScroll m_scroll			= null;
		private List<NetBattleGetStage.StageDifficultyData>	m_stages;

		private AbsoluteLayout m_absLytControl = null;
		private long m_netServerTime = -1;			// サーバ時間

		/// <summary>
		/// Format string for the lock message; arguments 0 to 4 are the local start year, month,
		/// day, hour and minute.
		/// </summary>
		public string strFormatUnlock = string.Empty;

		/// <summary>
		/// UIObject.Initializeの実装クラスです。
		/// </summary>
		/// <param name="layout">View情報が入ったLayoutクラスの参照。</param>
		/// <param name="uvMan">UV情報が入ったTexUVListManagerクラスの参照。</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// アニメーションコンポーネント(ルート)取得
			m_animInOutAbs = layout.FindViewByExId("root_1_stg_02_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			// 制御規制用
			m_absLytControl					= layout.FindViewByExId("root_1_stg_02_heading") as AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// UIObject.Co_Restartの実装クラスです。
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// スクロールパーツ初期化
			yield return StartCoroutine(m_scroll.Co_Initialize());

			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			// アニメーション開始
			if (null != m_animInOutAbs)
			{
				m_animInOutAbs.StartAllAnimIn();
				yield return null;
				// Completion is judged only by the heading layout's IsPlaying, not by the root.
				while (m_absLytControl.IsPlaying() == true)
				{
					yield return null;
				}
			}

			SubTransitionCount();
		}

		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// アニメーション開始
			if (null != m_animInOutAbs)
			{
				m_animInOutAbs.StartAllAnimOut();
				yield return null;
				while (m_absLytControl.IsPlaying() == true)
				{
					yield return null;
				}
			}

			SubTransitionCount();

			yield break;
		}

		/// <summary>
		/// UIObject.Co_Clearの実装クラスです。
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// スクロールパーツ消去
			yield return StartCoroutine(m_scroll.Co_Clear());

			SubRefreshCount();
		}

		public void Rebuild(long _netServerTime, List<NetBattleGetStage.StageDifficultyData> _liat)
		{
			// The stored time comes from TimeUtility.GetCurrentTime at rebuild, and it is what
			// OnUpdateItem compares against each stage period.
			m_netServerTime	= TimeUtility.GetCurrentTime();
			// A copy is kept, so later changes to the caller's list do not change which stages the
			// items show.
			m_stages		= new List<NetBattleGetStage.StageDifficultyData>(_liat);
			StartCoroutine(Co_Rebuild());
		}

		private IEnumerator Co_Rebuild()
		{
			this.isRefreshing_	= true;

			Vector2 size	= m_scroll.GetItemSize();
			// Content height is the item height times the stage count: 120-high items and 5 stages
			// give 600, and the width stays one item wide.
			size.y			*= m_stages.Count;
			m_scroll.UpdateContentSize(size);

			this.isRefreshing_	= false;

			yield break;
		}

		/// <summary>
		/// Receives a recycled GameObject and the data index it now represents; nothing is done
		/// until Rebuild has set m_stages.
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			StageItem item	= _go.GetComponent<StageItem>();
			if (null == m_stages)
				return;

			// Items scrolled past either end of the data are deactivated instead of filled.
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_stages.Count);
			if (_go.activeSelf)
			{
				NetBattleGetStage.StageDifficultyData stage	= m_stages[_dataIndex];
				// Only the first area of each stage is displayed.
				item.areaData		= stage.areaList[0];
				item.BtnBattleArea.AreaIndex		= _dataIndex;
				item.FlagUnlocked	= LanbeTix.Utility.IsWithinPeriod(m_netServerTime, stage.startDate, stage.endDate);
				// Set to false for every item here, so each uses background UV slot 1.
				item.FlagNormalStage= false;

				// ロック解除日付
				DateTime dtStart	= LanbeTix.Utility.GetLocalDateTime(stage.startDate);
				item.LockMsg		= string.Format(strFormatUnlock, dtStart.Year, dtStart.Month, dtStart.Day, dtStart.Hour, dtStart.Minute);
				// _dataIndex + 1 makes stage numbering start at 1.
				item.StageName		= DyUtility.GetBigEventStageName(1042, 1, _dataIndex + 1);

				item.UpdateDisplay();

				// 非同期で呼ぶ
				StartCoroutine(co_deferred_view(item));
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
	}
}

/*
 * Shows the boss panel of the event: boss level, battle costs, stamina pips and countdowns, all
 * read from the bossInfo record assigned by the owner. Refresh redraws the fixed parts and
 * restarts the stamina-recovery countdown at once. It also prepares the boss escape countdown,
 * which starts only when the view next appears; leaving drops both worker references. The
 * countdown coroutines poll the clock each frame and report through onNotifyTimeExpired and
 * onNotifyApRecovered when their target time is reached. For the escape timer to run, bossInfo
 * must be set before Refresh, and Refresh must run before the appear transition.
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
	/// <summary>ボスメニュー.</summary>
	public class BossMenuView : BaseMenuView
	{
		/// <summary>状態.</summary>
		private enum AP
		{
			/// <summary>
			/// Values index m_apUVs, so the order here must match the slots filled in
			/// InitializeFromLayout.
			/// </summary>
			ON,
			OFF
		}

		/// <summary>ボスレベル.</summary>
		[SerializeField] private ManualNumberDigit m_uiBossLevelNum = null;
		/// <summary>バトルコスト数.</summary>
		[SerializeField] private Text m_uiBattleCostText = null;
		/// <summary>バトルコスト数.</summary>
		[SerializeField] private Text m_uiPowerBattleCostText = null;
		/// <summary>AP残量.</summary>
		[SerializeField] private List<RawImageEx> m_uiApList = null;
		/// <summary>AP回復時間.</summary>
		[SerializeField] private Text m_uiRecoverTime = null;
		/// <summary>ボス消失時間.</summary>
		[SerializeField] private Text m_uiBossTime = null;
		[SerializeField] private RawImageEx m_uiRevoverBaseImage = null;
		/// <summary>AP回復最大まで時間.</summary>
		[SerializeField] private Text m_uiRecoverMaxTime = null;
		[SerializeField] private RawImageEx m_uiRecoverMaxBaseImage = null;
		/// <summary>強敵アイコン.</summary>
		[SerializeField] private RawImageEx m_uiFormidableEnemyImage = null;
		[SerializeField] private List<BaseMenuBtnParts> m_btnParts = null; // ボタン.

		/// <summary>ボス消失までの時間.</summary>
		private IEnumerator m_bossTimeWorker = null;
		/// <summary>
		/// Recovery countdown; Refresh stops any worker still held here before creating a new one.
		/// </summary>
		private IEnumerator m_recoverTimeWorker = null;

		/// <summary>
		/// UV rectangles for the lit and unlit stamina pip, indexed by AP.
		/// </summary>
		Rect[] m_apUVs = null;
		/// <summary>
		/// Message prefixes; they stay empty when the message bank is missing, so the countdowns
		/// then show the bare time.
		/// </summary>
		private string m_boss_time_header = string.Empty;
		private string m_recover_time_header = string.Empty;
		private string m_recover_max_time_header = string.Empty;

		/// <summary>クリック時のCallback : SystemPopupを開く時.</summary>
		public Action<string> onClick_SystemPopup { get; set; }
		/// <summary>クリック時のCallback : バトル選択.</summary>
		public Action<BaseMenuBtnParts.CategoryType, int, int> onClick_BattleSelect { get; set; }  // BtnIndex(バトル位置), bossLevel.
		/// <summary>クリック時のCallback : AP回復.</summary>
		public Action onClick_ApRecover { get; set; }

		/// <summary>ボス出現時間が切れていると判断した.</summary>
		public Action onNotifyTimeExpired { get; set; }
		/// <summary>AP回復した.</summary>
		public Action onNotifyApRecovered { get; set; }

		/// <summary>初期化.</summary>
		/// <param name="layout">layout情報.</param>
		/// <param name="uvMan">uv情報.</param>
		/// <returns>結果.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_ev_ap_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			// Sized from the enum count, giving two entries, one per AP value.
			m_apUVs = new Rect[LanbeTix.Utility.EnumCount<AP>()];

			var uvData = uvMan.GetUVData("ap_ap_on");
			m_apUVs[(int)AP.ON] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			uvData = uvMan.GetUVData("ap_ap_off");
			m_apUVs[(int)AP.OFF] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

			//メッセージ辞書
			MessageBank messageBank = MessageManager.Instance.GetBank("big_event_1051");

			if (messageBank != null)
			{
				// ボス出現時間.
				m_boss_time_header = messageBank.GetMessageByLabel("boss_appeartime_header", 0);
				// AP回復時間.
				m_recover_time_header = messageBank.GetMessageByLabel("boss_recovertime_header", 0);
				// AP回復最大まで.
				m_recover_max_time_header = messageBank.GetMessageByLabel("boss_recovermaxtime_header", 0);
			}

			return true;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}

		/// <summary>再初期化コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Clear()
		{
			yield break;
		}

		/// <summary>登場の内部処理コルーチン.</summary>
		/// <returns>コルーチン ステップ実行中のIEnumerator.</returns>
		protected override IEnumerator Co_AppearMain()
		{
			// Unlike Co_Show, this does not wait for the in animation to finish before ending the
			// transition.
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimIn();

			// ボス消失時間開始.
			if (m_bossTimeWorker != null)
			{
				// The escape worker is created by Refresh but started only here, so a Refresh made
				// while the view is shown leaves it waiting for the next appear.
				StartCoroutine(m_bossTimeWorker);
			}

			SubTransitionCount();

			yield return null;
		}

		/// <summary>退場の内部処理コルーチン.</summary>
		/// <returns>コルーチン ステップ実行中のIEnumerator.</returns>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimOut();

			yield return null;

			// With the references dropped, the next appear starts no escape timer until Refresh
			// builds a new one.
			m_recoverTimeWorker = null;
			m_bossTimeWorker = null;

			SubTransitionCount();

			yield return null;
		}

		/// <summary>表示処理コルーチン.</summary>
		/// <returns>コルーチン.</returns>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			// The transition count stays raised until the show animation stops playing.
			while (m_animInOutAbs.IsPlaying() == true)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>非表示処理コルーチン.</summary>
		/// <returns>コルーチン.</returns>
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

		/// <summary>現在時刻を取得する.</summary>
		private long GetNowDate()
		{
			return TimeUtility.GetCurrentTime();
		}

		/// <summary>ボスまでの残り時間を取得する.</summary>
		public long GetBossRemainTime()
		{
			// The result goes negative once the escape time has passed; with no bossInfo, endDate
			// is -1.
			var time = endDate - GetNowDate();
			return time;
		}

		/// <summary>残り時間のワーカー</summary>
		private IEnumerator Co_RemTimeWork()
		{
			var nowDate = GetNowDate();
			string remainDateText = string.Empty;

			// The clock is read again after each frame. When it reaches endDate, the label is
			// cleared, onNotifyTimeExpired fires once and the worker clears its own field.
			while (nowDate < endDate)
			{
				var remainDate = GetBossRemainTime();

				remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainDate);
				if (m_uiBossTime != null)
				{
					m_uiBossTime.text = m_boss_time_header + remainDateText;
				}

				yield return null;

				nowDate = GetNowDate();
			}

			m_uiBossTime.text = string.Empty;

			if(onNotifyTimeExpired != null)
			{
				onNotifyTimeExpired();
			}

			m_bossTimeWorker = null;
		}

		/// <summary>残り時間のワーカー</summary>
		private IEnumerator Co_RecoverTimeWork()
		{
			var nowDate = GetNowDate();
			string remainDateText = string.Empty;
			string remainMaxDateText = string.Empty;

			while (nowDate < recoverDate)
			{
				// The to-full label is updated only when a max time is known; that check is made
				// apart from recoverDate.
				if (recoverMaxDate >= 0)
				{
					var remainMaxDate = recoverMaxDate - nowDate;
					remainMaxDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainMaxDate);
					if (m_uiRecoverMaxTime != null)
					{
						m_uiRecoverMaxTime.text = m_recover_max_time_header + remainMaxDateText;
					}
				}

				if (recoverDate >= 0)
				{
					var remainDate = recoverDate - nowDate;
					remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainDate);
					if (m_uiRecoverTime != null)
					{
						m_uiRecoverTime.text = m_recover_time_header + remainDateText;
					}
				

					// Each pass redraws the labels, waits one frame, then reads the clock again
					// for the loop test.
					yield return null;

					nowDate = GetNowDate();
				}
			}

			// One extra frame passes after the recovery time before onNotifyApRecovered is raised.
			yield return null;

			if (onNotifyApRecovered != null && recoverDate >= 0)
			{
				onNotifyApRecovered();
			}

			m_recoverTimeWorker = null;
		}

		/// <summary>ボス情報.</summary>
		public NetEventGetSpaBossInfo.bossInfoData bossInfo { get; set; }

		/// <summary>終了時間.</summary>
		public long endDate { get { return bossInfo != null ? bossInfo.retBossEscapeDate : -1; } }
		/// <summary>回復までの時間.</summary>
		public long recoverDate { get { return bossInfo != null ? bossInfo.retApRecoverDate : -1; } }
		/// <summary>最大まで回復する時間.</summary>
		public long recoverMaxDate { get { return bossInfo != null ? bossInfo.retApRecoverMaxDate : -1; } }
		/// <summary>AP.</summary>
		public int ap { get { return bossInfo != null ? bossInfo.retAp : 0; } }
		/// <summary>APMAX.</summary>
		public int apMax { get { return bossInfo != null ? bossInfo.retApMax : 0; } }
		/// <summary>コスト.</summary>
		public int costBattle { get { return bossInfo != null ? bossInfo.retCostBattle : 0; } }
		/// <summary>最大火力求コスト.</summary>
		public int costPowerBattle { get { return bossInfo != null ? bossInfo.retCostPowerBattle : 0; } }
		/// <summary>ボスLv.</summary>
		public int bossLevel { get { return bossInfo != null ? bossInfo.retDefeatNum + 1 >= 1000 ? 999 : bossInfo.retDefeatNum + 1 : 0; } }

		/// <summary>表示を更新する.</summary>
		public void Refresh()
		{
			StartCoroutine(Co_Refresh());
		}

		private IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			// bossLevel is the defeat count plus one, capped at 999: 4 defeats show 5, and 998 or
			// more show 999. Without bossInfo it is 0.
			m_uiBossLevelNum.SetNumber(bossLevel, false);
			m_uiBattleCostText.text = costBattle.ToString();
			m_uiPowerBattleCostText.text = costPowerBattle.ToString();

			// ap - 1 is the highest lit pip index: with ap 3 and five pips, indices 0 to 2 are lit
			// and 3 and 4 stay dark; with ap 0 none are lit.
			int now_ap = ap - 1;
			if (m_uiApList != null)
			{
				for (int i = 0; i < m_uiApList.Count; ++i)
				{
					// Each pip is reset to unlit first, so a lower value after a refresh darkens
					// pips that were lit before.
					m_uiApList[i].uvRect = m_apUVs[(int)AP.OFF];
					if (now_ap >= i)
					{
						m_uiApList[i].uvRect = m_apUVs[(int)AP.ON];
					}
				}
			}

			m_uiBossTime.text = string.Empty;
			m_uiRecoverTime.text = string.Empty;
			m_uiFormidableEnemyImage.enabled = true;
			m_uiBossTime.enabled = true;

			// Hides the recovery labels when stamina is full.
			SetApRefresh();

			// ボスの終了時間計算.
			if (endDate >= 0)
			{
				// Only created here; Co_AppearMain starts it.
				m_bossTimeWorker = Co_RemTimeWork();
			}

			// 回復時間計算.
			if (m_recoverTimeWorker != null)
			{
				// Stopping the previous countdown before replacing it keeps two workers from
				// writing the same labels.
				StopCoroutine(m_recoverTimeWorker);
				m_recoverTimeWorker = null;
			}
			if (recoverDate >= 0)
			{
				m_recoverTimeWorker = Co_RecoverTimeWork();
			}

			if (m_recoverTimeWorker != null)
			{
				StartCoroutine(m_recoverTimeWorker);
			}

			isRefreshing_ = false; yield break;
		}

		public void SetApRefresh()
		{
			// Recovery labels show only while ap is below apMax: ap 5 of 5 hides them, and 4 of 5
			// shows them.
			var isEnable = ap < apMax ? true : false;
			m_uiRevoverBaseImage.enabled = isEnable;
			m_uiRecoverTime.enabled = isEnable;

			var isRecoverMax = isEnable;
			// The to-full countdown also needs a known max time; -1, which is also the value
			// without bossInfo, hides it.
			if (recoverMaxDate < 0)
			{
				isRecoverMax = false;
			}
			m_uiRecoverMaxBaseImage.enabled = isRecoverMax;
			m_uiRecoverMaxTime.enabled = isRecoverMax;
		}
	}
}

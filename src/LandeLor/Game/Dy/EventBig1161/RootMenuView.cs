/*
 * Runs the event's root menu screen. InitializeFromLayout looks up views by layout id and starts
 * the boss, chance and event indicators disabled. SetRankingInfo and SetCustomInfo only store
 * values from network results, so Refresh must run afterwards to copy them into texts, AP pips,
 * boss buttons and looping indicator animations. The appear, leave, show and hide coroutines play
 * the root layout's animations and wait for them between transition-count calls, and appearing
 * also starts per-frame countdowns for the special quest and bonus area. PlayEncountBoss plays a
 * boss entrance overlay over a loaded mask and then invokes a callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1161
{
	/// <summary>
	/// RootMenuView
	/// </summary>
	public class RootMenuView : BaseMenuView
	{
		// ランキング.
		[SerializeField]
		private ReplaceTextFont m_rptxtRank = null;
		/// <summary>
		/// Set by SetRankingInfo and reset to 0 by Co_Restart; Refresh shows it with a 位 suffix
		/// only when it is positive, and otherwise shows the image-font character registered as
		/// "out".
		/// </summary>
		public int rankNo { get; private set; }

		[SerializeField]
		private ReplaceTextFont m_rptxtEvPointTotal = null;
		/// <summary>
		/// Shown by Refresh followed by the image-font character registered as "pt"; reset to 0 by
		/// Co_Restart.
		/// </summary>
		public int eventPointTotal { get; private set; }

		// 交換ポイント.
		public int sealHave { get; private set; }
		[SerializeField]
		private Text m_txtSealHave;

		// ボス.
		[SerializeField]
		private BaseMenuBtnParts m_bossBtn;
		/// <summary>
		/// update_state_boss_button enables at most one of these two views: the normal one without
		/// the rare flag, the rare one with it.
		/// </summary>
		private ViewBase m_vbBoss;
		private ViewBase m_vbRareBoss;

		// スペシャルクエストの残り時間.
		[SerializeField]
		private Text m_txtSpQuestTime;
		// ボーナスエリアの残り時間.
		[SerializeField]
		private Text m_txtBonusAreaTime;

		/// <summary>
		/// The countdown workers disable these views when their end time is absent or has passed.
		/// </summary>
		private ViewBase m_vbSpQuestTime;
		private ViewBase m_vbBonusAreaTime;

		[SerializeField]
		private Text m_txtDungeonFloor;

		// 自身のお宝数表示テキスト.
		[SerializeField]
		private Text m_txtWonderChanceMine;

		// フレンドのお宝数表示テキスト.
		[SerializeField]
		private Text m_txtWonderChanceFriend;

		/// <summary>
		/// The two encounter layouts stay disabled except while Co_PlayEncountBoss is running.
		/// </summary>
		private AbsoluteLayout m_absLytEncountBoss;
		private AbsoluteLayout m_absLytEncountRareBoss;
		/// <summary>
		/// The exist, chance and active-event layouts are enabled by Refresh, which also starts
		/// their "lo_" loop animations.
		/// </summary>
		private AbsoluteLayout m_absLytExistBoss;
		private AbsoluteLayout m_absLytExistRareBoss;
		private AbsoluteLayout m_absLytWonderChance;
		private AbsoluteLayout m_absLytActiveEvent;

		/// <summary>
		/// Co_AppearMain and Co_LeaveMain treat the animation of this layout as the end of their
		/// transition.
		/// </summary>
		private AbsoluteLayout m_absLytControl; // ※制御用レイアウト

		/// <summary>
		/// Filled in order up to the first missing id, so it holds between 0 and 9 pips.
		/// </summary>
		private List<ViewBase> m_vbAPs;

		private ViewBase m_vbFixRichBoxMinePlus;
		private ViewBase m_vbFixRichBoxFriendPlus;
		private ViewBase m_vbFixRichBoxFriendMax;

		private Rect[] m_apUVs;

		/// <summary>
		/// Refresh enables the first m_nowAP pips; for example, 3 enables indices 0, 1 and 2, and
		/// values above the pip count light every pip.
		/// </summary>
		private int m_nowAP;

		private bool m_bExistBoss;		// ボス出現中、継続中
		private bool m_bExistRareBoss;	// レアボス出現中、継続中
		private bool m_bOpenActEvent;	// アクティブイベント開催中

		private int m_fixRichBoxMine;	// 自身のお宝数
		private int m_fixRichBoxFriend;	// フレンドのお宝数
		private int m_fixRichBoxFriendMax;	// フレンドのお宝数(最大値)

		private long m_SpQuestTime = -1;	// 期間限定クエストの終了日時. 受けられない場合は、-1
		/// <summary>
		/// The bonus-area worker has no separate test for -1; it only compares this value with the
		/// current time.
		/// </summary>
		private long m_BonusAreaTime = -1;	// ボーナスエリアの終了日時. 移動出来ない場合は、-1

		/// <summary>
		/// Only Co_AppearMain writes this value to the floor text, so a floor count received later
		/// appears at the next appearance.
		/// </summary>
		private int m_dungeonFloor = 1;	// 塔.

		#region Protected Methods.

		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		/// <param name="layout">画像のレイアウト情報</param>
		/// <param name="uvMan">UV情報</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// The base class runs first, and then the in/out layout field it uses is assigned from
			// this layout.
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();

			m_absLytControl = layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;

			m_vbBoss = layout.FindViewByExId("root_area_select_boss");
			m_vbRareBoss = layout.FindViewByExId("root_area_select_boss_sp");
			m_vbSpQuestTime = layout.FindViewByExId("root_area_select_sp_que_time");
			m_vbBonusAreaTime = layout.FindViewByExId("root_area_select_bonus_time");

			m_absLytEncountBoss = layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;
			m_absLytEncountRareBoss = layout.FindViewByExId("root_area_select_mov_boss_sp") as AbsoluteLayout;
			// The layouts looked up from here on are disabled straight away so nothing shows
			// before Refresh or the boss effect enables it.
			m_absLytEncountBoss.enabled = false;
			m_absLytEncountRareBoss.enabled = false;

			m_absLytExistBoss = layout.FindViewByExId("area_sel_area_03_icon_anim_ic") as AbsoluteLayout;
			m_absLytExistRareBoss = layout.FindViewByExId("area_sel_area_03_icon_sp_anim_ic") as AbsoluteLayout;
			m_absLytExistBoss.enabled = false;
			m_absLytExistRareBoss.enabled = false;

			m_absLytWonderChance = layout.FindViewByExId("area_select_bonus_anim_chance") as AbsoluteLayout;
			m_absLytWonderChance.enabled = false;

			m_vbFixRichBoxMinePlus = layout.FindViewByExId("sw_area_select_bonus_count_plus");
			m_vbFixRichBoxFriendPlus = layout.FindViewByExId("sw_area_select_bonus_count_friend_plus");
			m_vbFixRichBoxFriendMax = layout.FindViewByExId("sw_area_select_bonus_count_max");

			m_absLytActiveEvent = layout.FindViewByExId("area_sel_active_icon_anim_ic") as AbsoluteLayout;
			// This layout may be absent, so it is null-checked here and in Refresh; the layouts
			// above it are not checked.
			if (m_absLytActiveEvent != null)
			{
				m_absLytActiveEvent.enabled = false;
			}

			m_vbAPs = new List<ViewBase>();
			// Ids run from sw_area_select_ap_ap_1_tc to _9_tc, and the loop stops at the first id
			// that is not found.
			for (int i = 0; i < 9; i++)
			{
				string partsName = string.Format("sw_area_select_ap_ap_{0}_tc", (i + 1));
				ViewBase vb = layout.FindViewByExId(partsName);
				if (vb == null)
				{
					break;
				}
				m_vbAPs.Add(vb);
			}

			return true;
		}

		/// <summary>
		/// 復帰処理
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			// The refresh counter stays raised until both text resets finish, and they run one
			// after the other.
			AddRefreshCount();

			//ランキング初期化.
			rankNo = 0;
			// Co_Restart clears only rank, total points and seal count; the other cached fields
			// keep their values.
			eventPointTotal = 0;

			//交換ポイント初期化.
			sealHave = 0;

			if (m_rptxtRank != null)
			{
				yield return StartCoroutine(m_rptxtRank.Co_Restart());
			}

			if (m_rptxtEvPointTotal != null)
			{
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Restart());
			}

			SubRefreshCount();
		}

		/// <summary>
		/// メニューの再描画中に呼ばれる処理
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_rptxtRank != null)
			{
				yield return StartCoroutine(m_rptxtRank.Co_Clear());
			}
			if (m_rptxtEvPointTotal != null)
			{
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Clear());
			}

			SubRefreshCount();
		}

		/// <summary>
		/// メインの表示をフェードインする処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			// Each Co_AppearMain starts a new pair of countdown workers that update their texts
			// once per frame.
			StartCoroutine(co_worker_spquest_time());
			StartCoroutine(co_worker_bonus_area_time());

			m_txtDungeonFloor.text = m_dungeonFloor.ToString();

			m_animInOutAbs.StartAllAnimIn();
			// After one frame, the coroutine polls the control layout, not the root layout, until
			// its animation has finished.
			yield return null;

			// ※制御用レイアウトのアニメーションが終わるまで待つ.
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}

			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// メインの表示をフェードアウトする処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimOut();
			yield return null;

			// ※制御用レイアウトのアニメーションが終わるまで待つ.
			while (m_absLytControl.IsPlaying() == true)
			{
				yield return null;
			}

			SubTransitionCount();
			yield return null;
		}

		/// <summary>
		/// メニューやイベントシーケンスを表示する処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_Show()
		{
			AddTransitionCount();

			// Unlike appear and leave, Co_Show and Co_Hide wait on the root layout's own
			// animation.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			while (m_animInOutAbs.IsPlaying() == true)
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// メニューやイベントシーケンスを非表示する処理
		/// </summary>
		protected override System.Collections.IEnumerator Co_Hide()
		{
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(
				ANIM_GO_HIDE_LABEL,
				"st_stop_01"
			);

			while (m_animInOutAbs.IsPlaying() == true)
			{
				yield return null;
			}

			SubTransitionCount();
		}
		#endregion // Protected Methods.

		#region Public Methods.
		/// <summary>
		/// Returns straight away; the callback runs only after the mask has been freed and the
		/// overlay disabled.
		/// </summary>
		public void PlayEncountBoss(bool _isRare, System.Action _callback = null)
		{
			StartCoroutine(Co_PlayEncountBoss(_isRare, _callback));
		}

		/// <summary>
		/// ボス出現演出.
		/// </summary>
		/// <param name="_callback">演出終了時に呼ばれるコールバック.</param>
		/// <returns>IEnumerator,</returns>
		private System.Collections.IEnumerator Co_PlayEncountBoss(bool _isRare, System.Action _callback)
		{

			AbsoluteLayout encountBoss = _isRare ? m_absLytEncountRareBoss : m_absLytEncountBoss;

			CmnMenuMask tmpMask = null;

			// 演出用のマスク読み込み
			GameManager.Instance.uiAssetManager.LoadPrefab(
					UIAssetManager.Type.CmnMenuMask,
					(_loadGO) => {
						tmpMask = _loadGO.GetComponent<CmnMenuMask>();
					}
				);

			// Polls once per frame until the load callback has assigned the mask component.
			while (tmpMask == null)
			{
				yield return null;
			}

			// 演出用マスクを子に持つ専用レイアウトの子にする.
			RectTransform rtTrf = layoutRuntime.FindRectTransform(encountBoss);
			// Inserting the mask at the overlay's sibling index moves the overlay one place later
			// under the same parent, so in UI draw order the mask renders underneath it.
			int index = rtTrf.GetSiblingIndex();

			// 演出用のマスクを親子関係再生成する
			if (null != tmpMask)
			{
				tmpMask.transform.SetParent(rtTrf.transform.parent, false);
				tmpMask.transform.SetSiblingIndex(index);
			}

			// ボス出現演出表示開始
			encountBoss.enabled = true;

			// ボス出現演出
			AbsoluteLayout absCtrl = encountBoss.FindViewById("txt") as AbsoluteLayout;
			// The effect plays from "go_in" to "st_out", and the wait below polls the child "txt"
			// layout instead of encountBoss itself.
			encountBoss.StartAllAnimGoStop("go_in", "st_out");
			yield return null;

			// マスク表示開始
			tmpMask.AppearMain();

			// アニメーションが終わるのを待つ
			while (absCtrl.IsPlaying() == true)
			{
				yield return null;
			}

			// 演出終了時にマスクフェードアウト開始
			tmpMask.LeaveMain();

			// マスクのフェードアウト完了を待つ.
			do
			{
				// The do-while yields at least one frame after LeaveMain before checking whether
				// the mask transition is still playing.
				yield return null;
			}
			while (tmpMask.isPlayTransition == true);

			// マスクを削除
			GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);

			// 演出表示終了
			encountBoss.enabled = false;

			// コールバックを呼ぶ
			if (_callback != null)
			{
				_callback();
			}

		}

		/// <summary>
		/// メニュー設定取得・設定
		/// </summary>
		public MenuSetting menuSetting { get; set; }


		/// <summary>
		/// ランキング情報をセット.
		/// </summary>
		/// <param name="_netResult"></param>
		public void SetRankingInfo(LandeLor.Net.NetEventGetRanking _netResult)
		{
			// ランキング情報のセット.
			this.rankNo = _netResult.retRank;
			this.eventPointTotal = _netResult.retTotalPoint;

			return;
		}

		/// <summary>
		/// 専用情報をセット.
		/// </summary>
		public void SetCustomInfo(LandeLor.Net.NetEventGetWeddingInfo _netResult)
		{
			// A boss counts as present when the area array is non-empty; the rare flag only has an
			// effect when it is combined with this value in Refresh and update_state_boss_button.
			m_bExistBoss = _netResult.retBossArea.Length > 0;
			m_bExistRareBoss = (_netResult.retFlagExistBoss == 1) ? true : false;
			m_nowAP = _netResult.retAP;
			sealHave = _netResult.retExchangeEP;

			m_fixRichBoxMine = _netResult.retWonderChanceMine;
			m_fixRichBoxFriend = _netResult.retWonderChanceFriend;
			m_fixRichBoxFriendMax = _netResult.retWonderChanceFriendMax;

			m_SpQuestTime = _netResult.retLimitedQuestEndDate;
			m_BonusAreaTime = _netResult.retBonusAreaEndDate;

			m_dungeonFloor = _netResult.retPatrolCount;

			// A character id of 0 or more marks an active event, and a negative id marks none.
			m_bOpenActEvent = (0 <= _netResult.retActiveEventCharaID);

			return;
		}

		/// <summary>
		/// 表示の更新.
		/// </summary>
		public void Refresh()
		{
			StartCoroutine(Co_Refresh());
		}

		/// <summary>
		/// アプリに適した表示に変換する.
		/// ※通信で取得した情報を配置する.
		/// </summary>
		private System.Collections.IEnumerator Co_Refresh()
		{
			// 更新中.
			isRefreshing_ = true;

			// The counts are rounded on local copies, so the stored values stay unrounded, and the
			// chance indicator below uses the unrounded sum.
			int fixRichBoxMine = m_fixRichBoxMine;
			int fixRichBoxFriend = m_fixRichBoxFriend;

			bool isFixRichBoxMineOver = false;
			bool isFixRichBoxFriendOver = false;
			// The max flag compares the unrounded friend count; for example, with max 5 and friend
			// 5 it is true.
			bool isFixRichBoxFriendMax = (m_fixRichBoxFriendMax <= fixRichBoxFriend);
			if (null != menuSetting)
			{
				if (true == menuSetting.isRoundFixRichBoxMineCount)
				{
					// Example: with 2 digits, a count of 150 becomes 99 and sets the over flag,
					// which turns on the plus mark.
					fixRichBoxMine = GetClampNumber(fixRichBoxMine, menuSetting.fixRichBoxMineRoundDigit, out isFixRichBoxMineOver);
				}

				if (true == menuSetting.isRoundFixRichBoxFriendCount)
				{
					fixRichBoxFriend = GetClampNumber(fixRichBoxFriend, menuSetting.fixRichBoxFriendRoundDigit, out isFixRichBoxFriendOver);
				}
			}

			// ランキング順位.
			if (null != m_rptxtRank)
			{
				if (0 < rankNo)
				{
					m_rptxtRank.uiText.text = rankNo.ToString() + "位";
				}
				else
				{
					// Rank 0 or below, as after Co_Restart, shows the "out" glyph instead of a
					// number.
					int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo("out").ExtCharaNo;
					m_rptxtRank.uiText.text = ((char)ptChar).ToString();
				}
			}

			// 獲得ポイント.
			{
				int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;

				if (null != m_rptxtEvPointTotal)
				{
					m_rptxtEvPointTotal.uiText.text =
						eventPointTotal.ToString() + ((char)ptChar).ToString();
				}
			}

			// 交換ポイント.
			if (m_txtSealHave != null)
			{
				m_txtSealHave.text = sealHave.ToString();
			}

			// ボスの状態.
			update_state_boss_button();

			// AP.
			for (int i = 0; i < m_vbAPs.Count; ++i)
			{
				// For pip i, the view is lit when i is less than the AP value.
				m_vbAPs[i].enabled = (m_nowAP > i);
			}

			// お宝ポイント数.
			if (m_txtWonderChanceMine != null)
			{
				m_txtWonderChanceMine.text = GetRichBoxCountText(fixRichBoxMine);
			}

			// フレンドポイント数.
			if (m_txtWonderChanceFriend != null)
			{
				m_txtWonderChanceFriend.text = GetRichBoxCountText(fixRichBoxFriend, isFixRichBoxFriendMax);
			}

			if (m_vbFixRichBoxMinePlus != null)
			{
				m_vbFixRichBoxMinePlus.enabled = isFixRichBoxMineOver;
			}

			if (m_vbFixRichBoxFriendPlus != null)
			{
				m_vbFixRichBoxFriendPlus.enabled = isFixRichBoxFriendOver;
			}

			if (m_vbFixRichBoxFriendMax != null)
			{
				m_vbFixRichBoxFriendMax.enabled = isFixRichBoxFriendMax;
			}

			// 発生中イベント.
			if (m_absLytExistBoss != null)
			{
				// Only one of the two boss indicators can be enabled: the normal one when the rare
				// flag is off, the rare one when it is on.
				m_absLytExistBoss.enabled = (m_bExistBoss && (!m_bExistRareBoss));
				if (m_absLytExistBoss.enabled == true)
				{
					m_absLytExistBoss.StartSiblingAnimLoop("lo_");
				}
			}

			if (m_absLytExistRareBoss != null)
			{
				m_absLytExistRareBoss.enabled = (m_bExistBoss && m_bExistRareBoss);
				if (m_absLytExistRareBoss.enabled == true)
				{
					m_absLytExistRareBoss.StartSiblingAnimLoop("lo_");
				}
			}

			// フレンドエリアに移動ボタン誘導.
			if (m_absLytWonderChance != null)
			{
				// Shown when the two unrounded counts add up to more than zero, for example 0 mine
				// plus 2 friend.
				m_absLytWonderChance.enabled = (0 < (m_fixRichBoxMine + m_fixRichBoxFriend));
				if (m_absLytWonderChance.enabled == true)
				{
					m_absLytWonderChance.StartSiblingAnimLoop("lo_");
				}
			}

			if (m_absLytActiveEvent != null)
			{
				m_absLytActiveEvent.enabled = m_bOpenActEvent;
				if (m_absLytActiveEvent.enabled == true)
				{
					m_absLytActiveEvent.StartSiblingAnimLoop("lo_");
				}
			}

			// 更新完了.
			isRefreshing_ = false;
			yield break;
		}

		#region スペシャルクエストの時間のワーカー
		// スペシャルクエストの時間のワーカー.
		private System.Collections.IEnumerator co_worker_spquest_time()
		{
			// -1 means there is no special quest, so the view is hidden and the worker ends at
			// once.
			if (m_SpQuestTime < 0)
			{
				m_vbSpQuestTime.enabled = false;
				yield break;
			}

			while (true)
			{
				long currentUnixTime = TimeUtility.GetCurrentTime();
				// The comparison is strict, so the countdown still shows for a frame where the end
				// time equals the current time.
				if (m_SpQuestTime < currentUnixTime)
				{
					break;
				}

				// The remaining time is the end time minus the current time, recomputed every
				// frame.
				string strRemTime = DyUtility.GetRemainingTimeText(m_SpQuestTime - currentUnixTime);

				m_vbSpQuestTime.enabled = true;
				m_txtSpQuestTime.text = strRemTime;

				yield return null;
			}

			m_vbSpQuestTime.enabled = false;
		}
		#endregion // スペシャルクエストの時間のワーカー

		#region ボーナスエリアの時間のワーカー.
		// ボーナスエリアの時間のワーカー.
		private System.Collections.IEnumerator co_worker_bonus_area_time()
		{
			long currentUnixTime = TimeUtility.GetCurrentTime();
			// This early exit covers both an absent end time and one that has already passed.
			if (m_BonusAreaTime < currentUnixTime)
			{
				m_vbBonusAreaTime.enabled = false;
				yield break;
			}

			while (true)
			{
				currentUnixTime = TimeUtility.GetCurrentTime();
				if (m_BonusAreaTime < currentUnixTime)
				{
					break;
				}

				string strRemTime = DyUtility.GetRemainingTimeText(m_BonusAreaTime - currentUnixTime);

				m_vbBonusAreaTime.enabled = true;
				m_txtBonusAreaTime.text = strRemTime;

				yield return null;
			}

			m_vbBonusAreaTime.enabled = false;
		}
		#endregion // ボーナスエリアの時間のワーカー.

		#region ボスの状態.
		private void update_state_boss_button()
		{
			m_vbBoss.enabled = (m_bExistBoss && (!m_bExistRareBoss));
			m_vbRareBoss.enabled = (m_bExistBoss && m_bExistRareBoss);

			// With a boss present the button leaves idle, and without one it is marked
			// untouchable; in both cases touch is then set to match.
			if (m_bExistBoss == true)
			{
				m_bossBtn.ForceOffIdle();
			}
			else
			{
				m_bossBtn.SetImpossibleTouch();
			}
			m_bossBtn.SetEnableTouch(m_bExistBoss);

			return;
		}
		#endregion // ボスの状態.


		/// <summary>
		/// 特定桁以上の大きさの数を切り捨てる
		/// </summary>
		/// <param name="_number">判定対象の数</param>
		/// <param name="_maxDigit">最大桁</param>
		/// <param name="_isOver">数が上限を超えているか</param>
		/// <returns>桁数制限後の数</returns>
		private int GetClampNumber(int _number, int _maxDigit, out bool _isOver)
		{
			// flagNumber becomes 10 to the power of _maxDigit minus 1; for example, 3 digits give
			// 999, so 1200 returns 999 with _isOver true, and 0 digits give 0.
			int flagNumber = 1;

			for (int i = 0; i < _maxDigit; i++)
			{
				flagNumber *= 10;
			}
			flagNumber--;

			_isOver = (flagNumber < _number);
			if (true == _isOver)
			{
				return flagNumber;
			}
			return _number;
		}

		/// <summary>
		/// お宝表示テキストの取得
		/// </summary>
		/// <param name="_count">お宝数</param>
		/// <returns>お宝表示テキスト</returns>
		private string GetRichBoxCountText(int _count, bool _isMax = false)
		{
			// When the "big_event_1161" bank exists, the count is formatted into its
			// "use_choco_num" message; otherwise the count is shown as plain digits.
			if (MessageManager.Instance.IsExistBank("big_event_1161"))
			{
				string messageKey = "use_choco_num";
				string messageValue = MessageManager.Instance.GetMessage("big_event_1161", messageKey);
				return string.Format(messageValue, _count);
			}
			else
			{
				return _count.ToString();
			}
		}
		#endregion // Public Methods.
	}
}

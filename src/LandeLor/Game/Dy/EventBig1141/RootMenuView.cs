/*
 * Drives an event root menu. InitializeFromLayout looks up the layout views once. SetRankingInfo
 * and SetCustomInfo copy server results into fields and properties, and Refresh then pushes those
 * stored values onto texts, AP pips, boss banners and looping icons. Co_AppearMain starts two
 * per-frame countdown coroutines for the limited quest and bonus area end times. The appear,
 * leave, show and hide coroutines wait on layout animations, bracketed by AddTransitionCount and
 * SubTransitionCount. PlayEncountBoss loads a mask prefab, slots it just behind the encounter
 * layout, plays the encounter animation and frees the mask before calling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy.EventBig1141 {
	public class RootMenuView : BaseMenuView {

		#region Exported Members

		/// <summary>
		/// Rank text. Refresh writes the rank followed by 位, or the 'out' extended glyph.
		/// Co_Restart and Co_Clear forward to its own coroutines only when it is assigned.
		/// </summary>
		[SerializeField] private ReplaceTextFont m_rptxtRank;
		[SerializeField] private ReplaceTextFont m_rptxtEvPointTotal;
		/// <summary>
		/// Shows sealHave, which SetCustomInfo fills from retExchangeEP.
		/// </summary>
		[SerializeField] private Text m_txtSealHave;
		/// <summary>
		/// Boss banner button. update_state_boss_button sets its touch state from whether a boss
		/// area exists.
		/// </summary>
		[SerializeField] private BaseMenuBtnParts m_bossBtn;
		/// <summary>
		/// Remaining-time text for the limited quest, rewritten every frame by
		/// co_worker_spquest_time while the end time has not passed.
		/// </summary>
		[SerializeField] private Text m_txtSpQuestTime;
		[SerializeField] private Text m_txtBonusAreaTime;
		/// <summary>
		/// Receives m_dungeonFloor only at the start of Co_AppearMain, so a floor stored later is
		/// not shown until the menu appears again.
		/// </summary>
		[SerializeField] private Text m_txtDungeonFloor;
		/// <summary>
		/// Wonder chance counts, formatted by GetRichBoxCountText after the optional digit clamp in
		/// Co_Refresh.
		/// </summary>
		[SerializeField] private Text m_txtWonderChanceMine;
		[SerializeField] private Text m_txtWonderChanceFriend;

		#endregion Exported Members

		#region Private Members

		/// <summary> ボスバナー表示ビュー </summary>
		private ViewBase m_vbBoss = null;
		/// <summary> レアボスバナー表示ビュー </summary>
		private ViewBase m_vbRareBoss = null;
		/// <summary> 期間限定クエスト期間表示ビュー </summary>
		private ViewBase m_vbSpQuestTime = null;
		/// <summary> ボーナスエリア期間表示ビュー </summary>
		private ViewBase m_vbBonusAreaTime = null;

		/// <summary> ボス遭遇演出レイアウト </summary>
		private AbsoluteLayout m_absLytEncountBoss = null;
		/// <summary> レアボス遭遇演出レイアウト </summary>
		private AbsoluteLayout m_absLytEncountRareBoss = null;

		/// <summary> ボスアイコン常駐再生レイアウト </summary>
		private AbsoluteLayout m_absLytExistBoss = null;
		/// <summary> レアボスアイコン常駐再生レイアウト </summary>
		private AbsoluteLayout m_absLytExistRareBoss = null;

		/// <summary> ワンダーチャンスボックス常駐再生レイアウト </summary>
		private AbsoluteLayout m_absLytWonderChance = null;

		/// <summary> サイドイベントアイコン常駐再生レイアウト </summary>
		private AbsoluteLayout m_absLytActiveEvent = null;

		/// <summary> コントロール </summary>
		private AbsoluteLayout m_absLytControl = null;

		/// <summary>  AP表示リスト </summary>
		private List<ViewBase> m_vbAPs = null;

		/// <summary>  固定ボックス常駐(味方)表示リスト </summary>
		private ViewBase m_vbFixRichBoxMinePlus = null;

		/// <summary> 固定ボックス常駐(フレンド)表示リスト </summary>
		private ViewBase m_vbFixRichBoxFriendPlus = null;

		/// <summary> 固定ボックス常駐(フレンド最大)表示リスト  </summary>
		private ViewBase m_vbFixRichBoxFriendMax = null;

		/// <summary> AP文字板のUV座標リスト </summary>
		private Rect[] m_apUVs = null;

		/// <summary> 保持しているAPのインデックス </summary>
		private int m_nowAP = 0;
		/// <summary> ボスが存在しているか </summary>
		private bool m_bExistBoss = false;
		/// <summary> レアボスが存在しているか </summary>
		private bool m_bExistRareBoss = false;
		/// <summary> サイドイベントが開催中かどうか </summary>
		private bool m_bOpenActEvent = false;
		/// <summary>	固定ボックス(味方) </summary>
		private int m_fixRichBoxMine = 0;
		/// <summary> 固定ボックス(フレンド) </summary>
		private int m_fixRichBoxFriend = 0;
		/// <summary> 固定ボックス(フレンド最大) </summary>
		private int m_fixRichBoxFriendMax = 0;

		/// <summary> 期間限定クエストの終了時間 </summary>
		private long m_SpQuestTime = -1;

		/// <summary> ボーナスエリア終了時間 </summary>
		private long m_BonusAreaTime = -1;

		/// <summary> カスタム情報から取得した塔層 </summary>
		private int m_dungeonFloor = 1;

		#endregion Private Members

		#region Properties

		/// <summary>
		/// ランク.未取得の場合は"0"
		/// </summary>
		public int rankNo { get; private set;}

		/// <summary>
		/// イベントポイン合計.未取得の場合は"0"
		/// </summary>
		public int eventPointTotal { get; private set;}

		/// <summary>
		/// 累計交換EP数
		/// </summary>
		public int sealHave { get; private set;}

		#endregion Properties

		#region Public Functions

		/// <summary>
		/// レイアウトからの初期化
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);

			// アニメ管理ビュー
			m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
			m_animInOutAbs.StartAllAnimDefault();
			// The heading layout is what Co_AppearMain and Co_LeaveMain poll to know when the
			// in/out animation has finished, rather than m_animInOutAbs.
			m_absLytControl = layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;

			// ボスバナービュー
			m_vbBoss = layout.FindViewByExId("root_area_select_boss");
			// Normal and rare banners are exclusive: update_state_boss_button enables at most one
			// of them.
			m_vbRareBoss = layout.FindViewByExId("root_area_select_boss_sp");
			m_vbSpQuestTime = layout.FindViewByExId("root_area_select_sp_que_time");
			m_vbBonusAreaTime = layout.FindViewByExId("root_area_select_bonus_time");
			m_absLytEncountBoss = layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;
			m_absLytEncountRareBoss = layout.FindViewByExId("root_area_select_mov_boss_sp") as AbsoluteLayout;
			// Encounter layouts stay disabled until Co_PlayEncountBoss enables one for the length
			// of its animation.
			m_absLytEncountBoss.enabled = false;
			m_absLytEncountRareBoss.enabled = false;

			//ボスアイコン常駐再生レイアウト
			m_absLytExistBoss = layout.FindViewByExId("area_sel_area_03_icon_anim_ic") as AbsoluteLayout;
			m_absLytExistRareBoss = layout.FindViewByExId("area_sel_area_03_icon_sp_anim_ic") as AbsoluteLayout;

			// 初期化時ループ再生がされないのでこっちで初期値だけ入れます
			m_absLytExistBoss.enabled = false;
			// Co_Refresh re-enables these from the boss flags and starts their 'lo_' loops.
			m_absLytExistRareBoss.enabled = false;

			// ワンダーチャンスボックス常駐再生レイアウト取得
			m_absLytWonderChance = layout.FindViewByExId("area_select_bonus_anim_chance") as AbsoluteLayout;

			//  ワンダーチャンスボックス常駐再生レイアウト初期化
			m_absLytWonderChance.enabled = false;

			// テキストでの常駐表示用外枠ビュー
			m_vbFixRichBoxMinePlus = layout.FindViewByExId("sw_area_select_bonus_count_plus");
			// Co_Refresh toggles these frames. The two plus frames show when a count was clamped,
			// and the max frame shows when the friend count reached its maximum.
			m_vbFixRichBoxFriendPlus = layout.FindViewByExId("sw_area_select_bonus_count_friend_plus");
			m_vbFixRichBoxFriendMax = layout.FindViewByExId("sw_area_select_bonus_count_max");

			// サイドイベントアイコン表示制御用
			m_absLytActiveEvent = layout.FindViewByExId("area_sel_active_icon_anim_ic") as AbsoluteLayout;

			//　初期化時ループ再生がされないのでこっちで初期値だけ入れます
			if (m_absLytActiveEvent != null) {
				// The lookup result is null-checked here and again in Co_Refresh, so a layout
				// without this icon still initializes.
				m_absLytActiveEvent.enabled = false;
			}

			// APビュー
			m_vbAPs = new List<ViewBase>();
			// Collects AP pips with names numbered 1 to 9 in order, stopping at the first name not
			// found, so m_vbAPs can hold fewer than nine. For example, with 5 found and m_nowAP at
			// 3, Co_Refresh turns pips 0 to 2 on and pips 3 and 4 off.
			for (int i = 0; i < 9; i++) {
				string strName = "sw_area_select_ap_ap_" + (i + 1).ToString() + "_tc";
				ViewBase vb = layout.FindViewByExId(strName);
				if (vb == null) {
					break;
				}
				m_vbAPs.Add(vb);
			}

			return true;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart() {
			// Only rank, point total and seal count are reset here. Boss flags, box counts and end
			// times keep their last SetCustomInfo values.
			AddRefreshCount();

			//	初期化
			rankNo = 0;
			eventPointTotal = 0;
			sealHave = 0;

			// Each text component's restart is awaited in turn, rank before point total.
			if (null != m_rptxtRank) {
				yield return StartCoroutine(m_rptxtRank.Co_Restart());
			}
			if (null != m_rptxtEvPointTotal) {
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Restart());
			}
			SubRefreshCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear() {
			AddRefreshCount();

			if (null != m_rptxtRank) {
				yield return StartCoroutine(m_rptxtRank.Co_Clear());
			}
			if (null != m_rptxtEvPointTotal) {
				yield return StartCoroutine(m_rptxtEvPointTotal.Co_Clear());
			}
			SubRefreshCount();
		}

		/// <summary>
		/// 出現（メイン）
		/// </summary>
		protected override IEnumerator Co_AppearMain() {
			AddTransitionCount();

			// Both countdown workers are started without waiting for them. Each loops once per
			// frame until its end time passes.
			StartCoroutine(co_worker_spquest_time());
			StartCoroutine(co_worker_bonus_area_time());

			//	カスタム情報から取得した塔層を表示
			m_txtDungeonFloor.text = m_dungeonFloor.ToString();

			// アニメ再生
			m_animInOutAbs.StartAllAnimIn();

			// Yielding one frame first means the heading's IsPlaying is read only after the
			// in-animation has been running for a frame.
			yield return null;

			// Completion is judged by the heading layout m_absLytControl, even though the
			// animation was started on m_animInOutAbs.
			while (m_absLytControl.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// 消失（メイン）
		/// </summary>
		protected override IEnumerator Co_LeaveMain() {
			AddTransitionCount();

			// アニメ再生
			m_animInOutAbs.StartAllAnimOut();

			yield return null;

			while (m_absLytControl.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// 表示
		/// </summary>
		protected override IEnumerator Co_Show() {
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			// Unlike appear and leave, show and hide wait on m_animInOutAbs itself.
			while (m_animInOutAbs.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// 非表示
		/// </summary>
		protected override IEnumerator Co_Hide() {
			AddTransitionCount();

			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");

			while (m_animInOutAbs.IsPlaying()) {
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// ボス出現演出再生
		/// </summary>
		public void PlayEncountBoss(bool _isRare, Action _callback = null) {
			// The encounter plays on its own coroutine, so this returns at once. _callback, if
			// given, runs only after the mask is freed and the layout disabled.
			StartCoroutine(Co_PlayEncountBoss(_isRare, _callback));
		}

		/// <summary>
		/// ボス出現演出 再生
		/// </summary>
		private System.Collections.IEnumerator Co_PlayEncountBoss(bool _isRare, Action _callback) {
			// _isRare picks the rare layout. Both layouts were disabled in InitializeFromLayout
			// and are enabled only for this playback.
			var encountBoss = _isRare ? m_absLytEncountRareBoss : m_absLytEncountBoss;

			CmnMenuMask tmpMask = null;
			// The load callback sets tmpMask, and the loop below yields frames until it has run.
			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, (loadGO) => {
				tmpMask = loadGO.GetComponent<CmnMenuMask>();
			});

			while (tmpMask == null) {
				yield return null;
			}

			// The mask is parented under the encounter layout's parent at the encounter's own
			// sibling index. That shifts the encounter one slot later, so the mask draws just
			// behind it. For example, an encounter at index 4 moves to 5 and the mask takes 4.
			RectTransform rtTrf = layoutRuntime.FindRectTransform(encountBoss);
			int index = rtTrf.GetSiblingIndex();

			if (null != tmpMask) {
				tmpMask.transform.SetParent(rtTrf.transform.parent, false);
				tmpMask.transform.SetSiblingIndex(index);
			}

			encountBoss.enabled = true;

			// The 'txt' child's animation decides when the mask starts leaving.
			AbsoluteLayout absCtrl = encountBoss.FindViewById("txt") as AbsoluteLayout;

			encountBoss.StartAllAnimGoStop("go_in", "st_out");

			yield return null;

			tmpMask.AppearMain();

			while (absCtrl.IsPlaying()) {
				yield return null;
			}

			// The do-while yields at least one frame before reading isPlayTransition, so the flag
			// is first checked a frame after LeaveMain.
			tmpMask.LeaveMain();

			do {
				yield return null;
			} while (tmpMask.isPlayTransition);

			// Order matters: the mask is freed after its transition, then the encounter is
			// disabled, then the callback runs last.
			GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);

			encountBoss.enabled = false;
			if (null != _callback) {
				_callback();
			}
		}

		/// <summary>
		/// Optional settings. When null, Co_Refresh shows the wonder chance counts without digit
		/// clamping and no plus frame is enabled.
		/// </summary>
		public MenuSetting menuSetting { get; set; }

		/// <summary>
		/// Only stores values; the texts change on the next Refresh.
		/// </summary>
		public void SetRankingInfo(NetEventGetRanking _netResult) {
			rankNo = _netResult.retRank;
			eventPointTotal = _netResult.retTotalPoint;
		}

		public void SetCustomInfo(NetEventGetRPGInfo _netResult) {
			// A boss exists when retBossArea has any entry. The rare flag only matters together
			// with it, since every display check ANDs it with m_bExistBoss.
			m_bExistBoss = 0 < _netResult.retBossArea.Length;
			m_bExistRareBoss = (_netResult.retFlagExistBoss == 1) ? true : false;
			m_nowAP = _netResult.retAP;
			sealHave = _netResult.retExchangeEP;
			m_fixRichBoxMine = _netResult.retWonderChanceMine;
			m_fixRichBoxFriend = _netResult.retWonderChanceFriend;
			m_fixRichBoxFriendMax = _netResult.retWonderChanceFriendMax;
			// The countdown workers read these each frame. They are started only from
			// Co_AppearMain, so a worker that has already finished does not pick up a new end
			// time.
			m_SpQuestTime = _netResult.retLimitedQuestEndDate;
			m_BonusAreaTime = _netResult.retBonusAreaEndDate;
			m_dungeonFloor = _netResult.retPatrolCount;
			// Any negative chara ID means no side event; zero counts as open.
			m_bOpenActEvent = _netResult.retActiveEventCharaID < 0 ? false : true;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void Refresh() {
			// Co_Refresh never yields before its final yield break, so the whole update happens
			// within this call.
			StartCoroutine(Co_Refresh());
		}

		#endregion Public Functions

		#region Private Functions

		private System.Collections.IEnumerator Co_Refresh() {
			isRefreshing_ = true;

			// Local copies are the displayed counts. The raw fields still decide the wonder chance
			// loop near the end.
			int fixRichBoxMine = m_fixRichBoxMine;
			int fixRichBoxFriend = m_fixRichBoxFriend;
			bool isFixRichBoxMineOver = false;   // 固定値を超えているか
			bool isFixRichBoxFriendOver = false; // 固定値を超えているか

			// 味方は何枚目であろうと, フレンド最大%は必ず、表示する仕様に変更
			bool isFixRichBoxFriendMax = (m_fixRichBoxFriendMax <= fixRichBoxFriend);

			// The friend max flag above uses the unclamped friend count. Clamping applies to each
			// count only when menuSetting enables it for that side.
			if (null != menuSetting) {
				if (menuSetting.isRoundFixRichBoxMineCount) {
					// For example, a round digit of 2 turns 150 into 99 and sets
					// isFixRichBoxMineOver, which enables the mine plus frame below.
					fixRichBoxMine = GetClampNumber(fixRichBoxMine, menuSetting.fixRichBoxMineRoundDigit, out isFixRichBoxMineOver);
				}

				if (menuSetting.isRoundFixRichBoxFriendCount) {
					fixRichBoxFriend = GetClampNumber(fixRichBoxFriend, menuSetting.fixRichBoxFriendRoundDigit, out isFixRichBoxFriendOver);
				}
			}

			if (null != m_rptxtRank) {
				// A rank of 0 or less, including the reset value from Co_Restart, shows the 'out'
				// glyph instead of a number.
				if (0 < rankNo) {
					m_rptxtRank.uiText.text = rankNo.ToString() + "位";
				}
				else {
					// The glyph code from the image font manager is cast to a single char.
					int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo("out").ExtCharaNo;

					m_rptxtRank.uiText.text = ((char)ptChar).ToString();
				}
			}
			{
				// Appended as one char after the total, so 1200 points show as 1200 followed by
				// the 'pt' glyph.
				int ptChar = UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;

				if (null != m_rptxtEvPointTotal) {
					m_rptxtEvPointTotal.uiText.text = eventPointTotal.ToString() + (char)ptChar;
				}
			}

			// チョココイン枚数
			if (m_txtSealHave != null) {
				m_txtSealHave.text = sealHave.ToString();
			}

			// ボス表示状態の更新
			update_state_boss_button();

			// APビュー
			for (int i = 0; i < m_vbAPs.Count; i++) {
				// Pip i is on when m_nowAP is greater than i. An m_nowAP of 3 lights pips 0, 1 and
				// 2. Any value at or above the pip count lights them all, and 0 or below lights
				// none.
				m_vbAPs[i].enabled = m_nowAP > i;
			}

			// 味方ワンダーボックス枚数
			if (m_txtWonderChanceMine != null) {
				m_txtWonderChanceMine.text = GetRichBoxCountText(fixRichBoxMine);
			}

			// フレンドワンダーボックス枚数
			if (m_txtWonderChanceFriend != null) {
				m_txtWonderChanceFriend.text = GetRichBoxCountText(fixRichBoxFriend, isFixRichBoxFriendMax);
			}

			// 固定ボックス枚数外枠
			if (m_vbFixRichBoxMinePlus != null) {
				// Plus frames show only when GetClampNumber reported the count as over its cap.
				m_vbFixRichBoxMinePlus.enabled = isFixRichBoxMineOver;
			}
			if (m_vbFixRichBoxFriendPlus != null) {
				m_vbFixRichBoxFriendPlus.enabled = isFixRichBoxFriendOver;
			}
			if (m_vbFixRichBoxFriendMax != null) {
				m_vbFixRichBoxFriendMax.enabled = isFixRichBoxFriendMax;
			}

			if (m_absLytExistBoss != null) {
				// Icons follow the same rule as the banners. The rare icon shows when a boss
				// exists with the rare flag set, and the normal icon shows when a boss exists
				// without it.
				m_absLytExistBoss.enabled = m_bExistBoss && (!m_bExistRareBoss);
				if (m_absLytExistBoss.enabled) {
					m_absLytExistBoss.StartSiblingAnimLoop("lo_");
				}
			}
			if (m_absLytExistRareBoss != null) {
				m_absLytExistRareBoss.enabled = m_bExistBoss && m_bExistRareBoss;
				if (m_absLytExistRareBoss.enabled) {
					m_absLytExistRareBoss.StartSiblingAnimLoop("lo_");
				}
			}
			if (m_absLytWonderChance != null) {
				// Uses the raw, unclamped counts, so the chance box loops whenever mine plus
				// friend is above zero.
				m_absLytWonderChance.enabled = 0 < (m_fixRichBoxMine + m_fixRichBoxFriend);
				if (m_absLytWonderChance.enabled) {
					m_absLytWonderChance.StartSiblingAnimLoop("lo_");
				}
			}
			if (m_absLytActiveEvent != null) {
				m_absLytActiveEvent.enabled = m_bOpenActEvent;
				if (m_absLytActiveEvent.enabled) {
					m_absLytActiveEvent.StartSiblingAnimLoop("lo_");
				}
			}

			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// 期間限定クエストの時間をカウント
		/// </summary>
		private System.Collections.IEnumerator co_worker_spquest_time() {
			// A negative end time is treated as no limited quest, so the view is hidden without
			// polling.
			if (m_SpQuestTime < 0) {
				m_vbSpQuestTime.enabled = false;
				yield break;
			}

			while (true) {
				long currentUnixTime = TimeUtility.GetCurrentTime();
				// The loop ends once the end time is strictly earlier than now. When they are
				// equal, one more frame shows a remaining time of zero.
				if (m_SpQuestTime < currentUnixTime) {
					break;
				}

				// Recomputed every frame from the current time, so the text counts down without a
				// separate timer.
				string strRemTime = DyUtility.GetRemainingTimeText(m_SpQuestTime - currentUnixTime);

				m_vbSpQuestTime.enabled = true;
				m_txtSpQuestTime.text = strRemTime;

				yield return null;
			}

			// Hidden once expired; only the next Co_AppearMain starts this worker again.
			m_vbSpQuestTime.enabled = false;
			yield break;
		}
		/// <summary>
		/// ボーナスエリアの時間をカウント
		/// </summary>
		private System.Collections.IEnumerator co_worker_bonus_area_time() {
			// There is no negative check here. Any end time already before now hides the view at
			// once.
			long currentUnixTime = TimeUtility.GetCurrentTime();
			if (m_BonusAreaTime < currentUnixTime) {
				m_vbBonusAreaTime.enabled = false;
				yield break;
			}

			while (true) {
				currentUnixTime = TimeUtility.GetCurrentTime();

				if (m_BonusAreaTime < currentUnixTime) {
					break;
				}

				string strRemTime = DyUtility.GetRemainingTimeText(m_BonusAreaTime - currentUnixTime);
				m_vbBonusAreaTime.enabled = true;
				m_txtBonusAreaTime.text = strRemTime;

				yield return null;
			}

			m_vbBonusAreaTime.enabled = false;
			yield break;
		}

		/// <summary>
		/// ボスリンクボタンの表示状態を更新
		/// </summary>
		private void update_state_boss_button() {
			m_vbBoss.enabled = m_bExistBoss && (!m_bExistRareBoss);
			m_vbRareBoss.enabled = m_bExistBoss && m_bExistRareBoss;

			// ボスバナーの外枠非表示時は, 動作させない
			if (m_bExistBoss) {
				// With a boss present the button is forced out of idle; without one it is marked
				// impossible to touch. Touch is then enabled to match m_bExistBoss.
				m_bossBtn.ForceOffIdle();
			}
			else {
				m_bossBtn.SetImpossibleTouch();
			}

			m_bossBtn.SetEnableTouch(m_bExistBoss);
		}

		/// <summary>
		/// Caps _number at the largest value with _maxDigit digits, which is 10 to the power
		/// _maxDigit minus 1. A digit count of 3 gives 999, so 1234 returns 999 with _isOver true,
		/// while 999 returns 999 with _isOver false. A digit count of 0 or less gives a cap of 0.
		/// </summary>
		private int GetClampNumber(int _number, int _maxDigit, out bool _isOver) {
			int maxNumber = 1;

			for (int i = 0; i < _maxDigit; i++) {
				maxNumber *= 10;
			}
			maxNumber--;   // ex. 100 - 1 → 99

			_isOver = maxNumber < _number;

			if (_isOver) {
				return maxNumber;
			}
			
			return _number;
		}

		/// <summary>
		/// When the 'big_event_1141' message bank exists, the count is formatted into its
		/// 'use_choco_num' message; otherwise the bare number is returned.
		/// </summary>
		private string GetRichBoxCountText(int _count, bool _isMax = false) {
			if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1141")) {
				string message = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1141", "use_choco_num");

				return string.Format(message, _count);
			}
			
			return _count.ToString();
		}

		#endregion Private Functions
	}
}

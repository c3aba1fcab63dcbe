/*
 * Drives the area-select menu of this event: it binds its child views by layout id, stores the
 * values passed in by SetAliceInfo and SetRankingInfo, and Refresh writes them into texts and
 * switches views on or off. InitializeFromLayout must run first, because every lookup field is
 * assigned there. Co_AppearMain, Co_LeaveMain, Co_Show and Co_Hide each play an animation on
 * m_animInOutAbs. They keep a transition count raised until the wait ends. The entry animation
 * also starts a countdown for the limited-time quest that runs every frame. PlayEncountBoss
 * darkens the screen with a loaded mask while the boss encounter animation plays.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Dy.EventBig1101 {
/// <summary>
/// エリア選択メニュータイトル
/// </summary>
public class RootMenuView : BaseMenuView {

	/// <summary>
	/// Rank and event-point text targets. Each may be left unassigned in the inspector; every use
	/// checks it for null first.
	/// </summary>
	[SerializeField]
	private ReplaceTextFont		m_rptxtRank;

	[SerializeField]
	private ReplaceTextFont		m_rptxtEvPointTotal;

	[SerializeField]
	private ReplaceTextFont		m_rptxtEvPointHave;

	/// <summary>
	/// Boss button. Its touch state follows whether a boss exists; see update_state_boss_button.
	/// </summary>
	[SerializeField]
	private BaseMenuBtnParts	m_bossBtn;

	/// <summary>
	/// Receives the remaining-time string each frame from co_worker_spquest_time.
	/// </summary>
	[SerializeField]
	private Text				m_txtSpQuestTime;

	/// <summary>
	/// Wonder-chance count texts. They are optional, since Refresh checks them for null.
	/// </summary>
	[SerializeField]
	private Text				m_txtWonderChanceMine;

	[SerializeField]
	private Text				m_txtWonderChanceFriend;

	//================================================================
	// プロパティ
	public int rankNo { get; private set; }

	/// <summary>
	/// Set by SetAliceInfo and reset to zero by Co_Restart. Refresh shows it with the pt glyph
	/// appended.
	/// </summary>
	public int eventPointTotal { get; private set; }

	public int eventPointHave { get; private set; }

	//================================================================
	// フィールド
	private ViewBase			m_vbBoss;

	private ViewBase			m_vbRareBoss;

	private ViewBase			m_vbSpQuestTime;

	private AbsoluteLayout		m_absLytEncountBoss;

	private AbsoluteLayout		m_absLytEncountRareBoss;

	private AbsoluteLayout		m_absLytExistBoss;

	private AbsoluteLayout		m_absLytExistRareBoss;

	private AbsoluteLayout		m_absLytWonderChance;

	private AbsoluteLayout		m_absLytControl;

	private List<ViewBase>		m_vbAPs;

	private ViewBase			m_vbFixRichBoxMinePlus;

	private ViewBase			m_vbFixRichBoxFriendPlus;

	private ViewBase			m_vbFixRichBoxFriendMax;

	private Rect[]				m_apUVs;

	/// <summary>
	/// Refresh enables the first m_nowAP entries of m_vbAPs.
	/// </summary>
	private int					m_nowAP;

	/// <summary>
	/// Together with m_bExistRareBoss, this picks which boss button and icon are shown. No boss
	/// hides both, whatever the rare flag says.
	/// </summary>
	private bool				m_bExistBoss;

	private bool				m_bExistRareBoss;

	private bool				m_bOpenActEvent;

	/// <summary>
	/// Raw counts from the server. Refresh clamps copies of them for display only.
	/// </summary>
	private int					m_fixRichBoxMine;

	private int					m_fixRichBoxFriend;

	private int					m_fixRichBoxFriendMax;

	/// <summary>
	/// A negative value means there is no limited-time quest, so the countdown hides its view. The
	/// value is compared with TimeUtility.GetCurrentTime() in the same units.
	/// </summary>
	private long				m_SpQuestTime = -1L;

	//================================================================
	// レイアウトシステムから初期化
	public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
		//--------------------------------------------------------------
		base.InitializeFromLayout(layout, uvMan);
		//--------------------------------------------------------------

		// 画面出入りアニメビュー
		m_animInOutAbs = layout.FindViewByExId("root_area_select_layout_root") as AbsoluteLayout;
		// The default animation starts as soon as the layout is bound, before any appear call.
		m_animInOutAbs.StartAllAnimDefault();

		//
		m_absLytControl			= layout.FindViewByExId("root_area_select_heading") as AbsoluteLayout;

		//
		m_vbBoss				= layout.FindViewByExId("root_area_select_boss");

		//
		m_vbRareBoss			= layout.FindViewByExId("root_area_select_boss_sp");

		//
		m_vbSpQuestTime			= layout.FindViewByExId("root_area_select_sp_que_time");

		//
		m_absLytEncountBoss		= layout.FindViewByExId("root_area_select_mov_boss") as AbsoluteLayout;

		//
		m_absLytEncountRareBoss	= layout.FindViewByExId("root_area_select_mov_boss_sp") as AbsoluteLayout;

		// The encounter animations stay hidden until PlayEncountBoss turns one on.
		m_absLytEncountBoss.enabled		= false;
		m_absLytEncountRareBoss.enabled = false;

		//
		m_absLytExistBoss		= layout.FindViewByExId("area_sel_area_03_icon_anim_ic") as AbsoluteLayout;

		// spアイコン
		m_absLytExistRareBoss	= layout.FindViewByExId("area_sel_area_03_icon_sp_anim_ic") as AbsoluteLayout;

		// The boss icons stay off until Refresh decides between the normal and the rare one.
		m_absLytExistBoss.enabled		= false;
		m_absLytExistRareBoss.enabled	= false;

		//
		m_absLytWonderChance	= layout.FindViewByExId("area_select_bonus_anim_chance") as AbsoluteLayout;

		m_absLytWonderChance.enabled	= false;

		//
		m_vbFixRichBoxMinePlus		= layout.FindViewByExId("sw_area_select_bonus_count_plus");
		m_vbFixRichBoxFriendPlus	= layout.FindViewByExId("sw_area_select_bonus_count_friend_plus");
		m_vbFixRichBoxFriendMax		= layout.FindViewByExId("sw_area_select_bonus_count_max");

		//
		m_vbAPs	= new List<ViewBase>();
		// Collects AP views named _1_tc to _9_tc and stops at the first missing name. If 1 to 5
		// exist and 6 is missing, the list holds 5 views even if 7 exists.
		for (int idx = 0; idx < 9; idx++) {
			string	apName	= string.Format("sw_area_select_ap_ap_{0}_tc", idx + 1);

			ViewBase	apVB	= layout.FindViewByExId(apName);

			if (null == apVB) {
				break;
			}

			m_vbAPs.Add(apVB);
		}

		// Returns true whatever the base call returned.
		return true;
	}

	//================================================================
	/// <summary>
	/// 動的な内容をクリアせずに表示
	/// </summary>
	public override IEnumerator Co_Restart() {
		//
		AddRefreshCount();

		//
		eventPointTotal	= 0;
		// The points are zeroed here, but rankNo is kept.
		eventPointHave	= 0;

		//
		if (null != m_rptxtRank) {
			// The three text restarts run one after another, each awaited before the next.
			yield return StartCoroutine(m_rptxtRank.Co_Restart());
		}

		if (null != m_rptxtEvPointHave) {
			yield return StartCoroutine(m_rptxtEvPointHave.Co_Restart());
		}

		if (null != m_rptxtEvPointTotal) {
			yield return StartCoroutine(m_rptxtEvPointTotal.Co_Restart());
		}

		//
		SubRefreshCount();

		yield break;
	}

	/// <summary>
	/// 表示切断
	/// </summary>
	public override IEnumerator Co_Clear() {
		//
		AddRefreshCount();

		//
		if (null != m_rptxtRank) {
			// Clears in the same order as Co_Restart, while the refresh count stays raised.
			yield return StartCoroutine(m_rptxtRank.Co_Clear());
		}

		if (null != m_rptxtEvPointHave) {
			yield return StartCoroutine(m_rptxtEvPointHave.Co_Clear());
		}

		if (null != m_rptxtEvPointTotal) {
			yield return StartCoroutine(m_rptxtEvPointTotal.Co_Clear());
		}

		//
		SubRefreshCount();

		yield break;
	}

	/// <summary>
	/// 登場演出（メイン）を実行
	/// </summary>
	protected override IEnumerator Co_AppearMain() {
		//
		AddTransitionCount();

		// Started without waiting, so the countdown runs alongside the entry animation. It reads
		// m_SpQuestTime at its start, so SetAliceInfo must come before the entry.
		StartCoroutine( co_worker_spquest_time() );

		m_animInOutAbs.StartAllAnimIn();

		yield return null;

		// The wait is on the heading layout finishing, not on the root layout that was started.
		while (m_absLytControl.IsPlaying()) {
			yield return null;
		}

		SubTransitionCount();

		yield return null;
	}

	/// <summary>
	/// 退場演出（メイン）を実行
	/// </summary>
	protected override IEnumerator Co_LeaveMain() {
		//
		AddTransitionCount();

		m_animInOutAbs.StartAllAnimOut();

		yield return null;

		while (m_absLytControl.IsPlaying()) {
			yield return null;
		}

		SubTransitionCount();

		yield return null;
	}

	//================================================================
	/// <summary>
	/// メニュー表示アニメーションを実行
	/// </summary>
	protected override IEnumerator Co_Show() {
		AddTransitionCount();

		// Unlike the entry, this waits on the root layout itself.
		m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

		while (m_animInOutAbs.IsPlaying()) {
			yield return null;
		}

		SubTransitionCount();
	}

	/// <summary>
	/// メニュー消しアニメーションを実行
	/// </summary>
	protected override IEnumerator Co_Hide() {
		AddTransitionCount();

		// The hide animation ends on the fixed stop label "st_stop_01".
		m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, "st_stop_01");

		while (m_animInOutAbs.IsPlaying()) {
			yield return null;
		}

		SubTransitionCount();
	}

	//================================================================
	/// <summary>
	/// ボス遭遇演出を再生
	/// </summary>
	public void PlayEncountBoss(bool _isRare, Action _callback = null) {
		// Returns at once; the callback, if any, runs after the whole effect and the mask cleanup.
		StartCoroutine(Co_PlayEncountBoss(_isRare, _callback));
	}

	//	ボス遭遇演出コルーチン
	private IEnumerator Co_PlayEncountBoss(bool _isRare, Action _callback) {
		AbsoluteLayout	encountBoss = _isRare ? m_absLytEncountRareBoss : m_absLytEncountBoss;

		// マスクプレハブ生成（暗転用）
		CmnMenuMask		tmpMask		= null;

		// The load reports back through a callback, so the loop below polls each frame until
		// tmpMask is set.
		GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask,
				(GameObject _loadGO) => {tmpMask = _loadGO.GetComponent<CmnMenuMask>();});

		while (tmpMask == null) {
			yield return null;
		}

		// 演出アニメのビューをキャンバスに設定してアニメを再生
		RectTransform	rtTrf	= layoutRuntime.FindRectTransform(encountBoss);
		// Inserting the mask at the encounter view's sibling index pushes the view one step later.
		// Later siblings draw on top in Unity UI, so the mask darkens everything behind the
		// animation but not the animation itself.
		int				index	= rtTrf.GetSiblingIndex();

		if (null != tmpMask) {
			tmpMask.transform.SetParent(rtTrf.transform.parent, false);
			tmpMask.transform.SetSiblingIndex(index);
		}

		encountBoss.enabled = true;

		// The wait below follows this "txt" child, not the whole encounter layout.
		AbsoluteLayout	absCtrl	= encountBoss.FindViewById("txt") as AbsoluteLayout;

		encountBoss.StartAllAnimGoStop("go_in", "st_out");

		yield return null;

		// マスク再生
		tmpMask.AppearMain();

		// 待機
		while (absCtrl.IsPlaying()) {
			yield return null;
		}

		// マスク解除
		tmpMask.LeaveMain();

		// The do-while yields at least one frame after LeaveMain before isPlayTransition is first
		// checked.
		do {
			yield return null;
		} while (tmpMask.isPlayTransition);

		// 演出プレハブ破棄
		GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, tmpMask.gameObject);

		// The encounter view is hidden again only after the mask has been freed.
		encountBoss.enabled = false;

		//
		if (null != _callback) {
			_callback();
		}
	}

	//================================================================
	// メニュー設定
	public MenuSetting menuSetting { get; set; }


	//================================================================
	/// <summary>
	/// ランキング情報を設定
	/// </summary>
	public void SetRankingInfo(LandeLor.Net.NetEventGetRanking _netResult) {
		// A rank of zero or less makes Refresh show the "out" glyph instead of a number.
		rankNo		= _netResult.retRank;
	}

	/// <summary>
	/// アリス情報を設定
	/// </summary>
	public void SetAliceInfo(LandeLor.Net.NetEventGetAliceInfo _netResult) {
		// A boss exists when the boss-area array is non-empty. The rare flag counts only when it
		// equals 1.
		m_bExistBoss		= (0 < _netResult.retBossArea.Length);
		m_bExistRareBoss	= (1 == _netResult.retFlagExistBoss) ? true : false;
		m_nowAP				= _netResult.retAP;
		eventPointTotal		= _netResult.retTotalEP;
		eventPointHave		= _netResult.retHaveEP;
		m_fixRichBoxMine	= _netResult.retWonderChanceMine;
		m_fixRichBoxFriend	= _netResult.retWonderChanceFriend;
		m_fixRichBoxFriendMax	= _netResult.retWonderChanceFriendMax;
		m_SpQuestTime = _netResult.retLimitedQuestEndDate;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh() {
		// StartCoroutine runs the body right away up to its first yield. Co_Refresh has none
		// before its end, so the whole refresh finishes inside this call.
		StartCoroutine(Co_Refresh());
	}

	//
	private IEnumerator Co_Refresh() {
		isRefreshing_ = true;

		// Local copies, so clamping changes only what is displayed; the wonder-chance icon below
		// uses the raw fields.
		int		fixRichBoxMine	= m_fixRichBoxMine;
		int		fixRichBoxFriend= m_fixRichBoxFriend;

		// These stay false unless rounding is enabled for that count in menuSetting.
		bool	isFixRichBoxMineOver	= false;
		bool	isFixRichBoxFriendOver	= false;
		// フレンド分のカウントが最大値以上であれば最大と判定する
		bool	isFixRichBoxFriendMax	= m_fixRichBoxFriendMax <= m_fixRichBoxFriend;

		// Without a menuSetting, neither count is clamped and no plus marker appears.
		if (null != menuSetting) {
			if (menuSetting.isRoundFixRichBoxMineCount) {
				// With a round digit of 2, a count of 150 is shown as 99 and the plus marker is
				// turned on.
				fixRichBoxMine = GetClampNumber(fixRichBoxMine, menuSetting.fixRichBoxMineRoundDigit, out isFixRichBoxMineOver);
			}

			if (menuSetting.isRoundFixRichBoxFriendCount) {
				fixRichBoxFriend = GetClampNumber(fixRichBoxFriend, menuSetting.fixRichBoxFriendRoundDigit, out isFixRichBoxFriendOver);
			}
		}

		//
		if (null != m_rptxtRank) {
			// A positive rank is shown as the number followed by "位"; otherwise an image-font
			// glyph is shown.
			if (0 < rankNo) {
				m_rptxtRank.uiText.text = rankNo.ToString() + "位";
			} else {
				int outChar = UGuiImgFontAssetManager.GetExtCharaInfo("out").ExtCharaNo;
				m_rptxtRank.uiText.text = ((char)outChar).ToString();
			}
		}

		//
		int	ptChar		= UGuiImgFontAssetManager.GetExtCharaInfo("pt").ExtCharaNo;

		if (null != m_rptxtEvPointHave) {
			m_rptxtEvPointHave.uiText.text = eventPointHave.ToString() + (char)ptChar;
		}

		if (null != m_rptxtEvPointTotal) {
			m_rptxtEvPointTotal.uiText.text = eventPointTotal.ToString() + (char)ptChar;
		}

		update_state_boss_button();

		// 体力
		for (var idx = 0; idx < m_vbAPs.Count; idx++) {
			// With m_nowAP = 3 and nine views, views 0 to 2 are on and the rest are off.
			m_vbAPs[idx].enabled = (m_nowAP > idx);
		}

		// ワンダーチャンス
		if (m_txtWonderChanceMine != null) {
			m_txtWonderChanceMine.text = GetRichBoxCountText(fixRichBoxMine);
		}

		if (m_txtWonderChanceFriend != null) {
			m_txtWonderChanceFriend.text = GetRichBoxCountText(fixRichBoxFriend, isFixRichBoxFriendMax);
		}

		if (m_vbFixRichBoxMinePlus != null) {
			// The plus markers show only when the matching count was clamped.
			m_vbFixRichBoxMinePlus.enabled		= isFixRichBoxMineOver;
		}

		if (m_vbFixRichBoxFriendPlus != null) {
			m_vbFixRichBoxFriendPlus.enabled	= isFixRichBoxFriendOver;
		}

		if (m_vbFixRichBoxFriendMax != null) {
			m_vbFixRichBoxFriendMax.enabled		= isFixRichBoxFriendMax;
		}

		// ボス
		if (m_absLytExistBoss != null) {
			// The same rule as update_state_boss_button: the normal icon shows only when a boss
			// exists and the rare flag is off.
			m_absLytExistBoss.enabled = m_bExistBoss & !m_bExistRareBoss;
			
			if (m_absLytExistBoss.enabled) {
				m_absLytExistBoss.StartSiblingAnimLoop("lo_");
			}
		}

		// レアボス
		if (m_absLytExistRareBoss != null) {
			m_absLytExistRareBoss.enabled = m_bExistBoss & m_bExistRareBoss;

			if (m_absLytExistRareBoss.enabled) {
				m_absLytExistRareBoss.StartSiblingAnimLoop("lo_");
			}
		}

		if (m_absLytWonderChance != null) {
			// Uses the unclamped sum, so the chance effect loops whenever either count is
			// positive.
			m_absLytWonderChance.enabled = ((m_fixRichBoxMine + m_fixRichBoxFriend) > 0);
			
			if (m_absLytWonderChance.enabled) {
				m_absLytWonderChance.StartSiblingAnimLoop("lo_");
			}
		}

		isRefreshing_ = false;

		yield break;
	}

	//期間限定クエスト時間表示コルーチン
	private IEnumerator co_worker_spquest_time() {
		// With no quest end time, the view is hidden once and the coroutine ends.
		if (m_SpQuestTime < 0) {
			m_vbSpQuestTime.enabled = false;
			yield break;
		}

		while (true) {
			var currentUnixTime = TimeUtility.GetCurrentTime();
			// Updates the text every frame until the end time has passed, then leaves the loop.
			if (m_SpQuestTime < currentUnixTime) {
				break;
			}

			var strRemTime = DyUtility.GetRemainingTimeText(m_SpQuestTime - currentUnixTime);

			m_vbSpQuestTime.enabled = true;
			m_txtSpQuestTime.text   = strRemTime;
			yield return null;
		}
		// Reached only after expiry, so the expired quest's view is hidden.
		m_vbSpQuestTime.enabled = false;
	}


	// ボスとSPボスのボタン状態更新
	private void update_state_boss_button() {
		m_vbBoss.enabled		= m_bExistBoss & !m_bExistRareBoss;
		m_vbRareBoss.enabled	= m_bExistBoss & m_bExistRareBoss;

		// An existing boss gets ForceOffIdle; otherwise the button is set as impossible to touch.
		// Touch is then enabled only when a boss exists.
		if (m_bExistBoss) {
			m_bossBtn.ForceOffIdle();
		} else {
			m_bossBtn.SetImpossibleTouch();
		}

		m_bossBtn.SetEnableTouch(m_bExistBoss);
	}

	// 指数に沿った値を返す
	private int GetClampNumber(int _number, int _maxDigit, out bool _isOver) {
		// Builds 10^_maxDigit - 1. Digit 3 gives 999, so 1200 returns 999 with _isOver true. Digit
		// 0 gives 0, so any positive count is over.
		int		power	= 1;

		for (int i = 0; i < _maxDigit; i++) {
			power *= 10;
		}

		power--;

		_isOver = (power < _number);

		if (_isOver) {
			return power;
		}

		return _number;
	}

	//
	private string GetRichBoxCountText(int _count, bool _isMax = false) {
		// When the message bank is present, the count is put into its "use_choco_num" format;
		// otherwise the bare number is returned.
		if (MessageManager.Instance.IsExistBank("big_event_1101")) {
			string	msg		= MessageManager.Instance.GetMessage("big_event_1101"
																, "use_choco_num");

			return	string.Format(msg, _count);
		}
		
		return _count.ToString();
		
	}	
}

}

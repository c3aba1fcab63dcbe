/*
 * Drives the PvP locker room screen: it reads the player's PvP status from the database singleton
 * on every property access and writes it into serialized UI widgets. Button presses become calls
 * on public Action hooks that the owning screen assigns. InitializeFromLayout must run first,
 * because it builds the AP sprite UV tables and finds the animation root that every transition
 * coroutine uses. Refresh repaints everything and restarts a per-frame countdown coroutine, which
 * invokes onNotifyApRecovered once the current recovery time passes. Button parts listed in
 * m_btnParts call back into the onClick_ methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.Pvp
{
	public class LockerRoomView : UIObject
	{
		[SerializeField] LoadImageIcon	m_uiClassImage;				//!< クラスアイコン.
		[SerializeField] ManualNumberDigit m_uiWinNum;				//!< 勝数.
		[SerializeField] ManualNumberDigit m_uiRestWinNum;			//!< リザルト時連勝数.
		[SerializeField] RawImageEx		m_uiRestWinImage;			//!< 連勝ベース.
		[SerializeField] List<RawImageEx> m_uiApList;				//!< AP.
		[SerializeField] RawImageEx     m_uiApTextImage;			//!< AP番号.
		[SerializeField] RawImageEx		m_uiPlaceImage;				//!< 領地画像.
		[SerializeField] Text			m_uiRecoverTime;			//!< AP回復タイム.
		[SerializeField] RawImageEx		m_uiRevoverBaseImage;		//!< AP回復タイムベース.
		[SerializeField] List<LockerRoomViewBtnParts> m_btnParts;	//!< ボタン一覧.
		
		[SerializeField] ReplaceTextFont m_uiMedalNumTextFont;		//!< メダル枚数.
		[SerializeField] ReplaceTextFont m_uiGoldMedalNumTextFont;	//!< 金メダル枚数.
		[SerializeField] ReplaceTextFont m_uiRankTextFont;			//!< ランク.
		
		/// <summary>
		/// Handle of the running Co_RecoverTimeWork countdown, kept so Co_Refresh can stop it
		/// before starting a new one; set back to null when the countdown ends.
		/// </summary>
		IEnumerator m_recoverTimeWorker;
		/// <summary>
		/// Prefix put before the countdown text; stays empty unless the pvp message bank exists
		/// when the layout is initialized.
		/// </summary>
		string m_recover_time_header = string.Empty;				//!< AP回復ヘッダー.

		// -------------------------.

		/// <summary>
		/// AP情報.
		/// </summary>
		enum AP
		{
			/// <summary>
			/// Each value is an index into m_apUVs, and the enum's member count sets that array's
			/// length.
			/// </summary>
			OFF = 0,
			ON = 1,
			REM = 2,
		}
		
		// UV座標.
		Rect[] m_apUVs;
		/// <summary>
		/// Six UV rects for the AP number image, one for each value 0 to 5.
		/// </summary>
		Rect[] m_apHaveUVs;

		// -------------------------.

		public Action<string> onClick_SystemPopup { get; set; }	//!< 通知ページの表示.
		/// <summary>
		/// Receives the battle cost and the current AP, and is only called when AP covers the cost.
		/// </summary>
		public Action<int, int> onClick_EntrySelect { get; set; }		//!< エントリーページ切替.
		public Action onClick_ApRecover { get; set; }			//!< ApRecover表示.
		public Action onClick_DetailView { get; set; }			//!< 詳細画面表示.
		public Action onClick_GotoExchange { get; set; }		//!< メダル交換画面へ.
		public Action onClick_Camera { get; set; }				//!< 撮影背景選択画面へ.
		/// <summary>
		/// Invoked by Co_RecoverTimeWork after the countdown passes recoverDate, and only when
		/// recoverDate is not negative.
		/// </summary>
		public Action onNotifyApRecovered { get; set; }			//!< AP回復を通知.

		// -------------------------.
		
		/// <summary>
		/// レイアウト初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// レイアウト取得.
			base.InitializeFromLayout( layout, uvMan );

			// アニメーションビュー取得.		
			m_animInOutAbs = (layout.FindViewByExId("root_1_entry_layout_root") as AbsoluteLayout);
			// Puts the root animations into their default state before any appear or show
			// transition runs.
			m_animInOutAbs.StartAllAnimDefault();

			// AP UV計算.
			m_apUVs = new Rect[Utility.EnumCount<AP>()];

			TexUVData uvData = uvMan.GetUVData("ap_ap_on");
			m_apUVs[(int)AP.ON] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

			uvData = uvMan.GetUVData("ap_ap_off");
			m_apUVs[(int)AP.OFF] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

			uvData = uvMan.GetUVData("ap_ap_plus");
			m_apUVs[(int)AP.REM] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

			// UV計算.
			StringBuilder sb = new StringBuilder("entry_num_ap_{0:D2}".Length+8);
			m_apHaveUVs = new Rect[6];
			for(int i=0; i<m_apHaveUVs.Length; ++i)
			{
				// The builder is reused across iterations, so it is cleared before each format;
				// for example, i = 3 gives entry_num_ap_03.
				sb.Clear();
				sb.AppendFormat("entry_num_ap_{0:D2}", i);

				uvData = uvMan.GetUVData(sb.ToString());
				m_apHaveUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			// The header is read only here; if the bank is missing, the countdown shows only the
			// remaining-time text.
			if(Singleton<MessageManager>.Instance.IsExistBank("pvp"))
			{
				MessageBank bank = Singleton<MessageManager>.Instance.GetBank("pvp");
				if(bank != null)
				{
					m_recover_time_header = bank.GetMessageByLabel("pvp_ap_recovertime_header");
				}
			}

			return true;
		}

		/// <summary>
		/// リスタート.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// 処理開始.
			AddRefreshCount();

			// 機能ボタン制御.
			if(null != m_btnParts)
			{
				// Camera buttons are hidden and disabled on every restart, and nothing else in
				// this class turns them back on.
				for(int i=0; i<m_btnParts.Count; ++i)
				{
					// 撮影背景ボタンは無効化しておく.
					if(m_btnParts[i].partsType == LockerRoomViewBtnParts.PartsType.Camera)
					{
						m_btnParts[i].enabled = false;
						m_btnParts[i].SetVisible(false);
					}
				}
			}

			if(null != m_uiMedalNumTextFont)
			{
				// The three font widgets restart one after another, each awaited before the next,
				// so SubRefreshCount runs only after all of them finish.
				yield return StartCoroutine(m_uiMedalNumTextFont.Co_Restart());
			}

			if(null != m_uiGoldMedalNumTextFont)
			{
				yield return StartCoroutine(m_uiGoldMedalNumTextFont.Co_Restart());
			}

			if(null != m_uiRankTextFont)
			{
				yield return StartCoroutine(m_uiRankTextFont.Co_Restart());
			}

			// 処理終了.
			SubRefreshCount();
		}

		/// <summary>
		/// Clear処理.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			// クラスアイコン削除.
			if(null != m_uiClassImage)
			{
				// The class icon image is dropped at once, before the font widgets are cleared in
				// turn.
				m_uiClassImage.RemoveImage();
			}

			if(null != m_uiMedalNumTextFont)
			{
				yield return StartCoroutine(m_uiMedalNumTextFont.Co_Clear());
			}

			if(null != m_uiGoldMedalNumTextFont)
			{
				yield return StartCoroutine(m_uiGoldMedalNumTextFont.Co_Clear());
			}

			if(null != m_uiRankTextFont)
			{
				yield return StartCoroutine(m_uiRankTextFont.Co_Clear());
			}
		}

		// -------------------------.

		// Appear処理.
		protected override IEnumerator Co_AppearMain()
		{
			// Unlike Co_Show, the count drops right after the in-animation starts, without waiting
			// for it to finish.
			AddTransitionCount();

			// 画面表示Start.
			m_animInOutAbs.StartAllAnimIn();
		
			SubTransitionCount();

			yield return null;
		}
		
		// Leave処理.
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			// 画面消去Start.
			m_animInOutAbs.StartAllAnimOut();
		
			yield return null;

			// Drops the stored countdown handle one frame after the out-animation starts.
			m_recoverTimeWorker = null;

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// Show処理.
		/// </summary>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			// Show再生.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			// アニメ待機.
			while(m_animInOutAbs.IsPlaying())
			{
				// Polls once per frame until the animation root reports that nothing is playing.
				yield return null;
			}

			SubTransitionCount();
		}
		
		/// <summary>
		/// Hide処理.
		/// </summary>
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			// Show再生.
			m_animInOutAbs.StartAllAnimGoStop(ANIM_GO_SHOW_LABEL, "st_stop_01");

			// アニメ終了待機.
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		// -------------------------.
		
		/// <summary>
		/// 現在の時間を取得.
		/// </summary>
		long GetNowDate()
		{
			return TimeUtility.GetCurrentTime();
		}

		/// <summary>
		/// AP回復時間リアルタイム処理.
		/// </summary>
		IEnumerator Co_RecoverTimeWork()
		{
			// Counts down each frame while the current time is before recoverDate; recoverDate is
			// read anew from the database on every check, so an updated status moves the target.
			long nowDate = GetNowDate();
			
			string remainDateText = string.Empty;
			string remainMaxDateText = string.Empty;
			
			for(;nowDate < recoverDate;)
			{
				if(recoverMaxDate >= 0)
				{
					long remainMaxDate = recoverMaxDate - nowDate;
					remainMaxDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainMaxDate);
				}

				if(recoverDate >= 0)
				{
					// Example: recoverDate 1000 and nowDate 880 leave 120, which is formatted and
					// shown after the header.
					long remainDate = recoverDate - nowDate;
					
					remainDateText = DyUtility.GetRemainingTimeText_HHMMSS(remainDate);
					
					if(m_uiRecoverTime != null)
					{
						m_uiRecoverTime.text = m_recover_time_header + remainDateText;
					}
					
					yield return null;
					
					nowDate = GetNowDate();
				}
			}
			
			// One frame passes after the target is reached, before the owner is notified and the
			// handle is cleared.
			yield return null;

			// 回復したらAPを再取得して、見た目を補正.
			if(onNotifyApRecovered != null && recoverDate >= 0)
			{
				onNotifyApRecovered();
			}

			m_recoverTimeWorker = null;
		}

		/// <summary>
		/// アリーナデータベース.
		/// </summary>
		PvpDatabase db
		{
			// The status properties below read through this on every access, so nothing is cached
			// here; those that check db return 0 when it is null.
			get { return SingletonBehaviour<Database>.Instance.pvp; }
		}
		
		/// <summary>
		/// AP回復タイム切り替わり時間.
		/// </summary>
		public long recoverDate
		{
			get
			{
				if(null != db) { return db.userStatus.crntApRecoveryTime; }
				return 0;
			}
		}
		
		/// <summary>
		/// AP回復タイム回復MAX時間.
		/// </summary>
		public long recoverMaxDate
		{
			get
			{
				if(null != db) { return db.userStatus.allApRecoveryTime; }
				return 0;
			}
		}

		/// <summary>
		/// 所持AP.
		/// </summary>
		public int ap
		{
			get
			{
				if(null != db) { return db.userStatus.crntAp; }
				return 0;
			}
		}
		
		/// <summary>
		/// AP最大MAX.
		/// </summary>
		public int apMax
		{
			get
			{
				if(null != db) { return db.userStatus.maxAp; }
				return 0;
			}
		}
		
		/// <summary>
		/// AP自動回復上限値.
		/// </summary>
		public int apAutoRecoveryMax
		{
			get
			{
				if(null != db) { return db.userStatus.maxAutoRecoveryAp; }
				return 0;
			}
		}

		/// <summary>
		/// 戦闘に必要なAP.
		/// </summary>
		public int costBattle
		{
			get
			{
				// Fixed at one AP per battle; onClick_Entry compares the current AP against it.
				return 1;
			}
		}

		/// <summary>
		/// プレイヤークラス.
		/// </summary>
		public int pvpClass
		{
			get
			{
				if(null != db) { return db.userStatus.pvpClass; }
				return 0;
			}
		}
		
		/// <summary>
		/// 連勝残り数.
		/// </summary>
		public int restWinNum
		{
			get
			{
				if(null != db) { return db.userStatus.restWinCount; }
				return 0;
			}
		}
		
		/// <summary>
		/// 現在の戦闘数.
		/// </summary>
		public int nowBattleNum
		{
			get
			{
				if(null != db) { return db.userStatus.crntBattleCount; }
				return 0;
			}
		}

		/// <summary>
		/// 現在の勝利数.
		/// </summary>
		public int nowWinNum
		{
			get
			{
				if(null != db) { return db.userStatus.crntWinCount; }
				return 0;
			}
		}
		
		/// <summary>
		/// 総合の勝利数.
		/// </summary>
		public int totalWinNum
		{
			get
			{
				if(null != db) { return db.userStatus.totalWinCount; }
				return 0;
			}
		}

		/// <summary>
		/// 現在の敗北回数.
		/// </summary>
		public int nowLoseNum
		{
			get
			{
				// Losses are derived; for example, 10 battles with 7 wins give 3.
				if(null != db) { return nowBattleNum - nowWinNum; }
				return 0;
			}
		}

		/// <summary>
		/// 現在のAP残り数.
		/// </summary>
		public int nowApRem
		{
			get
			{
				// AP held above the auto-recovery cap; for example, ap 7 with cap 5 gives 2. It is
				// negative when AP is below the cap, so Co_Refresh then draws no REM slots.
				return ap - apAutoRecoveryMax;
			}
		}
		
		/// <summary>
		/// ランク値からランクの文言を取得.
		/// </summary>
		string getRankText(int _rank)
		{
			// Positive ranks become their digits; zero or a negative rank falls back to the common
			// bank's out-of-range label, or to an empty string if that bank is missing.
			if(_rank > 0)
			{
				return _rank.ToString();
			}
			else if(Singleton<MessageManager>.Instance.IsExistBank("common"))
			{
				return Singleton<MessageManager>.Instance.GetMessage("common", "rank_out_range");
			}

			return string.Empty;
		}
		
		/// <summary>
		/// 順位.
		/// </summary>
		public int rank
		{
			get
			{
				if(null != db) { return db.userStatus.rank; }
				return 0;
			}
		}

		/// <summary>
		/// 順位をテキストで取得.
		/// </summary>
		public string rankText
		{
			get
			{
				return getRankText(rank);
			}
		}
				
		/// <summary>
		/// メダル枚数.
		/// </summary>
		public int medal
		{
			get
			{
				if(null != db) { return db.userStatus.haveMedal; }
				return 0;
			}
		}

		/// <summary>
		/// 金メダル枚数.
		/// </summary>
		public int goldMedal
		{
			get
			{
				if(null != db) { return db.userStatus.haveGoldMedal; }
				return 0;
			}
		}

		/// <summary>
		/// 情報を更新.
		/// </summary>
		public void Refresh()
		{
			// Starts the refresh without waiting; Co_Refresh has no yield before its end, so all
			// of its work runs inside this call.
			StartCoroutine(Co_Refresh());
		}

		/// <summary>
		/// 新しい情報で更新.
		/// </summary>
		IEnumerator Co_Refresh()
		{
			isRefreshing_ = true;

			// AP表示.
			int now_ap = ap-1;
			// now_ap is the highest slot index that shows a held point. Example with eight slots,
			// ap 7 and cap 5: nowApRem is 2, so slots 0 and 1 get REM, slots 2 to 6 get ON, and
			// slot 7 stays OFF.
			if(m_uiApList != null)
			{
				for(int i=0; i<m_uiApList.Count; ++i)
				{
					// 標準はoff.
					m_uiApList[i].uvRect = m_apUVs[(int)AP.OFF];
					
					// 残量は紫でon.
					if(nowApRem > i)
					{
						m_uiApList[i].uvRect = m_apUVs[(int)AP.REM];
					}
					// それ以外はon.
					else if(now_ap >= i)
					{
						m_uiApList[i].uvRect = m_apUVs[(int)AP.ON];
					}
				}
			}

			// Blanked here and refilled by the countdown on its first frame, if one starts below.
			m_uiRecoverTime.text = string.Empty;

			// クラスアイコン.
			if(null != m_uiClassImage)
			{
				m_uiClassImage.SetPvpClassImage(pvpClass, TextureLoader.PachType.L);
			}

			// 今までの勝利数.
			if(null != m_uiWinNum)
			{
				m_uiWinNum.SetNumber(totalWinNum);
			}

			if(null != m_uiRestWinImage && null != m_uiRestWinNum)
			{
				// 連勝残り数.
				if(restWinNum <= 0)
				{
					m_uiRestWinImage.enabled = false;
					m_uiRestWinNum.SetEnable(false);
				}
				else
				{
					m_uiRestWinImage.enabled = true;
					m_uiRestWinNum.SetEnable(true);
					m_uiRestWinNum.SetNumber(restWinNum);
				}
			}

			// SetApRefresh decides whether the timer and the Recover buttons are visible.
			SetApRefresh();

			// 回復時間の情報.
			if(m_recoverTimeWorker != null)
			{
				// Stopping the old countdown first leaves at most one running; a negative
				// recoverDate leaves none.
				StopCoroutine(m_recoverTimeWorker);
				m_recoverTimeWorker = null;
			}

			if(recoverDate >= 0)
			{
				m_recoverTimeWorker = Co_RecoverTimeWork();
			}

			if(m_recoverTimeWorker != null)
			{
				StartCoroutine(m_recoverTimeWorker);
			}

			// 順位、メダル情報.			
			if(null != m_uiMedalNumTextFont)
			{
				m_uiMedalNumTextFont.uiText.text = medal.ToString();
			}

			if(null != m_uiGoldMedalNumTextFont)
			{
				m_uiGoldMedalNumTextFont.uiText.text = goldMedal.ToString();
			}

			if(null != m_uiRankTextFont)
			{
				if(rank > 0)
				{
					// Positive ranks are shown as digits followed by a suffix character.
					m_uiRankTextFont.uiText.text = rank.ToString() + "位";
				}
				else
				{
					// Rank 0 or less shows a single glyph: the extended character number
					// registered under out in the image-font assets, cast to a char.
					string text = ((char)UGuiImgFontAssetManager.GetExtCharaInfo("out").ExtCharaNo).ToString();
					
					m_uiRankTextFont.uiText.text = text;
				}
			}

			isRefreshing_ = false;

			yield break;
		}
		
		/// <summary>
		/// AP情報の更新.
		/// </summary>
		public void SetApRefresh()
		{
			// 回復タイム.
			bool is_view = ap < apAutoRecoveryMax;
			
			// The recovery timer is visible only while AP is below the auto-recovery cap, for
			// example ap 4 with cap 5.
			m_uiRevoverBaseImage.enabled = is_view;
			m_uiRecoverTime.enabled = is_view;

			// ap数値.
			if(null != m_uiApTextImage)
			{
				int display_ap = ap;
				
				// AP is clamped into the range 0 to apMax before it indexes m_apHaveUVs; for
				// example, ap 7 with apMax 5 shows 5.
				if(display_ap >= apMax) { display_ap = apMax; }
				if(display_ap < 0) { display_ap = 0; }
				
				m_uiApTextImage.uvRect = m_apHaveUVs[display_ap];
			}

			// 表示回復タイムにある回復ボタンの操作制御.
			bool is_view_button = is_view;
			if(recoverMaxDate < 0)
			{
				is_view_button = false;
			}
			
			if(null != m_btnParts)
			{
				for(int i=0; i<m_btnParts.Count; ++i)
				{
					// Recover buttons follow the same visibility as the timer.
					if(m_btnParts[i].partsType == LockerRoomViewBtnParts.PartsType.Recover)
					{
						m_btnParts[i].enabled = is_view;
						m_btnParts[i].SetVisible(is_view);
					}
				}
			}
		}

		// -------------------------.

		/// <summary>
		/// 詳細画面.
		/// </summary>
		public void onClick_Detail()
		{
			if(onClick_DetailView != null)
			{
				onClick_DetailView();
			}
		}

		/// <summary>
		/// AP回復画面へ飛ぶ.
		/// </summary>
		public void onClick_Recover()
		{
			// Below apMax the recovery screen opens; at or above it, the owner gets the message
			// label to show instead.
			if(ap < apMax)
			{
				if(onClick_ApRecover != null)
				{
					onClick_ApRecover();
				}
			}
			else
			{
				if(onClick_SystemPopup != null)
				{
					onClick_SystemPopup("boss_unnecessary_ap_recovered");
				}
			}
		}

		/// <summary>
		/// メダル交換画面へ飛ぶ.
		/// </summary>
		public void onClick_Exchange()
		{
			if(onClick_GotoExchange != null)
			{
				onClick_GotoExchange();
			}
		}

		public void onClick_CameraView()
		{
			if(onClick_Camera != null)
			{
				onClick_Camera();
			}
		}

		// -------------------------.

		/// <summary>
		/// AP回復のチェック.
		/// </summary>
		IEnumerator Co_BattleApNotEnoughPopup(Action<bool> _callback)
		{
			string msg = null;
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("pvp");
			string text_id = string.Empty;
			// With no pvp bank the coroutine ends without calling _callback, so
			// Co_BattleApNotEnough keeps its default of true and still invokes onClick_ApRecover.
			if(msgBank == null)
			{
				yield break;
			}

			msg = msgBank.GetMessageByLabel("pvp_entry_not_enough_ap");

			// システムダイアログ開く.
			bool isYes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;
			
			// The shared system popup gets two buttons, No first and Yes second, which is why
			// index 1 counts as yes below.
			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body,PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No,PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty,msg);
			
			sysPop.onClick = (int _idx)=>
			{
				// Each handler clears itself on its first call, so later uses of the shared popup
				// do not run it again.
				sysPop.onClick = null;
				isYes = _idx == 1;
			};
			
			// The choice is reported from onClosed, so _callback sees the value onClick recorded;
			// closing without a click reports false.
			sysPop.onClosed = () => 
			{
				sysPop.onClosed = null;

				if(_callback != null)
				{
					_callback(isYes);
				}
			};
			
			sysPop.Open();
			
			// Keeps this coroutine alive until the popup hides, so the caller's yield waits for
			// the user.
			while(sysPop.visible)
			{
				yield return null;
			}
		}

		/// <summary>
		/// AP不足ポップアップからユーザが同意しAP回復画面へ.
		/// </summary>
		IEnumerator Co_BattleApNotEnough()
		{
			bool isRecover = true;
			yield return StartCoroutine(Co_BattleApNotEnoughPopup((bool ret) => { isRecover = ret; } ));

			if(isRecover)
			{
				// AP回復.
				if(onClick_ApRecover != null)
				{
					onClick_ApRecover();
				}
			}
		}

		/// <summary>
		/// エントリー.
		/// </summary>
		public void onClick_Entry()
		{
			// With ap below costBattle, that is 0 or less, the not-enough-AP dialog runs instead.
			if(ap >= costBattle)
			{
				if(onClick_EntrySelect != null)
				{
					onClick_EntrySelect(costBattle, ap);
				}
			}
			else
			{
				StartCoroutine(Co_BattleApNotEnough());
			}
		}

		// -------------------------.
	}
}

/*
 * Runs the boss menu of this event. On start it fetches boss info from the server in the
 * background, makes sure the message bank, event assets and short event are loaded, and on entry
 * picks the BGM and a talk section based on whether the boss is still present.
 * m_e_netresult_on_menu_start tracks that fetch: entry waits while it is Working, and exit runs
 * the base exit transition only after Success. The view's expiry and AP-recovery notifications
 * refetch boss info and refresh the view. Execute clicks check AP against costs and lead either to
 * a confirm popup and the Formation menu, or to an AP recovery popup.
 */
using Database = LandeLor.Game.Common.Database;
using UIAssetManager = LandeLor.Game.Common.UIAssetManager;
using OpenEventSettingAssetManager = LandeLor.Game.Common.OpenEventSettingAssetManager;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1051
{
	public class BossMenu : BaseMenu
	{
		private OpenEventSoundSetting m_sound_settings;	//SE用の変数
		/// <summary>
		/// Checked at entry together with the boss's remaining time to decide whether to show the
		/// escaped-boss popup.
		/// </summary>
		private bool mAppearBoss4RootFlag = false;//終了したボスメニュー時に、Start時に続行できなかったかどうかの判定用

		/// <summary>
		/// Working while Co_RequestBossInfo runs, then Success or Fail; it stays None until the
		/// first request.
		/// </summary>
		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;
		private string m_boss_area_id = string.Empty;
		/// <summary>
		/// Null while a request is in flight and after a failed one, so the handlers that need it
		/// return early.
		/// </summary>
		private NetEventGetSpaBossInfo.bossInfoData m_bossinfo = null;

		private BossMenuView m_myView = null;
		/// <summary>
		/// Casts m_menuView to BossMenuView on first use and caches the result.
		/// </summary>
		private BossMenuView myView
		{
			get
			{
				if (m_myView == null)
				{
					m_myView = m_menuView as BossMenuView;
				}
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());

			// Wires the view's timer notifications so that boss expiry and AP recovery each
			// trigger a refetch.
			myView.onNotifyTimeExpired = OnNotifyTimeExpired;
            myView.onNotifyApRecovered = OnNotifyApRecovered;
		}

		protected override IEnumerator ExecuteStart()
		{
			yield return StartCoroutine(base.ExecuteStart());

			//バトル前のBOSS情報要求
			StartCoroutine(Co_RequestBossInfo());

			//開催中しか遷移してこないので普通にDBからイベントデータ取得
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			// The first transition argument, if any, is the boss area ID that is later written
			// into the sortie data; it must be a string or the cast throws.
			if (TransitionArgs != null && 0 < TransitionArgs.Length)
			{
				m_boss_area_id = (string)TransitionArgs[0];
			}

			//今は直アクセスで行くことはないですが、再読み込みできるように
			if (!MessageManager.Instance.IsExistBank("big_event_1051"))
			{
				MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1051);
				while (MessageLoader.Instance.IsLoading)
				{
					yield return null;
				}
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart(joinEvData.EventID, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
				{
					assets = s;
				}
			);
			// Blocks until LoadStart's callback delivers the asset set.
			while (assets == null)
				yield return null;

			//イベント用アセットからOpenEventSoundSettingを保持する
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

			//メインメニューのBGは消しておく
			DyScene.Instance.MenuBG.isShow = false;

			//ショートイベントの読み込みと再生を行う
			yield return StartCoroutine(Co_ShortEventLoad());
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			//BOSSメニューのStartでの情報受信が終わるのを待つ
			while (m_e_netresult_on_menu_start == eNetResult.Working)
			{
				yield return null;
			}

			OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_BossMenu");
			// Without a BGM entry, no BGM call is made.
			if (bgmSetting != null)
			{
				DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
			}

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			string event_name = "SECTION_ONSEN_BOSS_00";
			bool isNowBossAppearFlag = false;

			// A positive remaining time means the boss is present: section 01 is used instead of
			// 00, and the escape popup below is not shown.
			if (myView.GetBossRemainTime() > 0)
			{
				event_name = "SECTION_ONSEN_BOSS_01";
				isNowBossAppearFlag = true;
			}

			talkMgr.SetShortEventSection(event_name);

			GameManager.FadeIn(0.4f);

			myView.Refresh();

			//ボス出現状態からこのメニューに進もうとしたが、戦闘遷移直前に
			//ボスが消えた場合のエラー。
			if (mAppearBoss4RootFlag && isNowBossAppearFlag == false)
			{
				open_evnet_system_popup("boss_escape_already");
			}

			yield return StartCoroutine(base.ExecuteEntryTransition());
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			// The base exit transition runs only if the start-time fetch succeeded; the short
			// event is finished in every case.
			if (m_e_netresult_on_menu_start == eNetResult.Success)
			{
				yield return StartCoroutine(base.ExecuteExitTransition());
			}

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.FinishShortEvent();
			while (talkMgr.IsInFinishShortEvent)
			{
				yield return null;
			}
		}

		/// <summary>
		/// ショートイベントをロードします
		/// </summary>
		IEnumerator Co_ShortEventLoad()
		{
			// Single-element lists holding 0 are passed as the member and weapon lists.
			List<int> members = new List<int>(new int[1]);
			List<int> weapons = new List<int>(new int[1]);

			DyTalkManager talkMgr = DyScene.Instance.TalkManager;
			talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1051BossMenu, members, weapons);
			while (talkMgr.IsLoadingShortEvent)
			{
				yield return null;
			}
		}

		private IEnumerator Co_RequestBossInfo()
		{
			SchoolDatabase sdb						= SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData			= sdb.joinOpenEventData;
			m_e_netresult_on_menu_start				= eNetResult.Working;
			int evId								= joinEvData.EventID;

			// Touch through SetEnableApply(1, ...) is off during the request and is turned back on
			// in both the failure and the success paths.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

			// Cleared before sending, so a failed request leaves it null.
			m_bossinfo								= null;
			NetEventGetSpaBossInfo netSpaBossInfo	= new NetEventGetSpaBossInfo(evId);
			yield return StartCoroutine(Co_RequestNet(netSpaBossInfo));
			if (isLatestRequestNetSuccess == false)
			{
				m_e_netresult_on_menu_start			= eNetResult.Fail;
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
				yield break;
			}
			m_e_netresult_on_menu_start				= eNetResult.Success;
			// The view and this menu are given the same retData reference.
			myView.bossInfo							= netSpaBossInfo.retData;
			m_bossinfo								= netSpaBossInfo.retData;
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
		}
		private IEnumerator Co_TimeExpired()
		{
			yield return StartCoroutine(Co_RequestBossInfo());

			// Null here means the refetch failed, so nothing more is done.
			if (m_bossinfo == null)
			{
				yield break;
			}

			// A negative escape date means the boss has left: the player is told, the short event
			// is finished, and the menu returns to the previous one.
			if (m_bossinfo.retBossEscapeDate < 0)
			{
				open_evnet_system_popup("boss_menu_escape_already");
				DyTalkManager talkMgr = DyScene.Instance.TalkManager;
				talkMgr.FinishShortEvent();
				while (talkMgr.IsInFinishShortEvent)
				{
					yield return null;
				}
				MenuTransition(UIAssetManager.Type.PREV, true);
			}
			else
			{
				myView.Refresh();
				// Waits until the view clears isRefreshing_ after Refresh.
				while (myView.isRefreshing_ == true)
				{
					yield return null;
				}
			}
		}

		//消失時間来たときの処理
		public void OnNotifyTimeExpired()
		{
			StartCoroutine(Co_TimeExpired());
		}

		//スタミナ回復時間来たときの処理
		private IEnumerator Co_ApRecovered()
		{
			yield return StartCoroutine(Co_RequestBossInfo());
			// Unlike Co_TimeExpired, this refreshes the view whether or not the refetch succeeded.
			myView.Refresh();
			while (myView.isRefreshing_ == true)
			{
				yield return null;
			}
			yield break;
		}

		//スタミナ回復時間来たときの処理
		public void OnNotifyApRecovered()
		{
			StartCoroutine(Co_ApRecovered());
		}

		/// <summary>
		/// バトルの確認ポップアップを表示します
		/// </summary>
		IEnumerator Co_BattleConfirmPopup(BaseMenuBtnParts.CategoryType _category, int _cost, int _ap, System.Action<bool> _callback)
		{
			string msg = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1051");
			string text_id = string.Empty;
			// Only the two battle categories map to a label; any other category keeps an empty
			// label.
			switch (_category)
			{
				case BaseMenuBtnParts.CategoryType.BossBattle:
					text_id = "boss_battle_confirm";
					break;

				case BaseMenuBtnParts.CategoryType.BossPowerBattle:
					text_id = "boss_power_battle_confirm";
					break;
			}

			if (msgBank == null)
			{
				yield break;
			}

			msg = msgBank.GetMessageByLabel(text_id, 0);
			// The cost is inserted as argument {0} of the confirm text.
			msg = string.Format(msg, _cost);

			bool isYes = false;
			PopupWindow sysPopup = GameManager.Instance.systemPopup;
			sysPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPopup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPopup.SetupText(string.Empty, msg);

			sysPopup.onClick = (int _idx) =>
			{
				sysPopup.onClick = null;

				isYes = (_idx == 1) ? true : false;
			};

			sysPopup.onClosed = () =>
			{
				sysPopup.onClosed = null;

				if (_callback != null)
				{
					_callback(isYes);
				}
			};

			sysPopup.Open();
			// Keeps the caller waiting until the popup is no longer visible.
			while (sysPopup.visible)
				yield return null;
		}

		/// <summary>
		/// 説明ポップアップ表示
		/// </summary>
		public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
			switch (_cate)
			{
				case BaseMenuBtnParts.CategoryType.Boss:
					{
						open_evnet_system_popup("Detail_BossMenu");
					}
					break;
			}
		}

		/// <summary>
		/// 実行ボタン
		/// </summary>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			// Nothing runs until boss info has been fetched successfully.
			if (m_bossinfo == null)
			{
				return;
			}
			switch (_cate)
			{
				// スタミナ回復
				case BaseMenuBtnParts.CategoryType.ApRecover:
					{
						// Recovery is offered only when AP is below the maximum; otherwise a
						// message says recovery is not needed.
						if(m_bossinfo.retAp < m_bossinfo.retApMax)
						{
							on_click_ap_recover(_cate);
						}
						else
						{
							// スタミナ余ってるよ
							open_evnet_system_popup("boss_unnecessary_ap_recovered");
						}
					}
					break;
				// 討伐戦・決戦討伐戦 
				case BaseMenuBtnParts.CategoryType.BossBattle:
				case BaseMenuBtnParts.CategoryType.BossPowerBattle:
					{
						// Each battle type has its own cost. For example, with AP 3 and a cost of
						// 5, the player is offered recovery instead of the battle.
						int cost = (_cate == BaseMenuBtnParts.CategoryType.BossBattle) ? m_bossinfo.retCostBattle : m_bossinfo.retCostPowerBattle;
						if(m_bossinfo.retAp >= cost)
						{
							on_click_battle(_cate, cost, m_bossinfo.retAp);
						}
						else
						{
							// スタミナ不足
							StartCoroutine(co_battle_ap_not_enough(_cate));
						}
					}
					break;
			}
		}

		/// <summary>
		/// バトルボタンが押された時の処理
		/// 討伐戦・決戦討伐戦の行動
		/// </summary>
		private void on_click_battle(BaseMenuBtnParts.CategoryType _category, int _cost, int _ap)
		{
			StartCoroutine(co_click_battle(_category, _cost, _ap));
		}
		private IEnumerator co_click_battle(BaseMenuBtnParts.CategoryType _category, int _cost, int _ap)
		{
			bool isBattle = true;
			yield return StartCoroutine(Co_BattleConfirmPopup(_category, _cost, _ap,
					(bool ret) =>
					{
						isBattle = ret;
					}
				)
			);

			if (!isBattle)
			{
				yield break;
			}

			// Only the power battle sets the sortie's full-throttle flag.
			bool is_full = (_category == BaseMenuBtnParts.CategoryType.BossPowerBattle);
			onclick_area(is_full);
		}

		/// <summary>
		/// スタミナが足りなかった時の処理
		/// </summary>
		private IEnumerator co_battle_ap_not_enough(BaseMenuBtnParts.CategoryType _category)
		{
			bool isRecover = true;
			yield return StartCoroutine(co_battle_ap_no_enough_popup(
				(bool ret) =>
					{
						isRecover = ret;
					}
				)
			);

			// Accepting the shortage popup opens recovery: full recovery for a power battle,
			// normal recovery otherwise.
			if (isRecover)
			{
				BaseMenuBtnParts.CategoryType cate = BaseMenuBtnParts.CategoryType.ApRecover;
				if(_category == BaseMenuBtnParts.CategoryType.BossPowerBattle)
				{
					cate = BaseMenuBtnParts.CategoryType.ApFullRecover;
				}

				on_click_ap_recover(cate);
			}
		}

		/// <summary>
		/// スタミナ不足を促すポップアップを表示
		/// </summary>
		private IEnumerator co_battle_ap_no_enough_popup(System.Action<bool> _callback)
		{
			string msg = null;
			MessageBank msgBank = MessageManager.Instance.GetBank("big_event_1051");
			string text_id = string.Empty;
					
			if (msgBank == null)
			{
				yield break;
			}

			msg = msgBank.GetMessageByLabel("boss_not_enough_ap", 0);

			bool isYes = false;
			PopupWindow sysPopup = GameManager.Instance.systemPopup;
			sysPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPopup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPopup.SetupText(string.Empty, msg);

			sysPopup.onClick = (int _idx) =>
			{
				sysPopup.onClick = null;

				isYes = (_idx == 1) ? true : false;
			};

			sysPopup.onClosed = () =>
			{
				sysPopup.onClosed = null;

				if (_callback != null)
				{
					_callback(isYes);
				}
			};

			sysPopup.Open();
			while (sysPopup.visible)
				yield return null;
		}


		/// <summary>
		/// スタミナジェム使用時の処理
		/// AP回復・AP満タン回復ボタンが押された時の行動
		/// </summary>
		public void on_click_ap_recover(BaseMenuBtnParts.CategoryType _category)
		{
			StartCoroutine(co_click_ap_recover(_category));
		}

		private IEnumerator co_click_ap_recover(BaseMenuBtnParts.CategoryType _category)
		{
			// A new RecoverPopupWindow component is added to this GameObject for each recovery.
			RecoverPopupWindow recover_popup = gameObject.AddComponent<RecoverPopupWindow>();

			RecoverPopupWindow.RecoverType rType = RecoverPopupWindow.RecoverType.RecoverAP;
			if (_category == BaseMenuBtnParts.CategoryType.ApFullRecover)
			{
				rType = RecoverPopupWindow.RecoverType.RecoverAPFull;
				// Full recovery asks for enough items to cover the gap: AP 4 of a maximum of 10
				// asks for 6.
				recover_popup.NeedItemNum = m_bossinfo.retApMax - m_bossinfo.retAp;
			}
			recover_popup.mRecoverType = rType;
			recover_popup.ApRecoverItemID = 5000010;
			recover_popup.Open();
				
			// Waits for the popup to close before checking its outcome.
			while (recover_popup.mVisible)
			{
				yield return null;
			}

			if (recover_popup.isSuccess)
			{
				// A successful recovery refetches boss info and refreshes the view.
				yield return StartCoroutine(Co_ApRecovered());
			}
			else if (recover_popup.mFailedType == RecoverPopupWindow.FailedType.EventEnd)
			{
			}
		}

		/// <summary>
		/// クリック時のエリア選択に遷移する処理
		/// 討伐戦と決戦討伐戦の行動
		/// </summary>
		private void onclick_area(bool _is_full)
		{
			SortieData sortieData	= SingletonBehaviour<Database>.Instance.school.sortieData;

			// The boss area from the transition arguments becomes the play area, and the shooter
			// is set to return to the event root menu afterwards.
			sortieData.playAreaID.areaID	= this.m_boss_area_id;
			SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(UIAssetManager.Type.EvBig1051RootMenu, null);

			sortieData.isFullThrottle = _is_full;
			// Goes through MenuTransition, so a second click before the next start does nothing.
			MenuTransition(UIAssetManager.Type.Formation, true);
		}

		private enum eNetResult
		{
			None = 0,		///< 未処理
			Working,		///< 通信中
			Success,		///< 成功した
			Fail,			///< 失敗した
		}
	}
}

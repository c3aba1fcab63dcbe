/*
 * Drives an event root menu from startup to exit. On start it runs a chain of network requests in
 * the background while it loads the event's message bank and setting assets. The entry transition
 * waits for that chain, fills the view with its results, and plays either the normal appearance or
 * a boss encounter sequence, then starts BGM and slides in the common menu. After entry,
 * Co_StartExecute runs a follow-up request, refreshes the view and tries notifications. Button
 * handlers start transitions, worker coroutines or description popups, and each handler is ignored
 * once a next transition has been called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy.EventBig1081 {
	public class RootMenu : BaseMenu {
		public RootMenu() :
			base() {
		}

		/// <summary>
		/// State of the startup request chain: None before it starts, Working while it runs,
		/// Success only after all four requests succeed, and Fail at the first failed request.
		/// </summary>
		private enum eNetResult {
			None,
			Working,
			Success,
			Fail
		}

		/// <summary>
		/// Written by co_networking_on_menu_startup and read by the entry and exit transitions.
		/// Entry waits while this is Working, and only Success lets entry fill the view or lets
		/// exit play the leave animations.
		/// </summary>
		private eNetResult m_e_netresult_on_menu_start;

		private MenuSetting m_menuSetting;
		private OpenEventSoundSetting m_sound_settings;
		/// <summary>
		/// Set only after the whole startup chain succeeds; Co_StartExecute and co_worker_use_choco
		/// replace it with refetched data.
		/// </summary>
		private LandeLor.Net.NetEventGetValentineInfo m_netValentineInfo;
		private LandeLor.Net.NetEventGetRanking m_netRank;

		private RootMenuView m_myView;
		/// <summary>
		/// Casts m_menuView to RootMenuView on first access and caches the result; if the view is
		/// another type the cast gives null and is retried on the next access.
		/// </summary>
		private RootMenuView myView {
			get {
				if(null == m_myView) { m_myView = m_menuView as RootMenuView; }
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteSetup() {
			yield return StartCoroutine(base.ExecuteSetup());
		}

		protected override IEnumerator ExecuteStart() {
			// Not awaited, so the requests run alongside the base start and the asset loading
			// below. The coroutine sets the state to Working before its first yield, so the state
			// is already Working when this call returns.
			StartCoroutine(co_networking_on_menu_startup());

			yield return StartCoroutine(base.ExecuteStart());

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;


			// The bank is requested only when it is not registered yet, and the loop checks
			// IsLoading every frame until loading ends.
			if(!Singleton<MessageManager>.Instance.IsExistBank("big_event_1081")) {
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1081);

				while(SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
					yield return null;
				}
			}

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The callback fills assets, and the loop polls every frame until it is non-null, so
			// this start does not finish until the load callback delivers an object.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(joinEvData.EventID, (ass) => {
				assets = ass;
			});
			while(assets == null) {
				yield return null;
			}

			// Both assets are looked up by name and cast with as, so a wrong type gives null.
			// Registering the extra sounds here is paired with UnRegisterExtraSe in
			// ExecuteExitTransition.
			m_menuSetting = assets.GetAssetObject("MenuSetting") as MenuSetting;
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			OpenEventSoundSetting.RegisterExtraSe(m_sound_settings);

			
		}

		protected override IEnumerator ExecuteEntryTransition() {
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// Holds the entry until the startup chain leaves Working; on Fail only the fade-in
			// below runs and no part of the menu is shown.
			while(m_e_netresult_on_menu_start == eNetResult.Working) { yield return null; }

			GameManager.FadeIn(0.4f);

			if(m_e_netresult_on_menu_start == eNetResult.Success) {
				myView.menuSetting = m_menuSetting;
				myView.SetRankingInfo(m_netRank);
				myView.SetValentineInfo(m_netValentineInfo);
				myView.Refresh();
				// Waits for the view to finish refreshing before any appearance animation or sound
				// starts.
				while(myView.isRefreshing_) { yield return null; }

				// エンカウント演出で遷移しているならば
				// BGMを変えない
				bool bPlayEncount = false;
				// Encounter mode needs both a non-empty boss area and a first-rare flag equal to
				// 1. For example, a non-empty area with flag 0 takes the normal path.
				if(m_netValentineInfo.retBossArea.Length > 0 && 
					m_netValentineInfo.retFlagRareBossFirst == 1) {
					bPlayEncount = true;
				}

				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");

				// In normal mode the common menu slides in and BGM starts before the main
				// appearance; in encounter mode the same two steps run only after the encounter
				// animation has ended.
				if(!bPlayEncount) {
					// コモンメニューフェードイン
					if(comMenu != null) {
						comMenu.slideMgr.Appear();
					}
					// BGM再生
					if(bgmSetting != null) {
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}

				// 通常のメニュー演出再生
				if(m_menuView != null) {
					m_menuView.AppearMain();
					while(m_menuView.isPlayTransition) {
						yield return null;
					}
				}

				// エンカウント
				if(bPlayEncount) {
					bool bEndPlay = false;
					// The callback sets bEndPlay. The rare encounter sound starts right after the
					// animation begins, and the loop below waits for the callback.
					m_myView.PlayEncountBoss(() => {
						bEndPlay = true;
					});


					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
					OpenEventSoundSetting.PlaySimple(m_sound_settings, seSetting);

					while(!bEndPlay) {
						yield return null;
					}

					// コモンメニューフェードイン
					if(comMenu != null) {
						comMenu.slideMgr.Appear();
					}
					// BGM再生
					if(bgmSetting != null) {
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}



				// Not awaited, so the entry transition ends while the follow-up request and the
				// notifications continue.
				StartCoroutine(Co_StartExecute());
			}
		}


		/// <summary>
		/// Clears the common menu's back handler, then resolves the destination. Leave animations
		/// run only when startup succeeded. Sound unregistering and the setting cleanup at the end
		/// run whatever the startup result.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition() {
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.onClickBack = null;

			UIAssetManager.Type nxtTrans = nextTransition;
			// PREV is resolved to the current transition so that the switch below compares against
			// the real destination.
			if(nxtTrans == UIAssetManager.Type.PREV) {
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			if(m_e_netresult_on_menu_start == eNetResult.Success) {
				bool bLeaveCommenu = false;
				// The battle menu also fades the screen out. The battle menu, quest select and
				// event detail all take the common menu with them, so it slides out here.
				switch(nxtTrans) {
				case UIAssetManager.Type.EvCmnApBattleMenu:
					GameManager.FadeOut(0.4f);
					bLeaveCommenu = true;
					break;
				case UIAssetManager.Type.QuestSelect:
				case UIAssetManager.Type.EventBigDetail:
					bLeaveCommenu = true;
					break;
				}

				// コモンメニューは次のメニューへ任せて、先にスライドアウト
				if(bLeaveCommenu) {
					// The slide-out starts before the view animations so they run together; the
					// wait at the end of this block blocks only after the view has left.
					DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
				}

				if(IsVisible && m_menuView != null) {
					// メニュー演出
					m_menuView.LeaveSub();			// サブメニュー先に消す
					while(m_menuView.isPlayTransition) { yield return null; }

					m_menuView.LeaveMain();			// 次にメインメニュー消す
					while(m_menuView.isPlayTransition) { yield return null; }
				}

				if(bLeaveCommenu) {
					while(DyScene.Instance.CommonMenu4Menu.slideMgr.isShow) { yield return null; }
				}
			}

			// Unregisters once and clears the reference, so a later exit does not unregister the
			// same settings again.
			if(null != m_sound_settings) {
				OpenEventSoundSetting.UnRegisterExtraSe(m_sound_settings);
				m_sound_settings = null;
			}

			// データ破棄
			myView.menuSetting = null;
			m_menuSetting = null;
		}

		/// <summary>
		/// Runs after the entry transition with touch input disabled around each request. The
		/// treasure request's code decides the path: any code other than SUCCESS and
		/// EVENT_NOT_TREASURE goes to error handling and stops. SUCCESS refetches the event info
		/// and refreshes the view. EVENT_NOT_TREASURE skips the refetch. Both of these then start
		/// the notifications. User info is updated whatever the code is.
		/// </summary>
		private IEnumerator Co_StartExecute() {
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;

			// チョコイベントの通信がある為、タッチ管理を切る
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
				false);

			// イベントチョコ入手通信
			LandeLor.Net.NetConst.ReturnCode returnCode = LandeLor.Net.NetConst.ReturnCode.SUCCESS;
			// returnCode starts as SUCCESS, so if the callback never sets it, the refetch path
			// below runs.
			yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(
				sdb.joinOpenEventData.EventID,
				(_returnnCode) => { returnCode = _returnnCode; }));
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,true);

			// プレイヤー情報更新
			comMenu.UpdateUserInfo();

			// エラー対応
			if(returnCode != LandeLor.Net.NetConst.ReturnCode.SUCCESS &&
				returnCode != LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE) {
				// The error handler is not awaited, and the coroutine ends here, so no refetch and
				// no notification follow.
				StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
				yield break;
			}

			if(returnCode != LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE) {
				// チョコイベントの通信がある為、タッチ管理を切る
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
					MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
					false);

				// チョコイベント再反映
				JoinOpenEventData joinEvData = sdb.joinOpenEventData;
				// Built without the second constructor argument that the startup request passes.
				LandeLor.Net.NetEventGetValentineInfo netValentineInfo = new LandeLor.Net.NetEventGetValentineInfo(joinEvData.EventID);
				yield return StartCoroutine(Co_RequestNet(netValentineInfo));
				// If the refetch fails, the earlier m_netValentineInfo and view are kept, and
				// touch is still re-enabled below.
				if(isLatestRequestNetSuccess) {
					m_netValentineInfo = netValentineInfo;
					myView.SetValentineInfo(m_netValentineInfo);
					myView.Refresh();
					while(myView.isRefreshing_) { yield return null; }
				}

				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
					MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
					true);
			}

			// おしらせ
			StartCoroutine(co_worker_try_notify());
		}

		/// <summary>
		/// Clears the held results first so no stale data outlives a failed run. It then runs four
		/// requests in order: event info, event status with the second argument true, ranking with
		/// an empty string, and a character condition list. The first failure sets Fail and stops.
		/// Results go into the fields only after all four succeed, so partial results are never
		/// seen.
		/// </summary>
		private IEnumerator co_networking_on_menu_startup() {
			m_netValentineInfo      = null;
			m_netRank               = null;

			SchoolDatabase sdb      = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			m_e_netresult_on_menu_start = eNetResult.Working;

			int evId = joinEvData.EventID;

			// ギミック開放状況も確認する
			LandeLor.Net.NetEventGetEvent netEvent = new LandeLor.Net.NetEventGetEvent(LandeLor.Net.NetEventGetEvent.SceneType.EventHome);
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if(!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// チョコ獲得状況
			LandeLor.Net.NetEventGetValentineInfo netValentineInfo = 
				new LandeLor.Net.NetEventGetValentineInfo(evId, true);
			yield return StartCoroutine(Co_RequestNet(netValentineInfo));
			if(!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// ランキング
			LandeLor.Net.NetEventGetRanking netRank = new LandeLor.Net.NetEventGetRanking(evId, string.Empty);
			yield return StartCoroutine(Co_RequestNet(netRank));
			if(!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// 服ガチャ
			yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterConditionList()));
			if(!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// ここまで来れば成功
			m_netValentineInfo = netValentineInfo;
			m_netRank = netRank;
			m_e_netresult_on_menu_start = eNetResult.Success;
		}

		/// <summary>
		/// Touch stays disabled from the start of TryNotify until its completion callback runs; if
		/// that callback never runs, touch is not re-enabled.
		/// </summary>
		private IEnumerator co_worker_try_notify() {
			// チョコイベントの通信がある為、タッチ管理を切る
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
				false);

			// サポートフレンド依頼
			bool doneNotifyInfo = false;
			NotifyInfoWindow.TryNotify(
				() => { doneNotifyInfo = true; });
			while(!doneNotifyInfo) {
				yield return null;
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
				true);

		}

		/// <summary>
		/// Requests the friend history with touch disabled. On success it opens a window over the
		/// menu with the history list and waits for it to close. Touch is re-enabled whether or not
		/// the request succeeded. A transition follows only if the window reported one; after a
		/// failed request endTransition stays UNDEFINED and nothing happens.
		/// </summary>
		private IEnumerator co_worker_open_friend_choco_history() {
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
				false);

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			int evId = joinEvData.EventID;
			LandeLor.Net.NetFriendGetEffectFriendHist netFriend = new LandeLor.Net.NetFriendGetEffectFriendHist(evId);
			yield return StartCoroutine(Co_RequestNet(netFriend));

			UIAssetManager.Type endTransition = UIAssetManager.Type.UNDEFINED;
			if(isLatestRequestNetSuccess) {
				bool flagEndWindow = false;
				SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1081FriendChoco, (_window) => {
					FriendChocoWindow ctrlWindow = _window as FriendChocoWindow;
					ctrlWindow.ChocoMemList = netFriend.retHistoryList;
					// Runs on close: it keeps the window's chosen end transition, releases the
					// window's list and its own handler, and ends the wait below.
					ctrlWindow.onClosed = () => {
						endTransition = ctrlWindow.EndTransition;
						flagEndWindow = true;

						ctrlWindow.ChocoMemList = null;
						ctrlWindow.onClosed = null;
					};
				});
				// 終了待機
				do {
					yield return null;
				} while(!flagEndWindow);
			}

			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
				true);

			// ウィンドウの終了演出に合わせて遷移する
			if(endTransition != UIAssetManager.Type.UNDEFINED) {
				MenuTransition(endTransition, false);
			}
		}

		/// <summary>
		/// The held count decides the path. With a positive count the user confirms, then a use
		/// request, a refetch, a result popup and a view refresh run in that order. With zero or
		/// less, a warning popup runs instead, and a positive answer goes to the shop through
		/// OnClick_Transition.
		/// </summary>
		private IEnumerator co_worker_use_choco() {
			// チョコID
			int chocoID = 5000014;
			// With no event info held yet, the count is 0, so the warning path is taken.
			int haveChocoNum = (m_netValentineInfo != null) ? m_netValentineInfo.retHaveFriendChocoQuantity : 0;

			if(haveChocoNum > 0) {
				// チョコ使用確認ダイアログ
				bool bEndPopup = false;
				bool bUseChoco = false;
				open_event_confirm_popup("use_choco_confirm", chocoID, haveChocoNum,
					(b) => {
						bEndPopup = true;
						bUseChoco = b;
					});

				do {
					yield return null;
				} while(!bEndPopup);


				// 使用
				if(bUseChoco) {
					// 通信の為、一時タッチ制御を切る
					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
						MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
						false);

					// Touch is re-enabled right after this request, whatever its result.
					LandeLor.Net.NetEventUseEventItem net = new LandeLor.Net.NetEventUseEventItem(5000014, false);
					yield return StartCoroutine(Co_RequestNet(net));

					SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
						MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
						true);

					// If the use request fails, there is no refetch and no popup, and the view
					// stays as it was.
					if(isLatestRequestNetSuccess) {
						SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
						JoinOpenEventData joinEvData = sdb.joinOpenEventData;

						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
							MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
							false);


						// チョコイベント状態の再取得
						LandeLor.Net.NetEventGetValentineInfo netValentineInfo = new LandeLor.Net.NetEventGetValentineInfo(joinEvData.EventID);
						yield return StartCoroutine(Co_RequestNet(netValentineInfo));



						SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
							MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
							true);

						// The refetched info stays in a local until the result popup closes, and
						// only then becomes the field and refreshes the view; if the refetch
						// fails, the view keeps the earlier info.
						if(isLatestRequestNetSuccess) {
							// アイテム使用した報告
							bEndPopup = false;
							open_evnet_system_popup("use_choco_result",
								() => { bEndPopup = true; });

							do {
								yield return null;
							} while(!bEndPopup);

							SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
								MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
								false);

							// チョコイベント再反映
							m_netValentineInfo = netValentineInfo;
							myView.SetValentineInfo(m_netValentineInfo);
							myView.Refresh();
							while(myView.isRefreshing_) { yield return null; }

							SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
								MenuTouchManager.ExclusionControl.EXC_REVERSE_INPUT_REASON_NETWORKING,
								true);
						}
					}
				}
			}
			else {
				// 警告：
				bool bEndPopup = false;
				bool bGoShop = false;
				open_event_confirm_popup("use_choco_warning_short", chocoID, haveChocoNum,
					(b) => {
						bEndPopup = true;
						bGoShop = b;
					});

				do {
					yield return null;
				} while(!bEndPopup);

				// A positive answer to the warning means going to the shop.
				if(bGoShop) {
					OnClick_Transition(BaseMenuBtnParts.CategoryType.Shop);
				}
			}
		}


		/// <summary>
		/// Maps a category to its menu transition; categories not listed do nothing.
		/// </summary>
		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat) {
			if(IsCallNextTransition) {
				return;
			}

			switch(_cat) {
			case BaseMenuBtnParts.CategoryType.Patrol:
				MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu);
				break;
			case BaseMenuBtnParts.CategoryType.StageNml:
				MenuTransition(UIAssetManager.Type.EvBig1081StageMenu);
				break;
			case BaseMenuBtnParts.CategoryType.ApBattle:
				SchoolDatabase sdb_AP = SingletonBehaviour<Database>.Instance.school;
				// This menu's transition name is recorded as the return target before leaving for
				// battle.
				sdb_AP.SetReturnMenuFromShooter(transitionName);
				// Reads the held event info and passes the boss area and rare flag as transition
				// arguments.
				string strArea = string.Copy(m_netValentineInfo.retBossArea);
				int flagExistRareBoss = m_netValentineInfo.retFlagExistRareBoss;
				MenuTransition(UIAssetManager.Type.EvCmnApBattleMenu, false,
					flagExistRareBoss, strArea);
				break;
			case BaseMenuBtnParts.CategoryType.Customize:
				// Customize and Customize2 both open Enhance with the joined event ID, and differ
				// only in Costume versus Weapon.
				MenuTransition(
					UIAssetManager.Type.Enhance, false,
					EnhSelView.UseType.Costume,
					SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID
					);
				break;
			case BaseMenuBtnParts.CategoryType.Customize2:
				MenuTransition(
					UIAssetManager.Type.Enhance, false,
					EnhSelView.UseType.Weapon,
					SingletonBehaviour<Database>.Instance.school.joinOpenEventData.EventID
					);
				break;
			case BaseMenuBtnParts.CategoryType.Shop:
				MenuTransition(
					UIAssetManager.Type.Shop, true
				);
				break;
			case BaseMenuBtnParts.CategoryType.Detail:
				MenuTransition(
					UIAssetManager.Type.EventBigDetail, true,
					1081, 0L, 0L);
				break;
			}
		}


		/// <summary>
		/// History and item use each run as a worker coroutine; other categories are ignored.
		/// </summary>
		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) {
			if(IsCallNextTransition) {
				return;
			}

			switch(_cate) {
			case BaseMenuBtnParts.CategoryType.History:
				StartCoroutine(co_worker_open_friend_choco_history());
				break;
			case BaseMenuBtnParts.CategoryType.UseChoco:
				StartCoroutine(co_worker_use_choco());
				break;
			}
		}


		/// <summary>
		/// Each listed category opens its description popup by message key; other categories do
		/// nothing.
		/// </summary>
		public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat) {
			if(IsCallNextTransition == false) {
				switch(_cat) {
				case BaseMenuBtnParts.CategoryType.Patrol:
					open_evnet_system_popup("Detail_Patrol");
					break;
				case BaseMenuBtnParts.CategoryType.StageNml:
					open_evnet_system_popup("Detail_Normal");
					break;
				case BaseMenuBtnParts.CategoryType.ApBattle:
					open_evnet_system_popup("Detail_Boss");
					break;
				case BaseMenuBtnParts.CategoryType.Choco:
					open_evnet_system_popup("Detail_Friend");
					break;
				}
			}
		}
	}
}

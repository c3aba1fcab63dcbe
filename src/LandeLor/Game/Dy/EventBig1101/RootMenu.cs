/*
 * Drives the event's root menu screen through its start, entry and exit phases. Start launches a
 * server fetch coroutine that runs alongside message, asset and sound loading. The entry
 * transition waits on the shared m_e_netresult_on_menu_start flag before it hands the fetched info
 * and ranking to the view and chooses between a plain appearance and a boss encounter. After
 * entry, a chain of coroutines tries a bulk treasure draw, refetches info when something was
 * drawn, then shows notifications, with touch channel 1 disabled around each step. Button handlers
 * route to other screens or open the friend history window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;
using DyCmn = LandeLor.Game.Common.DefinitionCommon;
using DyI2d = LanbeTix.I2DSpriteCtrl;

namespace LandeLor.Game.Dy.EventBig1101
{
	/// <summary>
	/// rootメニュークラス.
	/// </summary>
	public class RootMenu : BaseMenu
	{
		/// <summary>
		/// Shared by the startup fetch and both transitions. Entry setup and the exit animations
		/// run only when it reads Success.
		/// </summary>
		private eNetResult m_e_netresult_on_menu_start = eNetResult.None;

		// セッティング
		private MenuSetting m_menuSetting = null;
		// サウンド
		private OpenEventSoundSetting m_sound_settings = null;

		// 情報取得系.
		private NetEventGetAliceInfo m_netAliceInfo = null;
		private NetEventGetRanking m_netRank = null;


		private RootMenuView m_myView = null;
		/// <summary>
		/// Casts the base view to RootMenuView on first use and caches it; it is null if the view
		/// is of another type.
		/// </summary>
		private RootMenuView myView
		{
			get
			{
				if( null == m_myView )
				{
					m_myView = m_menuView as RootMenuView;
				}

				return m_myView;
			}
		}
		
		public RootMenu()
		{
		}

		protected override IEnumerator ExecuteSetup()
		{
			yield return StartCoroutine(base.ExecuteSetup());
		}

		protected override IEnumerator ExecuteStart()
		{
			// 通信開始.
			StartCoroutine(co_networking_on_menu_startup());

			yield return StartCoroutine(base.ExecuteStart());

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			// メッセージ
			if( !Singleton<MessageManager>.Instance.IsExistBank( "big_event_1101" ) )
			{
				MessageLoader.Instance.Request( MessageLoader.eSheet.big_event_1101 );
				// Requested only when the bank is absent, so a later start skips the load.
				while( MessageLoader.Instance.IsLoading ){ yield return null; }
			}

			// アセット.
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			OpenEventSettingAssetManager.Instance.LoadStart(joinEvData.EventID, (_assets) => { assets = _assets; });
			// Polls until the load callback hands back the asset set; if it never delivers a
			// non-null set, start never completes.
			while( null == assets ){ yield return null; }
			
			// menu
			m_menuSetting = assets.GetAssetObject( "MenuSetting" ) as MenuSetting;
			
			// サウンド
			m_sound_settings = assets.GetAssetObject( "OpenEventSoundSetting" ) as OpenEventSoundSetting;
			// Paired with the unregister in ExecuteExitTransition.
			OpenEventSoundSetting.RegisterExtraSe( m_sound_settings );
		}

		/// <summary>
		/// エントリートランジションを実行する.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// 情報待ち
			while( m_e_netresult_on_menu_start == eNetResult.Working ){ yield return null; }
			// Fades in whatever the fetch result; on Fail nothing below runs, so the view gets no
			// info and the post-start chain never starts.
			GameManager.FadeIn();
			// 通信成功時
			if( m_e_netresult_on_menu_start == eNetResult.Success )
			{
				// 登録情報.
				myView.menuSetting = m_menuSetting;
				// These fields are set only after all four startup requests succeeded.
				myView.SetRankingInfo( m_netRank );
				myView.SetAliceInfo( m_netAliceInfo );
				myView.Refresh();
				while( myView.isRefreshing_ ){ yield return null; }

				// イベント発生チェック
				bool bPlayEncount = false;
				bool bEncountRareBoss = false;
				// An encounter plays only when a boss area string is present and the
				// first-appearance flag is not None; Rare picks the rare variant. For example, an
				// empty boss area skips the encounter even with a Rare flag.
				if( 0 < m_netAliceInfo.retBossArea.Length && NetEventGetAliceInfo.BossFirstType.None != m_netAliceInfo.retFlagBossFirst )
				{
					bPlayEncount = true;
					bEncountRareBoss = NetEventGetAliceInfo.BossFirstType.Rare == m_netAliceInfo.retFlagBossFirst;
				}

				// 共通メニュー取得
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

				// サウンド再生
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");

				// BOSS出現前の時は、共通演出を進行しない.
				if( !bPlayEncount )
				{
					// 共通出現演出実行
					if( null != comMenu )
					{
						// Without an encounter the shared menu slides in and BGM starts before the
						// main animation; with one, both wait until the encounter animation has
						// finished.
						comMenu.slideMgr.Appear();
					}

					// bgm再開
					if( null != bgmSetting )
					{
						DyScene.Instance.PlayBGM(bgmSetting.BgmID);
					}
				}

				// メイン演出.
				if( null != m_menuView )
				{
					m_menuView.AppearMain();
					// The main appearance must finish before any encounter animation starts.
					while( m_menuView.isPlayTransition ){ yield return null; }
				}

				// BOSS出現演出.
				if( bPlayEncount )
				{
					bool bEndPlay = false;
					// The completion callback sets bEndPlay, which the loop below polls while the
					// rare-encounter SE plays.
					m_myView.PlayEncountBoss( bEncountRareBoss, () =>
					{
						bEndPlay = true;
					});
					// SE
					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("Se_EncountRare");
					OpenEventSoundSetting.PlaySimple( m_sound_settings, seSetting );
					while( false == bEndPlay )
					{
						yield return null;
					}

					// 共通出現演出実行
					if( null != comMenu )
					{
						comMenu.slideMgr.Appear();
					}

					// bgm再開
					if( null != bgmSetting )
					{
						DyScene.Instance.PlayBGM(bgmSetting.BgmID);
					}
				}

				// 通信終了後起動処理（一括引きタイパンチェック、通知確認など）
				StartCoroutine(Co_StartExecute());
			}
		}

		/// <summary>
		/// エグジットトランジションを実行する.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// メニューのボタン発動不可能に.
			{
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				// Clearing the back handler stops the common menu's back button from firing
				// another transition while this one runs.
				comMenu.onClickBack = null;
			}

			// 遷移先の画面をチェック.
			UIAssetManager.Type nxtTrans = nextTransition;
			if( UIAssetManager.Type.PREV == nxtTrans )
			{
				// PREV is resolved to the actual destination so the switch below sees a concrete
				// screen type.
				nxtTrans = TransitionRoot.GetCrntTransition();
			}

			// 通知確認が終わっている場合のみ場面遷移演出.
			if( m_e_netresult_on_menu_start == eNetResult.Success )
			{
				// 退場の演出
				bool bLeaveCommenu = false;
				// Only the battle menu fades out. It, quest select and event detail also slide the
				// common menu away; any other destination leaves it shown.
				switch( nxtTrans )
				{
					case UIAssetManager.Type.EvCmnApBattleMenu:
						GameManager.FadeOut();
						bLeaveCommenu = true;
						break;
					case UIAssetManager.Type.QuestSelect:
					case UIAssetManager.Type.EventBigDetail:
						bLeaveCommenu = true;
						break;
				}

				// 共通演出退場.
				if( bLeaveCommenu )
				{
					DyScene.Instance.CommonMenu4Menu.slideMgr.Leave();
				}

				// メニュー演出退場.
				if( IsVisible && null != m_menuView )
				{
					// Sub parts leave first, then main parts, each waited to completion so the
					// animations don't overlap.
					m_menuView.LeaveSub();
					while( m_menuView.isPlayTransition ){ yield return null; }
					m_menuView.LeaveMain();
					while( m_menuView.isPlayTransition ){ yield return null; }
				}

				// 共通演出待ち.
				if( bLeaveCommenu )
				{
					// Waits for the common menu to finish hiding after the menu view has left.
					while( DyScene.Instance.CommonMenu4Menu.slideMgr.isShow )
					{
						yield return null;
					}
				}
			}

			// サウンド.
			if( null != m_sound_settings )
			{
				// Runs even after a failed fetch; skipped only if the sound settings were never
				// loaded.
				OpenEventSoundSetting.UnRegisterExtraSe( m_sound_settings );
				m_sound_settings = null;
			}

			// 登録情報.
			myView.menuSetting = null;
			m_menuSetting = null;
		}

		// 通信（menuをロードして起動後.）
		IEnumerator co_networking_on_menu_startup()
		{
			// データを初期化.
			m_netAliceInfo = null;
			m_netRank = null;

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			// 結果初期化.
			m_e_netresult_on_menu_start = eNetResult.Working;
			int evId = joinEvData.EventID;

			// GET EVENT
			{
				// The four requests run one after another; the first failure sets Fail and stops
				// the rest.
				NetEventGetEvent netEvent = new NetEventGetEvent( NetEventGetEvent.SceneType.EventHome );
				yield return StartCoroutine(Co_RequestNet(netEvent));
				// 失敗終了.
				if( !isLatestRequestNetSuccess )
				{
					m_e_netresult_on_menu_start = eNetResult.Fail;
					yield break;
				}
			}
			// サーバーから、シナリオ進行情報を取得する
			{
				NetEventGetAliceInfo netSengokuInfo = new NetEventGetAliceInfo( evId, true );
				yield return StartCoroutine(Co_RequestNet(netSengokuInfo));
				// 失敗終了.
				if( !isLatestRequestNetSuccess )
				{
					m_e_netresult_on_menu_start = eNetResult.Fail;
					yield break;
				}

				// ランキング取得.
				NetEventGetRanking netRank = new NetEventGetRanking( evId );
				yield return StartCoroutine(Co_RequestNet(netRank));
				// 失敗終了.
				if( !isLatestRequestNetSuccess )
				{
					m_e_netresult_on_menu_start = eNetResult.Fail;
					yield break;
				}

				// GET CHARACTER CONDITION
				{
					NetClosetGetCharacterConditionList netCharaCondition = new NetClosetGetCharacterConditionList();
					yield return StartCoroutine(Co_RequestNet(netCharaCondition));
					// 失敗終了.
					if( !isLatestRequestNetSuccess )
					{
						m_e_netresult_on_menu_start = eNetResult.Fail;
						yield break;
					}
				}

				// Results are stored only after every request succeeded, so the view never
				// receives a partial set.
				m_netAliceInfo = netSengokuInfo;
				m_netRank = netRank;

				// 結果成功.
				m_e_netresult_on_menu_start = eNetResult.Success;
			}
		}

		// エントリートランジション後の起動処理.
		IEnumerator Co_StartExecute()
		{
			// CommonMenu
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;

			SchoolDatabase sdb = Database.Instance.school;

			// 一括引き可能なら一括引き処理.
			MenuTouchManager.Instance.SetEnableApply(1, false);
			NetConst.ReturnCode returnCode = NetConst.ReturnCode.SUCCESS;
			yield return StartCoroutine(  EvBigTreasureWindow.Co_TryTreasure(
			                            	sdb.joinOpenEventData.EventID
												, (_returnnCode) => { returnCode = _returnnCode; }
			                          ) );
			MenuTouchManager.Instance.SetEnableApply(1, true);
			// 所持情報を更新
			comMenu.UpdateUserInfo();

			// エラーハンドリング
			if( returnCode != NetConst.ReturnCode.SUCCESS && returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE )
			{
				// catch exception.
				StartCoroutine(Co_CatchNetExceptionError(returnCode));

				// Any code other than SUCCESS or EVENT_NOT_TREASURE goes to the error handler and
				// ends here, so notifications are not checked.
				yield break;
			}

			// 一括引きしていたら、所持情報を更新
			if( returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE )
			{
				// Reached only on SUCCESS, when something was drawn; info is refetched so the view
				// reflects it. If the refetch fails, the earlier info stays shown.
				MenuTouchManager.Instance.SetEnableApply(1, false);

				JoinOpenEventData joinEvData = sdb.joinOpenEventData;

				// サーバーから、シナリオ進行情報を取得する.
				NetEventGetAliceInfo netAliceInfo = new NetEventGetAliceInfo( joinEvData.EventID );
				yield return StartCoroutine(Co_RequestNet(netAliceInfo));
				// 情報取得失敗していなければ.
				if( isLatestRequestNetSuccess )
				{
					// 情報セット.
					m_netAliceInfo = netAliceInfo;
					myView.SetAliceInfo( m_netAliceInfo );
					myView.Refresh();
					while( myView.isRefreshing_ ){ yield return null; }
				}

				MenuTouchManager.Instance.SetEnableApply(1, true);
			}

			// 通知情報を確認していく.
			StartCoroutine(co_worker_try_notify());
		}

		IEnumerator co_worker_try_notify()
		{
			MenuTouchManager.Instance.SetEnableApply(1, false);

			// 通知情報があれば表示.
			bool doneNotifyInfo = false;
			// The completion callback sets the flag; input stays disabled until the notify flow
			// finishes.
			NotifyInfoWindow.TryNotify( () => { doneNotifyInfo = true; } );
			while( !doneNotifyInfo )
			{
				yield return null;
			}

			MenuTouchManager.Instance.SetEnableApply(1, true);
		}

		IEnumerator co_worker_open_friend_history()
		{
			MenuTouchManager.Instance.SetEnableApply(1, false);

			SchoolDatabase sdb = Database.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			int evId = joinEvData.EventID;

			// 通信でフレンド履歴を取得する.
			NetFriendGetEffectFriendHist netFriend = new NetFriendGetEffectFriendHist(evId);
			// If this request fails, no window opens and endTrnasition stays UNDEFINED, so input
			// is just re-enabled.
			yield return StartCoroutine(Co_RequestNet(netFriend));

			UIAssetManager.Type endTrnasition = UIAssetManager.Type.UNDEFINED;
			// 通信が成功していたら次へ.
			if( isLatestRequestNetSuccess )
			{
				bool flagEndWindow = false;

				// 実行開始.
				WindowManager.Instance.OpenOver(UIAssetManager.Type.EvBig1101FriendHistoryWindow, (_window) =>
				{
					// onClosed records the destination the window chose, releases the wait loop
					// and clears the window's list and handler.
					FriendHistoryWindow ctrlWindow = _window as FriendHistoryWindow;
					// 履歴情報を登録.
					ctrlWindow.HistoryMemList = netFriend.retHistoryList;
					// 閉じた時に処理.
					ctrlWindow.onClosed = () =>
					{
						// 次の画面
						endTrnasition = ctrlWindow.EndTransition;
						// フラグを折る.
						flagEndWindow = true;
						// 閉じた時でのアクションを削除.
						ctrlWindow.HistoryMemList = null;
						ctrlWindow.onClosed = null;
					};
				});

				// ウィンドウ待ち.
				do
				{
					// The do-while yields at least one frame before it checks the flag.
					yield return null;
				}
				while( false == flagEndWindow );
			}

			MenuTouchManager.Instance.SetEnableApply(1, true);

			// 終了後、別の画面に行く時.
			if( endTrnasition != UIAssetManager.Type.UNDEFINED )
			{
				// Moves on only when the window chose a destination.
				MenuTransition( endTrnasition, false );
			}
		}

		public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
		{
			// Ignores clicks once a transition has been requested, so a second tap can't start
			// another one.
			if( IsCallNextTransition ){ return; }

			SchoolDatabase sdb = Database.Instance.school;
			int evId = sdb.joinOpenEventData.EventID;

			switch( _cat )
			{
				// TRP パトロール
				case BaseMenuBtnParts.CategoryType.Patrol:			MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu, false);		break;
				// 通常ステージ
				case BaseMenuBtnParts.CategoryType.StageNml:		MenuTransition(UIAssetManager.Type.EvBig1101StageMenu, false, m_netAliceInfo);	break;
				// ボス
				case BaseMenuBtnParts.CategoryType.Boss:
					{
						// sortie構造体情報書き換えるので、返り値登録.
						sdb.SetReturnMenuFromShooter(transitionName);
						// 情報保持
						string stringBossArea = string.Copy( m_netAliceInfo.retBossArea );	// 現在殴るBOSSを記憶.
						// The boss area and flag are read here and passed as the battle menu's
						// transition arguments.
						int extraFlag = m_netAliceInfo.retFlagExistBoss;					// 残り撃破数フラグ.
						// 遷移(デッキ選択で行うため、入室初期化は行わないよう設定)
						MenuTransition(
							  UIAssetManager.Type.EvCmnApBattleMenu, false
							, extraFlag		// 残り撃破数フラグ.
							, stringBossArea// 現在殴るBOSS.
						);

						break;
					}
				// 衣装強化
				case BaseMenuBtnParts.CategoryType.Customize:
					// Costume and weapon enhancement share the Enhance screen and differ only in
					// the use type argument.
					MenuTransition(UIAssetManager.Type.Enhance, false, EnhSelView.UseType.Costume, Database.Instance.school.joinOpenEventData.EventID);	break;
				// 武器強化
				case BaseMenuBtnParts.CategoryType.Customize2:
					MenuTransition(UIAssetManager.Type.Enhance, false, EnhSelView.UseType.Weapon, Database.Instance.school.joinOpenEventData.EventID);	break;
				// 購入
				case BaseMenuBtnParts.CategoryType.Shop:			MenuTransition(UIAssetManager.Type.Shop, true);							break;
				// スキルポイント交換所
				case BaseMenuBtnParts.CategoryType.Exchange:		MenuTransition(UIAssetManager.Type.ShopPtRoot, true, ExchangeShopType.Event, evId, (int)0);	break;
				// イベント詳細・履歴へ
				case BaseMenuBtnParts.CategoryType.Detail:			MenuTransition(UIAssetManager.Type.EventBigDetail, true, evId, (long)0, (long)0);	break;
			}
		}

		public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
			// Same guard as OnClick_Transition.
			if( IsCallNextTransition ){ return; }

			switch( _cate )
			{
				// イベントの履歴(フレンド雇用)
				case BaseMenuBtnParts.CategoryType.History:
					// 情報取得からのウィンドウ.
					StartCoroutine( co_worker_open_friend_history() );
					break;
			}
		}

		public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat)
		{
			// Same guard as OnClick_Transition.
			if( IsCallNextTransition ){ return; }

			switch( _cat )
			{
				// TRP パトロール
				case BaseMenuBtnParts.CategoryType.Patrol:		open_evnet_system_popup("Detail_Patrol");	break;
				// 通常ステージ
				case BaseMenuBtnParts.CategoryType.StageNml:	open_evnet_system_popup("Detail_Normal");	break;
				// ボス
				case BaseMenuBtnParts.CategoryType.Boss:		open_evnet_system_popup("Detail_Boss");		break;
			}
		}

		// 通信結果.
		private enum eNetResult
		{
			None,
			Working,
			Success,
			Fail,
		}
	}
}

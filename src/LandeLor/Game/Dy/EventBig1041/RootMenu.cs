/*
 * Runs the event's main menu. Setup routes the view's transition and description clicks to this
 * menu, and start launches a server request chain alongside loading the message bank and sound
 * settings. The request chain and the transitions share m_e_netresult_on_menu_start, which moves
 * from Working to Success or Fail. Entry waits for that result and fills and animates the view
 * only on Success. Exit slides the common menu away for some destinations, removes the view in
 * reverse order and unregisters the extra sound effects added at start.
 */
using System.Collections;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1041 {
	/// <summary>
	/// 夏・メインストーリー メインメニュー
	/// </summary>
	public class RootMenu : BaseMenu {
		// ローカル定義
		private enum eNetResult {
			None = 0,
			Working,
			Success,
			Fail,
		}
		private OpenEventSoundSetting m_sound_settings;
		/// <summary>
		/// Set by co_networking_on_menu_startup: Working while its requests run, Fail at the first
		/// failed request, and Success after all four succeed.
		/// </summary>
		private eNetResult m_e_netresult_on_menu_start;
		private Net.NetEventGetSpaInfo m_netSpaInfo;
		private Net.NetEventGetRanking m_netRank;
		/// <summary>
		/// Ticket count shown on the view. It is reset to 0 at start so a failed request leaves 0,
		/// set from the spa info on success, and re-read from user data after the shop closes.
		/// </summary>
		private int m_have_ticket;

		/// <summary>
		/// Casts the shared m_menuView to RootMenuView and caches it. It stays null, and is retried
		/// on each access, while the view is another type.
		/// </summary>
		private RootMenuView myView {
			get {
				if (m_myView == null) {
					m_myView = m_menuView as RootMenuView;
				}
				return m_myView;
			}
		}
		private RootMenuView m_myView;

		public RootMenu() {
		}

		protected override IEnumerator ExecuteSetup() {
			yield return StartCoroutine(base.ExecuteSetup());

			// イベントハンドラー
			myView.onClickTransition = new System.Action<BaseMenuBtnParts.CategoryType>(this.OnClick_Transition);
			myView.onClickDescription = new System.Action<BaseMenuBtnParts.CategoryType>(this.OnClick_Description);
		}
		protected override IEnumerator ExecuteStart() {
			// メニュー開始時通信
			StartCoroutine(co_networking_on_menu_startup());
			m_have_ticket = 0;	// ネットがダメだった時に0を表示する

			yield return StartCoroutine(base.ExecuteStart());
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;

			// メッセージ
			if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1041")) {
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1041);
				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
					yield return null;
				}
			}
			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(
				joinEvData.EventID,
				s => { assets = s; }
			);
			// assets stays null until the load callback fires, so this loop polls once per frame
			// until then.
			while (assets == null) {
				yield return null;
			}
			m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
			// The sound effects registered here are unregistered in ExecuteExitTransition.
			OpenEventSoundSetting.RegisterExtraSe(m_sound_settings);
		}
		protected override IEnumerator ExecuteEntryTransition() {
			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			SortieData sortieData = sdb.sortieData;

			// ネット結果待ち
			while (m_e_netresult_on_menu_start == eNetResult.Working) {
				yield return null;
			}

			GameManager.FadeIn(
				0.4f
				);
			
			if (m_e_netresult_on_menu_start == eNetResult.Success) {
				m_have_ticket = m_netSpaInfo.retActiveEventItemNum;
				myView.SetRankingInfo(m_netRank);
				myView.SetSpaInfo(m_netSpaInfo);
				myView.Refresh();
				while (myView.isRefreshing_) { yield return null; }
				
				// The encounter plays only when both rare-boss flags equal 1. In that case the
				// common menu slide-in and the BGM are held back until the encounter animation
				// ends.
				bool bPlayEncount = false;
				if (m_netSpaInfo.retFlagExistRareBoss == 1
					&& m_netSpaInfo.retFlagRareBossFirst == 1) {
					bPlayEncount = true;
				}
				
				CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
				OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");
				
				if( !bPlayEncount ){
					// 登場イベントで無い時はここで登場する
					if( comMenu != null ){
						comMenu.slideMgr.Appear(null);
					}		

					if( bgmSetting != null ){
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}
				
				// The main part appears first and the sub part after it, and each waits until the
				// view's transition has finished.
				if (m_menuView != null) {
					m_menuView.AppearMain();
					while (m_menuView.isPlayTransition) { yield return null; }

					m_menuView.AppearSub();
					while (m_menuView.isPlayTransition) { yield return null; }
				}

				if (bPlayEncount) {
					bool bEndPlay = false;
					m_myView.PlayEncountBoss(()=>{
						bEndPlay = true;
					});

					// The encounter sound starts right after the animation. The loop below then
					// waits for the animation's completion callback.
					OpenEventSoundSetting.Data seSetting = m_sound_settings.GetSoundSetting("EncountRare");
					OpenEventSoundSetting.PlaySimple(m_sound_settings, seSetting);

					while (!bEndPlay) {
						yield return null;
					}

					if( comMenu != null ){
						comMenu.slideMgr.Appear(null);
					}		
					
					if( bgmSetting != null ){
						DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
					}
				}
				
			}
		}

		protected override IEnumerator ExecuteExitTransition() {
			// PREV is resolved to the current transition so the switch below sees an actual
			// destination.
			UIAssetManager.Type nxtTrans = nextTransition;
			if (nxtTrans == UIAssetManager.Type.PREV) {
				nxtTrans = TransitionRoot.GetCrntTransition();
			}
			// The exit animation runs only after a successful startup, while sound unregistering
			// at the end runs in either case.
			if (m_e_netresult_on_menu_start == eNetResult.Success) {
				bool bLeaveCommenu = false;
				// Going to the boss menu fades out and slides the common menu away. Quest select
				// and event detail only slide it away, and other destinations keep it.
				switch (nxtTrans) {
				case UIAssetManager.Type.EvBig1041BossMenu:
					GameManager.FadeOut(0.4f);
					bLeaveCommenu = true;
					break;
				case UIAssetManager.Type.QuestSelect:
				case UIAssetManager.Type.EventBigDetail:
					bLeaveCommenu = true;
					break;
				}
				
				// The slide-out starts before the view leaves so both play together. Its end is
				// awaited only after the view has finished.
				if ( bLeaveCommenu ){
					DyScene.Instance.CommonMenu4Menu.slideMgr.Leave( null );
				}

				if (IsVisible && m_menuView != null) {
					m_menuView.LeaveSub();
					while (m_menuView.isPlayTransition) { yield return null; }

					m_menuView.LeaveMain();
					while (m_menuView.isPlayTransition) { yield return null; }
				}

				if ( bLeaveCommenu ) {
					while( DyScene.Instance.CommonMenu4Menu.slideMgr.isShow ){
						yield return null;
					}
				}
				
				
			}

			if (null != m_sound_settings) {
				OpenEventSoundSetting.UnRegisterExtraSe(m_sound_settings);
			}
		}


		// サーバー送受信
		// メニュー起動時の通信
		// サーバーAPI発行順、結果について注目度高し
		private IEnumerator co_networking_on_menu_startup() {
			// Clears earlier results so a failed run leaves both null.
			m_netSpaInfo = null;
			m_netRank = null;

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			JoinOpenEventData joinEvData = sdb.joinOpenEventData;
			m_e_netresult_on_menu_start = eNetResult.Working;

			int evId = joinEvData.EventID;

			// The requests run one after another: event, spa info, ranking, then character
			// conditions. The first failure sets Fail and skips the rest.
			Net.NetEventGetEvent netEvent = new Net.NetEventGetEvent(Net.NetEventGetEvent.SceneType.None);
			yield return StartCoroutine(Co_RequestNet(netEvent));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			//受け取るのを最後にする。
			Net.NetEventGetSpaInfo netSpaInfo = new Net.NetEventGetSpaInfo(evId);
			yield return StartCoroutine(Co_RequestNet(netSpaInfo));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			Net.NetEventGetRanking netRank = new Net.NetEventGetRanking(evId,string.Empty);
			yield return StartCoroutine(Co_RequestNet(netRank));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// キャラの味方になる条件と、夏スパ編成に必要なのでダウンロードしておく。
			// ここでダウンロードしておかないと、メモリ管理の都合でキャラの味方になる条件取得で
			// 前回ダウンロードした場合でも死ぬ
			yield return StartCoroutine(Co_RequestNet(
				new Net.NetClosetGetCharacterConditionList()));
			if (!isLatestRequestNetSuccess) {
				m_e_netresult_on_menu_start = eNetResult.Fail;
				yield break;
			}

			// Results are stored only after every request succeeds, so the view never gets a
			// partial set.
			m_netSpaInfo = netSpaInfo;
			m_netRank = netRank;
			m_e_netresult_on_menu_start = eNetResult.Success;
		}

		// エリアへ移動
		public void OnClick_Transition(int _cat) {
			// The integer overload casts to the category and reuses the same dispatch; for example
			// 3 becomes Boss.
			BaseMenuBtnParts.CategoryType cat = (BaseMenuBtnParts.CategoryType)_cat;
			OnClick_Transition(cat);
		}

		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat) {
			switch (_cat) {
				case BaseMenuBtnParts.CategoryType.StageNml:
					DyScene.Instance.MenuTransition(
						UIAssetManager.Type.EvBig1041Stage1,
						false,
						null);
					break;

				case BaseMenuBtnParts.CategoryType.StageRare:
					DyScene.Instance.MenuTransition(
						UIAssetManager.Type.EvBig1041Stage3,
						false,
						null);
					break;
				case BaseMenuBtnParts.CategoryType.Boss: {
						// The boss menu receives true only when the rare-boss flag equals 1.
						bool isRare = 1 == m_netSpaInfo.retFlagExistRareBoss;
						DyScene.Instance.MenuTransition(
						UIAssetManager.Type.EvBig1041BossMenu,
						false,
						new object[] { isRare }
						);
						break;
					}
				case BaseMenuBtnParts.CategoryType.Onsen:
					{
						// A negative active event type shows a warning. Otherwise, holding a
						// ticket leads to a confirm popup and having none leads to an offer to
						// open the shop.
						if (m_netSpaInfo.retActiveEventType < 0) {
							//チケット本日は使えない
							open_evnet_system_popup("warning_active_onsen_disable");
						} else if (0 < m_have_ticket) {
							open_event_confirm_popup("confirm_active_onsen", (bool _isYes) => {
								if (_isYes) {
									// On yes, the spa info's active character IDs become the
									// transition argument, and group generation is requested
									// first.
									int[] charaID_ts = m_netSpaInfo.retActiveEventCharaIDs.ToArray();
									DyScene.Instance.IsNeedGenerateGroup = true;
									// 夏スパ決定イベントを飛ばす場合はこの引数を消す
									DyScene.Instance.MenuTransition(
									UIAssetManager.Type.ActiveSpa,
									true,
									new object[] { charaID_ts }
									);
		}
							});
						} else {
							open_event_confirm_popup("warning_active_onsen_item", (bool _ret) =>
							{
								if (_ret)
								{
									// ショップへカーソル移動
									LanbeTix.SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(
										UIAssetManager.Type.ShopWindow,
										(_window) =>
										{
											var ctrlWindow = _window as ShopWindow;
											ctrlWindow.onClosed = () =>
											{
												// The close handler clears itself before re-reading
												// the ticket count, so it runs once per shop
												// opening.
												ctrlWindow.onClosed = null;
												// ショップが閉じたらアイテム個数設定
												m_have_ticket = Database.Instance.user.GetOwnDataQuantity(5000008);
												myView.RefreshEventTicketNum(m_have_ticket);
											};
										}
									);
								}
							});
						}
					}

					break;

				case BaseMenuBtnParts.CategoryType.Detail:
					DyScene.Instance.MenuTransition(
						UIAssetManager.Type.EventBigDetail,
						true,
						new object[] { 1041/*グループID*/ ,0L ,0L }
						);
					break;
			}
		}

		// 説明
		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cat) {
			// Only Onsen and Boss have description popups; other categories do nothing.
			switch (_cat) {
				case BaseMenuBtnParts.CategoryType.Onsen:
					open_evnet_system_popup("Detail_Onsen");
					break;

				case BaseMenuBtnParts.CategoryType.Boss:
					open_evnet_system_popup("Detail_Boss");
					break;
			}
		}
	}
}

/*
 * Runs the root menu of an event screen as a QuestMenuBase scene. ExecuteSetup binds the view's
 * button actions once. ExecuteStart points the sortie data at this event's first stage, fetches
 * stage and item data, loads the event's sound setting and message bank, and collects the
 * Normal-difficulty areas. ExecuteEntryTransition then draws those areas and starts the BGM.
 * Tapping an area fills the sortie data and moves to Formation. The room button either confirms
 * and fetches the active-event character, or offers the shop when no item is owned, and
 * m_doTransActiveEvent decides whether leaving fades out or restores the menu background.
 */
namespace LandeLor.Game.Dy.EventPic3001 {
	using System.Collections;
	using System.Collections.Generic;
	using LanbeTix;
	using LandeLor.Game.Common;
	using LandeLor.Net;

	/// <summary>
	/// 「ストーリー・エピソードを選ぶ」ルートメニュー.
	/// </summary>
	public class RootMenu : QuestMenuBase {

		/// <summary>
		/// サウンド設定.
		/// </summary>
		OpenEventSoundSetting m_soundSetting;

		/// <summary>
		/// 表示用のエリア情報リスト.
		/// </summary>
		List<NetBattleGetStage.AreaData> m_areaDataList;

		/// <summary>
		/// アクティブイベントの会話開始にトランジションするか.
		/// </summary>
		bool m_doTransActiveEvent;

		/// <summary>
		/// View.
		/// </summary>
		RootMenuView m_myView;
		RootMenuView myView
		{
			get{
				// Casts m_menuView on first use and caches the result. If the view is of another
				// type the cast gives null, and every myView call depends on it.
				if (this.m_myView == null) {
					this.m_myView = this.m_menuView as RootMenuView;
				}
				return this.m_myView;
			}
		}

		/// <summary>
		/// イベントID.
		/// </summary>
		int eventID
		{
			get{
				// Read from the joined open-event data on every access, not cached.
				var schdb = SingletonBehaviour<Database>.Instance.school;
				return schdb.joinOpenEventData.EventID;
			}
		}

		int activeEventItemOwnQuantity
		{
			// Reads the user database's owned quantity for ID 5000006 on every access, so each
			// check and redraw uses the current value.
			get{ return SingletonBehaviour<Database>.Instance.user.GetOwnDataQuantity(5000006); }
		}

		/// <summary>
		/// Boot時に１回だけ呼ばれる処理
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteSetup() {

			yield return base.StartCoroutine(base.ExecuteSetup());

			// ViewのActionを引き渡し.
			this.myView.onClickHowToPlay = this.OnClick_HowToPlay;
			this.myView.onClickGoToRoom = this.OnClick_GoToRoom;
			this.myView.onClickArea = this.OnClick_Area;
		}

		/// <summary>
		/// シーンが開始した際に呼ばれる処理
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteStart() {

			var schdb = SingletonBehaviour<Database>.Instance.school;
			var sortieData = schdb.sortieData;

			// 表示用エリアデータを初期化
			this.m_areaDataList = new List<NetBattleGetStage.AreaData>();

			// イベント画面に遷移するか
			this.m_doTransActiveEvent = false;

			// ------------------------------------------------
			// エリア情報をとりに行く

			sortieData.playAreaID.questType = (int)DyConst.QuestType.PickUp;
			// Fixes the request to world 1, stage 1 of this event under the PickUp quest type. The
			// stage ID passed to NetBattleGetStage is read only after these fields are set.
			sortieData.playAreaID.eventID = this.eventID;
			sortieData.playAreaID.worldIndex = 1;
			sortieData.playAreaID.stageIndex = 1;

			var netGetStage = new NetBattleGetStage(sortieData.playAreaID.stageID);
			yield return base.StartCoroutine(Co_RequestNet(netGetStage));
			// On a failed request the start stops here and base.ExecuteStart is not run.
			// ExecuteEntryTransition checks the same flag and also skips its work.
			if (!this.isLatestRequestNetSuccess) {
				yield break;
			}

			// 所持アイテム情報.
			yield return base.StartCoroutine(Co_RequestNet(new NetUserGetItemList()));
			// The item list is fetched so that the owned-item count shown by the view is read
			// after this request.
			if (!this.isLatestRequestNetSuccess) {
				yield break;
			}

			// ------------------------------------------------
			// サウンドセッティング読み込み

			OpenEventSettingAssetManager.openEventSettingAssets assets = null;
			// The loader reports through a callback. The loop below polls each frame until that
			// callback has stored the assets.
			SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(this.eventID, (OpenEventSettingAssetManager.openEventSettingAssets s) =>
			{
				assets = s;
			});
			while (assets == null) {
				yield return null;
			}
			this.m_soundSetting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

			// ------------------------------------------------
			// メッセージ読み込み

			if (!Singleton<MessageManager>.Instance.IsExistBank(Const.EV_MSG_BANK_NAME)) {
				// The bank is requested only when MessageManager does not hold it yet. The popups
				// below look up their labels in it by Const.EV_MSG_BANK_NAME.
				SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.pic_event_3001);

				while (SingletonBehaviour<MessageLoader>.Instance.IsLoading) {
					yield return null;
				}
			}

			// ------------------------------------------------
			// 表示用エリアデータを集める

			var stgData = netGetStage.retStageList[0];
			// Only the first returned stage and its Normal-difficulty areas are listed. A position
			// in this list is the index that OnClick_Area later receives.
			this.m_areaDataList.AddRange(stgData.diffStageDic[DyConst.DifficultyType.Normal].areaList);

			// ------------------------------------------------

			yield return base.StartCoroutine(base.ExecuteStart());
		}


		/// <summary>
		/// シーン開始時のエントリトランジションを行う場合に呼ばれる処理
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteEntryTransition() {

			// Skips drawing, music and the base entry transition when ExecuteStart ended on a
			// failed request.
			if (!this.isLatestRequestNetSuccess) {
				yield break;
			}

			// ------------------------------------------------

			// View描画.
			this.myView.SetAreaData(eventID, this.m_areaDataList);

			// 保持數テキスト更新.
			this.myView.SetHaveEventItem(this.activeEventItemOwnQuantity);

			// リビルド.
			this.myView.Rebuild();

			// リビルド終了を待つ.
			while (myView.isRefreshing_) {
				// Waits until the view finishes rebuilding, so the music starts only once the list
				// is drawn.
				yield return null;
			}

			// ------------------------------------------------

			var schdb = SingletonBehaviour<Database>.Instance.school;
			var sortieData = schdb.sortieData;

			// BGM plays only when the sound setting holds an entry named "BGM_RootMenu".
			// m_soundSetting is loaded in ExecuteStart.
			var bgmSetting = this.m_soundSetting.GetSoundSetting("BGM_RootMenu");
			if (bgmSetting != null) {
				DyScene.Instance.PlayBGM(bgmSetting.BgmID);
			}

			if (DyScene.Instance.MenuBG != null) {
				// Hides the shared menu background while this menu is shown. ExecuteExitTransition
				// shows it again on a normal exit.
				DyScene.Instance.MenuBG.isShow = false;
			}

			//------------------------------------------------

			yield return base.StartCoroutine(base.ExecuteEntryTransition());
		}

		/// <summary>
		/// シーン終了時のエリアトランジションを行う場合に呼ばれる処理
		/// </summary>
		protected override System.Collections.IEnumerator ExecuteExitTransition() {

			yield return base.StartCoroutine(base.ExecuteExitTransition());

			// ------------------------------------------------
			// アクティブイベントの会話開始への切り替え.

			if (this.m_doTransActiveEvent) {

				// Leaving for the active-event talk fades out (FadeOut is given 0.4) and waits for
				// the fade to finish. The menu background stays hidden in this case.
				GameManager.FadeOut(0.4f);
				while (GameManager.IsFading()) {
					yield return null;
				}
			}
			// 通常の切り替え.
			else {
				// On a normal exit the background hidden at entry is shown again.
				if (DyScene.Instance.MenuBG != null) {
					DyScene.Instance.MenuBG.isShow = true;
				}
			}
		}

		/// <summary>
		/// アクティブイベントの会話へ移動.
		/// </summary>
		private IEnumerator Co_GoToRoom() {

			// ボタンを取得できなくするおまじない.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);

			// List-layer touch is disabled only while the request runs. It is re-enabled before
			// the result is checked, so input works again even when the request fails.
			var netInfo = new NetEventGetActiveEventInfo(this.eventID);
			yield return base.StartCoroutine(Co_RequestNet(netInfo));

			// ボタンを取得できるようにしておかしな挙動にならないおまじない.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);

			if (!this.isLatestRequestNetSuccess) {
				yield break;
			}

			// アクティブイベントのキャラIDが未設定なら、エラーポップアップを表示して処理を終了します.
			int charaID = netInfo.retActiveEventCharacterID;
			// A negative character ID ends the flow with a warning popup and no transition.
			if (charaID < 0) {
				this.OpenSystemPopup("active_wakeup_warning_not_exist");
				yield break;
			}

			// The flag is set before MenuTransition, so the exit transition fades out instead of
			// restoring the menu background.
			this.m_doTransActiveEvent = true;
			DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveWakeup, true, charaID);
		}

		
		/// <summary>
		/// 専用テキスト表示.
		/// </summary>
		private void OpenSystemPopup(string _text_id) {

			// ボタンを取得できなくするおまじない.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);

			// テキスト変換.
			string text = null;
			MessageBank msg_bank = Singleton<MessageManager>.Instance.GetBank(Const.EV_MSG_BANK_NAME);
			if (msg_bank != null && _text_id != null) {
				text = msg_bank.GetMessageByLabel(_text_id, 0);
			}
			if (text == null) {
				return;
			}

			// While the popup is open, list-layer touch stays disabled. onClosed clears itself and
			// turns touch back on.
			PopupWindow sysPop = GameManager.Instance.systemPopup;

			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
			sysPop.SetupText(string.Empty, text);

			sysPop.onClosed = () => {
				sysPop.onClosed = null;

				// ボタンを取得できるようにしておかしな挙動にならないおまじない.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);
			};
			sysPop.Open();
		}

		/// <summary>
		/// 専用テキスト.
		/// </summary>
		private void OpenSystemConfirmPopup(string _text_id, System.Action<bool> _callback) {

			// ボタンを取得できなくするおまじない.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, false);

			// テキスト変換
			string text = null;
			MessageBank msg_bank = Singleton<MessageManager>.Instance.GetBank(Const.EV_MSG_BANK_NAME);
			if (msg_bank != null && _text_id != null) {
				text = msg_bank.GetMessageByLabel(_text_id, 0);
			}
			if (text == null) {
				return;
			}

			// true:Yes/false:No
			bool is_yes = false;

			PopupWindow sysPop = GameManager.Instance.systemPopup;

			sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(string.Empty, text);

			// is_yes becomes true only for button index 1. The callback receives it after the
			// popup closes and touch has been re-enabled.
			sysPop.onClick = (_idx) => {
				sysPop.onClick = null;
				is_yes = (_idx == 1);
			};

			sysPop.onClosed = () => {
				sysPop.onClosed = null;

				// ボタンを取得できるようにしておかしな挙動にならないおまじない.
				SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuDefines.Layer.List, true);
				if (_callback != null) {
					_callback(is_yes);
				}
			};
			sysPop.Open();
		}

		/// <summary>
		/// 遊び方ボタンタップ.
		/// </summary>
		public void OnClick_HowToPlay() {

			string manual_url = DyUtility.GetBigEventManualURL(this.eventID);
			// When GetBigEventManualURL returns an empty string, nothing is opened.
			if (string.Empty != manual_url) {
				DyUtility.ExecuteWebView(manual_url);
			}
		}

		/// <summary>
		/// アクティブイベントの会話へ移動（ボタンタップ）.
		/// </summary>
		public void OnClick_GoToRoom() {
			// With at least one item owned, answering Yes starts Co_GoToRoom. With none, answering
			// Yes opens the shop over this menu, and answering No does nothing.
			if (0 < this.activeEventItemOwnQuantity) {
				this.OpenSystemConfirmPopup("confirm_active_wakeup", (_ret) => {
					if (_ret) {
						base.StartCoroutine(this.Co_GoToRoom());
					}
				});
			}
			// アクティブイベントアイテム無し時は、ショップへと誘導する.
			else {
				this.OpenSystemConfirmPopup("warning_active_wakeup_short_item", (_ret) => {
					if (_ret) {

						// ショップへ遷移.
						WindowManager.Instance.OpenOver(
							UIAssetManager.Type.ShopWindow,
							(_window) => {

								// ウィンドウベースをキャスト.
								var ctrlWindow = _window as ShopWindow;

								// ショップを閉じたあとの動作を設定.
								ctrlWindow.onClosed = () => {
									// 閉じたら所持数更新.
									ctrlWindow.onClosed = null;
									// After the shop closes, the owned count is read again and
									// redrawn, so the label reflects anything changed while the
									// shop was open.
									this.myView.SetHaveEventItem(this.activeEventItemOwnQuantity);
									this.myView.RefreshHaveEventItem();
								};
							}
						);
					}

				});
			}
		}

		/// <summary>
		/// エリアをタップ.
		/// </summary>
		public void OnClick_Area(int _areaIndex) {

			// 表示用エリアデータ.
			var areaData = this.m_areaDataList[_areaIndex];

			// 出撃データにセット(EventData形式).
			var sortieData = SingletonBehaviour<Database>.Instance.school.sortieData;
			// areaIndex is stored 1-based: tapping the first area (_areaIndex 0) stores 1.
			// _areaIndex must lie within m_areaDataList.
			sortieData.playAreaID.areaIndex = _areaIndex + 1;
			sortieData.playAreaID.difficulty = (int)areaData.difficulty;
			sortieData.areaHighScore = areaData.highScore;
			sortieData.areaBestTime = areaData.bestTime;
			sortieData.areaBestRank = (int)areaData.rank;
			// The area's begin and end cut-scene IDs go into the sortie data along with its score,
			// time and rank, so the screens after Formation can read them.
			sortieData.beginEventID = areaData.beginCutSceneID;
			sortieData.endEventID = areaData.endCutSceneID;

			// 戻るボタンを押したら
			SingletonBehaviour<Database>.Instance.school.SetReturnMenuFromShooter(UIAssetManager.Type.EvPic3001RootMenu);

			// フォーメーション画面へ遷移
			DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation);
		}
	}

}

/*
 * Runs the title screen and the start-up sequences behind its buttons. Start logs in or treats the
 * device as a first start. Transfer always runs the full first load. Both then step AppStart
 * through its phases, going to the home menu, to the opening, or back to the title view.
 * CoroutineFirstLoad fetches client data, updates files and runs the DB, message, NG word and
 * scene loads. m_isInitialize limits it to once until the flag is cleared on entry or after a
 * cache clear. Cache clearing confirms with a popup and waits for the storage clear to finish.
 * Entering the screen plays a random title voice among those present in storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// タイトル画面
	/// </summary>
	public class Title : MenuBase
	{
		/// <summary>
		/// ビューを保持.
		/// </summary>
		TtlView	m_myView;

		/// <summary>初期化済みフラグ.</summary>
		bool m_isInitialize = false;


		/// <summary>
		/// ビューを取得.
		/// </summary>
		TtlView myView
		{
			get
			{
				// The cast is retried on each access for as long as it yields null.
				if (m_myView == null) {
					m_myView = m_menuView as TtlView;
				}
				return m_myView;
			}
		}

		/// <summary>
		/// 準備を実行する.
		/// </summary>
		protected override IEnumerator ExecuteSetup()
		{
			// 初期化
			myView.Setup(null);
			// Handlers are assigned only after the view reports ready.
			while (!myView.isReady) {
				yield return null;
			}
			myView.onClickStart      = OnClick_Start;
			myView.onClickTakeover   = OnClick_Takeover;
			myView.onClickClearCache = OnClick_ClearCache;
            myView.onClickSupport    = OnClick_Support;
            myView.onClickNotice     = OnClick_Notice;
        }

		/// <summary>
		/// 開始前処理を実行する.
		/// </summary>
		protected override IEnumerator ExecutePreTransition()
		{
			CharacterDatabase dbChara = Database.Instance.chara;
			dbChara.ClearData_();

			yield break;
		}

		/// <summary>
		/// 開始後処理を実行する.
		/// </summary>
		protected override IEnumerator ExecutePostTransition()
		{
			yield break;
		}


		/// <summary>
		/// エントリートランジションを実行する.
		/// </summary>
		protected override IEnumerator ExecuteEntryTransition()
		{
			// スリープさせない
			GameManager.Instance.resumeTimeoutWatcher.IsValid = false;    // 特殊なのでMenuBaseに頼れない.

			// 大型イベントフラグをクリア
			Database.Instance.school.ResetHomeBigEventSetting();

			// Clearing this makes the next Start or Transfer run the full first load again.
			m_isInitialize = false;

			// Ends any start sequence left over from an earlier visit.
			AppStart.End();

            SetTitleCall();

            // 出現演出.
            if (myView != null) {
				myView.AppearMain();
				while (myView.isPlayTransition) {
					yield return null;
				}
			}
		}

		/// <summary>
		/// エグジットトランジションを実行する.
		/// </summary>
		protected override IEnumerator ExecuteExitTransition()
		{
			// 消失演出.
			if (myView != null) {
				myView.LeaveMain();
				while (myView.isPlayTransition) {
					yield return null;
				}
			}
		}

        /// <summary>
        /// 主人公を落下→自宅状態に遷移する
        /// </summary>
        /// <returns>The go to menu.</returns>
        public static IEnumerator CoroutineGotoMenu()
        {
            // Tutorial users wait for the tutorial manager to load. Everyone else gets back the
            // resume timeout watcher that ExecuteEntryTransition turned off.
            AppStart.End();

            if (UserData.Instance.IsTutorial) {
                // 遊び方1表示
                GameManager.CreateTutorialManager();
                while(!TutorialManager.Instance.IsLoaded) {
                    yield return null;
                }
            } else {
                GameManager.Instance.resumeTimeoutWatcher.IsValid = true;
            }
            DyScene.Instance.MenuTransitionProgressTime(false, false);
        }

		/// <summary>
		/// アプリ起動直後の読み込み待ちをコルーチンで開始
		/// </summary>
		IEnumerator CoroutineFirstLoad(bool isGetCrientData = true)
		{
			// The heavy loading runs at most once while the flag stays set, but client data
			// updates are stopped either way.
			if (!m_isInitialize) {
				IndicatorController.Instance.Show();

				// The login path passes false, so the version below comes from whatever NetState
				// holds after login.
				if (isGetCrientData) {
					NetState.Reset();
					yield return StartCoroutine(NetController.Instance.CoroutineRequest(new NetAuthGetClientData()));
				}

				GameManager.Instance.fileUpdateManager.LoadFileInfo(NetState.clientDataVersion);
				while (GameManager.Instance.fileUpdateManager.IsExecuting) {
					yield return null;
				}
				// StopAllCoroutines also ends the Start or Transfer coroutine waiting on this one,
				// so the start sequence goes no further.
				if (GameManager.Instance.fileUpdateManager.IsFailedInstall) {
					IndicatorController.Instance.Hide();
					SystemPopupController.Instance.OpenPopup_Title(SystemPopupController.Type.FileFail);
					StopAllCoroutines();
					yield break;
				}

				DbLoader.Instance.BeginDownload();		// DB更新処理を開始
				while (!DbLoader.Instance.IsLoaded) {	// DB更新完了待ち
					yield return null;
				}

				// メッセージ読み込み
				MessageLoader.Instance.Request(MessageLoader.eSheet.common);
				while (MessageLoader.Instance.IsLoading)
				{
					yield return null;
				}

				// NGワード読み込み
				LanbeTix.Singleton<NGWordManager>.Instance.Load();
				while (LanbeTix.Singleton<NGWordManager>.Instance.isLoading)
				{
					yield return null;
				}

				yield return StartCoroutine(DyScene.Instance.StartLoad());
				IndicatorController.Instance.Hide();

				m_isInitialize = true;
			}

			// クライアント情報更新ループ終了
			NetState.stopUpdateClientData = true;
		}

		/// <summary>
		/// START
		/// </summary>
		IEnumerator CoroutinePressStart()
		{
			// Ignores the press while a start sequence is already running.
			if( AppStart.IsExecuting() ){
				yield break;
			}

			// タッチスキップ
			MenuTouchManager.Instance.SetEnableApply(1, false);

			// ユーザーデータ探索
			UserData.Instance.Load();

			// 起動フラグ確認
			bool isFirst = AppStart.IsFirstStart()? true : false;
			if( !isFirst ){
				// ユーザーログイン実行
				NetState.Reset();
				NetAuthLogin net = new NetAuthLogin();
				yield return StartCoroutine(NetController.Instance.CoroutineRequest(net));
				// Code 0 loads without refetching client data, and -10101 falls through to the
				// first-start path with a full load. Any other code ends the coroutine here.
				if(net.returnCode == 0){
					// クライアントデータ確認
					yield return StartCoroutine(CoroutineFirstLoad(false));
				}else if(net.returnCode == -10101){
					// ユーザー認証無し
					isFirst = true;
				}else{
					yield break;
				}
			}

			// 初回起動フラグ確認
			if( isFirst ){
				// 初回起動準備
				yield return StartCoroutine(CoroutineFirstLoad(true));
			}

			// 起動開始
			AppStart.Begin();

			// 起動実行
			bool isCancel = true;
			// A first start clears saved operation info and advances phases only until Start2 is
			// current. Stopping there leaves AppStart unfinished, which leads to the opening;
			// finishing earlier counts as a cancel.
			if( isFirst ){
				// 初回起動実行.
				SchoolDatabase sdb = Database.Instance.school;
				sdb.ClearOperationInfo();
				sdb.SaveOperationInfo();
				AppStart.Logined(false);
				AppStart.ExecStartFirst();
				while(!AppStart.IsFinished()){
					if( !AppStart.IsExecutingPhase() ){
						if( AppStart.GetCurrentPhase() == AppStart.Phase.Start2 ){
							break;
						}
						AppStart.MoveNextPhase();
					}
					yield return null;
				}

				// オープニング未再生チェック
				if( !AppStart.IsFinished() ){
					isCancel = false;
					// オープニングシーンへ
					DyScene.Instance.MenuTransition(
						UIAssetManager.Type.Opening,
						true,
						null
					);
				}
				
			}else{
				// ログイン処理へ
				AppStart.Logined(true);
				// Logged-in users run every phase; only a completed run goes on to the menu.
				AppStart.ExecStart();
				while(!AppStart.IsFinished()){
					if( !AppStart.IsExecutingPhase() ){
						AppStart.MoveNextPhase();
					}
					yield return null;
				}
				// ゲーム画面へ
				if( AppStart.IsCompleted() ){
					isCancel = false;
					StartCoroutine(CoroutineGotoMenu());
				}
			}

			// キャンセル処理
			if( isCancel ){
				MenuTouchManager.Instance.SetEnableApply(1, true);
				AppStart.End();
				myView.Restart();
				while( myView.doRefreshing ){
					yield return null;
				}
			}
		}

		/// <summary>
		/// 引継
		/// </summary>
		IEnumerator CoroutineTransfer()
		{
			// Transfer uses the same re-entry guard and always loads with client data.
			if( AppStart.IsExecuting() ){
				yield break;
			}

			// タッチスキップ
			MenuTouchManager.Instance.SetEnableApply(1, false);

			// 起動準備
			yield return StartCoroutine(CoroutineFirstLoad(true));

			// 起動開始
			AppStart.Begin();

			// 起動実行
			AppStart.ExecStartTransfer();
			while(!AppStart.IsFinished()){
				if( !AppStart.IsExecutingPhase() ){
					AppStart.MoveNextPhase();
				}
				yield return null;
			}

			// ゲーム画面へ
			if( AppStart.IsCompleted() ){
				StartCoroutine(CoroutineGotoMenu());
			}else{
				MenuTouchManager.Instance.SetEnableApply(1, true);
				AppStart.End();
				myView.Restart();
				while( myView.doRefreshing ){
					yield return null;
				}
			}
		}

		/// <summary>
		/// キャッシュ削除ボタンを押した
		/// </summary>
		IEnumerator CoroutineCatchDelete()
		{
			bool doCacheClear = false;

			MenuTouchManager.Instance.SetEnableApply(1, false);

			// 終了確認を表示
			PopupWindow popup = GameManager.Instance.systemPopup;

			MessageBank msgBank = MessageManager.Instance.GetBank("system");
			string msgReady = msgBank.GetMessageByLabel("system_cache_clear_ready", 0);

			popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);	// YESNO2択
			popup.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			popup.SetupText(string.Empty, msgReady);
			popup.onClick = (idx) => {
				popup.onClick = null;
				// idx == 0でNO, idx == 1でYES
				doCacheClear = (idx == 1);
				// The clear starts inside the click handler; completion is awaited after the popup
				// closes.
				if(doCacheClear) {
					GameAssetManager.Instance.ClearAllFilesFromStorage();
				}
			};

			popup.Open();
			while (popup.visible) {
				yield return null;
			}

			if (doCacheClear) {
				IndicatorController.Instance.Show();

				while(!GameAssetManager.Instance.isCompleted) {
					yield return null;
				}

				IndicatorController.Instance.Hide();

				string msgComplete = msgBank.GetMessageByLabel("system_cache_clear_complete", 0);
				popup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);	// OK1択
				popup.SetupButtonText(PopupWindow.ButtonTextType.Yes);
				popup.SetupText(string.Empty, msgComplete);
				popup.onClick = (idx) => {
					popup.onClick = null;
				};

				popup.Open();
				while (popup.visible) {
					yield return null;
				}
			}

			// After a cache clear or a No, the next start runs the full first load.
			m_isInitialize = false;

			MenuTouchManager.Instance.SetEnableApply(1, true);
		}

		/// <summary>
		/// 「STARTボタン」を押した
		/// </summary>
		public void OnClick_Start()
		{
			// The low-spec check runs before the start sequence begins.
			GameManager.Instance.CheckLowSpec();
			// ゲーム開始処理を始める
			StartCoroutine(CoroutinePressStart());
		}

		/// <summary>
		/// 「引き継ぎボタン」を押した
		/// </summary>
		public void OnClick_Takeover()
		{
			StartCoroutine(CoroutineTransfer());
		}

		/// <summary>
		/// 「キャッシュ削除ボタン」を押した
		/// </summary>
		public void OnClick_ClearCache()
		{
			StartCoroutine(CoroutineCatchDelete());
		}

		/// <summary>
		/// 「ユーザーサポートボタン」を押した
		/// </summary>
		public void OnClick_Support()
		{
			GameManager.OpenURL(DyUtility.GetSupportURL());
		}

        /// <summary>
        /// 「お知らせ」を押した
        /// </summary>
        public void OnClick_Notice()
        {
            DyUtility.ExecuteWebView( DyUtility.GetInfomationTitleURL(), null );
        }

        private void SetTitleCall()
        {
            // Each of the 20 character indices gets a label, and only labels whose voice file
            // exists in storage are kept. For example, if only indices 2 and 7 have files,
            // Random.Range(0, 2) picks one of the two, since the upper bound is exclusive. Nothing
            // plays if none exist.
            var voiceNumList = new List<string>(20);

            for (int i = 0; i < 20; i++)
            {
                string fileNum = GameSound.MakeCharacterLabel(i, "0_0080");
                string fileName = AppEnv.GetLocalAssetPath( GameSound.GetVoiceFileName(GameSound.VoiceGroupID.Battle, fileNum));

                //ボイスがあるかどうか
                if (Utility.ExistStorageFile(fileName))
                {
                    voiceNumList.Add(fileNum);
                }
            }

            //ボイスの数が1以上なら再生
            if (voiceNumList.Count > 0)
                GameSound.PlayVoice(0, GameSound.VoiceGroupID.Battle, voiceNumList[UnityEngine.Random.Range(0, voiceNumList.Count)], 1f);
        }
    }
}

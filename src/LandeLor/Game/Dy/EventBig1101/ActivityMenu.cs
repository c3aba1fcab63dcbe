/*
 * Runs a repeating activity loop for an event menu. On start it finds a cut-in movie child menu
 * and waits for the event's setting assets and message bank. After the entry transition it plays
 * BGM, fills the view with festival members and starts Co_Execute. Each lap refreshes server and
 * character state, loops a short event scene, shows tap-driven talk lines, sends the search
 * request while a progress bar animates, then plays a result short event and reward windows. The
 * fields m_tapCount, m_doTalking and m_doSkip link the UI callbacks to the coroutines that poll
 * them each frame.
 */
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1101 {
    /// <summary>
    /// メニュー処理を記述したクラス
    /// ActivityMenu
    /// </summary>
    public class ActivityMenu : BaseMenu {

        //----------------------------------------------------------------------------
        #region メンバ変数群

        //! カットイン演出処理ワーク
        private CmnMovie m_movieUI;

        //! 会話のタップカウント
        private int m_tapCount;

        //! 会話中か否か
        private bool m_doTalking;

        //! スキップするか否か
        private bool m_doSkip;

        //! 対決からのメニュー状態復帰か否か
        private bool m_b_competeReturn;

        //! アクティビティ設定
        private ActivitySetting m_activitySetting;

        //! セリフ設定用
        private ActivityTalkSetting m_talkSetting;

        //! 音設定用
        private OpenEventSoundSetting m_soundSetting;

        //! 初期配置データのインデックス
        private DyConst.ePlace m_currentPlace = DyConst.ePlace.BATTLE_BG;

        //! MenuViewキャッシュ
        private ActivityMenuView m_myView;
        #endregion // メンバ変数群

        //----------------------------------------------------------------------------
        #region プロパティ群

        /// <summary>
        /// マイビュー
        /// </summary>
        private ActivityMenuView myView {
            get {
                // The cast of m_menuView is cached on first access. If the cast gives null,
                // nothing is cached and the cast is tried again on the next read.
                if (m_myView == null) {
                    m_myView = m_menuView as ActivityMenuView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// DyTalkManager
        /// </summary>
        private DyTalkManager talkMgr {
            get {
                // Returns null when the scene singleton is absent; otherwise it reads the scene's
                // talk manager on every access.
                if (DyScene.Instance != null) {
                    return DyScene.Instance.TalkManager;
                }
                return null;
            }
        }

        /// <summary>
        /// Read through the Database singleton on every access rather than cached; null when that
        /// singleton is absent.
        /// </summary>
        private LandeLor.Game.Common.SchoolDatabase schoolDB {
            get {
                if (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance != null) {
                    return LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
                }
                return null;
            }
        }

        /// <summary>
        /// Same lookup pattern as schoolDB, but returns the character database.
        /// </summary>
        private LandeLor.Game.Common.CharacterDatabase charaDB {
            get {
                if (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance != null) {
                    return LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
                }
                return null;
            }
        }

        #endregion // プロパティ群

        //----------------------------------------------------------------------------
        #region メニュー挙動デフォルト実装

        /// <summary>
        /// 起動処理更新
        /// </summary>
        protected override System.Collections.IEnumerator ExecuteSetup() {
            // Base setup runs to completion before the tap handler is attached. Screen taps then
            // reach OnClick_ScreenTap, which counts taps and advances the message frame while a
            // talk is running.
            yield return StartCoroutine(base.ExecuteSetup());
            myView.onClickScreenTap = OnClick_ScreenTap;
        }

        /// <summary>
        /// 開始処理更新
        /// </summary>
        protected override System.Collections.IEnumerator ExecuteStart() {
            // フェードアウト
            GameManager.FadeOut(0.0f);

            // ベース処理
            yield return StartCoroutine(base.ExecuteStart());

            // Per-run state is reset so a re-entered menu starts at the BATTLE_BG place with no
            // counted taps, no pending skip and no talk in progress.
            m_currentPlace = DyConst.ePlace.BATTLE_BG;
            m_tapCount = 0;
            m_doTalking = false;
            m_doSkip = false;
            m_b_competeReturn = false;

            //--------------
            // カットインUIセットアップ
            for (int i = 0; i < childMenus.Count; i++) {
                // Takes the first child menu whose transition type is CmnMovie and stops
                // searching. If none matches, m_movieUI keeps its previous value, and every cut-in
                // step below is skipped while it is null.
                var child = childMenus[i];
                if (child.transitionName == LandeLor.Game.Common.UIAssetManager.Type.CmnMovie) {
                    m_movieUI = child.GetComponent<CmnMovie>();
                    break;
                }
            }
            if (m_movieUI != null) {
                // Routing the skip button to OnClick_Skip raises m_doSkip, which the result short
                // event loop in Co_ExecuteResultPart polls.
                m_movieUI.ResetSetting();
                m_movieUI.Clear();
                m_movieUI.IsManualMove = true;
                m_movieUI.onClickSkip = OnClick_Skip;
            }

            //--------------
            // 設定アセット取得
            LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;
            // Loading is keyed by the joined event's ID. The callback stores the loaded asset set,
            // and the loop below yields one frame at a time until the callback has assigned it.
            LanbeTix.SingletonBehaviour<LandeLor.Game.Common.OpenEventSettingAssetManager>.Instance
                .LoadStart(schoolDB.joinOpenEventData.EventID,
                    delegate (LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets s) {
                        assets = s;
                    });
            while (assets == null) {
                yield return null;
            }

            // Each setting is fetched by name with `as`, so a missing or mismatched asset leaves
            // that field null. Co_ExecuteTalk and the sound steps check for null before use.
            // UpdateMainPlace then picks the first place from the activity setting.
            m_activitySetting = assets.GetAssetObject("ActivitySetting") as ActivitySetting;
            m_talkSetting = assets.GetAssetObject("ActivityTalkSetting") as ActivityTalkSetting;
            m_soundSetting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

            // 配置データ取得
            UpdateMainPlace(true);

            // SEデータ登録
            if (null != m_soundSetting) {
                // Extra sound effects registered here are unregistered in ExecuteEnd, so the two
                // calls stay paired on m_soundSetting.
                OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
            }

            //--------------
            // メッセージデータセットアップ
            if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1101")) {
                // The message sheet is requested only if its bank is not yet loaded, and start
                // then waits while the loader reports loading. Co_ExecuteTalk and Co_AllMemberDown
                // check for the bank again before reading it.
                LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance
                    .Request(LandeLor.Game.Common.MessageLoader.eSheet.big_event_1101);
                while (LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 開始遷移完了処理
        /// </summary>
        protected override System.Collections.IEnumerator ExecuteEntryTransition() {
            // ＢＧＭ再生
            if (null != m_soundSetting) {
                // The BGM entry is looked up by key; a missing sound setting or entry simply skips
                // playback.
                var bgmSetting = m_soundSetting.GetSoundSetting("BGM_ActivityMenu");
                if (bgmSetting != null) {
                    DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
                }
            }

            // ビューデータセットアップ
            var chrList = new System.Collections.Generic.List<LandeLor.Game.Common.CharacterData>();
            // Character data is collected in festival member order. If GetData_ gives null for an
            // ID, that null is added to the list as it is.
            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i) {
                int charaID = schoolDB.GetSchoolFesMember(i);
                chrList.Add(charaDB.GetData_(charaID));
            }
            myView.SetMember(chrList);

            // メニュー処理群開始
            StartCoroutine(Co_Execute());

            // Co_Execute is started without being awaited, so the entry transition finishes at
            // once while the activity loop runs on its own.
            yield break;
        }

        /// <summary>
        /// 終了遷移処理
        /// </summary>
        protected override System.Collections.IEnumerator ExecuteExitTransition() {
            // Taps are disabled first so no talk input arrives during the exit. The leave
            // animation plays only when both the menu and its view are visible, and the method
            // waits for the view transition to finish.
            myView.SetEnableScreenTap(false);
            if (IsVisible && myView.isVisible) {
                myView.LeaveMain();
                while (myView.isPlayTransition) {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        protected override System.Collections.IEnumerator ExecuteEnd() {
            // Any running short event is finished before the movie UI is reset and the extra sound
            // effects are unregistered. Base teardown runs last.
            yield return StartCoroutine(Co_ReleaseEvent());
            if (m_movieUI != null) {
                m_movieUI.ResetSetting();
            }

            if (null != m_soundSetting) {
                OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
            }

            yield return StartCoroutine(base.ExecuteEnd());
        }

        #endregion // メニュー挙動デフォルト実装

        //----------------------------------------------------------------------------
        #region private関数群

        /// <summary>
        /// 処理
        /// </summary>
        private System.Collections.IEnumerator Co_Execute() {
            // The locals carry results across laps. isNetError and isMemberDown form the loop
            // condition and are also set just before each matching break.
            int eventId = schoolDB.joinOpenEventData.EventID;
            bool isNetError = false;
            bool isMemberDown = false;
            int eventPoint = 0;
            int curPtrlProg = 0;
            LandeLor.Net.NetCampusExecute netExecute = null;
            LandeLor.Net.NetEventGetAliceInfo netInfo = null;

            GameManager.FadeOut(0.0f);

            // 調査ループ
            while (!isNetError && !isMemberDown) {

                // 通信（設定情報の最新化）
                netInfo = new LandeLor.Net.NetEventGetAliceInfo(eventId);
                // Co_RequestNet leaves its outcome in isLatestRequestNetSuccess, so each request
                // is checked right after it completes. Any failure ends the loop as a network
                // error.
                yield return StartCoroutine(Co_RequestNet(netInfo));
                if (!isLatestRequestNetSuccess) {
                    isNetError = true;
                    break;
                }

                // 通信（キャラ状態の最新化）
                yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterConditionList()));
                // Same check for the character condition request; the refreshed conditions are
                // what IsOkSearchContinue reads below.
                if (!isLatestRequestNetSuccess) {
                    isNetError = true;
                    break;
                }

                //! 現探索情報反映
                curPtrlProg = netInfo.retPatrolNowCnt;
                // A current count at or above the maximum is treated as 0, so a finished cycle
                // restarts the bar from empty. For example, with max 5 and now 5, the count
                // becomes 0.
                eventPoint = netInfo.retHaveEP;
                if (curPtrlProg >= netInfo.retPatrolMaxCnt) {
                    curPtrlProg = 0;
                }

                // 探索継続可能な状態か？
                if (!IsOkSearchContinue()) {

                    // メンバー消滅した生徒への対処
                    yield return Co_AllMemberDown((isDown) => {
                        // The callback gets true when recovery was not done; the loop then breaks
                        // and the post-loop code goes back to the previous menu.
                        isMemberDown = isDown;
                    });
                    if (isMemberDown) {
                        break;
                    }
                }

                // バー演出の表示予定の「開始→終了」値
                int preProg = curPtrlProg * 100 / netInfo.retPatrolMaxCnt;
                // Bar start and end are integer percentages of the patrol count. For example, now
                // 2 and max 5 give preProg 40 and nxtProg 60; now 4 gives 80 and 100.
                int nxtProg = (curPtrlProg + 1) * 100 / netInfo.retPatrolMaxCnt;

                // メインパートの表示情報の初期設定
                myView.barProgress = preProg;
                myView.eventPoint = eventPoint;
                // The displayed wonder chance count is the sum of the player's own chances and the
                // friends' chances.
                myView.wonderChanceCount = netInfo.retWonderChanceMine + netInfo.retWonderChanceFriend;
                myView.Refresh();

                //! メインパート進入処理
                bool isReadyWalk = false;
                // The main part runs beside this loop and is kept so it can be stopped. It reports
                // true once its scene has loaded and faded in, then keeps replaying the short
                // event until stopped. This loop waits only for that first report.
                var coMainPart = StartCoroutine(Co_ExecuteMainPart(netInfo, (_ret) => {
                    isReadyWalk = _ret;
                }));
                while (!isReadyWalk) {
                    yield return null;
                }
                // The main view appears only after the scene has loaded, and the loop waits for
                // its transition to end.
                myView.AppearMain();
                while (myView.isPlayTransition) {
                    yield return null;
                }
                // イベント開催状態チェック(調査の合間に会場閉鎖した場合有り得る)
                var eventGetNet = new LandeLor.Net.NetEventGetEvent(LandeLor.Net.NetEventGetEvent.SceneType.EventHome);
                // Event status is re-requested after the main view is shown; a failure ends the
                // loop as a network error.
                yield return StartCoroutine(Co_RequestNet(eventGetNet));
                if(!isLatestRequestNetSuccess) {
                    isNetError = true;
                    break;
                }

                // 更新情報ウインドウ
                bool doneNotifyInfo = false;
                // TryNotify reports completion through the callback, and the loop yields until
                // that happens before the talk starts.
                NotifyInfoWindow.TryNotify(() => {
                    doneNotifyInfo = true;
                });
                while (!doneNotifyInfo) {
                    yield return null;
                }

                // 会話処理
                yield return StartCoroutine(Co_ExecuteTalk());
                // キャンセル処理（屈折遷移等による途中離脱への対応）
                if (IsCallNextTransition) {
                    // If a leave transition was requested during the talk, the looping main part
                    // is stopped and the loop exits. No PrevTransition follows, because
                    // IsCallNextTransition is then true.
                    if (coMainPart != null) {
                        StopCoroutine(coMainPart);
                    }
                    break;
                }
                // The bar animation starts before the search request is sent, so it plays while
                // the request is in flight.
                myView.LeaveNext1();
                myView.PlayProgress(preProg, nxtProg);
                yield return null;

                // ネット通信：探索
                netExecute = new LandeLor.Net.NetCampusExecute(eventId);
                // The search request lists every festival member ID in database order.
                for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i) {
                    netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
                }
                yield return StartCoroutine(Co_RequestNet(netExecute));
                if (!isLatestRequestNetSuccess) {
                    isNetError = true;
                    break;
                }

                // プログレス演出終了待ち
                while (myView.isPlayTransition || myView.IsPlayProgress()) {
                    // Waits for both the view transition and the bar animation to finish before
                    // moving on.
                    yield return null;
                }

                // つぎへ
                StopCoroutine(coMainPart);
                // Stopping the main part coroutine ends its replay loop. One frame passes before
                // LeaveNext2.
                yield return null;
                myView.LeaveNext2();

                //! リザルトパート進入処理
                yield return StartCoroutine(Co_ExecuteResultPart(eventId, netExecute, (b) => {
                    // The result part reports through this callback whether a network error
                    // occurred. A true value ends the loop. Otherwise, a valid active event moves
                    // to the ActiveOldMaid menu with that character ID and ends the coroutine, and
                    // any other result advances the main place for the next lap.
                    isNetError = b;
                }));
                if (isNetError) {
                    break;
                }

                // ループ制御
                if (IsValidActiveEvent(netInfo)) {
                    // アリス特殊
                    // 更新反映後遷移:アリス特殊
                    DyScene.Instance.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.ActiveOldMaid, true,new object[] { netInfo.retActiveEventCharaID });
                    // 以後フローはスルー
                    yield break;
                } else {
                    // 配置データも更新
                    UpdateMainPlace(false);
                }
            }
            // After the loop, members being down returns to the previous menu. When a leave
            // transition was already requested, nothing more happens. A network error only hides
            // the indicator and leaves the menu where it is.
            if (isMemberDown) {
                DyScene.Instance.PrevTransition();
            } else if (!IsCallNextTransition) {
                if (isNetError) {
                    LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();
                } else {
                    DyScene.Instance.PrevTransition();
                }
            }
            yield break;
        }

        /// <summary>
        /// メインパート処理
        /// </summary>
        private System.Collections.IEnumerator Co_ExecuteMainPart(LandeLor.Net.NetEventGetAliceInfo _sengokuInfo, System.Action<bool> _callback = null) {
            // Reads the talk manager once into a local that shadows the property, then fades out
            // over 0.4 seconds and waits for the fade to end.
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;

            GameManager.FadeOut(0.4f);
            while (GameManager.IsFading()) {
                yield return null;
            }

            //-------------
            LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

            // ショートイベント演出破棄
            yield return StartCoroutine(Co_ReleaseEvent());

            // ショートイベント演出読み込み
            yield return StartCoroutine(Co_LoadActivityMain(_sengokuInfo));

            // The indicator stays up while the old short event is released and the activity scene
            // is loaded; it is hidden before fading in.
            LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();

            GameManager.FadeIn(0.4f);

            //-----------------------------
            // 読み込みが終わったので進入メニュー進行を許可
            if (_callback != null) {
                // Signals Co_Execute that loading is done. From here this coroutine never finishes
                // by itself; it ends only when Co_Execute calls StopCoroutine.
                _callback(true);
            }

            // 通常探索
            talkMgr.StartShortEvent();
            // Each frame, a short event that has ended is started again, so the activity scene
            // keeps looping.
            while (true) {
                yield return null;

                // ループ再生
                if (!talkMgr.IsInShortEvent) {
                    talkMgr.StartShortEvent();
                }
            }
        }

        /// <summary>
        /// 会話処理
        /// </summary>
        private System.Collections.IEnumerator Co_ExecuteTalk() {
            // Any missing frame, setting or message bank ends the talk at once. In that case
            // m_doTalking stays false and screen taps are never enabled.
            var msgFrame = myView.msgFrame;
            if (msgFrame == null) {
                yield break;
            }
            if (m_talkSetting == null) {
                yield break;
            }
            if (m_activitySetting == null) {
                yield break;
            }
            if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1101")) {
                yield break;
            }

            // While m_doTalking is true, OnClick_ScreenTap advances the message frame as well as
            // counting the tap.
            m_doTalking = true;

            var msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("big_event_1101");
            msgFrame.ClearMessage();

            //--------------
            // 学年祭メンバー取得
            var memberList = new System.Collections.Generic.List<int>();
            // The festival member IDs are collected in database order before being shuffled.
            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i) {
                memberList.Add(schoolDB.GetSchoolFesMember(i));
            }

            // もらったリストを混ぜる
            for (int i = 0; i < 5; ++i) {
                // Shuffles by moving a randomly picked member to the front five times; the integer
                // Random.Range excludes its upper bound. For example, [A,B,C] with C picked
                // becomes [C,A,B].
                int temp = memberList[Random.Range(0, memberList.Count)];
                memberList.Remove(temp);
                memberList.Insert(0, temp);
            }

            //--------------
            // 会話抽選レート
            float queryStudentRate = m_activitySetting.occurStudentTalkRate;
            // The rate is clamped to 0–100 and compared with an integer from 0 to 99. A rate of 30
            // picks a student talk for draws 0 to 29; a rate of 100 always picks one.
            queryStudentRate = Mathf.Clamp(queryStudentRate, 0.0f, 100.0f);

            // 会話回数
            int numTalk = m_activitySetting.occurTalkNum;
            // With random counts on, the integer Random.Range excludes its upper bound, so a
            // configured 4 gives 1, 2 or 3 talks. A configured 1 or less is used as it is.
            if (m_activitySetting.isRandomOccurTalkNum && 1 < numTalk) {
                numTalk = Random.Range(1, numTalk);
            }

            //--------------
            myView.SetEnableScreenTap(true);
            // With no talks configured, a single tap or a leave request ends the wait.
            if (numTalk <= 0) {
                myView.SetVisibleTapGuide(true);
                m_tapCount = 0;
                while (m_tapCount <= 0) {
                    if (IsCallNextTransition) {
                        break;
                    }
                    yield return null;
                }
                myView.SetVisibleTapGuide(false);
            } else {
                int queryCharaID = -1;
                int answerCharaID = -1;
                for (int count = 0; count < numTalk; ++count) { 
                    // タップガイド表示
                    myView.SetVisibleTapGuide(true);

                    // 会話キー入力待ち
                    bool bBreak = false;
                    // The tap count is reset before each talk so only taps made after the guide
                    // appears count.
                    m_tapCount = 0;
                    while (m_tapCount <= 0) {
                        if (IsCallNextTransition) {
                            bBreak = true;
                            break;
                        }
                        yield return null;
                    }
                    myView.SetVisibleTapGuide(false);
                    if (bBreak) {
                        break;
                    }

                    // 質問キャラクター
                    for (int i = 0; i < memberList.Count; ++i) {
                        // The speaker is the first shuffled member who differs from both the
                        // previous speaker and the previous responder. With [A,B,C], A asks and B
                        // answers first, so C asks next. If no member qualifies, the previous
                        // speaker is kept.
                        int charaID = memberList[i];
                        if (queryCharaID != charaID && answerCharaID != charaID) {
                            queryCharaID = charaID;
                            break;
                        }
                    }

                    // 会話タイプ抽選
                    ActivityTalkSetting.eTalkType talkType = ActivityTalkSetting.eTalkType.Teacher;
                    // A student talk picks as responder the first member other than the speaker.
                    // If there is none, the type stays Student but no response is added.
                    answerCharaID = -1;
                    if (Random.Range(0, 100) < queryStudentRate) {
                        for (int i = 0; i < memberList.Count; ++i) {
                            int charaID = memberList[i];
                            if (queryCharaID != charaID) {
                                answerCharaID = charaID;
                                break;
                            }
                        }
                        talkType = ActivityTalkSetting.eTalkType.Student;
                    }

                    // 会話文表示
                    if (queryCharaID != -1) {
                        // The line index is drawn from the talk count for this type and speaker.
                        // The response label joins the responder's header to that same line label,
                        // so the reply matches the question.
                        int talkIndex = Random.Range(0, m_talkSetting.GetTalkCount(talkType, (LandeLor.Game.Common.Character.Enum)queryCharaID));
                        string label = ActivityTalkSetting.GenTextString(talkType, (LandeLor.Game.Common.Character.Enum)queryCharaID, talkIndex);
                        string msg = msgBank.GetMessageByLabel(label, 0);
                        msgFrame.AddMessage(msg, -1, (int)queryCharaID);

                        // 生徒からの返答がある場合
                        if (talkType == ActivityTalkSetting.eTalkType.Student && answerCharaID != -1) {
                            label = ActivityTalkSetting.GenResTextHeaderString((LandeLor.Game.Common.Character.Enum)answerCharaID);
                            label += ActivityTalkSetting.GenTextString(talkType, (LandeLor.Game.Common.Character.Enum)queryCharaID, talkIndex);
                            msg = msgBank.GetMessageByLabel(label, 0);
                            msgFrame.AddMessage(msg, -1, (int)answerCharaID);
                        }

                        // 会話開始
                        msgFrame.PlayMessage();
                    }

                    // 会話完了待ち
                    while (!msgFrame.IsClosedMessage() && !IsCallNextTransition) {
                        // Waits until the frame closes or a leave is requested. Taps during this
                        // wait advance the frame through OnClick_ScreenTap.
                        yield return null;
                    }
                }
            }
            // Taps are disabled and the talking flag is cleared on every exit path except the
            // early returns, which never set them.
            myView.SetEnableScreenTap(false);
            m_doTalking = false;
        }

        /// <summary>
        /// リザルトパート処理
        /// </summary>
        private System.Collections.IEnumerator Co_ExecuteResultPart(int _eventId, LandeLor.Net.NetCampusExecute _net, System.Action<bool> _callback_net_error) {
            // The server's result event is mapped to the menu result type, whose stand info
            // supplies the candidate characters and the event index.
            bool bNetError = false;

            var eNetResultEvent = _net.retResultEvent;
            var resultStand = Const.ToMenuEnum(eNetResultEvent);
            var info = m_activitySetting.GetStandInfo(resultStand);
            var charaList = new System.Collections.Generic.List<LandeLor.Game.Common.Character.Enum>();
            charaList.AddRange(info.charaList);

            // 所持キャラのみ有効
            var rmvList = new System.Collections.Generic.List<LandeLor.Game.Common.Character.Enum>();
            // Candidates without character data are collected first and removed afterwards, which
            // avoids changing the list while looping over it.
            for (int i = 0; i < charaList.Count; ++i) {
                int iCharaId = (int)charaList[i];
                LandeLor.Game.Common.CharacterData dat = charaDB.GetData_(iCharaId);
                if (dat == null) {
                    rmvList.Add(charaList[i]);
                }
            }
            for (int i = 0; i < rmvList.Count; ++i) {
                charaList.Remove(rmvList[i]);
            }

            // 補正処理：安全
            if (charaList.Count == 0) {
                // With no usable character, the part returns without reward windows and without
                // calling the callback, so Co_Execute's isNetError stays false.
                yield break;
            }

            // イベントのキャラクターをランダムで決める
            int charaIdx = Random.Range(0, charaList.Count);
            // The featured character is picked at random from the remaining candidates.
            int charaID = (int)charaList[charaIdx];

            // 獲得アイテム：イベントポイント、その他で振り分ける
            var getItemList = new System.Collections.Generic.List<LandeLor.Net.NetCampusExecute.NetCampusGetItemData>();
            // Event-point items are merged into one entry, whose ID is the last EP item seen; all
            // other items keep their order. For example, EP 10, item X and EP 5 give a quantity of
            // 15 and the list [X].
            LandeLor.Net.NetCampusExecute.NetCampusGetItemData getEP = new LandeLor.Net.NetCampusExecute.NetCampusGetItemData();
            for (int i = 0; i < _net.retGetItemList.Count; ++i) {
                LandeLor.Net.NetCampusExecute.NetCampusGetItemData item = _net.retGetItemList[i];
                if (DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint) {
                    getEP.itemID = item.itemID;
                    getEP.quantity += item.quantity;
                } else {
                    getItemList.Add(item);
                }
            }

            //---------------
            // ショートイベント演出読み込み
            m_doSkip = false;

            // フェードアウト
            GameManager.FadeOut(0.4f);
            // m_doSkip was cleared before the fade, so a skip pressed earlier does not carry into
            // this result event.
            while (GameManager.IsFading()) {
                yield return null;
            }

            //-------------
            LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Show();

            // ショートイベント演出破棄
            yield return StartCoroutine(Co_ReleaseEvent());

            // カットイン緞帳：出現
            if (m_movieUI != null) {
                // The cut-in entry is started without being awaited, so it plays while the result
                // scene loads.
                StartCoroutine(m_movieUI.Entry());
            }

            // ショートイベント演出読み込み
            yield return StartCoroutine(Co_LoadResultEvent(resultStand, charaID));

            // フェードイン
            GameManager.FadeIn(0.4f);
            // Fades in over 0.4 seconds and hides the indicator once the result event has loaded.
            LanbeTix.Singleton<LandeLor.Game.Common.IndicatorController>.Instance.Hide();

            //-----------------
            // ショートイベント
            talkMgr.StartShortEvent();
            // A skip press calls SkipShortEvent at most once per result event; the loop still
            // waits until the short event ends.
            bool bSkipped = false;
            while (talkMgr.IsInShortEvent) {
                yield return null;
                if (m_doSkip && !bSkipped) {
                    talkMgr.SkipShortEvent();
                    bSkipped = true;
                }
            }
            
            // カットイン緞帳：退場
            if (m_movieUI != null) {
                // The cut-in exit is started without being awaited before the reward windows open.
                StartCoroutine(m_movieUI.Exit());
            }

            //-----------------
            // 探索アイテム獲得処理
            switch (resultStand) {
            // お宝ボックス
            case Const.eResultType.Trump: {
                    // The cards window gets the tap range, the sound setting, the EP total and a
                    // random drop count. The drop count's +1 makes MoneyBoxDropMax inclusive, for
                    // example 3 to 5. The close handler clears itself, then releases the wait.
                    bool isFinish = false;
                    LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance
                        .OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EvBig1101Cards, (LandeLor.Game.Common.WindowBase _window) => {
                            var ctrlWindow = _window as CardsWindow;
                            ctrlWindow.SetTapAddVal(m_activitySetting.RepeatTapAddValMin, m_activitySetting.RepeatTapAddValMax);
                            ctrlWindow.SetSoundSetting(m_soundSetting);
                            ctrlWindow.SetDropInfo(getEP.quantity, Random.Range(m_activitySetting.MoneyBoxDropMin, m_activitySetting.MoneyBoxDropMax + 1), m_activitySetting.MoneyBoxRandScale);
                            ctrlWindow.onClosed = delegate () {
                                ctrlWindow.onClosed = null;
                                isFinish = true;
                            };
                        });
                    while (!isFinish) {
                        yield return null;
                    }
                    break;
                }
            // お花
            case Const.eResultType.Flower: {
                    // The flower window receives only the non-EP items.
                    bool isFinish = false;
                    LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance
                        .OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EvBig1101Flower, (LandeLor.Game.Common.WindowBase _window) => {
                            var ctrlWindow = _window as FlowerWindow;
                            ctrlWindow.SetGetItemList(getItemList);
                            ctrlWindow.SetSoundSetting(m_soundSetting);
                            ctrlWindow.onClosed = delegate () {
                                ctrlWindow.onClosed = null;
                                isFinish = true;
                            };
                        });
                    while (!isFinish) {
                        yield return null;
                    }
                    break;
                }
            // アイテム
            default: {
                    // アイテムリスト保有分だけ順番通りにウインドウ表示
                    for (int i = 0; i < getItemList.Count; ++i) {
                        // One item window opens per non-EP item in order, each after its pickup
                        // sound effect. The next window waits until the current one closes.
                        var item = getItemList[i];

                        if (m_soundSetting != null) {
                            var settingData = m_soundSetting.GetSoundSetting("Se_GetItem");
                            if (settingData != null) {
                                OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
                            }
                        }

                        EvntBgRsltItemWndw myWindow = null;
                        bool isFinishedItem = false;
                        LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance
                            .OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EventBigComResultItem, (LandeLor.Game.Common.WindowBase _window) => {
                                myWindow = _window as EvntBgRsltItemWndw;
                                myWindow.acquiredItemID = item.itemID;
                                myWindow.acquiredItemNum = item.quantity;

                                myWindow.onClosed = delegate () {
                                    isFinishedItem = true;
                                };
                            });
                        while (!isFinishedItem) {
                            // While the window is open, an ended touch asks it to skip its
                            // animation; this is only checked once the open callback has assigned
                            // the window.
                            if (null != myWindow && IsTouchEnd()) {
                                myWindow.NotifySkip();
                            }
                            yield return null;
                        }
                    }
                    break;
                }
            }

            // 獲得EP用ウインドウ表示（EPがある場合のみ）
            if (0 < getEP.quantity) {
                // The EP window opens only for a positive total, after whichever result window ran
                // above.
                if (m_soundSetting != null) {
                    var settingData = m_soundSetting.GetSoundSetting("Se_GetEP");
                    if (settingData != null) {
                        OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
                    }
                }

                EvntBgRsltPtWndw myWindow = null;
                bool isFinishedEP = false;
                LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance
                    .OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EventBigComResultPoint, (LandeLor.Game.Common.WindowBase _window) => {
                        myWindow = _window as EvntBgRsltPtWndw;
                        myWindow.acquiredItemID = getEP.itemID;
                        myWindow.acquiredEventPoint = getEP.quantity;

                        myWindow.onClosed = delegate () {
                            isFinishedEP = true;
                        };
                    });
                while (!isFinishedEP) {
                    if (null != myWindow && IsTouchEnd()) {
                        myWindow.NotifySkip();
                    }
                    yield return null;
                }
            }

            // Plays the AFTER section; one frame passes before the loop starts polling for its
            // end.
            talkMgr.SetShortEventSection("AFTER");
            yield return null;
            while (talkMgr.IsInShortEvent) {
                yield return null;
            }

            //===========================
            // アイテムボックス処理：終了フラグが立っていたら抽選ロワイヤル開始
            if (_net.retEndFlag == 1) {
                // An end flag of 1 plays the PRESENTBOX section first and then runs the treasure
                // draw.
                talkMgr.SetShortEventSection("PRESENTBOX");
                yield return null;
                while (talkMgr.IsInShortEvent) {
                    yield return null;
                }
                // ロワイヤル処理
                LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
                LandeLor.Net.NetConst.ReturnCode returnCode = LandeLor.Net.NetConst.ReturnCode.SUCCESS;
                yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(_eventId, (_returnnCode) => {
                    returnCode = _returnnCode;
                }));
                var comMenu = DyScene.Instance.CommonMenu4Menu;
                comMenu.UpdateUserInfo();
                LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);
                // Codes other than SUCCESS and EVENT_NOT_TREASURE go through this menu's error
                // handler and mark the result as a network error.
                if (returnCode != LandeLor.Net.NetConst.ReturnCode.SUCCESS && returnCode != LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE) {
                    yield return StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
                    bNetError = true;
                }
            }
            // リザルト完了
            if (_callback_net_error != null) {
                // Reports the network-error state back to Co_Execute.
                _callback_net_error(bNetError);
            }
        }
        
        /// <summary>
        /// 全員戦線離脱
        /// </summary>
        private System.Collections.IEnumerator Co_AllMemberDown(System.Action<bool> callback) {
            // Gathers all festival members for the recovery window. The prompt stays an empty
            // string when the message bank is not loaded.
            LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
            System.Collections.Generic.List<int> memberList = new System.Collections.Generic.List<int>(sdb.SchoolFesMemberCount);
            for (var i = 0; i < sdb.SchoolFesMemberCount; ++i) {
                memberList.Add(sdb.GetSchoolFesMember(i));
            }

            string msg = string.Empty;
            if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1101")) {
                msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1101", "activity_member_recovery_confirm");
            }

            // 確認ウィンドウ起動
            bool isFinished = false;
            bool doneRecovery = false;
            // The window reports whether recovery was done. The callback gets the opposite value,
            // so declining recovery ends the activity loop.
            LandeLor.Game.Dy.EventCommon.ActivityMemberRecoveryWindow.Open(gameObject, msg, memberList, (_result) => {
                isFinished = true;
                doneRecovery = _result;
            });
            while (!isFinished) {
                yield return null;
            }

            callback(!doneRecovery);
            yield break;
        }

        /// <summary>
        /// メイン配置データ更新
        /// </summary>
        private void UpdateMainPlace(bool _initFlag) {
            // 取得データ
            DyConst.ePlace nxtPlace = DyConst.ePlace.BATTLE_BG;
            // The first call takes the first listed place. Later calls take the entry after the
            // current one, wrapping to index 0. For example, [P1,P2,P3] with P3 current gives P1.
            // A current place not in the list also gives index 0. A missing or empty list gives
            // BATTLE_BG.
            if (null != m_activitySetting) {
                var placeList = m_activitySetting.mainPartPlaceList;
                if (placeList != null && placeList.Count > 0) {
                    if (_initFlag) {
                        nxtPlace = placeList[0];
                    } else {
                        int curIdx = 0;
                        for (curIdx = 0; curIdx < placeList.Count; ++curIdx) {
                            if (placeList[curIdx] == m_currentPlace) {
                                curIdx += 1;
                                break;
                            }
                        }
                        if (curIdx >= placeList.Count) {
                            curIdx = 0;
                        }
                        nxtPlace = placeList[curIdx];
                    }
                }
            }
            // 更新化
            m_currentPlace = nxtPlace;
        }

        /// <summary>
        /// 探索（再）挑戦可能状態確認
        /// </summary>
        private bool IsOkSearchContinue() {
            // Returns false as soon as any member with data is not attending or is Down or
            // Exhausted. Members without data are skipped, so an empty team returns true.
            LandeLor.Game.Common.SchoolDatabase sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
            LandeLor.Game.Common.CharacterDatabase charaDb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
            for (int i = 0; i < sdb.SchoolFesMemberCount; ++i) {
                LandeLor.Game.Common.CharacterData charaDat = charaDb.GetData_(sdb.GetSchoolFesMember(i));
                if (charaDat != null) {
                    if (!charaDat.IsAttendance || charaDat.condition == DyConst.Condition.Down || charaDat.condition == DyConst.Condition.Exhaustion) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// アリス情報から特殊制御開始を可能か判定
        /// </summary>
        /// <returns></returns>
        private bool IsValidActiveEvent(LandeLor.Net.NetEventGetAliceInfo _info) {
            // A negative character ID means there is no active event. Otherwise the character must
            // be a current festival member.
            if (_info.retActiveEventCharaID < 0) {
                return false;
            }
            var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
            return sdb.IsExistSchoolFesMember(_info.retActiveEventCharaID);
        }

        /// <summary>
        /// アクティビティメニュー読み込みイベント
        /// </summary>
        private System.Collections.IEnumerator Co_LoadActivityMain(LandeLor.Net.NetEventGetAliceInfo _info) {
            //------------
            // 配置パラメータ
            var args = new System.Collections.Generic.List<int>();
            // The short event's only argument is the current place.
            args.Add((int)m_currentPlace);

            //------------
            // 学年祭メンバー取得
            var charaList = new System.Collections.Generic.List<int>();
            // At most the first five festival members are loaded into the activity scene.
            for (int i = 0; i < 5; ++i) {
                if (i < schoolDB.SchoolFesMemberCount) {
                    int charaID = schoolDB.GetSchoolFesMember(i);
                    charaList.Add(charaID);
                }
            }

            // On low memory, every loaded character outside this list is unloaded first.
            if(GameManager.isLowMemory) {
                DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
            }

            //--------------
            // ロード
            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1101Activity, charaList, args);
            // Waits until the talk manager finishes loading the activity short event.
            while (talkMgr.IsLoadingShortEvent) {
                yield return null;
            }
        }

        /// <summary>
        /// 不要キャラ削除
        /// </summary>
        private void UnloadWithoutMember(System.Collections.Generic.List<int> charaList) {
            // 舞台の子キャラは破棄しない
            LandeLor.Game.Common.SchoolDatabase sdb =  LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

            // Keeps the given characters plus every festival member and unloads all other loaded
            // characters.
            var all = new System.Collections.Generic.List<int>(charaList.Count + sdb.SchoolFesMemberCount);
            all.AddRange(charaList);
            for (int i = 0; i < sdb.SchoolFesMemberCount; ++i) {
                all.Add(sdb.GetSchoolFesMember(i));
            }

            DyScene.Instance.PlayerManager.UnloadWithOut(all);
        }

        /// <summary>
        /// リザルトイベントの演出を開始
        /// </summary>
        /// <param name="_resultType"></param>
        /// <returns></returns>
        private System.Collections.IEnumerator Co_LoadResultEvent(Const.eResultType _resultType, int _charaID) {
            // The result scene gets the featured character and the stand info's result event index
            // as its parameter.
            var info = m_activitySetting.GetStandInfo(_resultType);
            var charaList = new System.Collections.Generic.List<int>();
            charaList.Add(_charaID);

            var paramList = new System.Collections.Generic.List<int>();
            paramList.Add(info.resultEventIndex);

            if (GameManager.isLowMemory) {
                UnloadWithoutMember(charaList);
            }

            //-----------
            // ロード
            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1101ActivityEvent,
                charaList, paramList);
            while (talkMgr.IsLoadingShortEvent) {
                yield return null;
            }
        }

        /// <summary>
        /// ショートイベント演出を破棄
        /// </summary>
        private System.Collections.IEnumerator Co_ReleaseEvent() {
            // Finishes any short event and waits until the manager reports that finishing has
            // ended; it is used before each load and at menu end.
            talkMgr.FinishShortEvent();
            while (talkMgr.IsInFinishShortEvent) {
                yield return null;
            }
        }

        #endregion // private関数群

        //-------------------------------------------
        #region 通信失敗関係

        /// <summary>
        /// ネットワーク通信エラー
        /// </summary>
        protected override System.Collections.IEnumerator Co_CatchNetExceptionError(LandeLor.Net.NetConst.ReturnCode _returnCode, LandeLor.Net.NetBase _net) {
            // Waits for the net controller to complete before choosing how to handle the code.
            while (!LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.isCompleted) {
                yield return null;
            }

            bool isCatch = false;
            switch (_returnCode) {
            // Attendance and fatigue errors show the matching common message in a single-button
            // popup, then go back to the previous menu.
            case LandeLor.Net.NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
            case LandeLor.Net.NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                isCatch = true;

                string msg = string.Empty;
                System.Action action = null;
                switch (_returnCode) {
                case LandeLor.Net.NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
                    msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance
                        .GetMessage("common", "net_error_campus_not_attendance");
                    action = delegate () {
                        MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PREV, true);
                    };
                    break;
                // 疲れ度判定エラー
                case LandeLor.Net.NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                    msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance
                        .GetMessage("common", "net_error_campus_high_fatigue");
                    action = delegate () {
                        MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PREV, true);
                    };
                    break;
                }
                // The popup opens only for a non-empty message, and the back transition runs after
                // it closes.
                if (!string.IsNullOrEmpty(msg)) {
                    var sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(LandeLor.Game.Common.PopupWindow.WindowType.Body, LandeLor.Game.Common.PopupWindow.ButtonType.Single);
                    sysPop.SetupButtonText(LandeLor.Game.Common.PopupWindow.ButtonTextType.Close);
                    sysPop.SetupText(string.Empty, msg);
                    sysPop.Open();
                    while (sysPop.visible) {
                        yield return null;
                    }
                }
                if (action != null) {
                    action();
                }
                break;
            // This code is handled silently; Co_ExecuteResultPart treats it as a non-error.
            case LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE:
                // 処理は呼び出し元に任せる
                isCatch = true;
                break;
            }

            // Any code not handled above falls through to the base menu's error handling.
            if (!isCatch) {
                yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
            }
        }
        #endregion // 通信失敗関係

        //---------------------------------
        #region 呼び出し先制御関連

        /// <summary>
        /// 遷移コールバック通知
        /// </summary>
        public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat) {
            // Transitions are ignored while a short event is loading or a transition is already
            // pending. Only the Patrol category leads back to the previous menu.
            if (talkMgr.IsLoadingShortEvent) {
                return;
            }
            if (IsCallNextTransition) {
                return;
            }
            switch (_cat) {
            case BaseMenuBtnParts.CategoryType.Patrol:
                MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.PREV, true);
                break;
            }
        }

        //--------------------------
        // ＵＩイベント受付
        //! 画面タップコールバック
        public void OnClick_ScreenTap() {
            // Every tap is counted for the tap waits in Co_ExecuteTalk. The message frame advances
            // only while a talk is in progress.
            m_tapCount += 1;

            var msgFrame = myView.msgFrame;
            if (m_doTalking && msgFrame != null) {
                msgFrame.NextMessage();
            }
        }

        /// <summary>
        /// スキップコールバック
        /// </summary>
        public void OnClick_Skip() {
            // Sets the flag that the result short event loop polls, and logs a warning.
            m_doSkip = true;
            Debug.LogWarning("fest skip");
        }

        /// <summary>
        /// タッチ終了したかどうか
        /// </summary>
        public bool IsTouchEnd() {
            // Returns true if any current touch reports that it has ended; with no touches it
            // returns false.
            if (0 < LanbeTix.InputManager.Instance.TouchCount) {
                for (int i = 0; i < LanbeTix.InputManager.Instance.TouchCount; i++) {
                    LanbeTix.TouchInfo touchInfo = LanbeTix.InputManager.Instance.GetTouchInfo(i);
                    if (touchInfo.isEnded) {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion // 呼び出し先制御関連
    }
}

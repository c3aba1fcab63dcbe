/*
 * Runs a repeating patrol loop for an event menu. Each round it fetches patrol progress and
 * character conditions from the server and may run a hot-pot ingredient part. It then plays a
 * looping main scene with random member chatter and sends an execute request. Last it shows a
 * result scene and reward windows, then moves to the next place. ExecuteStart loads the event
 * setting assets and a message bank, and ExecuteEntryTransition fills the member view and starts
 * Co_Execute. Co_Execute owns the loop until a network failure, an unavailable member, a return
 * home after completion or a transition request stops it. The tap and skip handlers write
 * m_tapCount and m_doSkip, which the coroutines poll. Each short event is released through
 * Co_ReleaseEvent before the next one is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1071
{
    /// <summary>
    /// 巡回
    /// </summary>
    public class ActivityMenu : BaseMenu
    {
        /// <summary>
        /// Filled from the event's setting assets in ExecuteStart. When null, Co_ExecuteTalk
        /// returns at once and UpdateMainPlace falls back to BATTLE_BG.
        /// </summary>
        private ActivitySetting m_activitySetting;
        private ActivityTalkSetting m_talkSetting;
        /// <summary>
        /// Used for the menu BGM and the extra SE registration, and handed to the result and pot
        /// windows. It is registered in ExecuteStart and unregistered in ExecuteEnd.
        /// </summary>
        private OpenEventSoundSetting m_soundSetting;

        /// <summary>
        /// Cached cast of m_menuView, filled on first use through myView.
        /// </summary>
        private ActivityMenuView m_myView;

        /// <summary>
        /// Place used for the next main scene. UpdateMainPlace moves it through mainPartPlaceList,
        /// and Co_LoadActivityMain passes it as the first short-event argument.
        /// </summary>
        private DyConst.ePlace m_currentPlace = DyConst.ePlace.BATTLE_BG;

        /// <summary>
        /// Ingredient IDs of the current pot, in the order they were added. ConvertNabeItem reads
        /// them by position (0 to 4), so both the order and the count matter.
        /// </summary>
        private List<Const.eNabeguItemID> m_list_nabeguzai = new List<Const.eNabeguItemID>();
        private List<Const.eNabeguItemID> m_list_new_nabeguzai = new List<Const.eNabeguItemID>();

        /// <summary>
        /// シーンビュー
        /// </summary>
        private ActivityMenuView myView
        {
            get
            {
                // The cast runs only while the cache is null. If m_menuView is not an
                // ActivityMenuView, the result stays null and the cast is tried again on each
                // access.
                if (m_myView == null)
                {
                    m_myView = m_menuView as ActivityMenuView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// DY会話インスタンス
        /// </summary>
        private DyTalkManager talkMgr
        {
            get { return (DyScene.Instance == null ? null : DyScene.Instance.TalkManager); }
        }

        /// <summary>
        /// スクールフェスデータベース
        /// </summary>
        private SchoolDatabase schoolDB { get { return (Database.Instance == null) ? null : Database.Instance.school; } }
        /// <summary>
        /// スクールフェス拡張型キャラクターデータベース
        /// </summary>
        private CharacterDatabase charaDB { get { return (Database.Instance == null) ? null : Database.Instance.chara; } }

        /// <summary>
        /// Taken from childMenus in ExecuteStart. It stays null when no CmnMovie child exists, and
        /// every use checks for that.
        /// </summary>
        private CmnMovie m_movieUI;
        /// <summary>
        /// True only while Co_ExecuteTalk is showing lines, so screen taps advance the message
        /// frame only during the talk.
        /// </summary>
        private bool m_doTalking = false;
        /// <summary>
        /// Set by the movie UI's skip button. Co_ExecuteResultPart clears it before each result
        /// scene, then polls it to skip that short event once.
        /// </summary>
        private bool m_doSkip = false;
        /// <summary>
        /// Incremented on every screen tap. Co_ExecuteTalk sets it to 0 before each line and waits
        /// until it becomes positive.
        /// </summary>
        private int m_tapCount = 0;
        /// <summary>
        /// Set by Co_ExecuteNabePart when the player chooses to go home after finishing the pot.
        /// Co_Execute then transitions to the root menu and leaves its loop.
        /// </summary>
        private bool m_b_competeReturn = false;

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator ExecuteSetup()
        {
            // Base setup runs first, so the view exists before the tap handler is hooked to it.
            yield return StartCoroutine(base.ExecuteSetup());
            myView.onClickScreenTap = OnClick_ScreenTap;
        }

        /// <summary>
        /// 開始
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator ExecuteStart()
        {
            // The screen starts black. Co_ExecuteMainPart fades it back in once the first main
            // scene has loaded.
            GameManager.FadeOut(0f);
            yield return StartCoroutine(base.ExecuteStart());

            // Per-entry state is reset here because the menu instance can be entered again with
            // values left from an earlier run.
            m_currentPlace = DyConst.ePlace.BATTLE_BG;
            m_tapCount = 0;
            m_doTalking = false;
            m_doSkip = false;
            m_b_competeReturn = false;

            // Uses the first child menu whose transition name is CmnMovie.
            for (int i = 0; i < childMenus.Count; ++i)
            {
                var child = childMenus[i];
                if (child.transitionName == UIAssetManager.Type.CmnMovie)
                {
                    m_movieUI = child.GetComponent<CmnMovie>();
                    break;
                }
            }

            if (m_movieUI != null)
            {
                // The movie UI is cleared and set to manual movement. Its skip button is routed to
                // OnClick_Skip, which sets m_doSkip.
                m_movieUI.ResetSetting();
                m_movieUI.Clear();
                m_movieUI.IsManualMove = true;
                m_movieUI.onClickSkip = OnClick_Skip;
            }

            OpenEventSettingAssetManager.openEventSettingAssets assets = null;

            // The load reports through a callback. assets stays null until the callback assigns
            // it, and the loop below polls it each frame.
            OpenEventSettingAssetManager.Instance.LoadStart(schoolDB.joinOpenEventData.EventID, (s) =>
            {
                assets = s;
            });

            while (assets == null)
            {
                yield return null;
            }

            // These are as-casts, so a missing asset or one of another type leaves the field null.
            // Later code checks for null before using m_talkSetting and m_soundSetting.
            m_activitySetting = (assets.GetAssetObject("ActivitySetting") as ActivitySetting);
            m_talkSetting = (assets.GetAssetObject("ActivityTalkSetting") as ActivityTalkSetting);
            m_soundSetting = (assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting);
            // Passing true selects the first entry of mainPartPlaceList for the opening round.
            UpdateMainPlace(true);

            // 拡張発声登録
            if (null != m_soundSetting)
            {
                OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
            }

            // The message sheet is requested only when its bank is absent, and the coroutine waits
            // for the loader to finish. Co_ExecuteTalk and Co_AllMemberDown check for the same
            // bank.
            if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1071"))
            {
                LanbeTix.SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1071);

                while (LanbeTix.SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        ///  遷移設定
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator ExecuteEntryTransition()
        {
            if (null != m_soundSetting)
            {
                // bgm再生
                OpenEventSoundSetting.Data bgmSetting = m_soundSetting.GetSoundSetting("BGM_ActivityMenu");
                // BGM plays only when the sound setting has an entry for this menu.
                if (bgmSetting != null)
                {
                    DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
                }
            }

            // The list is built in member-slot order. GetData_ results are added as they come,
            // even for IDs the database does not know.
            List<CharacterData> memberCharaList = new List<CharacterData>();
            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
            {
                var charaID = schoolDB.GetSchoolFesMember(i);
                memberCharaList.Add(charaDB.GetData_((int)charaID));
            }
            myView.SetMember(memberCharaList);

            // Started without yield, so the entry transition ends at once while the patrol loop
            // runs on its own.
            StartCoroutine(Co_Execute());

            yield break;
        }

        protected override IEnumerator ExecuteExitTransition()
        {
            // Taps are disabled first so none can reach the talk during the leave animation.
            myView.SetEnableScreenTap(false);
            // The leave animation plays and is waited on only when both the menu and its view are
            // visible.
            if (this.IsVisible && myView.isVisible)
            {
                myView.LeaveMain();
                while (myView.isPlayTransition)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator ExecuteEnd()
        {
            // Any running short event is finished before the movie UI is reset and the sounds are
            // unregistered. The base end runs last.
            yield return StartCoroutine(Co_ReleaseEvent());

            if (m_movieUI != null)
            {
                m_movieUI.ResetSetting();
            }

            // 拡張発声解除
            if (null != m_soundSetting)
            {
                OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
            }

            yield return StartCoroutine(base.ExecuteEnd());
        }

        private IEnumerator Co_Execute()
        {
            // Values carried between rounds. netExecute holds the previous round's execute
            // response, which decides whether the pot check runs again.
            Int32 eventId = schoolDB.joinOpenEventData.EventID;
            bool isNetError = false;
            bool isMemberDown = false;
            int eventPoint = 0;
            int curPtrlProg = 0;

            NetCampusExecute netExecute = null;
            NetEventGetSengokuInfo netSengokuInfo = null;

            GameManager.FadeOut(0f);

            // Each pass is one patrol round. Most exits are explicit breaks that set a flag first,
            // and the code after the loop uses those flags.
            while (!isNetError && !isMemberDown)
            {
                /* ====================================================== */
                // ネット通信：戦国祭り－開始素材関連情報取得API
                {
                    // Patrol info is requested with a second argument of 0. The condition list is
                    // requested only if this succeeds, and a failure of either ends the loop with
                    // isNetError.
                    netSengokuInfo = new NetEventGetSengokuInfo(eventId, 0);
                    yield return StartCoroutine(Co_RequestNet(netSengokuInfo));
                    if (!isLatestRequestNetSuccess)
                    {
                        isNetError = true;
                    }
                    else
                    {
                        yield return StartCoroutine(Co_RequestNet(new LandeLor.Net.NetClosetGetCharacterConditionList()));
                        if (!isLatestRequestNetSuccess)
                        {
                            isNetError = true;
                        }
                    }
                    if (isNetError)
                    {
                        break;
                    }
                    curPtrlProg = netSengokuInfo.retPatrolNowCnt;
                    eventPoint = netSengokuInfo.retHaveEP;
                    // Progress wraps back to the start. For example, a current count of 5 with a
                    // maximum of 5 becomes 0, so the bar shows 0% again.
                    if (curPtrlProg >= netSengokuInfo.retPatrolMaxCnt)
                    {
                        curPtrlProg = 0;
                    }
                }

                // 鍋の準備状態確認
                bool bNabeCheck = false;
                // The pot state is checked on the first round, and after any round whose execute
                // response had retEndFlag equal to 1.
                if (netExecute == null)
                {   // 初回のみチェック
                    bNabeCheck = true;
                }
                else if (netExecute != null && netExecute.retEndFlag == 1)
                { // リザルト直後かコンプリート後はチェック
                    bNabeCheck = true;
                }
                if (bNabeCheck)
                {
                    NetEventGetTreasure netGetTreasure = new NetEventGetTreasure(eventId, 0);
                    yield return StartCoroutine(Co_RequestNet(netGetTreasure));
                    // The pot part runs only when the treasure request succeeds and returns at
                    // least one item. If this request fails on its own, the round goes on without
                    // setting isNetError.
                    if (isLatestRequestNetSuccess && netGetTreasure.retTreasureItemList.Count > 0)
                    {
                        //戦国鍋追加
                        yield return StartCoroutine(Co_ExecuteNabePart(eventId, netSengokuInfo, netGetTreasure,
                            () =>
                            {
                                isNetError = true;
                            }
                        ));
                    }
                    if (isNetError)
                    {
                        break;
                    }

                    // The return-home choice is checked only in rounds where the pot check ran.
                    if (m_b_competeReturn == true)
                    {
                        //HOMEへ戻る
                        MenuTransition(UIAssetManager.Type.EvBig1071RootMenu, true, null);
                        break;
                    }
                }

                // ストーリー閲覧へ移行可能かチェック
                if (!IsOkSearchContinue())
                {
                    isMemberDown = true;
                    break;
                }
                // 捜索進捗計算
                int preProg = curPtrlProg * 100 / netSengokuInfo.retPatrolMaxCnt;
                int nxtProg = (curPtrlProg + 1) * 100 / netSengokuInfo.retPatrolMaxCnt;
                myView.barProgress = preProg;
                myView.eventPoint = eventPoint;
                myView.Refresh();

                bool isReadyWalk = false;
                // Co_ExecuteMainPart reports ready through the callback and then keeps looping.
                // The handle is kept so the loop can be stopped after the execute request or on a
                // transition.
                var coMainPart = StartCoroutine(Co_ExecuteMainPart(netSengokuInfo, (_ret) => isReadyWalk = _ret));
                while (!isReadyWalk)
                {
                    yield return null;
                }

                // The main view animates in only after the scene has loaded and the fade-in has
                // started.
                myView.AppearMain();
                while (myView.isPlayTransition)
                {
                    yield return null;
                }

                // ネット通信：イベント情報取得API
                {
                    // Event info for the event home is requested, and a failure ends the loop.
                    var net = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
                    yield return StartCoroutine(Co_RequestNet(net));
                    if (!isLatestRequestNetSuccess)
                    {
                        isNetError = true;
                        break;
                    }
                }
                {
                    bool doneNotifyInfo = false;
                    // Pending notices are shown, and the talk waits until TryNotify reports it is
                    // done.
                    NotifyInfoWindow.TryNotify(() => doneNotifyInfo = true);
                    while (!doneNotifyInfo)
                    {
                        yield return null;
                    }
                }


                // 会話
                yield return StartCoroutine(Co_ExecuteTalk());
                // A transition requested during the talk stops the looping main part and ends the
                // round before any execute request is sent.
                if (IsCallNextTransition)
                {
                    if (coMainPart != null)
                    {
                        StopCoroutine(coMainPart);
                    }
                    break;
                }

                // LeaveNext1 and the progress animation start here. The execute request then runs
                // while they play, and the wait further down joins them.
                myView.LeaveNext1();

                // 捜索進捗アニメーション
                myView.PlayProgress(preProg, nxtProg);

                yield return null;

                /* ====================================================== */

                // ネット通信：戦国祭り－素材
                netExecute = new NetCampusExecute(eventId);
                // The execute request lists every member in slot order.
                for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
                {
                    netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
                }
                yield return StartCoroutine(Co_RequestNet(netExecute));
                if (!isLatestRequestNetSuccess)
                {
                    isNetError = true;
                    break;
                }

                /* ====================================================== */

                while (myView.isPlayTransition || myView.IsPlayProgress())
                {
                    yield return null;
                }

                StopCoroutine(coMainPart);

                yield return null;

                myView.LeaveNext2();

                // リザルトパート
                yield return StartCoroutine(Co_ExecuteResultPart(eventId, netExecute));

                // After each result, the place moves to the next entry for the following round.
                UpdateMainPlace(false);

                /* ====================================================== */

            }

            // Exit handling depends on the flags. An unavailable member shows a warning and goes
            // back. A transition request does nothing more. A network error only hides the
            // indicator. Any other exit returns to the previous scene.
            if (isMemberDown)
            {
                StartCoroutine(Co_AllMemberDown());
            }
            else if (IsCallNextTransition)
            {
                yield break;
            }
            else if (isNetError)
            {
                Singleton<IndicatorController>.Instance.Hide();
            }
            else
            {
                DyScene.Instance.PrevTransition(true, null);
            }
        }

        private IEnumerator Co_ExecuteMainPart(NetEventGetSengokuInfo _sengokuInfo, Action<bool> _callback = null)
        {
            // This local captures the talk manager once and hides the property of the same name
            // for the rest of the coroutine.
            DyTalkManager talkMgr = DyScene.Instance.TalkManager;

            // The scene fades out, the previous short event is released and the main scene is
            // loaded behind the indicator. Then the scene fades in.
            GameManager.FadeOut(0.4f);
            while (GameManager.IsFading())
            {
                yield return null;
            }
            Singleton<IndicatorController>.Instance.Show();
            yield return StartCoroutine(Co_ReleaseEvent());

            yield return StartCoroutine(Co_LoadActivityMain(_sengokuInfo));

            Singleton<IndicatorController>.Instance.Hide();
            GameManager.FadeIn(0.4f);

            // Ready is reported before the short event starts, so Co_Execute can begin AppearMain
            // while the scene plays.
            if (_callback != null)
            {
                _callback(true);
            }

            talkMgr.StartShortEvent();
            talkMgr.SetShortEventSection("SECTION_FLY");

            // The loop never ends by itself. Whenever the short event ends it restarts
            // SECTION_FLY, so the main scene keeps playing until the caller stops this coroutine.
            while (true)
            {
                yield return null;
                if (!talkMgr.IsInShortEvent)
                {
                    talkMgr.SetShortEventSection("SECTION_FLY");
                }
            }
        }

        /// <summary>
        /// 巡回会話
        /// </summary>
        /// <returns>なし</returns>
        private IEnumerator Co_ExecuteTalk()
        {
            // 会話表示フレームが無いので処理しない
            MessageFrame msgFrame = myView.msgFrame;
            if (msgFrame == null)
            {
                yield break;
            }

            // 会話設定が無いので処理しない
            if (m_talkSetting == null)
            {
                yield break;
            }

            // 巡回設定が無いので処理しない
            if (m_activitySetting == null)
            {
                yield break;
            }

            // 会話で使用するメッセージが読み込まれていない時は表示しない
            if (!Singleton<MessageManager>.Instance.IsExistBank("big_event_1071"))
            {
                yield break;
            }


            // From here to the end of the method, taps advance the frame through
            // OnClick_ScreenTap.
            m_doTalking = true;
            MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("big_event_1071");
            msgFrame.ClearMessage();

            List<int> memberList = new List<int>();
            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
            {
                memberList.Add(schoolDB.GetSchoolFesMember(i));
            }

            // Five passes each move a randomly chosen member to the front of the list, which
            // shuffles the order the talk loop walks.
            for (int i = 0; i < 5; ++i)
            {
                var temp = memberList[UnityEngine.Random.Range(0, memberList.Count)];
                memberList.Remove(temp);
                memberList.Insert(0, temp);
            }

            // The rate is a percentage clamped to 0 to 100. Random.Range(0, 100) returns 0 to 99,
            // so a rate of 30 gives a student talk 30 times in 100.
            float queryStudentRate = m_activitySetting.occurStudentTalkRate;
            queryStudentRate = Mathf.Clamp(queryStudentRate, 0f, 100f);

            int numTalk = m_activitySetting.occurTalkNum;
            // With the random count on, Unity's integer Range leaves out its maximum. So
            // occurTalkNum 4 gives 1 to 3 talks, and a value of 1 or less stays as it is.
            if (m_activitySetting.isRandomOccurTalkNum && 1 < numTalk)
            {
                numTalk = UnityEngine.Random.Range(1, numTalk);
            }

            ActivityTalkSetting.eTalkType talkType = ActivityTalkSetting.eTalkType.Teacher;
            myView.SetEnableScreenTap(true);

            int queryCharaID = -1;
            int answerCharaID = -1;

            for (int i = 0; i < numTalk; ++i)
            {

                // タップガイドを表示
                myView.SetVisibleTapGuide(true);
                // Each talk first waits for a tap, and a transition request during that wait ends
                // the talk loop.
                bool bBreak = false;
                m_tapCount = 0;

                // タップ待ち
                while (m_tapCount <= 0)
                {
                    if (IsCallNextTransition)
                    {
                        bBreak = true;
                        break;
                    }
                    yield return null;
                }

                // タップガイドを非表示
                myView.SetVisibleTapGuide(false);

                if (bBreak)
                {
                    break;
                }

                // 今回の会話キャラ
                for (int m = 0; m < memberList.Count; ++m)
                {
                    var charaID = memberList[m];
                    if (queryCharaID != charaID && answerCharaID != charaID)
                    {
                        queryCharaID = charaID;
                        break;
                    }
                }

                talkType = ActivityTalkSetting.eTalkType.Teacher;
                answerCharaID = -1;
                // For a student talk, the answerer is the first member who is not the speaker.
                // With only one member it stays -1 and only the question line is shown.
                if (UnityEngine.Random.Range(0, 100) < queryStudentRate)
                {
                    for (int m = 0; m < memberList.Count; ++m)
                    {
                        var charaID = memberList[m];
                        if (queryCharaID != charaID)
                        {
                            answerCharaID = charaID;
                            break;
                        }
                    }
                    talkType = ActivityTalkSetting.eTalkType.Student;
                }

                if (queryCharaID != -1)
                {
                    // The line index is drawn from the number of lines the setting has for this
                    // talk type and speaker, and that index is turned into the message label.
                    int talkIndex = UnityEngine.Random.Range(0, m_talkSetting.GetTalkCount(talkType, (Character.Enum)queryCharaID));
                    string label = ActivityTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
                    string msg = msgBank.GetMessageByLabel(label, 0);
                    msgFrame.AddMessage(msg, -1f, queryCharaID);

                    if (talkType == ActivityTalkSetting.eTalkType.Student && answerCharaID != -1)
                    {
                        // The reply label is the answerer's header followed by the question's own
                        // label, so each reply matches the line it answers.
                        label = ActivityTalkSetting.GenResTextHeaderString((Character.Enum)answerCharaID);
                        label += ActivityTalkSetting.GenTextString(talkType, (Character.Enum)queryCharaID, talkIndex);
                        msg = msgBank.GetMessageByLabel(label, 0);
                        msgFrame.AddMessage(msg, -1f, answerCharaID);
                    }

                    msgFrame.PlayMessage();
                }

                // The next tap wait starts once the frame has closed, or at once if a transition
                // is requested.
                while (!msgFrame.IsClosedMessage() && !IsCallNextTransition)
                {
                    yield return null;
                }
            }
            myView.SetEnableScreenTap(false);
            m_doTalking = false;
        }

        /// <summary>
        /// リザルト
        /// </summary>
        /// <returns>なし</returns>
        private IEnumerator Co_ExecuteResultPart(Int32 _eventId, NetCampusExecute _net)
        {
            // The server's result event is mapped to a menu result type, and that type picks the
            // stand info in the setting.
            NetCampusExecute.EventType eNetResultEvent = _net.retResultEvent;
            Const.eResultType resultStand = Const.ToMenuEnum(eNetResultEvent);
            ActivitySetting.ResultInfo info = m_activitySetting.GetStandInfo(resultStand);

            List<Character.Enum> charaList = new List<Character.Enum>();

            // The configured characters are copied, and those missing from the character database
            // are dropped. Removal happens in a second pass, so the forward scan skips no entry.
            charaList.AddRange(info.charaList);
            List<Character.Enum> rmvList = new List<Character.Enum>();
            for (int i = 0; i < charaList.Count; ++i)
            {
                int iCharaId = (int)charaList[i];
                CharacterData dat = charaDB.GetData_(iCharaId);
                if (dat == null)
                {
                    rmvList.Add(charaList[i]);
                }
            }

            for (int i = 0; i < rmvList.Count; ++i)
            {
                charaList.Remove(rmvList[i]);
            }
            // If no configured character exists, the method returns before any scene or reward
            // window is shown.
            if (charaList.Count == 0)
            {
                yield break;
            }

            // One of the remaining characters is picked at random to appear in the result scene.
            int charaIdx = UnityEngine.Random.Range(0, charaList.Count);
            int charaID = (int)charaList[charaIdx];

            List<NetCampusExecute.NetCampusGetItemData> getItemList = new List<NetCampusExecute.NetCampusGetItemData>();

            var getEP = new NetCampusExecute.NetCampusGetItemData();
            // Event-point entries are added into one total that keeps the last entry's item ID, so
            // entries of 50 and 30 show as 80. All other items are kept in order for the reward
            // windows.
            for (int i = 0; i < _net.retGetItemList.Count; ++i)
            {
                var item = _net.retGetItemList[i];
                if (DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint)
                {
                    getEP.itemID = item.itemID;
                    getEP.quantity += item.quantity;
                }
                else
                {
                    getItemList.Add(item);
                }
            }

            m_doSkip = false;

            GameManager.FadeOut(0.4f);
            while (GameManager.IsFading())
            {
                yield return null;
            }
            Singleton<IndicatorController>.Instance.Show();

            yield return StartCoroutine(Co_ReleaseEvent());

            if (m_movieUI != null)
            {
                // The movie UI entry is started without waiting, so it runs alongside the scene
                // load.
                StartCoroutine(m_movieUI.Entry());
            }

            yield return StartCoroutine(Co_LoadResultEvent(resultStand, charaID));
            GameManager.FadeIn(0.4f);

            Singleton<IndicatorController>.Instance.Hide();

            // The result short event runs until it ends. A skip press calls SkipShortEvent once at
            // most.
            talkMgr.StartShortEvent();
            bool bSkipped = false;
            while (talkMgr.IsInShortEvent)
            {
                yield return null;
                if (m_doSkip && !bSkipped)
                {
                    talkMgr.SkipShortEvent();
                    bSkipped = true;
                }
            }

            if (m_movieUI != null)
            {
                StartCoroutine(m_movieUI.Exit());
            }

            if (resultStand == Const.eResultType.MoneyBox)
            {
                bool isFinish = false;
                SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1071MoneyBox, (_window) =>
                {
                    MoneyBoxWindow ctrlWindow = _window as MoneyBoxWindow;
                    ctrlWindow.SetTapAddVal(m_activitySetting.RepeatTapAddValMin, m_activitySetting.RepeatTapAddValMax);
                    ctrlWindow.SetSoundSetting(this.m_soundSetting);
                    // The money box gets the event-point total and a random drop count. Range
                    // excludes its maximum, so adding 1 lets MoneyBoxDropMax itself be drawn.
                    ctrlWindow.SetDropInfo(getEP.quantity, UnityEngine.Random.Range(m_activitySetting.MoneyBoxDropMin, m_activitySetting.MoneyBoxDropMax + 1), m_activitySetting.MoneyBoxRandScale);
                    ctrlWindow.onClosed = () =>
                    {
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                });
                while (!isFinish)
                {
                    yield return null;
                }
            }
            else if (resultStand == Const.eResultType.Crab)
            {
                bool isFinish = false;
                SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1071Crab, (_window) =>
                {
                    CrabWindow ctrlWindow = _window as CrabWindow;
                    ctrlWindow.SetGetItemList(getItemList);
                    ctrlWindow.SetSoundSetting(m_soundSetting);
                    ctrlWindow.onClosed = () =>
                    {
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                });
                while (!isFinish)
                {
                    yield return null;
                }
            }
            else if (resultStand == Const.eResultType.Boar)
            {
                bool isFinish = false;
                SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1071Boar, (_window) =>
                {
                    BoarWindow ctrlWindow = _window as BoarWindow;
                    ctrlWindow.SetGetItemList(getItemList);
                    ctrlWindow.SetSoundSetting(m_soundSetting);
                    ctrlWindow.onClosed = () =>
                    {
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                });
                while (!isFinish)
                {
                    yield return null;
                }
            }
            else
            {
                
                // Result types without their own window show one item window per reward, one after
                // another, each with the get-item sound.
                for (int i = 0; i < getItemList.Count; ++i)
                {
                    var item = getItemList[i];

                    if (m_soundSetting != null)
                    {
                        OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_GetItem");
                        if (settingData != null)
                        {
                            OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
                        }
                    }

                    EvntBgRsltItemWndw myWindow = null;
                    bool isFinishedItem = false;
                    SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EventBigComResultItem, (_window) =>
                    {
                        myWindow = _window as EvntBgRsltItemWndw;
                        myWindow.acquiredItemID = item.itemID;
                        myWindow.acquiredItemNum = item.quantity;
                        myWindow.onClosed = () =>
                        {
                            isFinishedItem = true;
                        };
                    });
                    while (!isFinishedItem)
                    {
                        // myWindow is null until the open callback runs. After that, any touch
                        // that ends asks the window to skip its animation.
                        if (null != myWindow && IsTouchEnd())
                        {
                            myWindow.NotifySkip();
                        }
                        yield return null;
                    }
                }
            }

            // The event-point window opens only when the total is positive. This also holds after
            // the money box window.
            if (0 < getEP.quantity)
            {
                if (m_soundSetting != null)
                {
                    OpenEventSoundSetting.Data settingData = m_soundSetting.GetSoundSetting("Se_GetEP");
                    if (settingData != null)
                    {
                        OpenEventSoundSetting.PlaySimple(m_soundSetting, settingData);
                    }
                }

                EvntBgRsltPtWndw myWindow = null;
                bool isFinishedEP = false;
                SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EventBigComResultPoint, (_window) =>
                {
                    myWindow = _window as EvntBgRsltPtWndw;
                    myWindow.acquiredItemID = getEP.itemID;
                    myWindow.acquiredEventPoint = getEP.quantity;
                    myWindow.onClosed = () =>
                    {
                        isFinishedEP = true;
                    };
                });
                while (!isFinishedEP)
                {
                    if (null != myWindow && IsTouchEnd())
                    {
                        myWindow.NotifySkip();
                    }
                    yield return null;
                }
            }

            // Each result type has a follow-up section. A boar counts as caught only when the
            // first reward item is Rare. Types not listed here get no section.
            string nextSection = null;
            switch (resultStand)
            {
                case Const.eResultType.MoneyBox:
                    nextSection = "SENRYOBAKO";
                    break;
                case Const.eResultType.Boar:
                    nextSection = "CAPTURE_SUCCESS";
                    if (getItemList[0].RareType != NetCampusExecute.NetCampusGetItemData.eRareType.Rare)
                    {
                        nextSection = "CAPTURE_FAILURE";
                    }
                    break;
                case Const.eResultType.Crab:
                    nextSection = "CRAB";
                    break;
                case Const.eResultType.Vegetable:
                    nextSection = "WILDVEGETABLE";
                    break;
            }

            if (nextSection != null)
            {
                talkMgr.SetShortEventSection(nextSection);
                yield return null;
                while (talkMgr.IsInShortEvent)
                {
                    yield return null;
                }
            }
        }

        private IEnumerator Co_ExecuteNabePart(Int32 _eventId, NetEventGetSengokuInfo _netSengoku, NetEventGetTreasure _netPreGetTreasure, Action _callbak_net_error)
        {
            // netGetTreasure starts as the response from Co_Execute and is replaced by each later
            // request. The complete check at the end reads the latest one.
            NetEventGetTreasure netGetTreasure = _netPreGetTreasure;
            NabeWindow nabeWindow = null;
            bool flagEndNabeWindow = false;
            int selectNabegu = -1;

            // The server's current pot ingredients become the position-ordered list that
            // ConvertNabeItem reads.
            m_list_nabeguzai.Clear();
            for (int i = 0; i < _netSengoku.retNabeObjList.Count; ++i)
            {
                m_list_nabeguzai.Add((Const.eNabeguItemID)_netSengoku.retNabeObjList[i].itemID);
            }

            /* ====================================================== */

            GameManager.FadeOut(0.4f);
            while (GameManager.IsFading())
            {
                yield return null;
            }
            Singleton<IndicatorController>.Instance.Show();

            yield return StartCoroutine(Co_ReleaseEvent());

            // The pot scene is loaded with character ID 0. Loading the Nabe type also makes
            // Co_LoadResultEvent install ConvertNabeItem as the item-convert callback.
            yield return StartCoroutine(Co_LoadResultEvent(Const.eResultType.Nabe, 0));

            GameManager.FadeIn(0.4f);
            Singleton<IndicatorController>.Instance.Hide();

            // One NONE item is added to the talk scheduler before the intro short event starts.
            yield return StartCoroutine(talkMgr.Scheduler.AddItemInExecute(DyEventItemManager.eType.NONE, 1));

            talkMgr.StartShortEvent();
            while (talkMgr.IsInShortEvent)
            {
                yield return null;
            }

            //戦国鍋ウィンドウ
            SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.EvBig1071Nabe, (_window) =>
            {
                nabeWindow = _window as NabeWindow;
                nabeWindow.SetNetData(_netPreGetTreasure);
                nabeWindow.SetHaveNabeGu(m_list_nabeguzai.Count);
                nabeWindow.SetSoundSetting(this.m_soundSetting);
                nabeWindow.onClickBox = (select) => { selectNabegu = select; };
                nabeWindow.onClickShopMC = OnClick_ShopMC;
                nabeWindow.onClosed = () =>
                {
                    nabeWindow.onClosed = null;
                    flagEndNabeWindow = true;
                };
            });

            //戦国鍋製作開始
            for (int iGu = 0; iGu < m_list_nabeguzai.Count; ++iGu)
            {
                string strSectionName = null;
                switch (iGu)
                {
                    case 0: strSectionName = "INGREDIENT_ONE"; break;
                    case 1: strSectionName = "INGREDIENT_TWO"; break;
                    case 2: strSectionName = "INGREDIENT_THREE"; break;
                    case 3: strSectionName = "INGREDIENT_FOUR"; break;
                    case 4: strSectionName = "INGREDIENT_FIVE"; break;
                }

                if (strSectionName != null)
                {
                    talkMgr.SetShortEventSection(strSectionName);
                    yield return null;
                    while (talkMgr.IsInShortEvent)
                    {
                        yield return null;
                    }
                }
            }

            /* ====================================================== */

            while (!flagEndNabeWindow)
            {
                //新しいナベグーの格納用リスト
                m_list_new_nabeguzai.Clear();

                // The window's onClickBox sets the selection. Closing the window also ends this
                // wait and then the outer loop.
                while (selectNabegu < 0 && !flagEndNabeWindow) {
                    yield return null;
                }

                if (flagEndNabeWindow)
                {
                    break;
                }

                // 投入分の金貨耀晶を消費する
                if (netGetTreasure.retCostMC > 0)
                {
                    bool flagMcConfirm = false;
                    var udb = Database.Instance.user;
                    // Selection 6 uses the complete cost and its own confirmation text. Every
                    // other selection uses the single cost.
                    int mcCost = (selectNabegu == 6) ? netGetTreasure.retCompleteCostMC : netGetTreasure.retCostMC;

                    //所持金貨耀晶不足確認
                    if (udb.totalMC < mcCost)
                    {
                        // When MC is short, the shop popup is offered. flagMcConfirm stays false,
                        // so the selection is cleared and the loop waits again.
                        ExecMCShortage(nabeWindow.view);
                    }
                    else
                    {
                        bool bEndPopup = false;
                        string msgId = (selectNabegu == 6) ? "confirm_get_nabegu_remall" : "confirm_get_nabegu_single";
                        string msg = Singleton<MessageManager>.Instance.GetMessage("big_event_1071", msgId);
                        msg = string.Format(msg, mcCost);
                        PopupWindow sysPop = GameManager.Instance.systemPopup;
                        sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
                        sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                        sysPop.SetupText(string.Empty, msg, string.Empty);
                        sysPop.SetupHaveNumber(1000001, (int)udb.totalMC, false);
                        sysPop.onClick = (_idx) =>
                        {
                            sysPop.onClick = null;
                            // Button text is set as No then Yes, so index 1 is the confirming
                            // choice.
                            flagMcConfirm = (_idx == 1) ? true : false;
                        };
                        sysPop.onClosed = () =>
                        {
                            bEndPopup = true;
                            sysPop.onClosed = null;
                        };
                        sysPop.Open();
                        while (!bEndPopup)
                        {
                            yield return null;
                        }
                    }


                    if (!flagMcConfirm)
                    {
                        selectNabegu = -1;
                        continue;
                    }
                }

                // 鍋の準備状態確認
                {
                    // Window touch is disabled during the request and the section playback. It is
                    // enabled again at the end of this block and in the failure branch.
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false); // ウィンドウ操作機能、リストスクロール機能
                    {
                        // ネット通信
                        netGetTreasure = new NetEventGetTreasure(_eventId, selectNabegu);

                        yield return StartCoroutine(Co_RequestNet(netGetTreasure));
                    }
                    if (!isLatestRequestNetSuccess)
                    {
                        // On failure, the callback sets isNetError in Co_Execute, and the window
                        // is closed. The loop ends either way.
                        if (_callbak_net_error != null)
                        {
                            _callbak_net_error();
                            SingletonMonoBehaviour<WindowManager>.Instance.Close(nabeWindow.id);
                            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true); // ウィンドウ操作機能、リストスクロール機能
                        }
                        break;
                    }

                    // New ingredients are added after the existing ones, and each section uses the
                    // ingredient's overall position. With 2 held and 2 new, ONABE_IN_THREE and
                    // ONABE_IN_FOUR play.
                    int preIdxNabegu = m_list_nabeguzai.Count;
                    for (int i = 0; i < netGetTreasure.retGetItemList.Count; ++i)
                    {
                        var getItem = netGetTreasure.retGetItemList[i];
                        m_list_nabeguzai.Add((Const.eNabeguItemID)getItem.itemID);
                    }

                    for (int i = 0; i < netGetTreasure.retGetItemList.Count; ++i)
                    {
                        int nabeguIdx = preIdxNabegu + i;
                        string strSectionName = null;
                        switch (nabeguIdx)
                        {
                            case 0: strSectionName = "ONABE_IN_ONE"; break;
                            case 1: strSectionName = "ONABE_IN_TWO"; break;
                            case 2: strSectionName = "ONABE_IN_THREE"; break;
                            case 3: strSectionName = "ONABE_IN_FOUR"; break;
                            case 4: strSectionName = "ONABE_IN_FIVE"; break;
                        }

                        if (strSectionName != null)
                        {
                            talkMgr.SetShortEventSection(strSectionName);
                            yield return null;
                            while (talkMgr.IsInShortEvent)
                            {
                                yield return null;
                            }
                        }
                    }

                    // The selection is cleared before the window is refreshed, so the next pass
                    // waits for a fresh choice.
                    selectNabegu = -1;
                    nabeWindow.SetNetData(netGetTreasure);
                    nabeWindow.SetHaveNabeGu(m_list_nabeguzai.Count);

                    bool bEndReflesh = false;
                    nabeWindow.RefleshView(() => bEndReflesh = true);
                    while (!bEndReflesh)
                    {
                        yield return null;
                    }

                    //完成したらウィンドウ閉じる
                    if (netGetTreasure.retCompleteType == NetEventGetTreasure.eCompleteType.COMPLETE)
                    {
                        SingletonMonoBehaviour<WindowManager>.Instance.Close(nabeWindow.id);
                    }

                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true); // ウィンドウ操作機能、リストスクロール機能
                }
            }

            /* ====================================================== */

            if(netGetTreasure.returnCode == 0 && netGetTreasure.retCompleteType == NetEventGetTreasure.eCompleteType.COMPLETE)
            {
                bool bRetHome = false;
                bool bEndPopup = false;
                open_event_confirm_popup("confirm_complete_return", (b) =>
                {
                    bRetHome = b;
                    bEndPopup = true;
                });
                while (!bEndPopup) { yield return null; }
                m_b_competeReturn = bRetHome;
            }

            // Any section still playing is allowed to finish before control returns to Co_Execute.
            while (talkMgr.IsInShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 金貨耀晶不足メッセージ
        /// </summary>
        /// <param name="_view"></param>
        private void ExecMCShortage(NabeWindowView _view)
        {
            // The popup returns without waiting. Choosing Yes opens the MC shop after the popup
            // has closed.
            bool isOK = false;
            string msg = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_short_mc");
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, msg, string.Empty);
            sysPop.SetupHaveNumber(1000001, (int)SingletonBehaviour<Database>.Instance.user.totalMC, false);
            sysPop.onClick = (_idx) =>
            {
                sysPop.onClick = null;
                isOK = (_idx == 1);
            };
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (isOK)
                {
                    OnClick_ShopMC(_view);
                }
            };
            sysPop.Open();
        }

        public void OnClick_ShopMC(NabeWindowView _view)
        {
            // When the shop window closes, the pot view's cost display is refreshed so a purchase
            // shows at once.
            SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.ShopMCWindow, (_window) =>
            {
                ShopMCWindow ctrlWindow = _window as ShopMCWindow;
                ctrlWindow.onClosed = () =>
                {
                    ctrlWindow.onClosed = null;
                    _view.RefreshHaveCost();
                };
            });
        }

        private DyEventItemManager.eType getConvertDummyItem(int _nabeGuIdx)
        {
            // Pot positions 0 to 2 map to the mt placeholders and 3 to sea_0. Every other value,
            // negative ones included, maps to sea_1.
            switch (_nabeGuIdx)
            {
                case 0: return DyEventItemManager.eType.sengokunabe_food_mt_0;
                case 1: return DyEventItemManager.eType.sengokunabe_food_mt_1;
                case 2: return DyEventItemManager.eType.sengokunabe_food_mt_2;
                case 3: return DyEventItemManager.eType.sengokunabe_food_sea_0;
                default: return DyEventItemManager.eType.sengokunabe_food_sea_1;
            }
        }


        private DyEventItemManager.eType ConvertNabeItem(DyEventItemManager.eType _type, int _chara)
        {
            // Used as the scheduler's item-convert callback for the pot scene. Each placeholder is
            // swapped for the event item of the ingredient at its position: mt_0 to mt_2 for 0 to
            // 2, sea_0 and sea_1 for 3 and 4. Other types pass through unchanged, and the list
            // must hold the position a placeholder asks for.
            DyEventItemManager.eType newType = _type;
            switch (_type)
            {
                case DyEventItemManager.eType.sengokunabe_food_mt_0: newType = Const.ToEventItemType(m_list_nabeguzai[0]); break;
                case DyEventItemManager.eType.sengokunabe_food_mt_1: newType = Const.ToEventItemType(m_list_nabeguzai[1]); break;
                case DyEventItemManager.eType.sengokunabe_food_mt_2: newType = Const.ToEventItemType(m_list_nabeguzai[2]); break;
                case DyEventItemManager.eType.sengokunabe_food_sea_0: newType = Const.ToEventItemType(m_list_nabeguzai[3]); break;
                case DyEventItemManager.eType.sengokunabe_food_sea_1: newType = Const.ToEventItemType(m_list_nabeguzai[4]); break;
            }
            return newType;
        }
        
        private IEnumerator Co_AllMemberDown()
        {
            // The warning is shown only if the message bank is loaded. The scene goes back to the
            // previous one in both cases.
            if (Singleton<MessageManager>.Instance.IsExistBank("big_event_1071"))
            {
                string msg = Singleton<MessageManager>.Instance.GetMessage("big_event_1071", "warning_patrol_member_down");
                PopupWindow sysPop = GameManager.Instance.systemPopup;
                sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                sysPop.SetupButtonText(PopupWindow.ButtonTextType.Close);
                sysPop.SetupText(string.Empty, msg);

                sysPop.Open();
                while (sysPop.visible)
                {
                    yield return null;
                }
            }
            DyScene.Instance.PrevTransition(true, null);
        }

        /// <summary>
        /// 表示する場所を更新する
        /// </summary>
        /// <param name="_initFlag">初回ならTrue.</param>
        private void UpdateMainPlace(bool _initFlag)
        {
            // BATTLE_BG is used when there is no setting or the place list is missing or empty.
            DyConst.ePlace place = DyConst.ePlace.BATTLE_BG;
            if (null != m_activitySetting)
            {
                List<DyConst.ePlace> list = m_activitySetting.mainPartPlaceList;
                if (null != list && list.Count > 0)
                {
                    if (_initFlag)
                    {
                        place = list[0];
                    }
                    else
                    {
                        // The next place is the one after the current place, wrapping at the end.
                        // With [A, B, C] and C current, findIdx becomes 3 and wraps to A. A
                        // current place missing from the list also ends at Count and becomes A.
                        int findIdx = 0;
                        {
                            for (findIdx = 0; findIdx < list.Count; ++findIdx)
                            {
                                if (list[findIdx] == m_currentPlace)
                                {
                                    ++findIdx;
                                    break;
                                }
                            }

                            if (findIdx >= list.Count)
                            {
                                findIdx = 0;
                            }
                        }

                        place = list[findIdx];
                    }
                }
            }

            m_currentPlace = place;
        }

        /// <summary>
        /// 探索の継続ができるかチェック
        /// </summary>
        private bool IsOkSearchContinue()
        {
            SchoolDatabase schoolDB = Database.Instance.school;
            CharacterDatabase charaDB = Database.Instance.chara;
            // Members with no character data are not counted against continuing.
            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
            {
                CharacterData charaData = charaDB.GetData_((int)schoolDB.GetSchoolFesMember(i));
                if (charaData != null)
                {
                    // 休み者がいた時
                    if (charaData.IsAttendance == false ||
                        charaData.condition == DyConst.Condition.Down
                        || charaData.condition == DyConst.Condition.Exhaustion)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private IEnumerator Co_LoadActivityMain(NetEventGetSengokuInfo _xmasInfo)
        {
            List<int> args = new List<int>();
            args.Add((int)m_currentPlace);

            List<int> charaList = new List<int>();

            // At most the first five member slots are passed to the main short event.
            for (int i = 0; i < 5; ++i)
            {
                if (i < schoolDB.SchoolFesMemberCount)
                {
                    int charaID = (int)schoolDB.GetSchoolFesMember(i);
                    charaList.Add(charaID);
                }
            }

            // Under low memory, all loaded players except these members are unloaded before the
            // scene loads.
            if (GameManager.isLowMemory)
            {
                DyScene.Instance.PlayerManager.UnloadWithOut(charaList);
            }
            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1071Activity, charaList, args);

            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }
        }

        private void UnloadWithoutMember(List<int> charaList)
        {
            SchoolDatabase schoolDB = Database.Instance.school;
            // The given characters and every member are kept, and everything else loaded is
            // unloaded.
            List<int> tempList = new List<int>(charaList.Count + schoolDB.SchoolFesMemberCount);
            tempList.AddRange(charaList);

            for (int i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
            {
                tempList.Add(schoolDB.GetSchoolFesMember(i));
            }
            DyScene.Instance.PlayerManager.UnloadWithOut(tempList);
        }

        private IEnumerator Co_LoadResultEvent(Const.eResultType _resultType, int _charaID)
        {
            ActivitySetting.ResultInfo info = m_activitySetting.GetStandInfo(_resultType);

            List<int> charaList = new List<int>();
            charaList.Add(_charaID);

            List<int> paramList = new List<int>();
            // The short event gets the configured event index and place, with only the chosen
            // character loaded.
            paramList.Add(info.resultEventIndex);
            paramList.Add((int)info.eventPlace);

            if (GameManager.isLowMemory)
            {
                UnloadWithoutMember(charaList);
            }

            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1071ActivityEvent, charaList, paramList);
            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }

            // Only the Nabe type sets the callback. Other result types leave an earlier callback
            // in place.
            if (_resultType == Const.eResultType.Nabe)
            {
                // 鍋の場合は、アイテム変換を行う
                talkMgr.Scheduler.ItemConvertCallback = ConvertNabeItem;
            }
        }

        private IEnumerator Co_ReleaseEvent()
        {
            // The current short event is finished, and the coroutine waits until the finish
            // completes, so the next load starts clean.
            talkMgr.FinishShortEvent();
            while (talkMgr.IsInFinishShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// ネットワーク例外エラーキャッチイベント
        /// </summary>
        /// <param name="_returnCode">リターンコード</param>
        protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
        {
            // Handling waits until the network controller reports the request complete.
            while (!NetController.Instance.isCompleted)
            {
                yield return null;
            }

            bool isCatch = false;
            // Three codes are handled here. The fatigue and attendance codes show a message and
            // then go back. EVENT_NOT_TREASURE has no message or action, so it is caught with
            // nothing shown.
            switch (_returnCode)
            {
                case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
                case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                case NetConst.ReturnCode.EVENT_NOT_TREASURE:
                    {
                        isCatch = true;
                        string msg = string.Empty;
                        Action action = null;
                        switch (_returnCode)
                        {
                            case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                                msg = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_high_fatigue");
                                action = () => { MenuTransition(UIAssetManager.Type.PREV, true, null); };
                                break;
                            case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
                                msg = LanbeTix.Singleton<MessageManager>.Instance.GetMessage("common", "net_error_campus_not_attendance");
                                action = () => { MenuTransition(UIAssetManager.Type.PREV, true, null); };
                                break;
                        }

                        if (string.IsNullOrEmpty(msg) == false)
                        {
                            var systemPopup = GameManager.Instance.systemPopup;
                            systemPopup.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Single);
                            systemPopup.SetupButtonText(PopupWindow.ButtonTextType.Close);
                            systemPopup.SetupText(string.Empty, msg);

                            systemPopup.Open();
                            while (systemPopup.visible)
                            {
                                yield return null;
                            }
                        }

                        if (action != null)
                        {
                            action();
                        }
                    }
                    break;
            }

            // Every other code goes to the base handler.
            if (isCatch == false)
            {
                yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
            }
        }

        /// <summary>
        /// 状態遷移（ボタンが押された時に発生）
        /// ※ 共通処理ならこちらを使用します
        /// </summary>
        /// <param name="_cat">カテゴリータイプ</param>
        public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
        {
            // Button presses are ignored while a short event is loading or a transition is already
            // pending. Patrol goes back to the previous menu.
            if (talkMgr.IsLoadingShortEvent)
            {
                return;
            }
            if (IsCallNextTransition)
            {
                return;
            }

            switch (_cat)
            {
                case BaseMenuBtnParts.CategoryType.Patrol:
                    MenuTransition(UIAssetManager.Type.PREV, true, null);
                    break;
            }
        }

        /// <summary>
        /// 画面タップ
        /// </summary>
        public void OnClick_ScreenTap()
        {
            // Every tap is counted for the talk's tap wait, but the message frame advances only
            // while a talk is running.
            ++m_tapCount;
            MessageFrame frame = myView.msgFrame;
            if (m_doTalking && frame != null)
            {
                frame.NextMessage();
            }
        }

        public void OnClick_Skip()
        {
            m_doSkip = true;
            UnityEngine.Debug.LogWarning("fest skip");
        }

		// 入力終了
		public bool IsTouchEnd()
		{
			// Returns true when any current touch ended this frame. The reward windows use it to
			// skip their animation.
			if (0 < InputManager.Instance.TouchCount)
			{
				for (int i = 0; i < InputManager.Instance.TouchCount; ++i)
				{
					TouchInfo info = InputManager.Instance.GetTouchInfo(i);
					if (info.isEnded)
					{
						return true;
					}
				}
			}
			return false;
		}
    }
}

/*
 * Runs a repeating walk-and-drop loop for one open event. ExecuteStart loads the patrol and sound
 * settings and the message bank. Each round, Co_Execute queries the server, checks that the
 * formation can continue, shows a walking talk and progress board, waits for a tap, sends the
 * execute request and plays the result through Co_ExecuteDropPart. Walking runs in its own
 * coroutine that cycles sectors without end until Co_Execute stops it. Short talk events share one
 * DyTalkManager, so each load follows Co_ReleaseEvent. Fields hold the place, sector, tap count
 * and skip flag that the callbacks and coroutines share.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Net;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LandeLor.Game.Dy.EventCommon;

namespace LandeLor.Game.Dy.EventBig1141
{
    /// <summary>
    /// DyEventBig1141用WalkingMenuクラス.
    /// </summary>
    public class WalkingMenu : BaseMenu
    {
        #region Define
        /// <summary> ウォーキングポジション数. </summary>
        private const int WALK_MEMBER_NUM = 3;
        /// <summary> ウォーキングポジション数. </summary>
        private const int MOB_MEMBER_NUM = 2;
        /// <summary> 最大編成数. </summary>
        private const int SELECT_MEMBER_NUM = 5;
        #endregion Define

        #region Public methods
        /// <summary>
        /// コンストラクター.
        /// </summary>
        public WalkingMenu()
        {
        }
        #endregion Public methods

        #region Private properties
        /// <summary>
        /// ビューを返す.
        /// </summary>
        private WalkingMenuView myView
        {
            get
            {
                // The first read casts m_menuView and caches it, so later reads skip the cast; the
                // result is null when the base view is not a WalkingMenuView.
                if (m_myView == null)
                {
                    m_myView = m_menuView as WalkingMenuView;
                }
                return m_myView;
            }
        }

        /// <summary>
        /// DyTalkManager取得.
        /// </summary>
        private DyTalkManager talkMgr
        {
            // Yields null when no DyScene instance exists; the coroutines below call talkMgr
            // members without checking, so they need the scene to be alive.
            get { return (DyScene.Instance == null) ? null : DyScene.Instance.TalkManager; }
        }

        /// <summary>
        /// SchoolDatabase取得.
        /// </summary>
        private SchoolDatabase schoolDB
        {
            // Both database accessors return null when the Database singleton is absent, while
            // ExecuteStart and Co_Execute dereference schoolDB directly.
            get { return (SingletonBehaviour<Database>.Instance == null) ? null : SingletonBehaviour<Database>.Instance.school; }
        }

        /// <summary>
        /// CharacterDatabase取得.
        /// </summary>
        private CharacterDatabase charaDB
        {
            get { return (SingletonBehaviour<Database>.Instance == null) ? null : SingletonBehaviour<Database>.Instance.chara; }
        }
        #endregion Private properties

        #region Coroutine stack
        /// <summary>
        /// セットアップフェーズ管理.
        /// </summary>
        protected override IEnumerator ExecuteSetup()
        {
            // 先に実行.
            yield return StartCoroutine(base.ExecuteSetup());

            // コールバックを登録.
            myView.onClickScreenTap = OnClick_ScreenTap;
        }

        /// <summary>
        /// スタートフェーズ管理.
        /// </summary>
        protected override IEnumerator ExecuteStart()
        {
            // ふぇーどあうと
            GameManager.FadeOut(0f);

            // 先に実行.
            yield return StartCoroutine(base.ExecuteStart());

            // 初期化.
            m_currentPlace = 0;
            // Resetting these here means each start begins at place 0 and sector 0 with no pending
            // tap or skip; a beginning transition later overwrites place and sector with random
            // values.
            m_currentSector = 0;
            m_tapCount = 0;
            m_doTalking = false;
            m_doSkip = false;

            // カットイン取得.
            for (var i = 0; i < childMenus.Count; ++i)
            {
                // Only the first child menu whose transition name is CmnMovie is used; if none
                // matches, m_movieUI stays null and every cut-in step in this class is skipped by
                // its null check.
                var child = childMenus[i];
                if (child.transitionName == UIAssetManager.Type.CmnMovie)
                {
                    m_movieUI = child.GetComponent<CmnMovie>();
                    break;
                }
            }

            if (m_movieUI != null)
            {
                m_movieUI.ResetSetting();
                m_movieUI.Clear();
                // 下だけ映画始まった瞬間に消すための処理なので
                // スライドに必要な数値を弄らない
                m_movieUI.IsManualMove = true;
                // Routing the skip button to OnClick_Skip lets the cut-in set m_doSkip, which the
                // non-bonus drop talk polls to cut itself short.
                m_movieUI.onClickSkip = OnClick_Skip;
            }

            // 開始遷移開始時用の引数.
            var isBegin = false;
            // The first transition argument, when present, must be a bool; true marks entry from
            // the event start and makes the starting place random instead of 0.
            if (TransitionArgs != null && 0 < TransitionArgs.Length)
            {
                isBegin = (bool)TransitionArgs[0];
            }

            // 事前情報リスト.
            var assets = null as OpenEventSettingAssetManager.openEventSettingAssets;
            // The loader reports through a callback, so the coroutine waits one frame at a time
            // until assets becomes non-null; setup cannot move on until the callback delivers.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(schoolDB.joinOpenEventData.EventID, (s) =>
            {
                assets = s;
            });
            while (assets == null)
            {
                yield return null;
            }

            // Both lookups use as, so a missing or mistyped asset leaves the field null, while
            // UpdatePatrolPlace, UpdateView and the walk loop need m_patrolSetting to be set.
            this.m_patrolSetting = assets.GetAssetObject("PatrolSetting") as PatrolSetting;
            this.m_soundSetting = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;

            // 開始の場合は先に選出.
            if (isBegin)
            {
                // 場所決める.
                UpdatePatrolPlace(true);
            }

            // Extra sound effects registered here are unregistered in ExecuteEnd with the same
            // setting object, so the pair stays balanced over the menu's lifetime.
            if (null != m_soundSetting)
            {
                OpenEventSoundSetting.RegisterExtraSe(m_soundSetting);
            }

            // メッセージバンク取得
            if (!Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1141"))
            {
                // The bank is requested only when it is not already present; Co_ExecuteTalk skips
                // its tap wait and the recovery prompt uses an empty message when the bank is
                // missing.
                SingletonBehaviour<MessageLoader>.Instance.Request(MessageLoader.eSheet.big_event_1141);
                while (SingletonBehaviour<MessageLoader>.Instance.IsLoading)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 開始遷移フェーズ管理.
        /// </summary>
        protected override IEnumerator ExecuteEntryTransition()
        {
            // 一度は開始.
            if (null != m_soundSetting )
            {
                // Starts the walking BGM once before the loop; Co_Execute later switches between
                // this track and the bonus-area track through PlayBGM.
                var data = m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
                if (null != data)
                {
                    DyScene.Instance.PlayBGM(data.BgmID, false);
                }
            }
            // Co_Execute is started but not awaited, so the entry transition completes at once
            // while the main loop keeps running on its own until it breaks or the menu moves on.
            StartCoroutine(Co_Execute());
            yield break;
        }

        /// <summary>
        /// 終了遷移フェーズ管理.
        /// </summary>
        protected override IEnumerator ExecuteExitTransition()
        {
            // ボタン非アクティブ.
            myView.SetEnableScreenTap(false);

            // 退場.
            if (IsVisible && myView.isVisible)
            {
                // Taps are disabled first so OnClick_ScreenTap cannot count during the exit; the
                // board leave animation runs only when both menu and view are visible, and the
                // exit waits for it to finish.
                myView.LeaveMain();

                while (myView.isPlayTransition)
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 終了フェーズ管理.
        /// </summary>
        protected override IEnumerator ExecuteEnd()
        {
            // The loaded short event is released before the cut-in reset and sound unregistration,
            // and base cleanup runs last.
            yield return StartCoroutine(Co_ReleaseEvent());

            // UI後始末
            if (m_movieUI != null)
            {
                m_movieUI.ResetSetting();
            }

            if( null != m_soundSetting )
            {
                OpenEventSoundSetting.UnRegisterExtraSe(m_soundSetting);
            }

            yield return StartCoroutine(base.ExecuteEnd());
        }

        /// <summary>
        /// 処理.
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_Execute()
        {
            // The event ID is read once and reused for the RPG info, execute and treasure requests
            // of every iteration.
            var eventId = schoolDB.joinOpenEventData.EventID;

            // These flags decide how the post-loop block leaves the menu: a network error only
            // hides the indicator, while all members down returns to the previous screen.
            var isNetError = false;
            var isAllMemberDown = false;
            var netExecute = null as NetCampusExecute;
            var netInfo = null as NetEventGetRPGInfo;

            // フェード中だといろいろ難しいのでフェードアウトしておく.
            // リクエストが終了するまでには戻しておく必要あり.
            GameManager.FadeOut(0.0f);

            // メンバー表示作成.
            if (!isNetError)
            {
                // The view's member display is built once before the loop, in formation order, and
                // is not rebuilt per iteration.
                var memberCharaList = new List<CharacterData>();
                for (var i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
                {
                    var charaID = schoolDB.GetSchoolFesMember(i);
                    memberCharaList.Add(charaDB.GetData_(charaID));
                }
                myView.SetMember(memberCharaList);
            }

            // ウォーキング可能になるまでループ.
            while (!isNetError && !isAllMemberDown)
            {
                // 外部情報を問い合わせ.
                var netGetEv = new NetEventGetEvent(NetEventGetEvent.SceneType.EventHome);
                // After each Co_RequestNet, isLatestRequestNetSuccess reports the outcome; any
                // failure sets isNetError and leaves the loop, so later requests of that iteration
                // are not sent.
                yield return StartCoroutine(Co_RequestNet(netGetEv));

                if (!isLatestRequestNetSuccess)
                {
                    isNetError = true;
                    break;
                }

                // 通知の確認.
                var doneNotifyInfo = false;
                // Pending notifications are shown before anything else, and the loop waits until
                // NotifyInfoWindow signals completion through its callback.
                NotifyInfoWindow.TryNotify(() =>
                {
                    doneNotifyInfo = true;
                });

                while (!doneNotifyInfo)
                {
                    yield return null;
                }

                // 確率情報取得.
                yield return StartCoroutine(Co_RequestNet(new NetClosetGetCharacterConditionList()));
                // The condition request comes right before IsOkSearchContinue, which reads each
                // member's attendance and condition.
                if (!isLatestRequestNetSuccess)
                {
                    isNetError = true;
                    break;
                }

                // 全員ダウンを確認.
                var isOkSearch = IsOkSearchContinue();
                // When any member is resting, down or exhausted, the recovery window opens; a
                // completed recovery lets this iteration go on, otherwise isAllMemberDown ends the
                // loop.
                if(!isOkSearch)
                {
                    yield return Co_AllMemberDown((_ret) =>
                    {
                        isAllMemberDown = _ret;
                    });

                    if (isAllMemberDown)
                    {
                        // ホームへ戻る.
                        break;
                    }
                }

                // 個別イベント情報取得.
                netInfo = new NetEventGetRPGInfo(eventId, false, true);
                yield return StartCoroutine(Co_RequestNet(netInfo));
                if (!isLatestRequestNetSuccess)
                {
                    isNetError = true;
                    break;
                }

                var nxtProg = 0;
                // UpdateView fills the board from the fresh info and hands back the percentage the
                // bar moves to after this walk.
                UpdateView(netInfo, out nxtProg);

                var isBonus = myView.bonusTimeEndDate > 0;
                var isBonusStart = netInfo.retBonusAreaStartMessage;
                // Walking and the board are shown unless a bonus area is running without its start
                // message. Example: bonusTimeEndDate 120 with retBonusAreaStartMessage false gives
                // isWalking false, so the iteration goes straight to the execute request and drop
                // part; with the start message true, walking runs and the bonus start display
                // follows.
                var isWalking = !isBonus || isBonusStart;
                Coroutine coWalk = null;
                if (isWalking)
                {
                    // ウォーキング.
                    var isReadyWalk = false;
                    // The walk coroutine keeps looping sectors after its callback fires, so the
                    // board, the tap wait and the execute request all happen while the walking
                    // talk plays; coWalk is kept so it can be stopped later.
                    coWalk = StartCoroutine(Co_ExecuteWalkPart(netInfo, (_ret) =>
                    {
                        isReadyWalk = _ret;
                    }));
                    // 終了待ち.
                    while (!isReadyWalk)
                    {
                        yield return null;
                    }
                    // The BGM switches only after the walk event has loaded and begun fading in,
                    // choosing the bonus track while a bonus area is running.
                    PlayBGM(isBonus);

                    // あらかじめ見えないとこで現在計算を更新.
                    myView.Refresh();
                    // Refresh runs before AppearMain so the board already shows current values
                    // when it comes in.
                    myView.AppearMain();
                    while (myView.isPlayTransition)
                    {
                        yield return null;
                    }

                    // ボーナスエリアの開始演出
                    if(isBonusStart)
                    {
                        // The bonus start sound and display play only on the iteration whose info
                        // carries the start message.
                        OpenEventSoundSetting.PlaySimple(m_soundSetting, "Se_BonusAreaStart");
                        yield return myView.Co_BonusTimeStartDisplay();
                    }

                    // トーク.
                    yield return StartCoroutine(Co_ExecuteTalk());

                    // 次の遷移指定で抜ける.
                    if (IsCallNextTransition)
                    {
                        // A transition requested during the tap wait ends the loop here; the walk
                        // coroutine is stopped because its own loop never ends.
                        if (coWalk != null)
                        {
                            StopCoroutine(coWalk);
                        }
                        break;
                    }

                    // ボードを退場
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
                    // Touch apply index 1 is disabled for 0.3 seconds while the bar animates
                    // toward nxtProg, then re-enabled before the board leaves.
                    myView.PlayProgress(nxtProg);
                    yield return new WaitForSeconds(0.3f);
                    SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

                    myView.LeaveMain();
                }

                // isBonus is recomputed from netInfo instead of reusing the view value read
                // earlier, and this value drives the BGM choice and the drop part's bonus branch.
                isBonus = netInfo.GetBonusAreaEndDateCompareCurrent() > 0;

                // 個別イベント実行情報取得.
                netExecute = new NetCampusExecute(eventId);
                for (var i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
                {
                    // Every formation member is added to the execute request in formation order.
                    netExecute.AddCharacter(schoolDB.GetSchoolFesMember(i));
                }

                yield return StartCoroutine(Co_RequestNet(netExecute));
                if (!isLatestRequestNetSuccess)
                {
                    isNetError = true;
                    break;
                }

                if (isWalking)
                {
                    // The board's leave transition, begun before the request, must finish before
                    // the walk coroutine is stopped and the drop part starts fading.
                    while (myView.isPlayTransition)
                    {
                        yield return null;
                    }

                    StopCoroutine(coWalk);
                }
                
                PlayBGM(isBonus);

                // ドロップ処理.
                yield return StartCoroutine(Co_ExecuteDropPart(eventId, netInfo, netExecute, isBonus, (b) =>
                {
                    isNetError = b;
                }));

                // The single | evaluates both flags; a network error reported by the drop part's
                // callback or a requested transition ends the loop.
                if (isNetError | IsCallNextTransition)
                {
                    break;
                }

                // A valid active event moves to the ActiveSlime menu with that character's ID and
                // exits the coroutine, skipping the post-loop block; otherwise the next iteration
                // uses the next place in order.
                if (IsValidActiveEvent(netInfo))
                {
                    // イベントに移行 -> シーン遷移で終了
                    DyScene.Instance.MenuTransition(UIAssetManager.Type.ActiveSlime, true, new object[] { netInfo.retActiveEventCharaID });
                    yield break;
                }

                // 場所決める.
                UpdatePatrolPlace(false);
            }

            // After the loop, declined recovery returns to the previous screen, a pending
            // transition is left to run, a network error only hides the indicator, and any other
            // exit also returns to the previous screen.
            if (isAllMemberDown)
            {
                DyScene.Instance.PrevTransition(true, null);
            }
            else
            {
                if (IsCallNextTransition)
                {
                    yield break;
                }

                if (isNetError)
                {
                    Singleton<IndicatorController>.Instance.Hide();
                }
                else
                {
                    DyScene.Instance.PrevTransition(true, null);
                }
            }
        }

        /// <summary>
        /// ウォーキング部分.
        /// </summary>
        /// <param name="_info"></param>
        /// <param name="_callback"></param>
        /// <returns></returns>
        private IEnumerator Co_ExecuteWalkPart(NetEventGetRPGInfo _info, System.Action<bool> _callback = null)
        {
            // This local shadows the talkMgr property and is read once from DyScene when the
            // coroutine starts.
            var talkMgr = DyScene.Instance.TalkManager;

            // トーク待機.
            GameManager.FadeOut(0.4f);
            // The screen fades out fully before the indicator shows and the previous short event
            // is released, so the unload and load happen behind the fade.
            while (GameManager.IsFading())
            {
                yield return null;
            }

            // スロットやショップへの戻り後に影響しないようインジケーター表示.
            // 処理が終了するタイミングで消える.
            Singleton<IndicatorController>.Instance.Show();

            // 遠征トーク解放.
            yield return StartCoroutine(Co_ReleaseEvent());

            // ウォーキングのみ読み込み.
            yield return StartCoroutine(Co_LoadWalkEvent(_info));

            // すぐに非表示.
            Singleton<IndicatorController>.Instance.Hide();

            // The callback fires after the fade-in has begun but before the talk starts, which
            // lets Co_Execute continue while this coroutine keeps running.
            GameManager.FadeIn(0.4f);

            // コールバック.
            if(_callback != null)
            {
                _callback(true);
            }

            // The loop has no exit: each time a section ends the sector advances and the next
            // section starts, so walking repeats until StopCoroutine ends it. Example:
            // WalkSectorCount 4 and sector 3 gives 4, which wraps to 0 and plays SECTION_00.
            talkMgr.StartShortEvent();
            while (true)
            {
                while (talkMgr.IsInShortEvent)
                {
                    yield return null;
                }

                m_currentSector += 1;
                if (m_patrolSetting.WalkSectorCount <= m_currentSector)
                {
                    m_currentSector = 0;
                }
                SwitchWalkEventSection();
            }
        }

        /// <summary>
        /// ウォーキングトーク途中.
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_ExecuteTalk()
        {
            // ウォーキングトークないなら何もしない.
            if (m_patrolSetting == null)
            {
                // Without a patrol setting or the message bank the tap wait is skipped, and the
                // board leaves without user input.
                yield break;
            }

            if (!Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1141"))
            {
                yield break;
            }

            // タップチェック.
            m_doTalking = true;
            myView.SetEnableScreenTap(true);
            myView.SetVisibleTapGuide(true);
            // The count is cleared only after taps are enabled, and OnClick_ScreenTap increments
            // it, so one tap ends the wait; a requested transition ends it as well.
            m_tapCount = 0;
            while (m_tapCount <= 0)
            {
                // 遷移命令がきたら抜ける,チュートリアル用.
                if (IsCallNextTransition)
                {
                    break;
                }
                yield return null;
            }
            // Guide and tap are switched off whether the wait ended by a tap or by a transition.
            myView.SetVisibleTapGuide(false);
            myView.SetEnableScreenTap(false);
            m_doTalking = false;
        }

        /// <summary>
        /// ドロップ演出部分.
        /// </summary>
        /// <param name="_eventId"></param>
        /// <param name="_info"></param>
        /// <param name="_net"></param>
        /// <returns></returns>
        private IEnumerator Co_ExecuteDropPart(int _eventId, NetEventGetRPGInfo _info, NetCampusExecute _net, bool isBonus, System.Action<bool> _callback_net_error)
        {
            // The server result is mapped to a menu result type, which selects the stand info for
            // the talk event and whether the battle window is used; three result types count as
            // battle.
            var bNetError = false;
            var eNetResultEvent = _net.retResultEvent;
            var resultStand = Const.ToMenuEnum(eNetResultEvent);
            var info = m_patrolSetting.GetStandInfo(resultStand);
            var isBattle = Const.eResultType.MonsterBattle == resultStand ||
                Const.eResultType.MonsterBattleR == resultStand ||
                Const.eResultType.BossBattle == resultStand;

            // 拾得物は取得ポイント以外.
            var getItemList = new List<NetCampusExecute.NetCampusGetItemData>(_net.retGetItemList.Count);
            // Event-point items other than the exchange item are merged into getEP and shown in
            // one point window, and everything else goes to getItemList. Example: entries of 30
            // and 20 of a point item give getEP.quantity 50; with m_patrolSetting null nothing is
            // merged.
            var getEP = new NetGetItemData();
            {
                for (var i = 0; i < _net.retGetItemList.Count; ++i)
                {
                    var item = _net.retGetItemList[i];
                    if ( DyConst.GetItemType(item.itemID) == DyConst.ItemType.EventPoint && m_patrolSetting != null && m_patrolSetting.ExchangeItemID != item.itemID)
                    {
                        // When several point item IDs appear, itemID keeps the last one while
                        // quantity sums all of them.
                        getEP.itemID = item.itemID;
                        getEP.quantity += item.quantity;
                        continue;
                    }
                    getItemList.Add(item);
                }
            }


            // スキップ
            m_doSkip = false;

            // ここでカットインをはじめてしまう。
            // シーン側でカットインを始めておくことで
            // イベントバウンス前の遷移と被ることを避ける
            // また、演出が差し込み系だったときは終了だけ呼ばないようにする
            if (!isBonus && m_movieUI != null)
            {
                // The cut-in entry is started without waiting and only outside a bonus area; its
                // matching Exit is started at the end of the non-bonus branch below.
                StartCoroutine(m_movieUI.Entry());
            }

            // ドロップ演出かここまでのフェードが終わるまで待機.
            GameManager.FadeOut(0.4f);
            // Waiting for the fade covers the cut-in and any earlier fade before the indicator
            // appears and the walking event is released.
            while (GameManager.IsFading())
            {
                yield return null;
            }

            Singleton<IndicatorController>.Instance.Show();

            // ウォーキングイベント開放.
            yield return StartCoroutine(Co_ReleaseEvent());

            // 個別タイプに応じたイベント読み込み.
            yield return StartCoroutine(Co_LoadEscortEvent(info));
            
            // Co_LoadEscortEvent has already started the loaded event and waited for it to end;
            // this branch then plays START or BATTLE_START. In a bonus area a non-battle START is
            // skipped at once, and the fade-in waits until the section ends.
            if (isBonus)
            {
                if(isBattle)
                {
                    talkMgr.SetShortEventSection("BATTLE_START");
                }
                else
                {
                    talkMgr.SetShortEventSection("START");
                    talkMgr.SkipShortEvent();
                }

                // セクション終了待機.
                while (talkMgr.IsInShortEvent)
                {
                    yield return null;
                }

                GameManager.FadeIn(0.4f);
                Singleton<IndicatorController>.Instance.Hide();
            }
            else
            {
                // Outside a bonus area the screen fades in first and START plays visibly; the wait
                // ends when the section ends or when the cut-in's skip button sets m_doSkip.
                GameManager.FadeIn(0.4f);
                Singleton<IndicatorController>.Instance.Hide();

                // セクション開始.
                talkMgr.SetShortEventSection("START");

                // ドロップ演出が終わるか、途中で演出終了したら終了.
                while (talkMgr.IsInShortEvent && !m_doSkip)
                {
                    yield return null;
                }

                if (m_doSkip)
                {
                    // A skip still waits for the talk manager to finish the section, so the cut-in
                    // exits only after the talk has stopped.
                    talkMgr.SkipShortEvent();

                    // セクション終了待機.
                    while (talkMgr.IsInShortEvent)
                    {
                        yield return null;
                    }
                }

                // ドロップ演出が終わったので 下りてくるカットイン終了
                if (m_movieUI != null)
                {
                    StartCoroutine(m_movieUI.Exit());
                }
            }

            bool isWin = false;

            // 拾得物処理.
            bool isGetItem = true;
            // Skeleton results show their items in their own window, so the generic item windows
            // below are suppressed, and the coroutine waits until that window's onClosed runs.
            if (resultStand == Const.eResultType.Skeleton)
            {
                // 演出でメッセージを流すので拾得物ウインドウを表示しない
                isGetItem = false;
                // 骨ドロップ.
                var isFinish = false;
                SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EvBig1141Skeleton,
                    (_window) =>
                {
                    var ctrlWindow = _window as SkeletonWindow;
                    ctrlWindow.SetGetItemList(getItemList);
                    ctrlWindow.SetSoundSetting(m_soundSetting);
                    ctrlWindow.onClosed = () =>
                    {
                        // The handler clears itself so it does not stay attached to the window
                        // after the first close.
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                });

                while (!isFinish)
                {
                    yield return null;
                }
            }
            else if (isBattle)
            {
                // 戦闘.
                // レアが取れたなら成功判定
                isWin = getItemList.Count == 0 || getItemList[0].RareType == NetCampusExecute.NetCampusGetItemData.eRareType.Rare;

                // ボスははずれいベントなし
                isWin |= (resultStand == Const.eResultType.BossBattle);

                // イベント終了場面
                var finishSection = GetBattleFinishSection(talkMgr, isWin);

                // isWin is true when no items dropped, when the first item is rare, or for any
                // boss battle. Example: a MonsterBattle whose first item is not rare gives false,
                // so the finish section is BATTLE_FINISH_FAILED when the event has success
                // variants, else BATTLE_FINISH.
                var isFinish = false;
                SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EvBig1141Battle,
                    (_window) =>
                {
                    var ctrlWindow = _window as BattleWindow;
                    // The window is configured inside the open callback with the tap increment
                    // range, point item, drop quantities, sounds and win flag; its three section
                    // callbacks are then fired by the window.
                    ctrlWindow.isUseMask = false;
                    ctrlWindow.SetTapAddVal(m_patrolSetting.RepeatTapAddValMin, m_patrolSetting.RepeatTapAddValMax);
                    ctrlWindow.SetDropItemID(getEP.itemID);
                    // Random.Range with int bounds excludes the upper bound, so adding 1 makes
                    // RepeatTapDropMax reachable. Example: min 3 and max 5 gives 3, 4 or 5.
                    ctrlWindow.SetDropInfo(getEP.quantity, UnityEngine.Random.Range(m_patrolSetting.RepeatTapDropMin, m_patrolSetting.RepeatTapDropMax + 1), m_patrolSetting.RepeatTapDropRandScale);
                    ctrlWindow.SetSoundSetting(m_soundSetting);
                    ctrlWindow.IsSuccess = isWin;
                    ctrlWindow.onClosed = () =>
                    {
                        ctrlWindow.onClosed = null;
                        isFinish = true;
                    };
                    // タイムラインからの呼び出し用(DyCutInitReader)
                    ctrlWindow.SetCallback(() =>
                    {
                        // In a bonus area BATTLE_START has already played before the window
                        // opened, so the first callback does nothing there.
                        if(!isBonus)
                        {
                            talkMgr.SetShortEventSection("BATTLE_START");
                        }
                    },
                    () =>
                    {
                        talkMgr.SetShortEventSection("BATTLE_TAP");
                    },
                    () =>
                    {
                        // finishSection was chosen before the window opened, so the result section
                        // is fixed whenever the callback fires.
                        talkMgr.SetShortEventSection(finishSection);
                    });
                });

                while (!isFinish)
                {
                    yield return null;
                }
            }

            if (isGetItem)
            {
                // Items are shown one window at a time in server order; each gets the get-item
                // sound when configured, and any ended touch asks the open window to skip.
                for (var i = 0; i < getItemList.Count; ++i)
                {
                    var item = getItemList[i];

                    if (m_soundSetting != null)
                    {
                        var data = m_soundSetting.GetSoundSetting("Se_GetItem");
                        if (data != null)
                        {
                            OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
                        }
                    }

                    var myWindow = null as EvntBgRsltItemWndw;
                    var isFinished = false;
                    SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EventBigComResultItem,
                        (_window) =>
                    {
                        myWindow = _window as EvntBgRsltItemWndw;
                        myWindow.acquiredItemID = item.itemID;
                        myWindow.acquiredItemNum = item.quantity;
                        myWindow.onClosed = () =>
                        {
                            isFinished = true;
                        };
                    });
                    while (!isFinished)
                    {
                        // スキップ.
                        if (null != myWindow && IsTouchEnd() )
                        {
                            myWindow.NotifySkip();
                        }
                        yield return null;
                    }
                }
            }

            // 拾得したポイント.
            if (0 < getEP.quantity)
            {
                // The merged point total gets a single window after all item windows, and only
                // when its quantity is above zero.
                if (m_soundSetting != null)
                {
                    var data = m_soundSetting.GetSoundSetting("Se_GetEP");
                    if (data != null)
                    {
                        OpenEventSoundSetting.PlaySimple(m_soundSetting, data);
                    }
                }

                var myWindow = null as EvntBgRsltPtWndw;
                var isFinished = false;
                SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EventBigComResultPoint,
                    (_window) =>
                {
                    myWindow = _window as EvntBgRsltPtWndw;
                    myWindow.acquiredItemID = getEP.itemID;
                    myWindow.acquiredEventPoint = getEP.quantity;
                    myWindow.onClosed = () =>
                    {
                        isFinished = true;
                    };
                });
                while (!isFinished)
                {
                    // スキップ.
                    if (null != myWindow && IsTouchEnd())
                    {
                        myWindow.NotifySkip();
                    }
                    yield return null;
                }
            }

            // 宝.
            var isTreature = (_net.retEndFlag == 1);

            // 一旦ボーナスエリアは結果を描画.
            if (isBonus)
            {
                // A retEndFlag of 1 marks a treasure. In a bonus area the board is redrawn from
                // the info fetched before the execute request, so the point value is raised by the
                // points just collected, and the return button is hidden when a treasure follows.
                var nxtProg = 0;
                UpdateView(_info, out nxtProg);

                myView.IsDisplayReturnButton = !isTreature;
                myView.SetVisibleTapGuide(false);
                // ポイントだけは演出で増えるのでここだけ調整
                myView.eventPoint = myView.eventPoint + getEP.quantity;
                myView.Refresh();
                myView.PlayProgress(nxtProg);
                myView.AppearMain();
            }

            // 帰っていくトーク.
            var afterSection = null as string;
            // Battles pick AFTER_SUCCESS or AFTER_FAILED by isWin when the event has success
            // variants, otherwise AFTER; non-battle results always use AFTER.
            if (isBattle)
            {
                afterSection = GetBattleAfterSection(talkMgr, isWin);
            }
            else
            {
                afterSection = "AFTER";
            }

            talkMgr.SetShortEventSection(afterSection);
            // One frame passes after setting the section before IsInShortEvent is polled, and a
            // requested transition stops the wait early.
            yield return null;

            // セクション終了待機.
            while (talkMgr.IsInShortEvent)
            {
                if (IsCallNextTransition)
                {
                    break;
                }
                yield return null;
            }

            // 一旦ボーナスエリアは結果を非表示
            if (isBonus)
            {
                // The bonus board leaves after the after-talk; if a transition was requested the
                // coroutine ends here without calling the callback, and Co_Execute's
                // IsCallNextTransition check then ends its loop.
                myView.LeaveMain();
                while (myView.isPlayTransition)
                {
                    yield return null;
                }

                if (IsCallNextTransition)
                {
                    yield break;
                }
            }

            if (isTreature)
            {
                // 事前待ちなしで.
                talkMgr.SetShortEventSection("PRESENTBOX");
                // PRESENTBOX is set with no prior wait and plays to its end before the treasure
                // request.
                yield return null;

                // セクション終了待機.
                while (talkMgr.IsInShortEvent)
                {
                    yield return null;
                }

                // 最後に技の宝を取りに行こう.
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);
                // Touch apply index 1 stays disabled through the whole treasure request, and user
                // info is refreshed afterwards whatever the return code.
                var returnCode = NetConst.ReturnCode.SUCCESS;
                yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(_eventId, (_returnnCode) =>
                {
                    returnCode = _returnnCode;
                }));

                var comMenu = DyScene.Instance.CommonMenu4Menu;
                comMenu.UpdateUserInfo();

                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

                // ウインドウでエラー受けてないものはこっちで見る
                if (returnCode != NetConst.ReturnCode.SUCCESS && returnCode != NetConst.ReturnCode.EVENT_NOT_TREASURE)
                {
                    // Any code besides SUCCESS and EVENT_NOT_TREASURE goes through
                    // Co_CatchNetExceptionError and is then reported to Co_Execute as a network
                    // error, which ends its loop.
                    yield return StartCoroutine(Co_CatchNetExceptionError(returnCode, null));
                    bNetError = true;
                }


                // 宝を選択した場合、ボーナスエリアが続いていても抜ける
                if (isBonus)
                {
                    // 延長してるか確認
                    bool isExit = false;

                    // After a treasure inside a bonus area a two-button popup asks about
                    // continuing; an index of 0 sets isExit, which requests the same PREV
                    // transition as the return button.
                    PopupWindow sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
                    sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                    sysPop.SetupText(string.Empty, Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1141", "patrol_bonus_area_continue"));
                    sysPop.Open();
                    sysPop.onClick = (_idx) =>
                    {
                        sysPop.onClick = null;
                        isExit = (_idx == 0);
                    };
                    // The popup's visible flag ends the wait, so isExit keeps its false default if
                    // the popup closes without a click.
                    while (sysPop.visible)
                    {
                        yield return null;
                    }

                    if (isExit)
                    {
                        OnClick_Transition(BaseMenuBtnParts.CategoryType.Patrol);
                    }
                }
            }

            // The callback is reached on every path except the early exit after the bonus board
            // leaves.
            if (_callback_net_error != null)
            {
                _callback_net_error(bNetError);
            }
        }



        /// <summary>
        /// 全員ダウン処理.
        /// </summary>
        /// <returns></returns>
        private IEnumerator Co_AllMemberDown(System.Action<bool> callback)
        {
            // The recovery window gets every formation member ID and the confirm message, or an
            // empty message when the bank is not loaded.
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            var memberList = new List<int>(sdb.SchoolFesMemberCount);
            for (var i = 0; i < sdb.SchoolFesMemberCount; ++i)
            {
                memberList.Add(sdb.GetSchoolFesMember(i));
            }

            string msg = string.Empty;
            if (Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1141"))
            {
                msg = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("big_event_1141", "activity_member_recovery_confirm");
            }

            var isFinished = false;
            var doneRecovery = false;
            ActivityMemberRecoveryWindow.Open(gameObject, msg, memberList, (_result) =>
            {
                isFinished = true;
                doneRecovery = _result;
            });

            while (!isFinished)
            {
                yield return null;
            }

            // Reports true only when the window finished without a recovery, telling Co_Execute to
            // leave; a successful recovery lets the loop continue.
            callback(!doneRecovery);
        }
        #endregion Coroutine stack


        #region Private methods
        /// <summary>
        /// ウォーキング場所決定.
        /// </summary>
        private void UpdatePatrolPlace(bool _isRandom)
        {
            // Random.Range(int, int) excludes the upper bound, so the place is 0 to WalkEventType
            // - 1, and the ordered branch wraps within the same range. Example: WalkEventType 3
            // and place 2 gives 3, which wraps to 0.
            if (_isRandom)
            {
                // ランダム.
                m_currentPlace = UnityEngine.Random.Range(0, m_patrolSetting.WalkEventType);
            }
            else
            {
                // 順番.
                var nxtPlace = m_currentPlace;
                ++nxtPlace;
                if (m_patrolSetting.WalkEventType <= nxtPlace)
                {
                    nxtPlace = 0;
                }
                m_currentPlace = nxtPlace;
            }
            // The sector is re-rolled in both branches, so each place starts its walk at a random
            // section between 0 and WalkSectorCount - 1.
            m_currentSector = UnityEngine.Random.Range(0, m_patrolSetting.WalkSectorCount);
        }

        /// <summary>
        /// Returns false at the first formation member who is not in attendance or whose condition
        /// is Down or Exhaustion; members with no character data are skipped, and an empty
        /// formation returns true.
        /// </summary>
        private bool IsOkSearchContinue()
        {
            SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
            CharacterDatabase cdb = SingletonBehaviour<Database>.Instance.chara;
            for (int cnt = 0; cnt < sdb.SchoolFesMemberCount; cnt++)
            {
                CharacterData charaData = cdb.GetData_(sdb.GetSchoolFesMember(cnt));

                if(charaData != null)
                {
                    // 休止中.
                    if (!charaData.IsAttendance)
                    {
                        return false;
                    }

                    if (charaData.condition == DyConst.Condition.Down || charaData.condition == DyConst.Condition.Exhaustion)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 活性トーク情報の有効性.
        /// </summary>
        /// <returns></returns>
        private bool IsValidActiveEvent(NetEventGetRPGInfo _info)
        {
            // A negative character ID means no active event; otherwise the event counts only when
            // that character is in the current formation.
            if (_info.retActiveEventCharaID < 0)
            {
                return false;
            }

            // 編成されているキャラが存在するならそれに合わせる.
            var sdb = SingletonBehaviour<Database>.Instance.school;
            return sdb.IsExistSchoolFesMember(_info.retActiveEventCharaID);
        }

        /// <summary>
        /// ウォーキングセクション切り替え.
        /// </summary>
        private void SwitchWalkEventSection()
        {
            // 会場切り替え.
            var section = WALK_SECTOR;
            // The sector is formatted with two digits and appended to the prefix. Example: sector
            // 3 gives SECTION_03.
            section += m_currentSector.ToString("D2");
            talkMgr.SetShortEventSection(section);
        }

        /// <summary>
        /// イベント読み込み上書き管理.
        /// </summary>
        /// <param name="_info"></param>
        /// <returns></returns>
        private IEnumerator Co_LoadWalkEvent(NetEventGetRPGInfo _info)
        {
            // The formation becomes the walking event's characters and the single argument is the
            // current place; the event is only loaded here and is started by Co_ExecuteWalkPart.
            var plList = new List<int>(SELECT_MEMBER_NUM);
            for (var i = 0; i < schoolDB.SchoolFesMemberCount; ++i)
            {
                plList.Add(schoolDB.GetSchoolFesMember(i));
            }
            var args = new List<int>(1);
            args.Add(m_currentPlace);

            // On low memory every loaded player except the formation is unloaded before the load
            // begins.
            if (GameManager.isLowMemory)
            {
                DyScene.Instance.PlayerManager.UnloadWithOut(plList);
            }

            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1141Walk, plList, args);
            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 場所に応じたイベントの表示.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        private IEnumerator Co_LoadEscortEvent(PatrolSetting.StandInfo info)
        {
            // 開く。
            var pList = info.GetJoinCharacter();
            // The stand info supplies both the joining characters and the event index passed as
            // the only argument.
            var args = new List<int>();
            args.Add(info.eventIndex);

            // 重かったら編成以外を消してから読み込む
            if (GameManager.isLowMemory)
            {
                // On low memory the joining characters and the formation are kept and everything
                // else is unloaded.
                UnloadWithoutMember(pList);
            }
            talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1141Event, pList, args);
            while (talkMgr.IsLoadingShortEvent)
            {
                yield return null;
            }

            // Unlike the walking load, this one starts the event and waits until it ends, so
            // callers set their sections after this first run.
            talkMgr.StartShortEvent();
            while (talkMgr.IsInShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 編成以外を除外
        /// </summary>
        /// <param name="charaList"></param>
        private void UnloadWithoutMember(List<int> charaList)
        {
            var sdb = SingletonBehaviour<Database>.Instance.school;
            // The kept list is the given characters followed by the formation; an ID present in
            // both simply appears twice.
            var pList = new List<int>(charaList.Count + sdb.SchoolFesMemberCount);
            pList.AddRange(charaList);
            for (var i = 0; i < sdb.SchoolFesMemberCount; ++i)
            {
                pList.Add(sdb.GetSchoolFesMember(i));
            }
            DyScene.Instance.PlayerManager.UnloadWithOut(pList);
        }

        /// <summary>
        /// 全読み込みしていたトークを開放.
        /// </summary>
        private IEnumerator Co_ReleaseEvent()
        {
            // Finishing the current short event and waiting for it lets the next LoadShortEvent
            // follow a finished event; each load in this class comes right after this call.
            talkMgr.FinishShortEvent();
            while (talkMgr.IsInFinishShortEvent)
            {
                yield return null;
            }
        }

        /// <summary>
        /// イベント直木結果を見てエラーを吐く. ※サーバエラーだけど・・・．
        /// </summary>
        /// <param name="_returnCode"></param>
        /// <returns></returns>
        protected override IEnumerator Co_CatchNetExceptionError(NetConst.ReturnCode _returnCode, NetBase _net)
        {
            // The handler first waits for the network controller to report completion, then takes
            // over two campus codes; all other codes go to the base handler.
            while (!SingletonBehaviour<LandeLor.Net.NetController>.Instance.isCompleted)
            {
                yield return null;
            }

            var isCatch = false;

            switch (_returnCode)
            {
                case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
                case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                    // Both handled codes show a single-button popup with a message from the common
                    // bank, wait until it closes, then transition to the previous menu.
                    isCatch = true;
                    var msg = string.Empty;
                    System.Action action = null;
                    switch (_returnCode)
                    {
                        case NetConst.ReturnCode.CAMPUS_NOT_ATTENDANCE:
                            msg = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "net_error_campus_not_attendance");
                            action = () =>
                            {
                                MenuTransition(UIAssetManager.Type.PREV, true);
                            };
                            break;
                        case NetConst.ReturnCode.CAMPUS_HIGH_FATIGUE:
                            msg = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "net_error_campus_high_fatigue");
                            action = () =>
                            {
                                MenuTransition(UIAssetManager.Type.PREV, true);
                            };
                            break;
                        case NetConst.ReturnCode.EXPLORE_OUT_PERIOD:
                        case NetConst.ReturnCode.BATTLE_OUT_PERIOD:
                            msg = Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "net_error_quest_expired");
                            action = () =>
                            {
                                MenuTransition(UIAssetManager.Type.Home, true);
                            };
                            break;
                    }

                    if (!string.IsNullOrEmpty(msg))
                    {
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

                    if(action != null)
                    {
                        action();
                    }

                    break;
            }

            if (!isCatch)
            {
                yield return StartCoroutine(base.Co_CatchNetExceptionError(_returnCode, _net));
            }
        }
        #endregion Private methods

        #region ウインドウコールバック処理.
        /// <summary>
        /// 遷移.
        /// </summary>
        /// <param name="_cat"></param>
        public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat)
        {
            // トーク待機中は効かない.
            if (talkMgr.IsLoadingShortEvent)
            {
                return;
            }

            // 遷移つかんでるなら効かない.
            if (IsCallNextTransition)
            {
                return;
            }

            // Only the Patrol category reacts, going back to the previous menu; clicks are ignored
            // while a talk loads or a transition is already pending.
            switch (_cat)
            {
                case BaseMenuBtnParts.CategoryType.Patrol:
                    MenuTransition(UIAssetManager.Type.PREV, true);
                    break;
            }
        }

        public void OnClick_ScreenTap()
        {
            // Counted taps are read by Co_ExecuteTalk, which resets the count before each wait.
            ++m_tapCount;
        }

        public void OnClick_Skip()
        {
            // The flag is read only by the non-bonus drop talk wait and is cleared at the start of
            // each drop part.
            m_doSkip = true;
            Debug.LogWarning("fest skip");
        }

        public bool IsTouchEnd()
        {
            // Returns true when any current touch reports that it has ended; the result windows
            // use it to skip their display.
            if (1 <= InputManager.Instance.TouchCount)
            {
                for (var i = 0; i < InputManager.Instance.TouchCount; ++i)
                {
                    var touchInfo = InputManager.Instance.GetTouchInfo(i);
                    if (touchInfo.isEnded)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion ウインドウコールバック処理.


        #region オーバライド変数.
        /// <summary> ウォーキングセクター. </summary>
        private const string WALK_SECTOR = "SECTION_";
        #endregion オーバライド変数.


        #region Private variables
        /// <summary> ムービー. </summary>
        private CmnMovie m_movieUI;
        /// <summary> 現在のイベント実行場所. </summary>
        private int m_currentPlace;
        /// <summary> 現在のウォーキング会場番号. </summary>
        private int m_currentSector;
        /// <summary> タップ回数. </summary>
        private int m_tapCount;
        /// <summary> トーク中.. </summary>
        private bool m_doTalking;
        /// <summary> スキップ. </summary>
        private bool m_doSkip;

        /// <summary>
        /// Loaded in ExecuteStart from the event's asset set, and null when that asset is missing.
        /// </summary>
        private PatrolSetting m_patrolSetting = null;
        private OpenEventSoundSetting m_soundSetting = null;

        /// <summary> ビュー. </summary>
        private WalkingMenuView m_myView;
        #endregion Private variables

        #region ●音関連
        private void PlayBGM(bool isBonus)
        {
            // Picks the bonus or walking BGM entry by name and plays it when found; m_soundSetting
            // must already be loaded because it is dereferenced here.
            OpenEventSoundSetting.Data settingData = null;
            if( isBonus )
            {
                settingData = m_soundSetting.GetSoundSetting("BGM_BonusArea");
            }
            else
            {
                settingData =  m_soundSetting.GetSoundSetting("BGM_WalkingMenu");
            }
            
            if (settingData != null)
            {
                DyScene.Instance.PlayBGM(settingData.BgmID, false);
            }
        }
        #endregion

        #region●ビュー更新にかかわるとこ
        private void UpdateView(NetEventGetRPGInfo netInfo,out int nxtProg)
        {
            // プログレスバー.
            var nowCnt = netInfo.retPatrolNowCnt;
            // A current count at or above the maximum wraps to 0, and both percentages use integer
            // division by retPatrolMaxCnt, which must be nonzero. Example: count 2 of 5 gives 40
            // now and 60 next; count 5 of 5 wraps and gives 0 and 20.
            var addPoint = netInfo.retRankingEP;
            if (nowCnt >= netInfo.retPatrolMaxCnt)
            {
                nowCnt = 0;
            }
            var nowProg = 100 * nowCnt / netInfo.retPatrolMaxCnt;
            nxtProg = 100 * (nowCnt + 1) / netInfo.retPatrolMaxCnt;

            myView.barProgress = nowProg;
            myView.eventPoint = addPoint;
            // The wonder chance shown is the sum of the player's and friends' counts, and the
            // bonus end value set here is what Co_Execute reads to decide walking.
            myView.wonderChanceCount = netInfo.retWonderChanceMine + netInfo.retWonderChanceFriend;
            myView.bonusTimeEndDate = netInfo.GetBonusAreaEndDateCompareCurrent();
            myView.floorCount = netInfo.retPatrolCount;
            myView.IsDisplayReturnButton = true;
            myView.GaugeTimeScale = m_patrolSetting.GaugeTimeScale;
        }


        private string GetBattleFinishSection(DyTalkManager talkMgr, bool isRare)
        {
            // The success and failed finish sections are used only when BATTLE_FINISH_SUCCESS
            // exists, with isRare choosing between them; otherwise the single BATTLE_FINISH
            // section is used.
            string finishSession = null;
            // 編集していないフォルダとかもあるので
            // SuccessがあったらFailがないと遷移しない
            
            if (talkMgr.IsExistShortEventSection("BATTLE_FINISH_SUCCESS"))
            {
                if (isRare)
                {
                    finishSession = "BATTLE_FINISH_SUCCESS";
                }
                else
                {
                    finishSession = "BATTLE_FINISH_FAILED";
                }
            }
            else
            {
                finishSession = "BATTLE_FINISH";
            }

            return finishSession;
        }

        private string GetBattleAfterSection(DyTalkManager talkMgr, bool isRare)
        {
            // Same rule as GetBattleFinishSection for the after-talk: the presence of
            // AFTER_SUCCESS decides between the success and failed pair and plain AFTER.
            string afterSession = null;

            // 編集していないフォルダとかもあるので
            // SuccessがあったらFailがないと遷移しない
            if (talkMgr.IsExistShortEventSection("AFTER_SUCCESS"))
            {
                if (isRare)
                {
                    afterSession = "AFTER_SUCCESS";
                }
                else
                {
                    afterSession = "AFTER_FAILED";
                }
            }
            else
            {
                afterSession = "AFTER";
            }

            return afterSession;
        }
        #endregion
    }
}

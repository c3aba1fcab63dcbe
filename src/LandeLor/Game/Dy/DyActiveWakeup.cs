/*
 * Runs a timed touch mini-game inside a scripted event. ExecuteEntryTransition loads the message
 * bank, event assets and effects, starts the event scenario and then starts CoroutineMain.
 * CoroutineMain waits for the intro scenario, runs Init, shows the guide and the CommuSingle
 * scene, and then switches the per-frame update to Update_Play. Each frame, Update_Play checks for
 * the end of the game; otherwise UpdateTouch turns taps and swipes on touch points into scenario
 * sections named after the point. GotoResult then chains CoroutineResult and CoroutineFinish,
 * while the scheduler's gauge and result callbacks feed the heart gauge and the result popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// アクティブ系イベントの覚醒
    /// </summary>
    public class DyActiveWakeup : DyActiveEventBase
    {
        /// <summary>
        /// Taken from the event asset during the entry transition; Init reads maxTime from it, so
        /// Init must run after that load.
        /// </summary>
        private DyActiveWakeupSetting m_setting;
        private CommuSingleScene      m_scene;
        private ActiveGuideBase       m_guide;
        private bool m_isSelected;

        /// <summary>
        /// 操作アクション定義
        /// </summary>
        private class TapAction
        {
            /// <summary>
            /// Assigned in InitTouchAction before any Set call; each Set takes ToString right after
            /// writing, so every instance keeps its own string even though the builder is reused.
            /// </summary>
            public static StringBuilder s_str;  // Setで共用

            /// <summary>
            /// 呼び出すセクション名
            /// </summary>
            public string section;

            /// <summary>
            /// Builds the tap section name from the enum name, e.g. a point whose name is X gives
            /// "TAP_X".
            /// </summary>
            public void Set( DyPlayerManager.PartsTouchCounter.eTouchPoint point )
            {
                s_str.Set( "TAP_" + point.ToString() );
                section = s_str.ToString();
            }
        }

        /// <summary>
        /// Dictionary ソース
        /// </summary>
        private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction;

        /// <summary>
        /// Holds the three section names played for a held swipe: an opening section, a repeated
        /// section and a closing section.
        /// </summary>
        private class LoopAction
        {
            public static StringBuilder s_str;  // Setで共用

            public string start;
            public string loop;
            public string end;

            /// <summary>
            /// For a point named X this yields "START_X", "LOOP_X" and "END_X"; ToString is taken
            /// after each write because the shared builder is overwritten by the next one.
            /// </summary>
            public void Set( DyPlayerManager.PartsTouchCounter.eTouchPoint point )
            {
                s_str.Set( "START_" + point.ToString() );
                start = s_str.ToString();
                s_str.Set( "LOOP_" + point.ToString() );
                loop = s_str.ToString();
                s_str.Set( "END_" + point.ToString() );
                end = s_str.ToString();
            }
        }

        /// <summary>
        /// Only points whose start section exists in the main script are registered here.
        /// </summary>
        private Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction;
        /// <summary>
        /// Holds the running CoroutineLoopTouch; a tap, a new swipe or GotoResult stops it, and it
        /// sets itself back to null when it completes.
        /// </summary>
        private IEnumerator m_coroutineTouch;       // ループする可能性があるスワイプ・ドラッグ処理
        /// <summary>
        /// While this is non-null, UpdateTouch returns at once; InitTouchAction resets it and
        /// GotoResult stops it.
        /// </summary>
        private IEnumerator m_coroutineWait;        // 操作待ち中処理
        private DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint;
        /// <summary>
        /// NONE means no swipe loop is active; while it is set, the swipe effect and swipe sound
        /// stay on, and a repeated swipe on the same point does not restart the loop.
        /// </summary>
        private DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint;

        private StringBuilder m_str = new StringBuilder( 32 );

        protected override IEnumerator ExecuteEntryTransition()
        {
            //エントリー情報の取得
            DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
            // TransitionArgs[0] must hold a boxed int character ID, because the unboxing cast
            // accepts nothing else.
            int charaID         = ( int ) this.TransitionArgs[0];

            //グループ作成
            DyGroupSetting.GroupState group = new DyGroupSetting.GroupState( charaID );

            //演出開始
            StartActiveEvent( es, group );

            //Fader制御
            GameManager.Instance.fullscreenFader.Fade( 0.0f, 1.0f );

            //インジケータを表示する
            Singleton<IndicatorController>.Instance.Show();

            //テキスト読み込み
            if ( Singleton<MessageManager>.Instance.IsExistBank( "pic_event_3001" ) == false )
            {
                // The sheet is requested only when its bank is not already loaded, and the loop
                // below waits until loading ends.
                MessageLoader l_msgLoader = SingletonBehaviour<MessageLoader>.Instance;
                l_msgLoader.Request( MessageLoader.eSheet.pic_event_3001 );
                while ( l_msgLoader.IsLoading )
                {
                    yield return null;
                }
            }

            //OpenEventAssetManager
            OpenEventSettingAssetManager.openEventSettingAssets l_openEventSettingAssets = null;

            // The callback stores the assets in the captured local, and the loop below polls it
            // each frame until it is set.
            SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart( 3001, ( OpenEventSettingAssetManager.openEventSettingAssets assets ) =>
            {
                l_openEventSettingAssets = assets;
            } );

            while ( l_openEventSettingAssets == null )
            {
                yield return null;
            }

            var obj = l_openEventSettingAssets.GetAssetObject( "DyActiveWakeupSetting" );
            // With 'as', an asset of another type leaves m_setting null.
            m_setting = obj as DyActiveWakeupSetting;

            // エフェクト読み込み
            yield return LoadEffect();

            m_isSelected = false;
            // Cleared so that CoroutineMain fetches the CommuSingle scene created in this run.
            m_scene = null;

            //位置の更新
            m_group.Place           = DyConst.ePlace.DMT_SEI_ROOM;
            // The fixed place and night texture must be set on the group before Setting hands it
            // to the scheduler.
            m_group.PlaceTex        = DyConst.ePlaceTexture.NIGHT;

            //セットアップ実行
            m_scheduler.Setting( m_group, m_group.CameraTrans, true );

            //イベントシナリオを開始
            int eventID = EventID.GetActiveEventID( EventID.ActiveEvent.Wakeup, m_group.Member[0] );
            m_scheduler.Execute( eventID, true );
            // Gauge changes from the scenario go to the heart gauge through m_scene, which
            // CoroutineMain fetches only later.
            m_scheduler.GaugeCallback = UpdateGauge;
            m_scheduler.ResultCallback = ResultPopup;

            //読み込み中はループ
            while ( m_scheduler.IsLoading )
            {
                yield return null;
            }

            // Resolved after scheduler loading; Init, Finish and ResultPopup use this player.
            m_player = DyScene.Instance.PlayerManager.GetPlayerScript( group.Member[0] );

            // インジケータを非表示
            Singleton<IndicatorController>.Instance.Hide();

            // The main phase runs as its own coroutine, so this entry transition ends here.
            StartCoroutine( CoroutineMain() );
        }

        /// <summary>
        /// メインフェーズ
        /// </summary>
        private IEnumerator CoroutineMain()
        {
            //中央Transition設定
            this.NextChildTransition( UIAssetManager.Type.CmnMovie );
            CmnMovie l_cm = null;
            // Polls each frame until the CmnMovie child transition exists.
            while ( l_cm == null )
            {
                l_cm = TransitionManager.Get( UIAssetManager.Type.CmnMovie ) as CmnMovie;
                yield return null;
            }

            //シーン情報を初期化
            l_cm.ResetSetting();

            // シナリオ終了待ち
            while ( m_scheduler.IsExecuting )
            {
                yield return null;
            }

            // Clears the speech bubbles left by the intro scenario before the game begins.
            DyScene.Instance.TalkManager.ClearFukidashi( true );

            // 共通初期化
            Init();

            // ガイド読み込み
            GameObject guide = null;
            // The prefab arrives through the callback, and the loop below waits for it.
            GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.ActiveWakeupGuide,
                ( GameObject loadGO ) =>
                {
                    guide = loadGO;
                });

            while ( guide == null )
            {
                yield return null;
            }

            // The prefab must carry an ActiveGuideBase; Finish frees it again.
            m_guide = guide.GetComponent<ActiveGuideBase>();
            TransitionManager.SetCanvas( m_guide.gameObject );
            // 子Transition切り替え
            this.NextChildTransition( UIAssetManager.Type.CommuSingle, true,
                new object[] { GetDisplayTime(), CommuSingleScene.HeartType.Normal, 0.0f }, false
            );

            // 切り替え中はループ
            while ( m_scene == null )
            {
                // Polls each frame until the CommuSingle scene exists, then waits below until its
                // transition is over.
                m_scene = TransitionManager.Get( UIAssetManager.Type.CommuSingle ) as CommuSingleScene;
                yield return null;
            }

            while ( m_scene.IsExecTransition )
            {
                yield return null;
            }

            // Guide time comes from the setting (2.0 seconds by default).
            m_guide.Display( m_setting.guideDisplaySecond );
            // Switched only now, because Update_Play dereferences m_scene on every frame.
            m_update = Update_Play;
        }

        /// <summary>
        /// 終了フェーズ
        /// </summary>
        private IEnumerator CoroutineFinish()
        {
            // Starts the fade and clears the child transition; the scheduler is finished only
            // after the fade has ended.
            GameManager.Instance.fullscreenFader.Fade( 0.1f, 1.0f );
            yield return ClearChildTransition();
            while ( GameManager.Instance.fullscreenFader.isFading )
            {
                yield return null;
            }
            m_scheduler.Finish();
            // 終了待ち
            while ( m_scheduler.IsFinishing )
            {
                yield return null;
            }
            // Runs only after the scheduler has finished.
            Finish();
        }

        /// <summary>
        /// プレイ・フェーズ
        /// </summary>
        private void Update_Play()
        {
            // 終了は時系列で終わっているとは限らないので他のステートより優先して検知する
            if ( m_scene.IsFinish )
            {
                // Checked first, because the scene can end independently of the timer.
                GotoResult();
                return;
            }

            if ( m_scene.IsHeartGaugeMax )
            {
                // A full heart gauge is the only path that sets success; time-up and scene end
                // leave m_isSuccess as it was.
                m_isSuccess = true;
                GotoResult();
                return;
            }

            // 時間を更新してタイマー表示に反映してから時間切れを処理する
            bool l_isTimeUp = UpdateTime();

            // The timer is updated before time-up is handled, so the final value is shown on
            // screen.
            m_scene.SetTimer( GetDisplayTime() );

            if ( l_isTimeUp )
            {
                GotoResult();
                return;
            }

            // タッチ対応
            UpdateTouch();
        }

        /// <summary>
        /// リザルトフェーズへ
        /// </summary>
        private void GotoResult()
        {
            if ( m_coroutineTouch != null )
            {
                // Stops the swipe loop and wait coroutines so that no section or effect from them
                // runs during the result.
                StopCoroutine( m_coroutineTouch );
            }

            if ( m_coroutineWait != null )
            {
                StopCoroutine( m_coroutineWait );
            }

            UpdateSwipeSe( false );
            // Switching to Update_Idle stops Update_Play from calling GotoResult a second time.
            m_update = Update_Idle;
            StartCoroutine( CoroutineResult() );
        }

        /// <summary>
        /// リザルトへの移行
        /// </summary>
        private IEnumerator CoroutineResult()
        {
            // Blocks touch effects during the result; Init clears this again.
            DyScene.Instance.FxManager.Touch.IsBusy = true;

            UIAssetManager.Type resultType;

            if ( m_isSuccess )
            {
                resultType = UIAssetManager.Type.ActiveWakeupSuccess;
            }
            else
            {
                resultType = UIAssetManager.Type.ActiveWakeupFailed;
            }

            yield return DisplayResultUIAddSE( resultType );

            // 子Transition切り替え
            this.NextChildTransition( UIAssetManager.Type.CmnMovie );

            if ( m_isSuccess )
            {
                // RESULT00 plays on success and RESULT01 on failure.
                m_scheduler.ExecuteSectionInMainScript( "RESULT00" );
            }
            else
            {
                m_scheduler.ExecuteSectionInMainScript( "RESULT01" );
            }

            // シナリオ終了待ち
            while ( m_scheduler.IsExecuting )
            {
                yield return null;
            }

            StartCoroutine( CoroutineFinish() );
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Init()
        {
            base.Init();

            m_playTime = 0.0f;
            // The play time restarts at zero, with the limit taken from the setting (99 by
            // default).
            m_maxTime = m_setting.maxTime;

            DyPlayerManager l_playerManager = DyScene.Instance.PlayerManager;

            // 接触判定ゲームオブジェクト生成
            l_playerManager.InstantiateHitObj( m_player );

            DyScene.Instance.FxManager.Touch.IsBusy = false;

            // Rebuilds the touch section tables and clears touch state for this run.
            InitTouchAction();
        }

        /// <summary>
        /// 終了
        /// </summary>
        protected override void Finish()
        {
            if ( m_guide != null )
            {
                // The guide is freed only if it was loaded; the field is then nulled so it is not
                // freed twice.
                GameManager.Instance.uiAssetManager.FreePrefab( UIAssetManager.Type.ActiveWakeupGuide,m_guide.gameObject);
                m_guide = null;
            }

            DyPlayerManager l_playerManager = DyScene.Instance.PlayerManager;

            // 接触判定ゲームオブジェクト破棄
            l_playerManager.DestroyHitObj( m_player );

            base.Finish();
            // Returns to the previous transition after base cleanup, and the fader is then reset.
            DyScene.Instance.PrevTransition( true );

            GameManager.Instance.fullscreenFader.Fade( 0.0f, 0.0f );
        }

        /// <summary>
        /// ゲージの操作
        /// </summary>
        /// <param name="move"></param>
        private void UpdateGauge( float move )
        {
            // The scenario's value is passed through unchanged; m_scene must already exist when
            // the scenario calls back.
            m_scene.AddHeartGauge( move );
        }

        /// <summary>
        /// リザルトポップアップ
        /// </summary>
        /// <returns></returns>
        private IEnumerator ResultPopup()
        {
            NetEventActiveResultEvent l_net = null;
            List<NetGetItemData> l_itemList = null;

            // 学校データベースの取得
            SchoolDatabase l_sdb = SingletonBehaviour<Database>.Instance.school;

            //ネット通信開始
            l_net = new NetEventActiveResultEvent( 3001, m_player.CharacterID, 0 );
            // Waits until the request for event 3001 and this character has completed before
            // reading the item list.
            yield return StartCoroutine( SingletonBehaviour<NetController>.Instance.CoroutineRequest( l_net ) );
            l_itemList = l_net.retItemList;

            // 共通メッセージ作成
            string l_label = null;

            if ( m_isSuccess )
            {
                l_label = "active_wakeup_result_success";
            }
            else
            {
                l_label = "active_wakeup_result_failed";
            }

            // The character's first name fills the format placeholder in the success or failure
            // message.
            string l_message = string.Format( Singleton<MessageManager>.Instance.GetMessage( "pic_event_3001", l_label ), SingletonBehaviour<Database>.Instance.chara.GetFirstName( m_player.CharacterID ) );

            yield return CallResultPopup( l_net, l_itemList, ( string itemName ) =>
            {
                if ( itemName == null )
                {
                    // With no item name, only the common message is shown; otherwise an item line
                    // is added after a newline.
                    return l_message;
                }

                return l_message + "\n" + string.Format( Singleton<MessageManager>.Instance.GetMessage( "pic_event_3001", "active_wakeup_result_get" ), itemName );
            } );
        }

        /// <summary>
        /// サイン実行用セットアップ
        /// </summary>
        private void InitTouchAction()
        {
            // Both tables are sized for every touch point; the shared builders are pointed at
            // m_str before any Set call.
            m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>( DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT );
            TapAction.s_str = m_str;

            m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>( DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT );
            LoopAction.s_str = m_str;

            for ( int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++ )
            {
                // Every enum value from 0 to TOUCH_POINT_COUNT minus 1 is cast and checked.
                var point = ( DyPlayerManager.PartsTouchCounter.eTouchPoint ) i;

                var tap = new TapAction();
                tap.Set( point );

                // 存在する場合のみ登録所
                if ( m_scheduler.IsExistSectionInMainScript( tap.section ) )
                {
                    // Points without a matching section never enter the table, so taps on them do
                    // nothing.
                    m_dicTapAction.Add( point, tap );
                }

                var loop = new LoopAction();
                loop.Set( point );

                // 開始シナリオの存在チェックを行ってループ中の場合は開始させない
                if ( m_scheduler.IsExistSectionInMainScript( loop.start ) )
                {
                    m_dicLoopAction.Add( point, loop );
                }
            }

            // Resets touch state so that a new run does not resume an earlier loop.
            m_coroutineTouch = null;
            m_coroutineWait = null;
            m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
            m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
        }

        /// <summary>
        /// タッチされた場合の挙動
        /// </summary>
        private void UpdateTouch()
        {
            // 多重で処理を走らせない
            if ( m_coroutineWait != null )
            {
                // While a wait coroutine exists, touch input is neither read nor acted on.
                return;
            }

            // 状態の更新
            DyPlayerManager l_playerManager = DyScene.Instance.PlayerManager;
            // Fills the hit info first, and the counter is then updated from it.
            l_playerManager.CheckTouch( ref m_hitInfo );
            m_touchCounter.Update( m_hitInfo );

            //--- 操作処理 ---//

            var tap = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
            var swipe = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

            // The lowest-index point wins, and tap is tested before swipe for each point; e.g. a
            // swipe on point 0 plus a tap on point 2 selects only the swipe.
            for ( int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++ )
            {
                var point = ( DyPlayerManager.PartsTouchCounter.eTouchPoint ) i;

                if ( m_touchCounter.IsTap( point ) )
                {
                    tap = point;
                    break;
                }

                if ( m_touchCounter.IsSwipe( point ) )
                {
                    swipe = point;
                    break;
                }
            }

            // タップされた場合
            if ( tap != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE )
            {
                TapAction tapAction;

                string section = null;

                // A tap on a point with no registered section leaves section null and is ignored.
                if ( m_dicTapAction.TryGetValue( tap, out tapAction ) )
                {
                    section = tapAction.section;
                }

                if ( section != null )
                {
                    if ( m_coroutineTouch != null )
                    {
                        // A tap cuts off an active loop, so its closing section does not play;
                        // that is why m_swipePoint is cleared here.
                        StopCoroutine( m_coroutineTouch );
                        m_coroutineTouch = null;
                    }

                    //アクションの情報が得られた場合のみ演出を行う
                    m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
                    m_tapPoint = tap;

                    m_scheduler.ExecuteSectionInMainScript( section );
                    // The tap section plays, and an effect is shown at the tap position.
                    TapEffect( m_touchCounter.TapPos( tap ) );
                }
            }
            else
            {
                LoopAction loopAction;

                // 未タッチ or 現在のポイントと同じ状態の場合はなにもしない
                if ( swipe != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE
                    && swipe != m_swipePoint
                    && m_dicLoopAction.TryGetValue( swipe, out loopAction ) )
                {
                    //アクションの情報が得られた場合のみ演出を行う
                    if ( m_coroutineTouch != null )
                    {
                        // The new loop replaces the old one without its closing section; a swipe
                        // on the current loop point was already filtered out above, so the loop
                        // does not restart every frame.
                        StopCoroutine( m_coroutineTouch );
                    }

                    m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
                    m_swipePoint = swipe;
                    m_coroutineTouch = CoroutineLoopTouch( swipe, loopAction );
                    StartCoroutine( m_coroutineTouch );
                }
            }

            if ( m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE )
            {
                // The effect follows the active swipe point every frame, and the swipe sound is
                // switched on or off to match.
                UpdateEffect( m_swipePoint );
            }

            UpdateSwipeSe( m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE );
        }

        /// <summary>
        /// スワイプ中、タッチ中の処理
        /// </summary>
        private IEnumerator CoroutineLoopTouch( DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la )
        {
            //開始演出
            m_scheduler.ExecuteSectionInMainScript( la.start );

            // The opening section always plays to the end, even if the swipe is released
            // meanwhile.
            while ( m_scheduler.IsExecuting )
            {
                yield return null;
            }

            // The loop section restarts each time it ends, for as long as the same point is still
            // swiped.
            while ( m_touchCounter.IsSwipe( point ) )
            {
                //ループ演出
                m_scheduler.ExecuteSectionInMainScript( la.loop );

                // The non-short-circuit & evaluates both sides; the wait ends when the section
                // finishes or the swipe is released.
                while ( m_scheduler.IsExecuting & m_touchCounter.IsSwipe( point ) )
                {
                    yield return null;
                }
            }

            // UpdateTouch() 内部のループ中判定をスキップするために必要
            m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

            //終了演出
            m_scheduler.ExecuteSectionInMainScript( la.end );

            // Waits for the closing section to end, then clears the speech bubbles.
            while ( m_scheduler.IsExecuting )
            {
                yield return null;
            }

            DyScene.Instance.TalkManager.ClearFukidashi( false );

            // Marks the loop as done, so that a later tap or swipe has nothing to stop.
            m_coroutineTouch = null;
        }
    }
}

/*
 * Runs a timed touch minigame with one character. The entry transition loads the event messages,
 * the setting asset and effects, then runs the opening script and sets up the camera.
 * CoroutineMain then shows the optional guide and the play scene and installs Update_Play as the
 * per-frame handler. Update_Play ends play on KO, scene finish, a full heart gauge or timeout;
 * otherwise it routes pinches, taps and swipes to main-script sections named after touch points.
 * The scheduler reports gauge moves to UpdateGauge and asks for the popup through ResultPopup.
 * GotoResult plays a RESULT section, then CoroutineFinish fades out and returns to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
  public class DyActiveWedding : DyActiveEventBase
  {
    const MessageLoader.eSheet MESSAGE_SHEET = MessageLoader.eSheet.big_event_1161;
    /// <summary>
    /// Message bank used to look up the result labels in ResultPopup.
    /// </summary>
    const string MESSAGE_BANK = "big_event_1161";
    /// <summary>
    /// Used both to load the event's setting assets and as the event ID in the result request.
    /// </summary>
    const int BIG_EVENT_ID = 1161;

    /// <summary>
    /// A gauge move at or above this value goes to KO damage instead of hearts: only the excess
    /// counts, so a move of 9030 adds 30 to m_gaugeKO.
    /// </summary>
    const float GAUGE_KO_BORDER = 9000f;
    /// <summary>
    /// KO is reached once the accumulated excess reaches this value, e.g. after four moves of 9025
    /// (4 × 25 = 100).
    /// </summary>
    const float GAUGE_KO_MAX = 100f;

    /// <summary>
    /// Holds the script section name played for a tap on one touch point; the name is built from
    /// TAP_ plus the point's enum name.
    /// </summary>
    class TapAction
    {
      /// <summary>
      /// Shared with LoopAction and pointed at m_str in InitTouchAction; it must be assigned before
      /// any Set call.
      /// </summary>
      public static StringBuilder s_str;
      public string section;

      public TapAction()
      {
      }

      public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
      {
        s_str.Set("TAP_" + point.ToString());
        section = s_str.ToString();
      }
    }

    /// <summary>
    /// Holds the three section names for a swipe on one touch point. CoroutineLoopTouch plays start
    /// once, repeats loop while the swipe lasts, then plays end.
    /// </summary>
    class LoopAction
    {
      public static StringBuilder s_str;
      public string start;
      public string loop;
      public string end;

      public LoopAction()
      {
      }

      /// <summary>
      /// The one shared builder is reused three times. Each name is read out with ToString right
      /// away, so the three fields hold separate strings.
      /// </summary>
      public void Set(DyPlayerManager.PartsTouchCounter.eTouchPoint point)
      {
        s_str.Set("START_" + point.ToString());
        start = s_str.ToString();
        s_str.Set("LOOP_" + point.ToString());
        loop = s_str.ToString();
        s_str.Set("END_" + point.ToString());
        end = s_str.ToString();
      }
    }

    /// <summary>
    /// Loaded in ExecuteEntryTransition. Init, SetCameraActiveParam and UpdateNoTouch read it, so
    /// they only run after that load.
    /// </summary>
    DyActiveWeddingSetting m_setting = null;
    ActiveWeddingScene m_scene = null;
    ActiveGuideBase m_guide = null;

    float m_gaugeKO = 0f;
    bool m_isKO = false;
    /// <summary>
    /// Seconds since the last touch reaction; -1 marks that the main script has no NO_TOUCH
    /// section, which switches the idle timer off.
    /// </summary>
    float m_noTouchTime = 0f;
    ActiveCamera m_activeCamera = new ActiveCamera();

    /// <summary>
    /// Both maps hold only points whose sections exist in the main script, so a failed lookup means
    /// that point gets no reaction.
    /// </summary>
    Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction> m_dicTapAction = null;
    Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction> m_dicLoopAction = null;
    /// <summary>
    /// The running swipe-loop coroutine, or null when none is running.
    /// </summary>
    IEnumerator m_coroutineTouch = null;
    /// <summary>
    /// The running pinch reaction; while it is set, UpdateTouch ignores all input.
    /// </summary>
    IEnumerator m_coroutineWait = null;
    StringBuilder m_str = new StringBuilder(32);

    /// <summary>
    /// Last tapped point; reset to NONE when a swipe starts.
    /// </summary>
    DyPlayerManager.PartsTouchCounter.eTouchPoint m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
    /// <summary>
    /// Point whose swipe loop is running. While it is not NONE, the swipe effect and swipe sound
    /// are kept on each frame.
    /// </summary>
    DyPlayerManager.PartsTouchCounter.eTouchPoint m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;

    protected override IEnumerator ExecuteEntryTransition()
    {
      DyEventScheduler es = DyScene.Instance.TalkManager.Scheduler;
      // The first transition argument is the character ID that forms the group.
      int charaID = (int)TransitionArgs[0];
      DyGroupSetting.GroupState group = new DyGroupSetting.GroupState(charaID);
      StartActiveEvent(es, group);
      GameManager.Instance.fullscreenFader.Fade(0f, 1f);

      Singleton<IndicatorController>.Instance.Show();
      yield return MessageLoader.CoroutineLoad(MessageLoader.eSheet.big_event_1161);

      OpenEventSettingAssetManager.openEventSettingAssets assets = null;
      // LoadStart answers through a callback, so the loop below polls each frame until the
      // callback has stored the assets.
      SingletonBehaviour<OpenEventSettingAssetManager>.Instance.LoadStart(BIG_EVENT_ID, s=>{
        assets = s;
      });
      while(assets == null) yield return null;
      // The as cast gives null if the named asset has another type.
      m_setting = assets.GetAssetObject("DyActiveWeddingSetting") as DyActiveWeddingSetting;
      yield return LoadEffect();

      m_scene = null;
      m_scheduler.Setting(m_group, m_group.CameraTrans, true);
      int eventID = EventID.GetActiveEventID(EventID.ActiveEvent.Wedding, m_group.Member[0]);
      m_scheduler.Execute(eventID);
      // From here on, gauge moves reach UpdateGauge and the result request reaches ResultPopup.
      m_scheduler.GaugeCallback = UpdateGauge;
      m_scheduler.ResultCallback = ResultPopup;

      // The player is looked up only after loading ends. SetCameraActiveParam needs
      // m_player.Trans, so it must follow this assignment.
      while(m_scheduler.IsLoading)
      {
        yield return null;
      }

      m_player = DyScene.Instance.PlayerManager.GetPlayerScript(group.Member[0]);
      SetCameraActiveParam();
      Singleton<IndicatorController>.Instance.Hide();

      // The main flow runs in its own coroutine, so the entry transition can complete.
      StartCoroutine(CoroutineMain());
    }

    IEnumerator CoroutineMain()
    {
      NextChildTransition(UIAssetManager.Type.CmnMovie, true);

      CmnMovie cm = null;
      // The screen may not be registered yet, so the transition manager is asked again each frame
      // until it returns it.
      while(cm == null)
      {
        cm = TransitionManager.Get(UIAssetManager.Type.CmnMovie) as CmnMovie;
        yield return null;
      }
      cm.ResetSetting();

      // The opening script plays on the movie screen; play setup waits until it stops executing.
      while(m_scheduler.IsExecuting)
      {
        yield return null;
      }

      DyScene.Instance.TalkManager.ClearFukidashi(true);
      // Init reads m_setting and m_player, so it must run after both are set above.
      Init();

      // The guide prefab is loaded only when guideDisplaySecond is positive. A value of 0 or less
      // leaves m_guide null, and every later guide call is skipped.
      if (m_setting.guideDisplaySecond > 0f)
      {
        GameObject go = null;
        GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.ActiveWeddingGuide,loadGO=>{
          go = loadGO;
        });

        while(go == null)
        {
          yield return null;
        }

        m_guide = go.GetComponent<ActiveGuideBase>();
        TransitionManager.SetCanvas(m_guide.gameObject);
      }
      else
      {
        m_guide = null;
      }

      // m_maxTime was just copied from the setting by Init, so the scene's timer starts at the
      // setting's maxTime as an int.
      NextChildTransition(UIAssetManager.Type.ActiveWeddingScene, true, new object[] {
        (int)m_maxTime,
        CommuSingleScene.HeartType.Normal,
        0f
      });

      while(m_scene == null)
      {
        m_scene = TransitionManager.Get(UIAssetManager.Type.ActiveWeddingScene) as ActiveWeddingScene;
        yield return null;
      }
      m_scene.onClickCamera = OnClickCamera;

      // Play begins only after the scene's own transition has ended.
      while(m_scene.IsExecTransition)
      {
        yield return null;
      }

      if (m_guide != null)
      {
        m_guide.Display(-1f);
      }

      // Until this assignment no input is handled, so taps made during the setup above are not
      // acted on.
      m_update = Update_Play;
    }

    /// <summary>
    /// Fades out, clears child screens, waits for the fade to end, then lets the scheduler finish
    /// before Finish tears down.
    /// </summary>
    IEnumerator CoroutineFinish()
    {
      GameManager.Instance.fullscreenFader.Fade(0.1f, 1f);
      yield return ClearChildTransition();

      while (GameManager.Instance.fullscreenFader.isFading)
      {
        yield return null;
      }

      m_scheduler.Finish();
      while (m_scheduler.IsFinishing)
      {
        yield return null;
      }

      Finish();
    }

    /// <summary>
    /// Each frame, the end conditions are checked before the timer runs. KO or scene finish is
    /// tested first, so a frame with both KO and a full heart gauge counts as failure.
    /// </summary>
    void Update_Play()
    {
      bool isValidCameraControl = IsValidCameraControl();
      m_scene.SetEnableCameraButton(isValidCameraControl);

      if (m_isKO | m_scene.IsFinish)
      {
        // 终了。
        m_isSuccess = false;
        GotoResult();
        return;
      }

      if (m_scene.IsHeartGaugeMax)
      {
        // 成功。
        m_isSuccess = true;
        GotoResult();
        return;
      }

      // In camera mode the timer, touch handling and idle counter are all skipped, so play time
      // stands still.
      if (!m_activeCamera.IsCameraMode)
      {
        bool isTimeout = UpdateTime();
        m_scene.SetTimer(GetDisplayTime());

        if (isTimeout)
        {
          // 失败。
          m_isSuccess = false;
          GotoResult();
          return;
        }

        UpdateTouch();

        // The idle counter advances only while no script section, swipe loop or pinch reaction is
        // running.
        if (isValidCameraControl)
        {
          UpdateNoTouch();
        }
      }
    }

    void GotoResult()
    {
      // Any swipe loop or pinch reaction is cut off before its closing section. Switching to
      // Update_Idle stops all further play frames.
      if(m_coroutineTouch!=null)StopCoroutine(m_coroutineTouch);
      if (m_coroutineWait != null) StopCoroutine(m_coroutineWait);
      UpdateSwipeSe(false);

      m_update = Update_Idle;
      StartCoroutine(CoroutineResult());
    }

    IEnumerator CoroutineResult()
    {
      // Touch effects stay busy for the rest of the event; Init is where they are freed again.
      DyScene.Instance.FxManager.Touch.IsBusy = true;

      if(m_guide != null)
      {
        m_guide.Exit();
      }

      NextChildTransition(UIAssetManager.Type.CmnMovie, true);

      // Success plays RESULT00 and failure plays RESULT01; the finish sequence starts only after
      // that section stops executing.
      if(m_isSuccess)
      {
        m_scheduler.ExecuteSectionInMainScript("RESULT00");

        while (m_scheduler.IsExecuting)
        {
          yield return null;
        }
      }
      else
      {
        m_scheduler.ExecuteSectionInMainScript("RESULT01");

        while (m_scheduler.IsExecuting)
        {
          yield return null;
        }
      }

      StartCoroutine(CoroutineFinish());
    }

    /// <summary>
    /// Resets the KO state, camera mode, play time and time limit, then rebuilds the touch and idle
    /// state. It creates the player's hit objects, which Finish destroys.
    /// </summary>
    protected override void Init()
    {
      base.Init();

      m_gaugeKO = 0f;
      m_isKO = false;
      m_activeCamera.Init();
      m_playTime = 0f;
      m_maxTime = m_setting.maxTime;

      DyPlayerManager mgr = DyScene.Instance.PlayerManager;
      mgr.InstantiateHitObj(m_player);

      DyScene.Instance.FxManager.Touch.IsBusy = false;

      InitTouchAction();
      InitNoTouch();
    }

    /// <summary>
    /// Frees the guide prefab if one was loaded and destroys the hit objects made in Init, then
    /// returns to the activity member menu.
    /// </summary>
    protected override void Finish()
    {
      if (m_guide != null)
      {
        GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.ActiveWeddingGuide, m_guide.gameObject);
        m_guide = null;
      }

      DyPlayerManager mgr = DyScene.Instance.PlayerManager;
      mgr.DestroyHitObj(m_player);

      base.Finish();

      DyScene.Instance.MenuTransition(UIAssetManager.Type.EvCmnActivityMemSelectMenu);
      GameManager.Instance.fullscreenFader.Fade(0f, 0f);
    }

   
    /// <summary>
    /// DyCameraControlのアクティブカメラパラメータをセットする
    /// </summary>
    void SetCameraActiveParam()
    {
      // Every value is copied from the setting, and the target is the player's transform raised by
      // cameraHeight. With the defaults the orbit starts at radius 2 within 1.2–3 and aims 0.7
      // above the player. OnClickCamera can also reuse this method as its reset action.
      DyCameraControl.ActiveParam param = new DyCameraControl.ActiveParam();
      param.m_radius = m_setting.cameraRadius;
      param.m_radiusMin = m_setting.cameraRadiusMin;
      param.m_radiusMax = m_setting.cameraRadiusMax;
      param.m_radiusSpeed = m_setting.cameraRadiusSpeed;
      param.m_angleSpeed = m_setting.cameraAngleSpeed;
      param.m_angleXMin = m_setting.cameraAngleXMin;
      param.m_angleXMax = m_setting.cameraAngleXMax;
      param.m_targetTrans = m_player.Trans;
      param.m_targetOffset = new UnityEngine.Vector3(0f, m_setting.cameraHeight, 0f);
      DyScene.Instance.CameraControl.InitActiveCamera(param);
    }

    /// <summary>
    /// 攻略中、カメラ操作大丈夫？
    /// </summary>
    /// <returns>The valid camera control.</returns>
    bool IsValidCameraControl()
    {
      // Camera control is refused while a script section runs, a swipe loop runs or a pinch
      // reaction plays.
      if ((m_scheduler.IsExecuting) | (m_coroutineTouch != null)   | (m_coroutineWait != null))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// ハートゲージ更新
    /// </summary>
    void UpdateGauge(float move)
    {
      // A move of 30 adds 30 to the heart gauge. A move of 9040 adds 40 to m_gaugeKO and leaves
      // the hearts unchanged. m_isKO is then set again, and Update_Play ends the event on its next
      // frame.
      if (move >= GAUGE_KO_BORDER)
      {
        float amount = move - GAUGE_KO_BORDER;
        m_gaugeKO += amount;
        m_isKO = (m_gaugeKO >= GAUGE_KO_MAX);
      }
      else
      {
        m_scene.AddHeartGauge(move);
      }
    }

    /// <summary>
    /// リザルトポップアップを表示する。
    /// </summary>
    /// <returns>The popup.</returns>
    IEnumerator ResultPopup()
    {
      // First shows the success or failure UI. It then requests the reward list, with option 1 for
      // success and 0 for failure, and shows the popup with the rewards.
      if(m_isSuccess)
      {
        yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveWeddingSuccess);
      }
      else
      {
        yield return DisplayResultUIAddSE(UIAssetManager.Type.ActiveWeddingFailed);
      }

      // リザルトポップアップのAPIをコールして、結果を受け取る（報酬一覧）
			Net.NetEventActiveResultEvent net = null;
      List<Net.NetGetItemData> itemList = null;
      SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
      int option = (m_isSuccess) ? 1 : 0;

			net = new Net.NetEventActiveResultEvent(BIG_EVENT_ID, m_player.CharacterID, option);
			// Waits for the request to complete before reading retItemList.
			yield return StartCoroutine(SingletonBehaviour<Net.NetController>.Instance.CoroutineRequest(net));
      itemList = net.retItemList;

      // 報酬一覧_メッセージ生成
      string label = null;
      if(m_isSuccess)
      {
        label = "active_result_success";
      }
      else
      {
        label = "active_result_failed";
      }

      // The label text is a format string whose first placeholder receives the character's first
      // name.
      string message = string.Format(
        MessageManager.Instance.GetMessage(MESSAGE_BANK, label),
        SingletonBehaviour<Database>.Instance.chara.GetFirstName(m_player.CharacterID)
      );

      // リザルトポップアップを表示
      yield return CallResultPopup(net, itemList, itemName =>{
        // Without an item name only the base message is shown. Otherwise a line is added, built
        // from active_result_get with the item name.
        if(itemName == null)
        {
          return message;
        }
        else
        {
          return message + "\n" + string.Format(
            MessageManager.Instance.GetMessage(MESSAGE_BANK, "active_result_get"),
            itemName
          );
        }
      });
    }

    /// <summary>
    /// NO_TOUCHの初期化
    /// </summary>
    void InitNoTouch()
    {
      // The idle timer is enabled only when the main script defines NO_TOUCH.
      if(m_scheduler.IsExistSectionInMainScript("NO_TOUCH"))
      {
        m_noTouchTime = 0f;
      }
      else
      {
        m_noTouchTime = -1f;
      }
    }

    void ResetNoTouch()
    {
      // Only positive counts are reset, so the -1 marker that disables the timer survives touches.
      if (m_noTouchTime > 0f)
      {
        m_noTouchTime = 0f;
      }
    }


    /// <summary>
    /// NO_TOUCHの判定
    /// </summary>
    void UpdateNoTouch()
    {
      if (m_noTouchTime < 0f)
      {
        return;
      }
      float deltaTime = TimeWrapper.deltaTime;
      m_noTouchTime += deltaTime;
      
      // With noTouchWait at 5 and frames of 1/60 s, NO_TOUCH plays after about 300 frames without
      // a reaction, and then the count starts again from 0.
      if (m_noTouchTime >= m_setting.noTouchWait)
      {
        m_scheduler.ExecuteSectionInMainScript("NO_TOUCH");
        m_noTouchTime = 0f;
      }
    }

    /// <summary>
    /// 反応の初期化
    /// </summary>
    private void InitTouchAction()
    {
      // The maps are built from scratch on each Init. Both action classes get the shared builder
      // before any Set call.
      m_dicTapAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, TapAction>(
        DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
      TapAction.s_str = m_str;

      m_dicLoopAction = new Dictionary<DyPlayerManager.PartsTouchCounter.eTouchPoint, LoopAction>(
        DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT);
      LoopAction.s_str = m_str;

      // The touch points are taken as the enum values 0 through TOUCH_POINT_COUNT-1.
      for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
      {
        DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;

        TapAction ta = new TapAction();
        ta.Set(point);
        if (m_scheduler.IsExistSectionInMainScript(ta.section))
        {
          m_dicTapAction.Add(point, ta);
        }

        LoopAction la = new LoopAction();
        la.Set(point);
        // A loop action is registered when its START section exists; the LOOP and END sections are
        // not checked.
        if(m_scheduler.IsExistSectionInMainScript(la.start))
        {
          m_dicLoopAction.Add(point, la);
        }
      }

      m_coroutineTouch = null;
      m_coroutineWait = null;
      m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
    }

    void UpdateTouch()
    {
      if (m_coroutineWait != null)
      {
        return;
      }

      // A PinchRatio below 1 cancels any swipe loop, resets the touch counter and plays
      // PINCH_SHOULDER. Touches are then ignored until that section ends and m_coroutineWait
      // clears.
      if (InputManager.Instance.PinchRatio < 1f)
      {
        ClearLoopTouch();
        m_coroutineWait = CoroutineTouchWait("PINCH_SHOULDER");
        StartCoroutine(m_coroutineWait);
        ResetNoTouch();
        return;
      }

      DyPlayerManager playerManager = DyScene.Instance.PlayerManager;
      playerManager.CheckTouch(ref m_hitInfo);
      m_touchCounter.Update(m_hitInfo);

      // 「まだかな？」消去
      if(m_hitInfo.IsTouch)
      {
        // Any touch dismisses the guide.
        if(m_guide != null) m_guide.Exit();
      }

      // タッチポイント決定
      DyPlayerManager.PartsTouchCounter.eTouchPoint tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      DyPlayerManager.PartsTouchCounter.eTouchPoint swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      for (int i = 0; i < DyPlayerManager.PartsTouchCounter.TOUCH_POINT_COUNT; i++)
      {
        DyPlayerManager.PartsTouchCounter.eTouchPoint point = (DyPlayerManager.PartsTouchCounter.eTouchPoint)i;

        // Points are scanned in enum order, and the first point that is a tap or a swipe wins; at
        // the same point a tap wins. If point 2 is swiped and point 5 tapped, the swipe on 2 is
        // chosen and no tap is handled.
        if (m_touchCounter.IsTap(point))
        {
          tapPoint = point;
          break;
        }

        if (m_touchCounter.IsSwipe(point))
        {
          swipePoint = point;
          break;
        }
      }

      // タップ演出
      if (tapPoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
      {
        // A tap cuts off any running swipe loop without its END section, clears the swipe point,
        // plays the TAP section and shows the tap effect at the tap position.
        string tapSection = null;
        TapAction ta;
        if (m_dicTapAction.TryGetValue(tapPoint, out ta))
        {
          tapSection = ta.section;
        }

        if (tapSection != null)
        {
          if (m_coroutineTouch != null)
          {
            StopCoroutine(m_coroutineTouch);
            m_coroutineTouch = null;
          }

          m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
          m_tapPoint = tapPoint;
          m_scheduler.ExecuteSectionInMainScript(tapSection);
          TapEffect(m_touchCounter.TapPos(tapPoint));
          ResetNoTouch();
        }
      }
      // スワイプ演出
      else if (
        (swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE) &
        (swipePoint != m_swipePoint))
      {
        LoopAction la;
        // A swipe starts a new loop only when its point differs from the one already looping, so
        // holding the same swipe does not replay START. The old loop is stopped without its END
        // section.
        if (m_dicLoopAction.TryGetValue(swipePoint, out la))
        {
          if (m_coroutineTouch != null)
          {
            StopCoroutine(m_coroutineTouch);
          }
          m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
          m_swipePoint = swipePoint;
          m_coroutineTouch = CoroutineLoopTouch(swipePoint, la);
          StartCoroutine(m_coroutineTouch);
          ResetNoTouch();
        }
      }

      if (m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE)
      {
        // The swipe effect follows the looping point each frame; the swipe sound stays on exactly
        // while a point is looping.
        UpdateEffect(m_swipePoint);
      }

      UpdateSwipeSe(m_swipePoint != DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE);
    }

    /// <summary>
    /// The swipe point is cleared before END plays, so the effect and sound stop at once. Nulling
    /// m_coroutineTouch at the end allows camera control and the idle timer again.
    /// </summary>
    IEnumerator CoroutineLoopTouch(DyPlayerManager.PartsTouchCounter.eTouchPoint point, LoopAction la)
    {
      m_scheduler.ExecuteSectionInMainScript(la.start);
      while(m_scheduler.IsExecuting)
      {
        yield return null;
      }

      while(m_touchCounter.IsSwipe(point))
      {
        m_scheduler.ExecuteSectionInMainScript(la.loop);
        // The & stops waiting as soon as the swipe ends, so END is requested without waiting for
        // LOOP to finish.
        while (m_scheduler.IsExecuting & m_touchCounter.IsSwipe(point))
        {
          yield return null;
        }
      }

      m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      m_scheduler.ExecuteSectionInMainScript(la.end);
      while (m_scheduler.IsExecuting)
      {
        yield return null;
      }

      DyScene.Instance.TalkManager.ClearFukidashi(false);
      m_coroutineTouch = null;
    }

    void ClearLoopTouch()
    {
      // Stops the swipe loop without its END section and resets all touch tracking, so the next
      // gesture starts fresh.
      if (m_coroutineTouch != null)
      {
        StopCoroutine(m_coroutineTouch);
        m_coroutineTouch = null;
      }
      m_tapPoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      m_swipePoint = DyPlayerManager.PartsTouchCounter.eTouchPoint.NONE;
      m_touchCounter.Reset();
      UpdateSwipeSe(false);
    }

    IEnumerator CoroutineTouchWait(string section)
    {
      m_scheduler.ExecuteSectionInMainScript(section);
      while (m_scheduler.IsExecuting)
      {
        yield return null;
      }
      // Clearing the field lets UpdateTouch accept input again.
      m_coroutineWait = null;
    }

    /// <summary>
    /// カメラボタンを押したとき。
    /// </summary>
    /// <returns><c>true</c>, for button_ clicked_ camera, <c>false</c> otherwise.</returns>
    bool OnClickCamera()
    {
      // When isCameraReset is set, SetCameraActiveParam is handed over as the reset action, so the
      // camera values are applied again from the setting. ActiveCamera receives the current camera
      // validity, and its answer is returned to the scene.
      System.Action onReset = null;
      if (m_setting.isCameraReset)
      {
        onReset = SetCameraActiveParam;
      }
      return m_activeCamera.OnClickCamera(IsValidCameraControl(), onReset);
    }    
  }
}

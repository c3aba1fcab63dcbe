/*
 * Runs the event's root menu. At start it loads messages and settings assets while four network
 * requests run in a separate coroutine. The entry transition waits for the network result, fills
 * the view with wedding and ranking info, and plays the appear animations, plus a boss encounter
 * if the data calls for one. It then runs treasure distribution and notifications.
 * m_e_netresult_on_menu_start is shared between these coroutines, and m_isReady blocks Execute
 * clicks until Co_StartExecute has finished.
 */
namespace LandeLor.Game.Dy.EventBig1161 {
  public class RootMenu : BaseMenu {
    /// <summary>
    /// Assigned together with m_netRank only after every startup request succeeds; until then both
    /// stay null.
    /// </summary>
    private LandeLor.Net.NetEventGetWeddingInfo m_netInfo;
    private LandeLor.Net.NetEventGetRanking m_netRank;

    private OpenEventSoundSetting m_sound_settings;
    MenuSetting m_menuSetting;
    private bool m_isReady;
    private RootMenuView m_myView;
    /// <summary>
    /// None before startup networking begins, Working while its requests run, then Success or Fail.
    /// </summary>
    private RootMenu.eNetResult m_e_netresult_on_menu_start = RootMenu.eNetResult.None;

    private enum eNetResult {
      None,
      Working,

      Success,
      Fail
    }

    /// <summary>
    /// Cached cast of the base view; stays null if the view is not a RootMenuView.
    /// </summary>
    private RootMenuView myView {
      get {
        if(m_myView == null) {
          m_myView = m_menuView as RootMenuView;
        }
        return m_myView;
      }
    }

    /// <summary>
    /// 初期化処理(非同期)
    /// </summary>
    /// <returns></returns>
    protected override System.Collections.IEnumerator ExecuteSetup() {
      yield return StartCoroutine(base.ExecuteSetup());
    }

    /// <summary>
    /// 初期化処理後のルーチン遷移時の処理(非同期)
    /// </summary>
    /// <returns></returns>
    protected override System.Collections.IEnumerator ExecuteStart() {
      // Not awaited, so the requests overlap with base start and asset loading. Unity runs the
      // coroutine up to its first yield right away, so the status is already Working when this
      // call returns.
      StartCoroutine(co_networking_on_menu_startup());

      yield return StartCoroutine(base.ExecuteStart());

      var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
      LandeLor.Game.Common.JoinOpenEventData joinEvData = sdb.joinOpenEventData;
      {
        // メッセージ
        if (!LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("big_event_1161")) {
          // The sheet is requested only when its bank is missing, and IsLoading is then polled
          // once per frame.
          LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(LandeLor.Game.Common.MessageLoader.eSheet.big_event_1161);
          while(LanbeTix.SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading) {
            yield return null;
          }
        }
      }

      // アセット読み込み
      {
        LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets assets = null;
        LanbeTix.SingletonBehaviour<LandeLor.Game.Common.OpenEventSettingAssetManager>.Instance.LoadStart(joinEvData.EventID, (LandeLor.Game.Common.OpenEventSettingAssetManager.openEventSettingAssets s) => {
          assets = s;
        });

        // Waits each frame until LoadStart's callback hands over a non-null asset set.
        while (assets == null) {
          yield return null;
        }
        // The as casts give null if an asset is missing or has another type.
        m_menuSetting = assets.GetAssetObject("MenuSetting") as MenuSetting;
        m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
      }

      // Paired with UnRegisterExtraSe in ExecuteExitTransition.
      OpenEventSoundSetting.RegisterExtraSe(m_sound_settings);
    }

    /// <summary>
    /// 入場処理(非同期)
    /// </summary>
    /// <returns></returns>
    protected override System.Collections.IEnumerator ExecuteEntryTransition() {
      // Stays false until Co_StartExecute reaches its end, so Execute clicks are refused until
      // then.
      m_isReady = false;

      // Startup networking has already set Working, so this continues only once the result is
      // Success or Fail.
      while (m_e_netresult_on_menu_start == RootMenu.eNetResult.Working) {
        yield return null;
      }

      GameManager.FadeIn(0.4f);
      // On Fail the screen still fades in, but the view is not filled or shown and Co_StartExecute
      // never runs.
      if (m_e_netresult_on_menu_start == RootMenu.eNetResult.Success) {
        // 再構築
        myView.menuSetting = m_menuSetting;
        // ランキング更新
        myView.SetRankingInfo(m_netRank);
        // 共通更新
        myView.SetCustomInfo(m_netInfo);
        myView.Refresh();
        // The encounter check below reads m_netInfo, so the refresh finishes before any animation
        // starts.
        while(myView.isRefreshing_) {
          yield return null;
        }

        // 大型の敵出現演出を再生
        bool bPlayEncount = false;
        bool bEncountRareBoss = false;
        // The encounter plays only if the boss area string is non-empty and the first-boss flag is
        // not None. For example, area non-empty with flag Rare gives bPlayEncount true and
        // bEncountRareBoss true.
        if(m_netInfo.retBossArea.Length > 0 && m_netInfo.retFlagBossFirst != LandeLor.Net.NetEventGetWeddingInfo.BossFirstType.None) {
          bPlayEncount = true;
          bEncountRareBoss = LandeLor.Net.NetEventGetWeddingInfo.BossFirstType.Rare == m_netInfo.retFlagBossFirst;
        }

        // すべてのメニューを表示
        CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
        OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_RootMenu");
        // Without an encounter, the common menu and BGM come in before the main view. With one,
        // both wait until the encounter has finished.
        if(!bPlayEncount) {
          if(comMenu != null) {
            comMenu.slideMgr.Appear(null);
          }
          // BGM再生
          if(bgmSetting != null) {
            DyScene.Instance.PlayBGM(bgmSetting.BgmID);
          }
        }

        if (m_menuView != null) {
          m_menuView.AppearMain();

          while (m_menuView.isPlayTransition) {
            yield return null;
          }
        }

        if(bPlayEncount) {
          bool bEndPlay = false;
          // Uses the field directly; it was filled by the myView getter earlier in this method.
          m_myView.PlayEncountBoss(bEncountRareBoss, delegate {
            bEndPlay = true;
          });

          // SE再生
          {
            var se_setting = m_sound_settings.GetSoundSetting("Se_EncountRare");
            OpenEventSoundSetting.PlaySimple(m_sound_settings, se_setting);
          }
          // bEndPlay is set only by the encounter's completion delegate.
          while(!bEndPlay) {
            yield return null;
          }
            
          if (comMenu != null) {
            comMenu.slideMgr.Appear(null);
          }
          // BGM再生
          if(bgmSetting != null) {
            DyScene.Instance.PlayBGM(bgmSetting.BgmID);
          }
        }

        // Not awaited, so the entry transition ends while treasure distribution and notifications
        // carry on.
        StartCoroutine(Co_StartExecute());
      }  
    }

    /// <summary>
    /// 退場処理(非同期)
    /// </summary>
    /// <returns></returns>
    protected override System.Collections.IEnumerator ExecuteExitTransition() {
      {
        var comMenu = DyScene.Instance.CommonMenu4Menu;
        // Clears the back handler before leaving.
        comMenu.onClickBack = null;

        LandeLor.Game.Common.UIAssetManager.Type nxtTrans = this.nextTransition;
        // PREV is resolved to the transition TransitionRoot reports as current, so the cases below
        // see a real destination.
        if (nxtTrans == LandeLor.Game.Common.UIAssetManager.Type.PREV) {
          nxtTrans = TransitionRoot.GetCrntTransition();
        }

        // The slide-out animations run only after a successful start; after Fail, only the sound
        // and settings cleanup below runs.
        if(m_e_netresult_on_menu_start == RootMenu.eNetResult.Success) {
          bool bLeaveCommenu = false;

          // SlideOut(ハリボテ共通ダイアログ)
          switch (nxtTrans) {
            // Going to EvCmnApBattleMenu fades the screen and removes the common menu. QuestSelect
            // and EventBigDetail remove it without a fade. Any other destination keeps it.
            case LandeLor.Game.Common.UIAssetManager.Type.EvCmnApBattleMenu: {
                // クエストへ遷移なのでフェードさせる
                GameManager.FadeOut(0.4f);
                bLeaveCommenu = true;
              }
              break;
            case LandeLor.Game.Common.UIAssetManager.Type.QuestSelect:
            case LandeLor.Game.Common.UIAssetManager.Type.EventBigDetail: {
                bLeaveCommenu = true;
              }
              break;
            default: {
                break;
              }
          }

          if(bLeaveCommenu) {
            // Started before the view animations so both run together; its completion is awaited
            // at the end.
            DyScene.Instance.CommonMenu4Menu.slideMgr.Leave(null);
          }

          if(IsVisible && m_menuView != null) {
            // The sub layer leaves fully before the main layer starts leaving.
            m_menuView.LeaveSub();
            while (m_menuView.isPlayTransition) {
              yield return null;
            }

            m_menuView.LeaveMain();
            while (m_menuView.isPlayTransition) {
              yield return null;
            }
          }

          if(bLeaveCommenu) {
            while(DyScene.Instance.CommonMenu4Menu.slideMgr.isShow) {
              yield return null;
            }
          }
        }
      }

      // The null check and clearing make the unregister happen at most once for each registration.
      if (null != m_sound_settings ) {
        OpenEventSoundSetting.UnRegisterExtraSe(m_sound_settings);
        m_sound_settings = null;
      }

      myView.menuSetting = null;
      m_menuSetting = null;
    }

    /// <summary>
    /// Sends four requests in order: event info, wedding info, ranking, and closet condition list.
    /// Any failure sets Fail and stops the remaining requests. Results are stored only when all
    /// four succeed, so m_netInfo and m_netRank are either both set or both null.
    /// </summary>
    private System.Collections.IEnumerator co_networking_on_menu_startup() {
      // インフォクリア
      m_netInfo = null;
      // Clears results from an earlier run so a failed run leaves nothing stale.
      m_netRank = null;

      var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
      LandeLor.Game.Common.JoinOpenEventData joinEvData = sdb.joinOpenEventData;

      // Set before the first yield, which is what lets the entry transition wait on it.
      m_e_netresult_on_menu_start = RootMenu.eNetResult.Working;

      int evId = joinEvData.EventID;
      // イベント情報を取得
      {
        LandeLor.Net.NetEventGetEvent net_event = new LandeLor.Net.NetEventGetEvent(LandeLor.Net.NetEventGetEvent.SceneType.EventHome);
        yield return StartCoroutine(Co_RequestNet(net_event));
        if(!isLatestRequestNetSuccess) {
          m_e_netresult_on_menu_start = RootMenu.eNetResult.Fail;
          yield break;
        }
      }

      // カスタムボス情報を取得
      LandeLor.Net.NetEventGetWeddingInfo netCustomInfo = new LandeLor.Net.NetEventGetWeddingInfo(evId, true, false);
      {
        // isLatestRequestNetSuccess reflects the most recent Co_RequestNet, so it is checked right
        // after each call.
        yield return StartCoroutine(Co_RequestNet(netCustomInfo));
        if (!isLatestRequestNetSuccess) {
          m_e_netresult_on_menu_start = RootMenu.eNetResult.Fail;
          yield break;
        }
      }

      // ランキング情報を取得
      LandeLor.Net.NetEventGetRanking netRank = new LandeLor.Net.NetEventGetRanking(evId, string.Empty);
      {
        yield return StartCoroutine(Co_RequestNet(netRank));
        if (!isLatestRequestNetSuccess) {
          m_e_netresult_on_menu_start = RootMenu.eNetResult.Fail;
          yield break;
        }
      }

      // 着せ替え組み合わせ案内のためのコンディションリスト取得
      {
        LandeLor.Net.NetClosetGetCharacterConditionList net = new LandeLor.Net.NetClosetGetCharacterConditionList();
        yield return StartCoroutine(Co_RequestNet(net));
        if (!isLatestRequestNetSuccess) {
          m_e_netresult_on_menu_start = RootMenu.eNetResult.Fail;
          yield break;
        }
      }

      // Stored only here, once all four requests have succeeded.
      m_netInfo = netCustomInfo;
      m_netRank = netRank;
      m_e_netresult_on_menu_start = RootMenu.eNetResult.Success;
    }

    /// <summary>
    /// Disables touch while treasure is distributed. returnCode starts as SUCCESS and is
    /// overwritten by the callback. EVENT_NOT_TREASURE means nothing was handed out. Any other
    /// failing code goes to the error handler and stops here, leaving m_isReady false. After a
    /// distribution, wedding info is fetched again and the view refreshed. Then notifications start
    /// and the menu is marked ready.
    /// </summary>
    private System.Collections.IEnumerator Co_StartExecute() {
      var comMenu = DyScene.Instance.CommonMenu4Menu;
      var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;

      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, false);

      // お宝配布
      LandeLor.Net.NetConst.ReturnCode returnCode = LandeLor.Net.NetConst.ReturnCode.SUCCESS;
      {

        yield return StartCoroutine(EvBigTreasureWindow.Co_TryTreasure(sdb.joinOpenEventData.EventID, (LandeLor.Net.NetConst.ReturnCode _returnnCode) => {
          returnCode = _returnnCode;
        }));
      }
      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, true);

      // User info is refreshed whatever the treasure result.
      comMenu.UpdateUserInfo();

      // Both SUCCESS and EVENT_NOT_TREASURE continue; every other code ends the routine.
      if(returnCode != LandeLor.Net.NetConst.ReturnCode.SUCCESS && returnCode != LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE) {
        StartCoroutine(Co_CatchNetExceptionError(returnCode));
        yield break;
      }

      // お宝配布があれば情報更新
      if(returnCode != LandeLor.Net.NetConst.ReturnCode.EVENT_NOT_TREASURE) {
        // Reached only on SUCCESS. Touch stays disabled while the view is rebuilt from the fresh
        // data.
        LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, false);
        LandeLor.Game.Common.JoinOpenEventData joinEvData = sdb.joinOpenEventData;
        LandeLor.Net.NetEventGetWeddingInfo netCustomInfo = new LandeLor.Net.NetEventGetWeddingInfo(joinEvData.EventID);
        {
          yield return StartCoroutine(Co_RequestNet(netCustomInfo));
          // If this refetch fails, the earlier m_netInfo and view contents remain.
          if(isLatestRequestNetSuccess) {
            m_netInfo = netCustomInfo;
            myView.SetCustomInfo(m_netInfo);
            myView.Refresh();
            while (myView.isRefreshing_) {
              yield return null;
            }
          }
        }
        LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, true);
      }

      // Not awaited; m_isReady becomes true at once, while co_worker_try_notify keeps touch
      // disabled until its notifications are done.
      StartCoroutine(co_worker_try_notify());
      m_isReady = true;
    }

    private System.Collections.IEnumerator co_worker_try_notify() {
      // Blocks all menu touch until TryNotify's callback runs, then restores it.
      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, false);
      bool doneNotifyInfo = false;
      NotifyInfoWindow.TryNotify(delegate {
        doneNotifyInfo = true;
      });

      while(!doneNotifyInfo) {
        yield return null;
      }

      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, true);
    }

    /// <summary>
    /// Blocks touch, then requests the friend history. On success it opens the history window over
    /// the menu and waits for it to close. On failure it skips the window, re-enables touch and
    /// stays on this menu.
    /// </summary>
    private System.Collections.IEnumerator co_worker_open_friend_history() {
      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, false);
      var sdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school;
      LandeLor.Game.Common.JoinOpenEventData joinEvData = sdb.joinOpenEventData;
      int evId = joinEvData.EventID;

      LandeLor.Net.NetFriendGetEffectFriendHist netFriend = new LandeLor.Net.NetFriendGetEffectFriendHist(evId);
      {
        yield return StartCoroutine(Co_RequestNet(netFriend));
      }

      // Remains UNDEFINED unless the window reports a destination when it closes.
      LandeLor.Game.Common.UIAssetManager.Type endTransition = LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED;
      if(isLatestRequestNetSuccess) {
        bool flagEndWindow = false;
        var winMgr = LanbeTix.SingletonMonoBehaviour<LandeLor.Game.Common.WindowManager>.Instance;
        winMgr.OpenOver(LandeLor.Game.Common.UIAssetManager.Type.EvBig1161FriendHistoryWindow, (LandeLor.Game.Common.WindowBase _window) => {
          var ctrlWindow = _window as FriendHistoryWindow;
          ctrlWindow.HistoryMemList = netFriend.retHistoryList;
          // The handler drops the list and unhooks itself, so the window holds no reference after
          // closing.
          ctrlWindow.onClosed = delegate {
            endTransition = ctrlWindow.EndTransition;
            flagEndWindow = true;
            // ウィンドウアセットを開放
            ctrlWindow.HistoryMemList = null;
            ctrlWindow.onClosed = null;
          };
        });

        // The do-while yields at least one frame before checking the flag.
        do {
          yield return null;  // EvBig1161FriendHistoryWindowが結果を返すのを待つ
        } while(!flagEndWindow);
      }

      LanbeTix.SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply((int)MenuTouchManager.Operation.ALL, true);
      if(endTransition != LandeLor.Game.Common.UIAssetManager.Type.UNDEFINED) {
        // A destination the window returned is followed only after touch has been re-enabled.
        this.MenuTransition(endTransition, false, null);
      }
    }

    #region View通知のオーバーライド
    /// <summary>
    /// トランジション選択時の通知
    /// </summary>
    /// <param name="_cat"></param>
    public override void OnClick_Transition(BaseMenuBtnParts.CategoryType _cat) {
      // Ignores clicks once a next transition has been requested, so double presses cannot start
      // two transitions.
      if (IsCallNextTransition) {
        return;
      }
      int evId = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.joinOpenEventData.EventID;
      switch(_cat) {
        case BaseMenuBtnParts.CategoryType.Patrol: {
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.EvCmnActivityMemSelectMenu, false, null);
          }
          break;
        case BaseMenuBtnParts.CategoryType.StageNml: {
            // StageMenu reads this wedding info as TransitionArgs[0] in its entry transition.
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.EvBig1161StageMenu, false, new object[]{m_netInfo});
          }
          break;
        case BaseMenuBtnParts.CategoryType.Boss: {
            // Records this menu as the return point before entering battle.
            LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.SetReturnMenuFromShooter(this.transitionName);

            string customboss_area = string.Copy(m_netInfo.retBossArea);
            int boss_flag = m_netInfo.retFlagExistBoss;
            // Battle receives the boss flag and a copy of the boss area string, in that order.
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.EvCmnApBattleMenu, false, new object[]{boss_flag, customboss_area});
          }
          break;
        case BaseMenuBtnParts.CategoryType.Customize: {
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Enhance, false, new object[]{EnhSelView.UseType.Costume, LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.joinOpenEventData.EventID});
          }
          break;
        case BaseMenuBtnParts.CategoryType.Customize2: {
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Enhance, false, new object[]{EnhSelView.UseType.Weapon, LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.school.joinOpenEventData.EventID});
          }
          break;
        case BaseMenuBtnParts.CategoryType.Shop: {
            // Shop, Exchange and Detail pass true as the second argument, where the other
            // categories pass false.
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.Shop, true, null);
          }
          break;
        case BaseMenuBtnParts.CategoryType.Exchange: {
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.ShopPtRoot, true, new object[]{LandeLor.Net.ExchangeShopType.Event, evId, 0});
          }
          break;
        case BaseMenuBtnParts.CategoryType.Detail: {
            this.MenuTransition(LandeLor.Game.Common.UIAssetManager.Type.EventBigDetail, true, new object[]{evId, 0L, 0L});
          }
          break;
      }
    }

    /// <summary>
    /// Needs both that no transition is pending and that Co_StartExecute has finished; History is
    /// the only category handled.
    /// </summary>
    public override void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) {
      if (IsCallNextTransition) {
        return;
      }
      if(!m_isReady) {
        return;
      }

      switch(_cate) {
        case BaseMenuBtnParts.CategoryType.History: {
            StartCoroutine(co_worker_open_friend_history());
            break;
          }
      }
    }

    /// <summary>
    /// 詳細選択時の通知
    /// </summary>
    /// <param name="_cat"></param>
    public override void OnClick_Description(BaseMenuBtnParts.CategoryType _cat) {
      // Only Patrol, StageNml and Boss open a popup; every other category is ignored.
      if (IsCallNextTransition) {
        return;
      }
      switch(_cat) {
        case BaseMenuBtnParts.CategoryType.Patrol: {
            open_evnet_system_popup("Detail_Patrol");
          }
          break;
        case BaseMenuBtnParts.CategoryType.StageNml: {
            open_evnet_system_popup("Detail_Normal");
          }
          break;
        case BaseMenuBtnParts.CategoryType.Boss: {
            open_evnet_system_popup("Detail_Boss");
          }
          break;
      }
    }
    #endregion
  }
}

/*
 * Controls the event's boss menu. At start it fires the boss-info request in the background and
 * loads the message bank, event sound assets and short event. The entry transition waits for that
 * request before it picks the BGM and the boss-present or boss-absent talk section. View callbacks
 * lead to popups, AP recovery and sortie setup for battle, while boss-timer expiry and AP recovery
 * both refetch boss info and refresh the view. m_e_netresult_on_menu_start is shared between the
 * request coroutine and the transitions and reads Working while a request is in flight.
 */
namespace LandeLor.Game.Dy.EventBig1041
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.UI;
  using LandeLor.Game.Common;
  using LandeLor.Game.Menu;
  using LandeLor.Net;
  using LanbeTix;
  using LanbeTix.Gfx;

  /// <summary>
  /// ボスメニュー制御
  /// </summary>
  public class BossMenu : BaseMenu
  {
    OpenEventSoundSetting m_sound_settings = null;
    /// <summary>
    /// Set from the first transition argument. When it is true and no boss is present on entry, the
    /// escape notice is shown.
    /// </summary>
    bool mAppearBoss4RootFlag = false;

    //---------------------------------.
    private enum eNetResult
    {
      None = 0,
      Working,     // 送受信中
      Success,     // 送信完了
      Fail,        // 送信失敗
    }
    /// <summary>
    /// Written only by Co_RequestBossInfo. The entry transition waits while it is Working, and the
    /// exit transition runs the base exit only on Success.
    /// </summary>
    eNetResult m_e_netresult_on_menu_start = eNetResult.None;

    BossMenuView m_myView = null;
    /// <summary>
    /// Casts m_menuView once and caches the result; if the cast yields null, it is tried again on
    /// the next access.
    /// </summary>
    BossMenuView myView
    {
      get
      {
        if (null == m_myView)
        {
          m_myView = m_menuView as BossMenuView;
        }
        return m_myView;
      }
    }


    protected override IEnumerator ExecuteSetup()
    {
      yield return StartCoroutine(base.ExecuteSetup());
      // Hooks the view's button and timer notifications to this menu's handlers.
      myView.onClick_SystemPopup = new Action<string>( OnClickSystemPopup );
      myView.onClick_BattleSelect = new Action<BossMenuViewBtnParts.CategoryType, int, int>( OnClickBattle );
      myView.onClick_ApRecover = new Action(OnClickApRecover);
      myView.onNotifyTimeExpired = new Action(OnNotifyTimeExpired);
      myView.onNotifyApRecovered = new Action(OnNotifyApRecovered);
    }

    protected override IEnumerator ExecuteStart()
    {
      yield return StartCoroutine(base.ExecuteStart());

      // Not awaited. Unity runs the coroutine up to its first yield at once, so the state is
      // already Working when this method continues, and ExecuteEntryTransition waits for the
      // result.
      StartCoroutine( Co_RequestBossInfo() );

      SchoolDatabase sdb = Database.Instance.school;
      JoinOpenEventData joinEvData = sdb.joinOpenEventData;

      if (null != TransitionArgs && 0 < TransitionArgs.Length)
      {
        // The first argument must be a bool; any other type makes the cast throw.
        mAppearBoss4RootFlag = (bool)TransitionArgs[ 0 ];
      }

      //--------------------------------.
      // 小イベントで使うメッセージバンクをロード
       if (!MessageManager.Instance.IsExistBank("big_event_1041"))
       {
        MessageLoader.Instance.Request(MessageLoader.eSheet.big_event_1041);
        while(MessageLoader.Instance.IsLoading) { yield return null; }
       }
      //--------------------------------.
      //--------------------------------.
      // Openイベントにセットされているアセットのロード
      OpenEventSettingAssetManager.openEventSettingAssets assets = null;
      // LoadStart reports through the callback, and the loop polls until the callback has stored
      // the assets.
      OpenEventSettingAssetManager.Instance.LoadStart( joinEvData.EventID, ( OpenEventSettingAssetManager.openEventSettingAssets s ) => { assets = s; } );
      while (null == assets) { yield return null; }
      m_sound_settings = assets.GetAssetObject("OpenEventSoundSetting") as OpenEventSoundSetting;
      //--------------------------------.

      DyScene.Instance.MenuBG.isShow = false;

      //--------------------------------.
      // ショートイベントのロード
      yield return StartCoroutine(Co_ShortEventLoad());
      //--------------------------------.
    }//ExecuteStart

    protected override IEnumerator ExecuteEntryTransition()
    {

      // Waits for the background boss-info request; after a failure it carries on anyway.
      while (m_e_netresult_on_menu_start == eNetResult.Working)
      {
        yield return null;
      }

      // サウンド設定
      OpenEventSoundSetting.Data bgmSetting = m_sound_settings.GetSoundSetting("BGM_BossMenu");

      if (bgmSetting != null)
      {
        DyScene.Instance.PlayBGM(bgmSetting.BgmID, false);
      }

      //----------.
      // ショートイベントの設定
      DyTalkManager talkMgr = DyScene.Instance.TalkManager;

      string event_name = "SECTION_ONSEN_BOSS_00";    // ボス不在
      bool isNowBossAppearFlag = false;
      // A positive remaining time means the boss is present; zero or below keeps the absent
      // section.
      if (myView.GetBossRemainTime() >0)
      { 
        event_name = "SECTION_ONSEN_BOSS_01";         // ボス出現中
        isNowBossAppearFlag = true;
      }

      talkMgr.SetShortEventSection( event_name );
      //----------.

      // タッチ可能に
      GameManager.FadeIn(0.4f);

      myView.Refresh();

      // The player arrived expecting a boss, but it is already gone, so a notice is shown.
      if( mAppearBoss4RootFlag && !isNowBossAppearFlag )
      { 
        open_evnet_system_popup( "boss_escape_already", null );
      }

      yield return StartCoroutine(base.ExecuteEntryTransition());
    }

    protected override IEnumerator ExecuteExitTransition()
    {
      // The base exit runs only if the boss info was fetched; the short event is finished in every
      // case.
      if (m_e_netresult_on_menu_start == eNetResult.Success)
      {
        yield return StartCoroutine(base.ExecuteExitTransition());
      }

      //----------.
      // ショートイベントの終了待ち
      {
        DyTalkManager talkMgr = DyScene.Instance.TalkManager;
        talkMgr.FinishShortEvent();
        while (talkMgr.IsInFinishShortEvent)
        {
          yield return null;
        }
      }
      //----------.

    }

    //---

    // ショートイベントのロード
    IEnumerator Co_ShortEventLoad()
    {
      // Each list holds one zero entry.
      List<int> members = new List<int>( new int[1] );
      List<int> weapons = new List<int>( new int[1] );

      // ショートイベントのロード.
      DyTalkManager talkMgr = DyScene.Instance.TalkManager;

      talkMgr.LoadShortEvent(DyTalkManager.eShortEvent.EvBig1041BossMenu, members, weapons);
      while (talkMgr.IsLoadingShortEvent)
      {
        yield return null;
      }
    }

    // イベントボス情報リクエスト
    IEnumerator Co_RequestBossInfo()
    {
      SchoolDatabase sdb = Database.Instance.school;
      JoinOpenEventData joinEvData = sdb.joinOpenEventData;

      m_e_netresult_on_menu_start = eNetResult.Working;

      int evId = joinEvData.EventID;
      // Touch group 1 is disabled for the duration of the request and re-enabled on both the
      // failure and success paths.
      MenuTouchManager.Instance.SetEnableApply( 1, false);

      // メニューを開くのに必要な情報をリクエストで取得
      NetEventGetSpaBossInfo netSpaBossInfo = new NetEventGetSpaBossInfo(evId);
      yield return StartCoroutine(Co_RequestNet(netSpaBossInfo));

      if (!isLatestRequestNetSuccess)
      {
        m_e_netresult_on_menu_start = eNetResult.Fail;
        MenuTouchManager.Instance.SetEnableApply( 1, true);
        yield break;
      }

      m_e_netresult_on_menu_start = eNetResult.Success;
      // The view receives new data only on success; after a failure it keeps what it had.
      myView.bossInfo = netSpaBossInfo.retData;

      MenuTouchManager.Instance.SetEnableApply(1, true);
    }

    //-----.
    // ボスの出現時間が過ぎたときのコールバック
    IEnumerator Co_TimeExpired()
    {
      // The popup is not awaited. The short event is torn down, boss info refetched and the absent
      // section set while the popup is open.
      open_evnet_system_popup( "boss_menu_escape_already", null );

      // ショートイベントの終了
      DyTalkManager talkMgr = DyScene.Instance.TalkManager;
      talkMgr.FinishShortEvent();
      while (talkMgr.IsInFinishShortEvent)
      {
        yield return null;
      }

      // ボス情報をリクエスト
      yield return StartCoroutine( Co_RequestBossInfo() );

      // ショートイベントのロード
      yield return StartCoroutine(Co_ShortEventLoad());

      // ボスがいないショートイベントを設置
      string event_name = "SECTION_ONSEN_BOSS_00";    // ボス不在.
      talkMgr.SetShortEventSection( event_name );

      // 画面更新
      myView.Refresh();

      while (myView.isRefreshing_)
      {
        yield return null;
      }
    }

    public void OnNotifyTimeExpired()
    {
      StartCoroutine( Co_TimeExpired() );
    }

    //-----.
    // AP回復したと連絡があったときのコールバック
    IEnumerator Co_ApRecovered()
    {
      // ボス情報をリクエスト
      yield return StartCoroutine( Co_RequestBossInfo() );

      // 画面更新
      myView.Refresh();

      while (myView.isRefreshing_)
      {
        yield return null;
      }
    }

    public void OnNotifyApRecovered()
    {
      StartCoroutine( Co_ApRecovered() );
    }
    //-----.

    public void OnClickSystemPopup(string _string_id)
    {
      open_evnet_system_popup( _string_id );
    }

    //-----.
    // バトル時のポップアップ(いいえ/はい)
    IEnumerator Co_BattleConfirmPopup(BossMenuViewBtnParts.CategoryType _category, int _cost, int _ap, Action<bool> _callback )
    {
      string msg = null;
      MessageBank msgBank = MessageManager.Instance.GetBank( "big_event_1041" );
      // Categories other than the two below leave the label empty.
      string text_id = string.Empty;
      switch (_category)
      {
      case BossMenuViewBtnParts.CategoryType.Battle:       text_id = "boss_battle_confirm";        break;
      case BossMenuViewBtnParts.CategoryType.PowerBattle:  text_id = "boss_power_battle_confirm";  break;
      }

      // With no bank the callback is never called, so Co_ClickBattle keeps its default of true and
      // goes on to the battle.
      if( null == msgBank )
      {
        yield break;
      }

      msg = msgBank.GetMessageByLabel( text_id, 0);

      // Any {0} in the text is replaced by the cost.
      msg = string.Format( msg, _cost );

      bool isYes = false;
      PopupWindow systemPop = GameManager.Instance.systemPopup;
      systemPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
      systemPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
      systemPop.SetupText(string.Empty, msg);
      systemPop.onClick = ( _idx ) =>
      {
        systemPop.onClick = null;
        isYes = (_idx == 1);
      };
      systemPop.onClosed = () =>
      {
        systemPop.onClosed = null;
        if ( null != _callback)
        {
          _callback(isYes);
        }
      };
      systemPop.Open();

      // Holds the caller until the popup is no longer visible.
      while (systemPop.visible)
      {
        yield return null;
      }
    }//.

    // バトルボタンをクリックした時の処理
    IEnumerator Co_ClickBattle(BossMenuViewBtnParts.CategoryType _category, int _cost, int _ap)
    {
      bool isBattle = true;
      yield return StartCoroutine(Co_BattleConfirmPopup(_category, _cost, _ap, res=>{ isBattle = res; } ));

      if( ! isBattle )
      {
        yield break;
      }

      // Jump to Stage
      int nextStgIdx = (int)_category-1;
      // The index is the category's integer value minus one. In OnClick_Area, index 1 selects full
      // throttle.
      OnClick_Area( nextStgIdx );     
    }

    public void OnClickBattle(BossMenuViewBtnParts.CategoryType _category, int _cost, int _ap)
    {
      StartCoroutine( Co_ClickBattle(_category, _cost , _ap) );
    }

    // AP回復をクリックした時の処理
    IEnumerator Co_ClickApRecover()
    {
      // A new popup component is added to this object on each click, and its visibility is polled
      // until it closes. On success, boss info and the view are refreshed as after an AP
      // notification.
      RecoverPopupWindow recover_popup = gameObject.AddComponent<RecoverPopupWindow>();

      recover_popup.mRecoverType = RecoverPopupWindow.RecoverType.RecoverAP;
      recover_popup.Open();

      while( recover_popup.mVisible )
      {
        yield return null;
      }

      if (recover_popup.isSuccess)
      {
        yield return StartCoroutine(Co_ApRecovered());
      }
      else if (recover_popup.mFailedType == RecoverPopupWindow.FailedType.EventEnd)
      {
      }

    }

    public void OnClickApRecover()
    {
      StartCoroutine(Co_ClickApRecover());
    }

    //-----.




    //-----.
    public void OnClick_Area(int _index)
    {
      int area_id = 1;
      // The rare boss uses area 2 and the normal boss area 1; the rest of the play area id is
      // fixed.
      if (myView.rareBoss)
      {
        area_id = 2;
      }

      SortieData sortieData = Database.Instance.school.sortieData;
      sortieData.playAreaID.questType = 8;
      sortieData.playAreaID.eventID = 1043;
      sortieData.playAreaID.worldIndex = 1;
      sortieData.playAreaID.stageIndex = 1;
      sortieData.playAreaID.areaIndex = area_id;
      sortieData.playAreaID.difficulty = 1;

      // After the battle the game returns to the event's root menu.
      Database.Instance.school.SetReturnMenuFromShooter(UIAssetManager.Type.EvBig1041RootMenu);

      // Only index 1 turns full throttle on; any other index turns it off.
      sortieData.isFullThrottle = (_index == 1) ? true : false;


      DyScene.Instance.MenuTransition(UIAssetManager.Type.Formation, true);

    }

  }//class BossMenu

}//namespace LandeLor.Game.Dy.EventBig1041

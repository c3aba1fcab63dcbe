/*
 * Runs the event treasure window. A static coroutine, Co_TryTreasure, makes a first server
 * treasure request; on success it opens this window with that response and the event ID, waits for
 * the window to close, and reports the last return code through a callback. Co_Open loads the item
 * message bank if it is absent, sets up the single view, fills it from the response and plays the
 * appear transitions. Co_Close reverses these steps and releases the messages only if this window
 * loaded them. Box and chance clicks confirm the MC cost through the shared system popup;
 * Co_ExecuteTreasure then sends a new request, refreshes the view and shows the obtained items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy
{
  //==========================================================================
  /// <summary>
  /// ビッグトレジャーの独自ウィンドウ
  /// </summary>
  public class EvBigTreasureWindow : WindowBase
  {
    //-----------------------------------------------------------------------------------------
    public System.Action onClickClose
    {
      set;
      get;
    }
    public System.Action onClickShopMC
    {
      set;
      get;
    }
    public System.Action<int> onClickBox
    {
      set;
      get;
    }
    //-----------------------------------------------------------------------------------------
    [SerializeField]
    int m_bonusVoiceCharaID; // ボーナス時の演出で鳴らすボイスのキャラID
        
    [SerializeField]
    EvBigTrsrWndwView    m_myView; // 唯一の View 管理

    /// <summary>
    /// Prefab instantiated for the chance effect in Co_ExecuteTreasure; when it is unassigned, a
    /// chance result is applied to the view without any effect.
    /// </summary>
    [SerializeField]
    DyFxParticleObject m_wonderChancePref;
    //-----------------------------------------------------------------------------------------
    /// <summary>
    /// 大号感謝祭のID
    /// </summary>
    int m_eventID = -1;
    /// <summary>
    /// 直近のサーバが返してきたデータ
    /// </summary>
    NetEventGetTreasure m_latestNet;
    /// <summary>
    /// メッセージデータをロードしたか？
    /// </summary>
    bool m_doneLoadMessage;
    /// <summary>
    /// ワンダー演出の実体
    /// </summary>
    DyFxParticleObject m_wonderChanceEff;
    //-----------------------------------------------------------------------------------------
    public override bool InitializeFromLayout(LanbeTix.Gfx.Layout _layout, LanbeTix.Gfx.TexUVListManager _uvMan)
    {
      base.InitializeFromLayout(_layout, _uvMan);
      this.isUseMask = false; // 二重のワイプ演出が生じるのでマスクは反映しない
      return true;
    }
    //-------------------------------------------------------------------------
    NetConst.ReturnCode m_latestReturnCode;
    /// <summary>
    /// 直近のサーバが返してきたデータ
    /// </summary>
    public NetConst.ReturnCode latestReturnCode
    {
      // Set only by Co_ExecuteTreasure, so after the window closes it holds the result of the last
      // box or chance request, or the enum's default value if the player closed without drawing.
      get { return this.m_latestReturnCode;}
    }
    //-----------------------------------------------------------------------------------------
    public void SetEventID( int _eventID)
    {
      this.m_eventID = _eventID;
    }

    /// <summary>
    /// Co_Open and the click handlers read box type, costs and item lists from this response;
    /// Co_TryTreasure supplies it from its OpenOver callback.
    /// </summary>
    void SetNetData( NetEventGetTreasure _net)
    {
      this.m_latestNet = _net;
    }
    //-----------------------------------------------------------------------------------------
    protected override IEnumerator Co_Open()
    {
      if ( null == m_latestNet)
      {
        Debug.LogError( "not exist net data.");
      }

      // The indicator stays up through message loading, view setup and both appear transitions,
      // and is hidden only at the end of this coroutine.
      LanbeTix.Singleton<IndicatorController>.Instance.Show();

      // 初期メッセージの要求
      m_doneLoadMessage = false;
      // The item bank is loaded only when it is absent, and m_doneLoadMessage records that, so
      // Co_Close releases only what this window loaded and leaves a bank loaded elsewhere alone.
      if ( false == LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank( "item"))
      {
        m_doneLoadMessage = true; // 自前でロードしたかを保存しておき、終了時に解放する
        SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Request(LandeLor.Game.Common.MessageLoader.eSheet.item);
        // Polls the loader once per frame until the request has finished.
        while ( SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.IsLoading)
        {
          yield return null;
        }
      }

      // 唯一の view をセットアップ
      if ( false == m_myView.isReady)
      {
        // When the view is already ready, for example on a later opening, setup is skipped.
        m_myView.Setup(null);
        while ( !m_myView.isReady)
        {
          yield return null;
        }
      }

      // ボックスの情報を View にセット
      m_myView.SetBoxType( m_latestNet.retBoxType);
      // チャンス実行料金を View にセット
      m_myView.SetChanceCostMC( m_latestNet.retChanceCostMC);

      // ボタンハンドラをセット
      m_myView.onClickClose   = this.OnClick_Close;
      // Handlers are reassigned on every open, so the view's buttons always reach this window's
      // methods.
      m_myView.onClickShopMC  = this.OnClick_ShopMC;
      m_myView.onClickChance  = this.OnClick_Chance;
      m_myView.onClickBox     = this.OnClick_Box;
      
      // ウィンドウ開始
      m_myView.Restart();
      // Restart has to finish (doRefreshing cleared) before the held MC and treasure data are set
      // and refreshed below.
      while ( m_myView.doRefreshing)
      {
        yield return null;
      }
      // 所持MCをViewにセット
      m_myView.SetCostMC( m_latestNet.retCostMC);
      // トレジャーのセットアップ
      m_myView.SetTreasureData( m_latestNet.retTreasureItemList, m_latestNet.retGetItemList);
      // ウィンドウを更新＆見た目を調整
      m_myView.Refresh();
      // Waiting for the refresh lets the appear transitions start from the fully laid-out view.
      while ( m_myView.isRefreshing_)
      {
        yield return null;
      }

      // 表示する
      m_myView.AppearMain();
      // The main part appears fully before the sub part starts; Co_Close leaves them in the
      // reverse order.
      while ( m_myView.isPlayTransition)
      {
        yield return null;
      }
      m_myView.AppearSub();
      while ( m_myView.isPlayTransition)
      {
        yield return null;
      }

      LanbeTix.Singleton<IndicatorController>.Instance.Hide();
    }
    //-----------------------------------------------------------------------------------------
    protected override IEnumerator Co_Close()
    {
      // 消す
      m_myView.LeaveSub();
      while ( m_myView.isPlayTransition)
      {
        yield return null;
      }
      // 消す
      m_myView.LeaveMain();
      while ( m_myView.isPlayTransition)
      {
        yield return null;
      }

      // クリアする( UI を開放したりする場合に使う)
      m_myView.Clear();
      // Clear is waited on before the message bank is released below.
      while ( m_myView.doRefreshing)
      {
        yield return null;
      }

      // The flag is reset before releasing, so the bank is released at most once per load made in
      // Co_Open.
      if ( m_doneLoadMessage) {
        m_doneLoadMessage = false;
        // メッセージの解放を要求
        SingletonBehaviour<LandeLor.Game.Common.MessageLoader>.Instance.Release(LandeLor.Game.Common.MessageLoader.eSheet.item);
      }

      // 終了
      m_latestNet = null;
    }

    //-----------------------------------------------------------------------------------------
    public void OnClick_Close()
    {
      this.CloseOwn();
    }

    public void OnClick_ShopMC()
    {
      // Opens the MC shop over this window; when the shop closes, the view re-reads the held MC
      // count, since a purchase may have changed it.
      WindowManager.Instance.OpenOver(UIAssetManager.Type.ShopMCWindow, (win) => 
      {
        ShopMCWindow ctrlWindow = win as ShopMCWindow;
        ctrlWindow.onClosed = ()=>
        {
          // The handler clears itself, so it runs only once for this shop instance.
          ctrlWindow.onClosed = null;

          // 宝石ショップからもどってきたとき、貯蔵数が更新されている場合もあるので再度反映
          m_myView.RefreshHaveCost();
        };
      });
    }

    // ボックスの中のチャンス実行
    public void OnClick_Chance()
    {
      // Ignored when no response is held, which includes the time after Co_Close has set
      // m_latestNet to null.
      if ( null == m_latestNet)
      {
        return;
      }

      UserData _user = LanbeTix.SingletonBehaviour<Database>.Instance.user;
      // The chance cost comes from the most recent response, which Co_ExecuteTreasure replaces
      // after each draw.
      int _cost = m_latestNet.retChanceCostMC;

      // 当該イベントコストが足りない
      if ( _user.totalMC < _cost)
      {
        ExecMCShortage( "common", "event_common_treasure_chance_short_mc");
        return;
      }

      bool isOK = false;
      PopupWindow sysPop = GameManager.Instance.systemPopup;
      {
        // メッセージウィンドウで表示するメッセージは毎回指定する必要あり
        if ( 0 < _cost){ 
          // A positive cost shows a confirmation with the cost and the held MC; a cost of zero or
          // less shows a body-only free confirmation without the MC display.
          string _text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "event_common_treasure_chance_confirm");
          // &1 のテキストには毎回コスト数値を指定する
          _text = string.Format( _text, _cost);
          // 表示させるメッセージウインドウの設定を記述
          sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
          sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
          sysPop.SetupText(string.Empty, _text, string.Empty);
          sysPop.SetupHaveNumber(1000001, (int)_user.totalMC); // MC管理 
        } else {
          string _text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "event_common_treasure_chance_free_confirm");
          sysPop.SetupWindowStyle(PopupWindow.WindowType.Body, PopupWindow.ButtonType.Double);
          sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
          sysPop.SetupText(string.Empty, _text);
        }

        // Index 1 is treated as the Yes button, matching the No, Yes order given to
        // SetupButtonText. The choice is only recorded here and acted on in onClosed, after the
        // popup has gone.
        sysPop.onClick = (int _idx)=>
        {
          // Each handler clears itself because the system popup object is shared with other
          // callers.
          sysPop.onClick = null;

          isOK = (1 == _idx); // OK ならば true にする
        };
        sysPop.onClosed = ()=>
        {
          sysPop.onClosed = null;
          if ( isOK)
          {
            // A chance request always sends box ID 0 with the chance flag set.
            StartCoroutine( Co_ExecuteTreasure( 0, true) );
          }
        };
        sysPop.Open();
      }

    }

    // 対象のIDのボックス
    public void OnClick_Box(int _index)
    {
      if ( null == m_latestNet)
      {
        return;
      }
      
      UserData _user = LanbeTix.SingletonBehaviour<Database>.Instance.user;

      // コスト支払いが必要
      if ( 0 < m_latestNet.retCostMC) {
        // コストを支払えないので終了
        if ( _user.totalMC < m_latestNet.retCostMC)
        {
          // Example: with retCostMC 50 and totalMC 30, the shortage popup is shown here and no
          // request is sent.
          ExecMCShortage( "common", "event_common_treasure_short_mc");
          return;
        }
        bool isOK = false;
        string _text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "event_common_treasure_confirm");
        // &1 のテキストには毎回コスト数値を指定する
        _text = string.Format( _text, m_latestNet.retCostMC);
        PopupWindow sysPop = GameManager.Instance.systemPopup;
        {
          // 表示させるメッセージウインドウの設定を記述
          sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
          sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
          sysPop.SetupText(string.Empty, _text, string.Empty);
          sysPop.SetupHaveNumber(1000001, (int)_user.totalMC); // MC管理 
          sysPop.onClick = (int _idx)=>
          {
            sysPop.onClick = null;

            isOK = (1 == _idx); // OK ならば true にする
          };
          sysPop.onClosed = ()=>
          {
            sysPop.onClosed = null;
            if ( isOK)
            {
              // The clicked box index becomes the box ID of the new request.
              StartCoroutine( Co_ExecuteTreasure( _index, false) );
            }
          };

          sysPop.Open();
        }
      }
      else
      {
        // When the cost is zero or less, the draw starts at once without a confirmation.
        StartCoroutine( Co_ExecuteTreasure( _index, false) );
      }
    }

    // MC 不足時のメッセージを表示し、了承されたらショップを開く
    void ExecMCShortage( string _bankName, string _labelName)
    {
      // Choosing Yes on the shortage popup leads to OnClick_ShopMC, which opens the shop over this
      // window; choosing No only closes the popup.
      bool isOK = false;
      // メッセージウィンドウで表示するメッセージは毎回指定する必要あり
      string _text = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage(_bankName, _labelName);
      PopupWindow sysPop = GameManager.Instance.systemPopup;
      {
        // 表示させるメッセージウインドウの設定を記述
        sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
        sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
        sysPop.SetupText(string.Empty, _text, string.Empty);
        sysPop.SetupHaveNumber(1000001, (int)LanbeTix.SingletonBehaviour<Database>.Instance.user.totalMC); // MC管理 
        sysPop.onClick = (int _idx)=>
        {
          sysPop.onClick = null;

          isOK = (1 == _idx); // OK ならば true にする
        };
        sysPop.onClosed = ()=>
        {
          sysPop.onClosed = null;
          if ( isOK)
          {
            OnClick_ShopMC();
          }
        };
        sysPop.Open();
      }
    }

    /// <summary>
    /// Sends a draw for box _id, or a chance draw when _doChance is set. On success it plays the
    /// optional chance effect, pushes the new response into the view, then shows the obtained items
    /// one popup at a time. Failures are routed by return code.
    /// </summary>
    IEnumerator Co_ExecuteTreasure( int _id, bool _doChance)
    {
      // Touch is turned off with SetEnableApply(1, false) while the request runs, turned on when
      // it returns, and turned off again for the success presentation.
      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

      // サーバから抽選実行
      this.m_latestNet = new NetEventGetTreasure( this.m_latestNet.reqEventID, _id, _doChance);
      yield return StartCoroutine( LanbeTix.SingletonBehaviour<NetController>.Instance.CoroutineRequest( this.m_latestNet));

      SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

      // 通信結果を保存
      m_latestReturnCode = NetState.returnCode;

      // Only a successful draw updates the view; every other code is handled in the else branch.
      if ( m_latestReturnCode == NetConst.ReturnCode.Success){

        SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, false);

        // チャンス使用演出
        LanbeTix.uGUI.UGUIFader _fader = GameManager.Instance.fullscreenFader;
        Color resumeFadeColor = _fader.currentColor;
        // The effect plays only for a chance draw when a prefab is assigned and a window canvas
        // camera exists; otherwise the view is updated at once.
        if ( _doChance && (null != m_wonderChancePref)){
          Camera cam = GameManager.Instance.windowCanvasCamera;
          if ( null != cam) {
            m_wonderChanceEff = GameObject.Instantiate( m_wonderChancePref);

            // Places the effect at the screen centre, 0.5 units in front of the camera; for
            // example, 1920x1080 gives the screen point (960, 540, 0.5).
            Vector3 screenPos = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f);
            screenPos.z = 0.5f;
            Vector3 pos = cam.ScreenToWorldPoint(screenPos);

            m_wonderChanceEff.transform.position = pos;

            m_wonderChanceEff.isFreeInKill = true;
            m_wonderChanceEff.Play();
            GameSound.PlaySE(GameSound.SeID.Menu_CommonOk);
            // A negative m_bonusVoiceCharaID turns the voice off; the label suffix is formatted as
            // 0_0080.
            if ( 0 <= m_bonusVoiceCharaID) {
              GameSound.PlayVoice( 0, GameSound.VoiceGroupID.Battle, 
                                   GameSound.MakeCharacterLabel( m_bonusVoiceCharaID, string.Format("0_{0:D4}", 80)),
                                   /*waitTime*/ 1.0f );
            }

            // Waits at least one frame, then keeps waiting until no particle system named
            // screen_switch is playing, so the view is updated only after that part has ended.
            bool isFinished = true;
            do{
              yield return null;
              isFinished = true;
              m_wonderChanceEff.ForEach((_ps)=>
              {
                if ( _ps.name.Equals("screen_switch") && _ps.isPlaying) {
                  isFinished = false;
                }
              });
            }
            while( ! isFinished);
          
          }
        }

        
        // ボックスの情報を View にセット
        m_myView.SetCostMC( m_latestNet.retCostMC);
        m_myView.SetOpenBoxID( m_latestNet.reqBoxID);
        m_myView.SetBoxType( m_latestNet.retBoxType);
        m_myView.SetChanceCostMC( m_latestNet.retChanceCostMC);
        // トレジャーのセットアップ
        m_myView.SetTreasureData( m_latestNet.retTreasureItemList, m_latestNet.retGetItemList);
        m_myView.Refresh();
        while ( m_myView.isRefreshing_)
        {
          yield return null;
        }

        // After the refresh, waits until every particle system of the effect has stopped, then
        // deactivates, frees and destroys the effect and clears the reference.
        if ( null != m_wonderChanceEff) {
          bool isFinished = true;
          do{
            yield return null;
            isFinished = true;
            m_wonderChanceEff.ForEach((_ps)=>
            {
              if ( _ps.isPlaying) {
                isFinished = false;
              }
            });
          }
          while( ! isFinished);

          m_wonderChanceEff.gameObject.SetActive( false);
          m_wonderChanceEff.Free();

          Destroy( m_wonderChanceEff.gameObject);
          m_wonderChanceEff = null;
        }

        // Touch is turned back on before the item popups, so they can be dismissed.
        SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(1, true);

        // 獲得報酬の分だけメッセージ
        for ( int i = 0; i < m_latestNet.retGetItemList.Count; i++){
          NetGetItemData getData = m_latestNet.retGetItemList[i];
          string itemNameText = DyUtility.GetItemNameQuantity( getData.itemID, getData.quantity);
          string msg = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetMessage("common", "common_get_item_message_short");
          msg = string.Format( msg, itemNameText);

          PopupWindow sysPop = GameManager.Instance.systemPopup;
          {
            // イベントの取得アイテム報酬は表示テンプレを別に設けているため。
            sysPop.SetupWindowStyle( PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
            sysPop.SetupItemQuantity(getData.itemID, getData.quantity);
            sysPop.SetupText(string.Empty, msg);

            sysPop.Open();
            while ( sysPop.visible)
            {
              yield return null; // アイテム取得ウインドの処理が終わるまで
            }
          }
        }
        
      } else {

        // USER_SHORT_MC offers the shop; any other failure closes the window, and latestReturnCode
        // keeps the failure code for Co_TryTreasure's callback.
        NetConst.ReturnCode _res = NetState.returnCode;
        switch ( _res) 
        {
          case LandeLor.Net.NetConst.ReturnCode.USER_SHORT_MC:
            ExecMCShortage( "common", "event_common_treasure_short_mc");
            break;
          default:
            this.OnClick_Close();
            break;
        }
      }
    }
    //-------------------------------------------------------------------------
    public static IEnumerator Co_TryTreasure( int _eventID, System.Action<NetConst.ReturnCode> _callbackFinished)
    {
      // サーバから抽選実行
      NetEventGetTreasure net = new NetEventGetTreasure( _eventID, 0, false);
      // Requests box 0 without a chance; its response becomes the window's opening data.
      // Completion is found by polling isCompleted.
      LanbeTix.SingletonBehaviour<NetController>.Instance.Request(net);
      while ( !LanbeTix.SingletonBehaviour<NetController>.Instance.isCompleted)
      {
        yield return null;
      }

      NetConst.ReturnCode _returnCode = NetState.returnCode;
      // On failure the window is not opened, and the callback receives that failure code.
      if ( NetConst.ReturnCode.Success == _returnCode)
      {
        bool doneClosed = false;
        EvBigTreasureWindow myWindow = null;
        // ウィンドウを開く
        WindowManager.Instance.OpenOver( UIAssetManager.Type.EvBigTreasureWindow, (_window)=>
        {
          myWindow = _window as EvBigTreasureWindow;

          // 大号感謝祭のイベントＩＤをセット
          myWindow.SetEventID( _eventID);

          // 実行データをセット
          myWindow.SetNetData( net);
          
          // The flag set here ends the wait loop below.
          myWindow.onClosed = ()=> 
          {
            doneClosed = true;
          };
        });

      
        // ウィンドウが終了するまで待つ
        while ( !doneClosed)
        {
          yield return null;
        }

        // The code reported is the window's last draw result, not the opening request's result.
        _returnCode = myWindow.latestReturnCode;
      }

      // The callback is optional and runs once, whether or not the window was opened.
      if ( null != _callbackFinished)
      {
        _callbackFinished( _returnCode);
      }
    }
  }
}

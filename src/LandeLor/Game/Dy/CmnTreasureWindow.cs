/*
 * Runs a treasure box window. On open it loads the "item" message bank if absent and restarts the
 * view. It then hands the view the window's own close, shop and box handlers, pushes settingData
 * into it, and waits for the view's refresh before hiding the loading indicator and playing the
 * appear animation. Closing plays the leave and clear animations and releases the bank only if
 * this window loaded it. Shop and box presses are forwarded to callbacks set by the caller, which
 * fills settingData before opening or calling Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// 共通:宝箱ウィンドウ.
  /// </summary>
  public class CmnTreasureWindow : WindowBase
  {
    /// <summary>
    /// 画面描画関係.
    /// </summary>
    [SerializeField]
    CmnTreasureWindowView m_myView;

    /// <summary>
    /// 宝箱の有効化時に補助メッセージをロードしたかのフラグ.
    /// </summary>
    bool m_doneLoadMessage;

    /// <summary>
    /// ショップ遷移押下時に呼ばれるコールバック.
    /// </summary>
    public Action onClickShopMC { get; set; }

    /// <summary>
    /// 宝箱押下時に呼ばれるコールバック.
    /// </summary>
    public Action<int> onClickBox { get; set; }

    /// <summary>
    /// レイアウトからの初期化.
    /// レイアウトのポジションなどを反映させる場合に使用する.
    /// </summary>
    /// <param name="layout">レイアウト.</param>
    /// <param name="uvMan">uvマネージャ.</param>
    /// <returns></returns>
    public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);

      isUseMask = false;
      // A fresh SettingData is made on each layout initialisation; callers fill it, then open the
      // window or call Refresh.
      settingData = new SettingData();

      return true;
    }

    /// <summary>
    /// 設定用データの取得 Get or Private set.
    /// </summary>
    public SettingData settingData { get; private set; }

    /// <summary>
    /// 開閉アニメーション -Open-.
    /// </summary>
    protected override IEnumerator Co_Open()
    {
      Singleton<IndicatorController>.Instance.Show();

      // Records whether this open loaded the bank, so Co_Close releases only what it requested and
      // leaves a bank loaded elsewhere in place.
      m_doneLoadMessage = false;
      if (!Singleton<MessageManager>.Instance.IsExistBank("item"))
      {
        m_doneLoadMessage = true;

        MessageLoader.Instance.Request(MessageLoader.eSheet.item);
        while (MessageLoader.Instance.IsLoading)
        {
          yield return null;
        }
      }

      // The view is restarted before callbacks are attached and before Refresh, so its boxes
      // already have their indices and icons when data is pushed into them.
      yield return StartCoroutine(Co_RestartView(m_myView));
      m_myView.onClickClose = OnClick_Close;
      m_myView.onClickShopMC = OnClick_ShopMC;
      m_myView.onClickBox = OnClick_Box;

      Refresh();
      // isRefreshing reads the view's flag. That flag stays true until the view's refresh
      // coroutine has finished its label and box-opening animations.
      while (isRefreshing)
      {
        yield return null;
      }
      Singleton<IndicatorController>.Instance.Hide();

      yield return StartCoroutine(Co_AppearView(m_myView));
    }

    /// <summary>
    /// 開閉アニメーション -Close-.
    /// </summary>
    protected override IEnumerator Co_Close()
    {
      yield return StartCoroutine(Co_LeaveView(m_myView));
      yield return StartCoroutine(Co_ClearView(m_myView));

      if (m_doneLoadMessage)
      {
        m_doneLoadMessage = false;
        MessageLoader.Instance.Release(MessageLoader.eSheet.item);
      }
    }

    /// <summary>
    /// 更新中か.
    /// </summary>
    public bool isRefreshing
    {
      get { return m_myView.isRefreshing_; }
    }

    /// <summary>
    /// 表示更新.
    /// </summary>
    public void Refresh()
    {
      // The view redraws from its own copies of these values, so later changes to settingData show
      // only after the next Refresh.
      m_myView.SetBoxType(settingData.boxType);
      m_myView.SetOpenOnlyOnce(settingData.isOpenOnlyOnce);
      m_myView.SetCostMC(settingData.cost);
      m_myView.SetOpenBoxID(settingData.openBoxID);
      m_myView.SetTreasureData(settingData.treasureItemList, settingData.getItemList);

      m_myView.Refresh();
    }

    /// <summary>
    /// 所持MCのみの更新.
    /// </summary>
    public void RefreshHaveCost()
    {
      m_myView.RefreshHaveCost();
    }

    /// <summary>
    /// 閉じるボタン押下時.
    /// </summary>
    public void OnClick_Close()
    {
      CloseOwn();
    }

    /// <summary>
    /// ショップ遷移ボタン押下時.
    /// </summary>
    public void OnClick_ShopMC()
    {
      if (onClickShopMC != null) { onClickShopMC(); }
    }

    /// <summary>
    /// 宝箱押下時.
    /// </summary>
    public void OnClick_Box(int _index)
    {
      if (onClickBox != null) { onClickBox(_index); }
    }

    /// <summary>
    /// MC不足実行.
    /// </summary>
    void ExecMCShortage()
    {
      bool isOK = false;
      string msg = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_short_mc");

      var sysPop = GameManager.Instance.systemPopup;
      sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
      sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
      sysPop.SetupText(string.Empty, msg, string.Empty);
      sysPop.SetupHaveNumber(1000001, (int)Database.Instance.user.totalMC);
      // Index 1 is the second button, which SetupButtonText labels Yes. The choice is only stored
      // here and acted on after the popup has closed, and each handler clears itself on its first
      // call.
      sysPop.onClick = (int _idx) => { sysPop.onClick = null; isOK = (_idx == 1); };
      sysPop.onClosed = () =>
      {
        sysPop.onClosed = null;
        if (isOK) { OnClick_ShopMC(); }
      };
      sysPop.Open();
    }

    /// <summary>
    /// 設定用データ.
    /// </summary>
    public class SettingData
    {
      public NetGetTreasure.eBoxType boxType;
      public bool isOpenOnlyOnce;
      public int cost;
      /// <summary>
      /// -1 matches no box, because the view numbers its boxes from 1, so no box plays an open
      /// animation until a real ID is set.
      /// </summary>
      public int openBoxID = -1;

      /// <summary>
      /// コンストラクタ.
      /// </summary>
      public SettingData()
      {
        treasureItemList = new List<NetTreasureItemData>();
        getItemList = new List<NetGetItemData>();
      }

      /// <summary>
      /// 宝箱の中身一覧 Get or Private set.
      /// </summary>
      public List<NetTreasureItemData> treasureItemList { get; private set; }

      /// <summary>
      /// 獲得アイテム一覧 Get or Private set.
      /// </summary>
      public List<NetGetItemData> getItemList { get; private set; }

      /// <summary>
      /// クリア.
      /// </summary>
      public void Clear()
      {
        boxType = NetGetTreasure.eBoxType.None;
        isOpenOnlyOnce = false;
        cost = 0;
        openBoxID = -1;
        treasureItemList.Clear();
        getItemList.Clear();
      }
    }
  }
}

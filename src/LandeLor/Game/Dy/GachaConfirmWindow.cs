// ========================================================
// ガチャ確認のウィンドウ.
// ========================================================

using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// A yes/no window that passes a payment flag, item ID, cost and message to
  /// GachaConfirmWindowView and drives that view through a fixed open and close sequence. Opening
  /// sets the view up once, then restarts it, refreshes it and plays the main and then the sub
  /// appear transitions, waiting for each step to finish. Closing reverses the transitions and then
  /// clears the view. Either answer runs the owner's callback and then closes the window.
  /// </summary>
  public class GachaConfirmWindow : WindowBase
  {
    // 表示View.
    [SerializeField] private GachaConfirmWindowView m_myView = null;

    //---------------------------------------------------------------.
    /// <summary>
    /// レイアウトからの初期化.
    /// </summary>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      // 親処理.
      return base.InitializeFromLayout(layout, uvMan);
    }

    // データのセット.
    public void SetData(bool _isPay, int _itemID, int _itemCost, string _message)
    {
      m_myView.SetData(_isPay, _itemID, _itemCost, _message);
    }

    // はいボタンを押したとき.
    public Action onClickYes { get; set; }
    // いいえボタンを押したとき.
    public Action onClickNo { get; set; }

    /// <summary>
    /// 開くときの処理.
    /// </summary>
    protected override IEnumerator Co_Open()
    {
      // ビュー初期化.
      if (!m_myView.isReady)
      {
        // Setup and callback binding run only while the view isn't ready, so repeated opens reuse
        // the same bindings.
        m_myView.Setup();
        while (!m_myView.isReady)
        {
          yield return null;
        }
        m_myView.onClickYes = OnClick_Yes;
        m_myView.onClickNo = OnClick_No;
      }

      //リフレッシュ前処理.
      m_myView.Restart();
      while (m_myView.doRefreshing)
      {
        yield return null;
      }

      // リフレッシュ開始.
      m_myView.Refresh();
      while (m_myView.isRefreshing_)
      {
        yield return null;
      }

      // メイン表示開始.
      m_myView.AppearMain();
      while (m_myView.isPlayTransition)
      {
        yield return null;
      }

      // サブ表示開始.
      m_myView.AppearSub();
      while (m_myView.isPlayTransition)
      {
        yield return null;
      }
    }

    // 閉じるときの処理.
    protected override IEnumerator Co_Close()
    {
      // サブ消去開始.
      m_myView.LeaveSub();
      while (m_myView.isPlayTransition)
      {
        yield return null;
      }

      // メイン消去開始.
      m_myView.LeaveMain();
      while (m_myView.isPlayTransition)
      {
        yield return null;
      }

      //リフレッシュ後処理.
      m_myView.Clear();
      while (m_myView.doRefreshing)
      {
        yield return null;
      }
    }

    // クリックイベント.
    public void OnClick_Yes()
    {
      if (onClickYes != null)
      {
        onClickYes();
      }

      // The window closes even when no callback is set.
      CloseOwn();
    }

    // クリックイベント.
    public void OnClick_No()
    {
      if (onClickNo != null)
      {
        onClickNo();
      }

      CloseOwn();
    }
  }
}

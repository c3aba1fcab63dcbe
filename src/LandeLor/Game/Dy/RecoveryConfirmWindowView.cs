using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
  /// <summary>
  /// ウィンドウ本体
  /// </summary>
  public class RecoveryConfirmWindowView : UIObject {

    /// <summary>
    /// メッセージ文字
    /// </summary>
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text m_uiMessage = null;

    /// <summary>
    /// 表示のワークのコルーチン
    /// </summary>
    private IEnumerator m_work = null;

    /// <summary>
    /// YESを選択した
    /// </summary>
    public Action onClickYes { get; set; }

    /// <summary>
    /// NOを選択した
    /// </summary>
    public Action onClickNo { get; set; }

    
    /// <summary>
    /// メッセージ
    /// </summary>
    private string m_message = string.Empty;


    /// <summary>
    /// 一時売却情報
    /// </summary>
    private Dictionary<int, int> m_tempSaleData = new Dictionary<int, int>();

    #region UIObject_ World

    /// <summary>
    /// レイアウト
    /// </summary>
    /// <param name="layout"></param>
    /// <param name="uvMan"></param>
    /// <returns></returns>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      base.InitializeFromLayout(layout, uvMan);

      // アニメーション
      {
        m_animInOutAbs = layout.FindViewByExId("root_window_kaihuku_pop_pop") as AbsoluteLayout;
      }

      return true;
    }

    /// <summary>
    /// リスタート
    /// </summary>
    /// <returns></returns>
    public override IEnumerator Co_Restart()
    {
      // カウントを加算する
      AddRefreshCount();

      // カウントを減らす
      SubRefreshCount();

      yield break;
    }

    /// <summary>
    /// 表示クリア
    /// </summary>
    /// <returns></returns>
    public override IEnumerator Co_Clear()
    {
      // カウントを加算する
      AddRefreshCount();

      // 内容を破棄
      message = string.Empty;

      // カウントを減らす
      SubRefreshCount();

      yield break;
    }

    /// <summary>
    /// メッセージ
    /// </summary>
    public string message {
      get { return m_message; }
      set { m_message = value; }
    }
    
    #endregion UIObject_ World

    #region Setup

    /// <summary>
    /// 更新開始
    /// </summary>
    public void Refresh()
    {
      if (m_work != null) {
        StopCoroutine(m_work);
      }
      m_work = Co_Refresh();
      StartCoroutine(m_work);
    }
    
    /// <summary>
    /// リフレッシュコルーチン
    /// </summary>
    private IEnumerator Co_Refresh()
    {
      // 表示更新を始めた
      isRefreshing_ = true;

      // メッセージ
      if (null != m_uiMessage) {
        m_uiMessage.text = message;
      }

      // おわり
      m_work = null;
      isRefreshing_ = false;

      yield break;
    }

    #endregion Setup

    #region Button

    /// <summary>
    /// YESが選択された
    /// </summary>
    public void OnClick_Yes()
    {
      if (onClickYes != null) {
        onClickYes();
      }
    }

    /// <summary>
    /// NOが選択された
    /// </summary>
    public void OnClick_No()
    {
      if (onClickNo != null) {
        onClickNo();
      }
    }

    #endregion Button
  }
}

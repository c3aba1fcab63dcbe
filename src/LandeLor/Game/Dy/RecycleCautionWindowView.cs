/*
 * Holds the item ID for the recycle caution window and writes a caution message naming that item
 * into its text label. Refresh cancels any earlier refresh before starting Co_Refresh again. The
 * window polls isRefreshing_ to know when the text is ready. The yes and no handlers forward to
 * callbacks that the window assigns when it first opens.
 */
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
  public class RecycleCautionWindowView : UIObject {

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

    //! アイテムID
    private int m_itemID = -1;


    #region UIObject_ World

    /// <summary>
    /// レイアウト
    /// </summary>
    /// <param name="layout"></param>
    /// <param name="uvMan"></param>
    /// <returns></returns>
    public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
    {
      // The base result is ignored and true is always returned, after the in/out animation layout
      // is found.
      base.InitializeFromLayout(layout, uvMan);

      // アニメーション
      {
        // May be null if the layout has no view with this ID, because the cast uses 'as'.
        m_animInOutAbs = layout.FindViewByExId("root_window_recycle_pop_pop") as AbsoluteLayout;
      }

      return true;
    }

    #endregion UIObject_ World

    #region Setup
    /// <summary>
    /// 表示情報
    /// </summary>
    /// <param name="_itemID"></param>
    public void SetItemData(int _itemID)
    {
      // Only stores the ID. Nothing on screen changes until the next Refresh.
      m_itemID = _itemID;
    }

    /// <summary>
    /// 更新開始
    /// </summary>
    public void Refresh()
    {
      // Stopping the earlier refresh first means only the newest refresh writes the label.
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
      if (m_uiMessage != null) {
        // Stays empty when the day bank is not loaded, because this view does not load it. In that
        // case the label is cleared.
        string msg = string.Empty;
        if(Singleton<MessageManager>.Instance.IsExistBank("day")){
          msg = Singleton<MessageManager>.Instance.GetMessage("day", "equip_recycle_warning_high_rarity");
          // The item name fills the template's format argument. If SetItemData was never called,
          // the default ID of -1 is passed.
          msg = string.Format(msg, DyUtility.GetItemName(m_itemID)); 
        }
        m_uiMessage.text = msg;
      }

      // おわり
      m_work = null;
      // Cleared before the coroutine ends. Since there is no yield before this point, the flag is
      // already false when Refresh returns.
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

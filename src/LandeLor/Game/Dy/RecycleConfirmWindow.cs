/*
 * A yes/no recycle confirmation window that passes an item ID to its view and reports the chosen
 * button to caller callbacks before closing. Co_Open sets up and wires the view on first use,
 * refreshes it and plays the main and sub appear transitions one after the other. Co_Close plays
 * the sub and main leave transitions and then clears the view.
 */
using System;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy {
  public class RecycleConfirmWindow : WindowBase {

    /// <summary>
    /// Forwarded straight to the view, so call it before opening for the refresh in Co_Open to use
    /// the ID.
    /// </summary>
    public void SetItemData(int _itemID)
    {
      m_myView.SetItemData(_itemID);
    }

    public Action onClickYes { get; set; }

    public Action onClickNo { get; set; }


    [UnityEngine.SerializeField]
    private RecycleConfirmWindowView m_myView = null;

    /// <summary>
    /// レイアウト
    /// </summary>
    /// <param name="layout"></param>
    /// <param name="uvMan"></param>
    /// <returns></returns>
    public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
    {
      return base.InitializeFromLayout(layout, uvMan);
    }

    protected override System.Collections.IEnumerator Co_Open()
    {
      // Setup and the view-to-window callback wiring happen only once. Later opens reuse the wired
      // view.
      if (false == m_myView.isReady) {
        m_myView.Setup(null);

        while (false == m_myView.isReady) {
          yield return null;
        }

        m_myView.onClickYes = OnClick_Yes;
        m_myView.onClickNo = OnClick_No;
      }

      // Each step waits for the previous one, so the refresh runs before any appear transition
      // starts.
      m_myView.Restart();
      while (m_myView.doRefreshing) {
        yield return null;
      }

      m_myView.Refresh();
      while (m_myView.isRefreshing_) {
        yield return null;
      }

      m_myView.AppearMain();
      while (m_myView.isPlayTransition) {
        yield return null;
      }

      m_myView.AppearSub();
      while (m_myView.isPlayTransition) {
        yield return null;
      }
    }

    protected override System.Collections.IEnumerator Co_Close()
    {
      // Leave transitions run in reverse of the appear order, and clearing waits until both have
      // finished.
      m_myView.LeaveSub();
      while (m_myView.isPlayTransition) {
        yield return null;
      }
      m_myView.LeaveMain();
      while (m_myView.isPlayTransition) {
        yield return null;
      }
      m_myView.Clear();
      while (m_myView.doRefreshing) {
        yield return null;
      }
    }

    /// <summary>
    /// YESボタンを押した
    /// </summary>
    public void OnClick_Yes()
    {
      // The caller's callback runs before CloseOwn. If no callback is set, the window still
      // closes.
      if (onClickYes != null) {
        onClickYes();
      }
      this.CloseOwn();
    }

    /// <summary>
    /// NOボタンを押した
    /// </summary>
    public void OnClick_No()
    {
      if (onClickNo != null) {
        onClickNo();
      }

      this.CloseOwn();
    }
  }
}

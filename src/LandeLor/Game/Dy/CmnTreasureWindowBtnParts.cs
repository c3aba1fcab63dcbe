/*
 * Forwards a button press to the treasure window view. When the button's state moves from Off to
 * OffIdle, it calls the view's shop or close handler according to m_partsType.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// ボタンパーツ補助クラス.
  /// </summary>
  public class CmnTreasureWindowBtnParts : AnimButtonBaseEx
  {
    /// <summary>
    /// ボタン種類.
    /// </summary>
    public enum PartsType
    {
      Illegal = 0,
      ShopMC,     //<! ボタン種類:ショップMC.
      Close,      //<! ボタン種類:閉じる.
    }

    /// <summary>
    /// ボタン種類.
    /// </summary>
    [SerializeField]
    PartsType m_partsType;

    /// <summary>
    /// 親クラス.
    /// </summary>
    [SerializeField]
    CmnTreasureWindowView m_root;

    /// <summary>
    /// ボタン状態の変更に呼ばれるコールバック.
    /// </summary>
    /// <param name="preState">事前のボタン状態.</param>
    /// <param name="nextState">事後のボタン状態.</param>
    protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
    {
      base.CallbackChangeState(preState, nextState);
      // Only this one transition counts as a decision; every other state change just runs the base
      // handling.
      if((preState == AnimButtonBaseEx.State.Off) && (nextState == AnimButtonBaseEx.State.OffIdle))
      {
        CallbackDecide();
      }
    }

    /// <summary>
    /// 決定時の処理.
    /// </summary>
    void CallbackDecide()
    {
      // With no view assigned a press does nothing, and the Illegal type matches no case below.
      if (m_root == null) { return; }

      switch(m_partsType)
      {
        case PartsType.ShopMC:
          m_root.OnClick_ShopMC();
          break;

        case PartsType.Close:
          m_root.OnClick_Close();
          break;
      }
    }
  }
}

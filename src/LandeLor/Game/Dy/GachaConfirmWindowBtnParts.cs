// ========================================================
// ガチャ確認の画面.はい/いいえボタンパーツ
// ========================================================

using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// A Yes or No button of the confirmation view. It keeps the base state handling and, when its
  /// state goes from Off to OffIdle, calls the view's OnClick_Yes or OnClick_No according to its
  /// serialized parts type. The Illegal type and a missing root do nothing.
  /// </summary>
  public class GachaConfirmWindowBtnParts : AnimButtonBaseEx
  {
    // ボタンパーツ種別.
    public enum PartsType
    {
      Illegal,
      Yes,
      No,
    }

    // パーツ種別.
    public PartsType partsType { get { return m_partsType; } }

    // ボタンパーツ種別.
    [SerializeField] private PartsType m_partsType = PartsType.Illegal;

    // UIルート.
    [SerializeField] private GachaConfirmWindowView m_root = null;

    //---------------------------------------------------------------.
    // 見た目がかわったとき.
    protected override void CallbackChangeState(State preState, State nextState)
    {
      base.CallbackChangeState(preState, nextState);

      if (preState == State.Off && nextState == State.OffIdle)
      {
        CallbackDecide();
      }
    }

    // 決定.
    private void CallbackDecide()
    {
      if (m_root == null)
      {
        return;
      }

      switch (m_partsType)
      {
        case PartsType.Yes:
          {
            m_root.OnClick_Yes();
          }
          break;
        case PartsType.No:
          {
            m_root.OnClick_No();
          }
          break;
        default:
          break;
      }
    }
  }
}

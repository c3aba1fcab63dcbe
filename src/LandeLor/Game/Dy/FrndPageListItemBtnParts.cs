// ========================================================
// ページリストアイテムのボタンパーツ.
// ========================================================

using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
  /// <summary>
  /// Turns a page-list button into a page step: when its animated state goes from Off to OffIdle,
  /// the serialized parts type decides whether the owning FrndPageListItem gets OnClick_PagePrev or
  /// OnClick_PageNext. Nothing happens when no root is assigned, and Illegal or any other type is
  /// ignored.
  /// </summary>
  public class FrndPageListItemBtnParts : AnimButtonBaseEx
  {
    // ボタンパーツ種別.
    public enum PartsType
    {
      Illegal,
      PagePrev,
      PageNext,
    }

    // パーツ種別.
    public PartsType partsType { get { return m_partsType; } }

    // ボタンパーツ種別.
    [SerializeField] private PartsType m_partsType = PartsType.Illegal;

    // UIルート.
    [SerializeField] private FrndPageListItem m_root = null;

    //---------------------------------------------------------------.
    // 見た目がかわったとき.
    protected override void CallbackChangeState(State preState, State nextState)
    {
      // Only the Off to OffIdle change counts as a press, and every other state change is ignored
      // here.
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

      switch (partsType)
      {
        case PartsType.PagePrev:
          {
            m_root.OnClick_PagePrev();
          }
          break;
        case PartsType.PageNext:
          {
            m_root.OnClick_PageNext();
          }
          break;

        default:
          break;
      }
    }
  }
}

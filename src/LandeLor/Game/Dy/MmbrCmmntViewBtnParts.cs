/*
 * A button on the comment view that passes presses to the root view according to its configured
 * part type. A press is detected as a state change from Off to OffIdle. Only Close is handled; the
 * default Illegal does nothing.
 */
namespace LandeLor.Game.Dy
{
  #region using

  using UnityEngine;
  using UnityEngine.UI;
  using LanbeTix;
  using LandeLor.Game.Common;
  using LanbeTix.Gfx;

  using UnityEngine.EventSystems;

  #endregion // using

  public class MmbrCmmntViewBtnParts : AnimButtonBaseEx
  {
    [SerializeField]
    private PartsType m_partsType = PartsType.Illegal;

    [SerializeField]
    private MmbrCmmntView m_root;


    protected override void CallbackChangeState(State preState, State nextState)
    {
      base.CallbackChangeState(preState, nextState);

      if (preState == State.Off && nextState == State.OffIdle) // 押された
      {
        CallbackDecide();
      }
    }

    private void CallbackDecide()
    {
      // Without an assigned root view, a press has no effect.
      if (m_root == null)
      {
        return;
      }

      switch (m_partsType)
      {
        case PartsType.Close:
          m_root.OnClick_Close();
          break;
      }
    }

    public enum PartsType : int
    {
      Illegal = 0,
      Close,
    };

  } // class MmbrCmmntViewBtnParts
} // namespace LandeLor.Game.Dy

/*
 * Serves as the button part of a treasure box: a state change from Off to OffIdle counts as a
 * decision and is passed to the owning box's OnClick_Select, with nothing done when no box is
 * assigned.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
  public class EvBigTrsrBoxItemBtnParts : AnimButtonBaseEx
  {
    [SerializeField]
    EvBigTrsrBoxItem m_root;

    //-------------------------------------------------------------------------
    protected override void CallbackChangeState(State _preState, State _nextState)
    {
      base.CallbackChangeState(_preState, _nextState);

      if (_preState == State.Off && _nextState == State.OffIdle)
      {
        this.CallbackDecide();
      }
    }
    private void CallbackDecide()
    {
      if (null == m_root)
      {
        return;
      }
      m_root.OnClick_Select();
    }
  }
}

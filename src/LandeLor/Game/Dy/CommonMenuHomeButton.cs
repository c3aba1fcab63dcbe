/*
 * Forwards a completed press of this animated button, the state change from Off to OffIdle, to the
 * common menu's home handler.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
  public class CommonMenuHomeButton : AnimButtonBaseEx
  {
    [SerializeField]
    private CommonMenu m_commonMenu;

    public CommonMenuHomeButton()
    {
    }

    protected override void CallbackChangeState(State preState, State nextState)
    {
      if (preState == State.Off && nextState == State.OffIdle)
      {
        m_commonMenu.OnClick_Home();
      }
    }
  }
}

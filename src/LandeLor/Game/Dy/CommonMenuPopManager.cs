/*
 * Coordinates the pop menu. Opening slides the main menu out and the pop panel in. The sub button
 * toggles the panel's sub part according to its slided state. Closing slides the menu back,
 * chooses the full or plain out animation, then forces the sub button idle.
 */
namespace LandeLor.Game.Dy
{
  public class CommonMenuPopManager : LanbeTix.Gfx.LayoutUGUIScriptBase
  {
    [UnityEngine.SerializeField]
    CommonMenuSlide m_slide;
    [UnityEngine.SerializeField]
    CommonMenuPopSlide m_popSlide;
    [UnityEngine.SerializeField]
    CommonMenuSubPopButton m_subPopButton;

    public CommonMenuPopManager() { }

    public void OnDecide_Pop()
    {
      m_slide.MenuOut();
      m_popSlide.In();
    }

    public void OnDecide_SubPop(bool isSlided)
    {
      if (isSlided == false)
      {
        m_popSlide.SubIn();
      }
      else
      {
        m_popSlide.SubOut();
      }
    }

    public void OnDecide_Close()
    {
      m_slide.MenuIn();

      // When the sub part is out, AllOut is used so that it closes along with the panel.
      if (m_subPopButton.isSlided)
      {
        m_popSlide.AllOut();
      }
      else
      {
        m_popSlide.Out();
      }

      m_subPopButton.ForceOffIdle();
    }
  }
}

/*
 * Plays paired animations on two views, the menu button view and the slide view, and tracks
 * whether the pop panel is open. Each public method stops any running coroutine and starts
 * Co_PlayAnim with a start label, an end label and the open flag to store when finished. m_coPlay
 * is non-null while playback runs, and isPlaying reports it. In stores true, Out and AllOut store
 * false, and SubIn and SubOut keep the flag's value as it was when they were called.
 */
using System.Collections;
using UnityEngine;

namespace LandeLor.Game.Dy
{
  public class CommonMenuPopSlide : LanbeTix.Gfx.LayoutUGUIScriptBase
  {
    LanbeTix.Gfx.AbsoluteLayout m_abs;
    LanbeTix.Gfx.AbsoluteLayout m_absSlide;
    private bool m_isOpened = false;

    private Coroutine m_coPlay;

    public CommonMenuPopSlide() { }

    public bool isPlaying { get { return m_coPlay != null; } }
    public bool isOpened { get { return m_isOpened; } }

    public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
    {
      m_abs = layout.FindViewByExId("sw_menu_btn_menu") as LanbeTix.Gfx.AbsoluteLayout;
      m_absSlide = layout.FindViewByExId("sw_menu_slide") as LanbeTix.Gfx.AbsoluteLayout;

      this.OnEnable();

      return true;
    }

    private void OnEnable()
    {
      if (m_abs != null)
      {
      }
    }

    public void In()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_in", "st_in", true));
    }

    public void Out()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out", "st_out", false));
    }

    public void SubIn()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_in_01", "st_in_01", m_isOpened));
    }

    public void SubOut()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out_01", "st_out_01", m_isOpened));
    }

    public void AllOut()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out_02", "st_out_02", false));
    }

    private IEnumerator Co_PlayAnim(string begin, string end, bool isOpened)
    {
      m_abs.StartSiblingAnimGoStop(begin, end);
      m_absSlide.StartSiblingAnimGoStop(begin, end);

      // Waits until both views have stopped, polling once per frame.
      while (m_abs.IsPlaying() || m_absSlide.IsPlaying())
      {
        yield return null;
      }
      // The flag is written only when playback finishes, so a coroutine stopped by a newer call
      // leaves the old value in place.
      m_isOpened = isOpened;

      // StopCoroutine ends a replaced coroutine before it reaches this line, and the new call's
      // handle has already overwritten m_coPlay.
      m_coPlay = null;
    }

  }
}

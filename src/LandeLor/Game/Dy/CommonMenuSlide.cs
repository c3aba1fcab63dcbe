/*
 * Plays labelled animations on the main menu's root view, with plain, view and menu in and out
 * pairs. Each method stops any running coroutine before starting Co_PlayAnim, so only the latest
 * request runs to its end. m_coPlay is non-null during playback, and isPlaying reports it.
 * Initialization and each enable start the go_in label with go_in also as its end label.
 */
using System.Collections;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------------
	// Animation再生を制御するクラス
	//------------------------------------------------------------------------
	public class CommonMenuSlide : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		LanbeTix.Gfx.AbsoluteLayout m_abs;
		bool m_isMenuOpen;
		Coroutine m_coPlay;

		public CommonMenuSlide() { }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_com_main_scr") as LanbeTix.Gfx.AbsoluteLayout;

			this.OnEnable();

			return true;
		}

		private void OnEnable()
		{
			if (m_abs != null)
			{
				m_abs.StartSiblingAnimGoStop("go_in", "go_in");
			}
		}

    public bool isPlaying { get { return m_coPlay != null; } }

    public void In()
		{
			if (m_coPlay != null)
			{
				// Stopping the old coroutine ends it before it can clear m_coPlay; the field then
				// takes the new handle.
				StopCoroutine(m_coPlay);
			}
			m_coPlay = StartCoroutine(this.Co_PlayAnim("go_in", "st_in"));
		}

		public void Out()
		{
			if (m_coPlay != null)
			{
				StopCoroutine(m_coPlay);
			}
			m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out", "st_out"));
    }

    public void ViewIn()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_in_01", "st_in_01"));
    }

    public void ViewOut()
    {
      if (m_coPlay != null)
      {
        StopCoroutine(m_coPlay);
      }
      m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out_01", "st_out_01"));
    }

		public void MenuIn()
		{
			if (m_coPlay != null)
			{
				StopCoroutine(m_coPlay);
			}
			m_coPlay = StartCoroutine(this.Co_PlayAnim("go_in_02", "st_in_02"));
		}

		public void MenuOut()
		{
			if (m_coPlay != null)
			{
				StopCoroutine(m_coPlay);
			}
			m_coPlay = StartCoroutine(this.Co_PlayAnim("go_out_02", "st_out_02"));
		}

		private IEnumerator Co_PlayAnim(string begin, string end)
		{
			m_abs.StartSiblingAnimGoStop(begin, end);

			// Polls once per frame until the view stops, then clears the handle so isPlaying
			// becomes false.
			while(m_abs.IsPlaying())
			{
				yield return null;
			}
			
			m_coPlay = null;
		}
	}
}

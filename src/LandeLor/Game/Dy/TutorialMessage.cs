/*
 * Controls the tutorial speech bubble built from a layout. InitializeFromLayout caches the bubble,
 * text and background nodes. Enter and Leave play the bubble's in and out animations. Text changes
 * swap between two Text fields through the "go_in" animation, which Update completes.
 * TutorialManager polls IsPlaying and IsChange.
 */
namespace LandeLor.Game.Dy
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	using LanbeTix;
	using LanbeTix.Gfx;

	public class TutorialMessage : LayoutUGUIScriptBase
	{
		[SerializeField]
		private Text[] m_texts;

		private AbsoluteLayout m_absMain;
		private AbsoluteLayout m_absText;
		private AbsoluteLayout m_absBg;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_absMain = layout.FindViewByExId("root_tutorial_talk_huki") as AbsoluteLayout;
			m_absText = layout.FindViewByExId("sw_tuto_m_fuki_anm_font_01") as AbsoluteLayout;
			m_absBg = layout.FindViewByExId("root_tutorial_talk_bg") as AbsoluteLayout;

			return true;
		}

		public void Enter(bool isDisplayBG = true)
		{
			m_absBg.enabled = isDisplayBG;
			m_absMain.StartSiblingAnimIn();
			IsOpen = true;
		}

		public void Leave()
		{
			m_absMain.StartSiblingAnimOut();
			IsOpen = false;
		}

		public bool IsPlaying
		{
			get { return m_absMain.IsPlaying(); }
		}
		public bool IsOpen { get; private set; }

		public bool IsChange { get; private set; }

		public void SetText(string text)
		{
			// The first text goes straight into m_texts[0]. Later texts go into m_texts[1] and
			// start the change animation. Update copies m_texts[1] into m_texts[0] once that
			// animation stops.
			if (m_texts[0].text.Equals(string.Empty))
			{
				m_texts[0].text = text;
				IsChange = false;
			}
			else
			{
                m_texts[1].text = text;
                m_absText.StartSiblingAnimGoStop("go_in");
				IsChange = true;
			}
		}

		private void Update()
		{
			if (IsChange)
			{
				IsChange = m_absText.IsPlaying();
				if (!IsChange)
				{
					m_texts[0].text = m_texts[1].text;
					m_absText.StartSiblingAnimGoStop("st_wait");
				}
			}
		}
	}
}

/*
 * Guide overlay driven by a coroutine. Display plays the in animation, optionally waits a number
 * of seconds, then plays the out animation and returns to the default pose. m_coroutine is
 * non-null while that sequence runs, and IsPlaying reports exactly that. m_isEnter marks an
 * entered guide so Exit acts only once, and calling Display again stops the previous run first.
 */
using System.Collections;
using UnityEngine;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveGuideBase : LayoutUGUIScriptBase
	{
		[SerializeField] private string m_absName;

		private AbsoluteLayout m_abs;

		private IEnumerator m_coroutine;
		private bool m_isEnter;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId(m_absName) as AbsoluteLayout;

			OnEnable();

			return true;
		}

		private void OnEnable()
		{
			if (m_abs != null)
			{
				m_abs.StartSiblingAnimDefault();
				m_isEnter = false;
			}
		}

		/// <summary>
		/// A negative value, the default, leaves the guide shown after the in animation until Exit
		/// or Clear.
		/// </summary>
		public void Display(float displaySecond = -1f)
		{
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
			}
			m_coroutine = CoroutineDisplay(displaySecond);
			StartCoroutine(m_coroutine);
		}

		private IEnumerator CoroutineDisplay(float displaySecond)
		{
			m_isEnter = true;
			m_abs.StartSiblingAnimIn();
			while(m_abs.IsPlaying())
			{
				yield return null;
			}

			if(displaySecond < 0f)
			{
				m_coroutine = null;
				yield break;
			}

			float start = TimeWrapper.time;
			bool isWait = true;
			// Elapsed time is checked before each yield, so at least one frame passes even for
			// zero. For example, with 2 seconds, the first frame whose elapsed time reaches 2 sets
			// isWait false, and the loop ends after that frame's yield.
			do
			{
				isWait = (TimeWrapper.time - start) < displaySecond;
				yield return null;
			} while (isWait);

			m_isEnter = false;
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}

			m_abs.StartSiblingAnimDefault();
			m_coroutine = null;
		}

		public void Exit()
		{
			// Acts only after Display has started. The out animation is started but not awaited,
			// and clearing m_coroutine makes IsPlaying false at once.
			if(m_isEnter)
			{
				if (m_coroutine != null)
				{
					StopCoroutine(m_coroutine);
					m_coroutine = null;
				}
				m_isEnter = false;
				m_abs.StartSiblingAnimOut();
			}
		}

		public void Clear()
		{
			m_abs.StartSiblingAnimDefault();
		}

		public bool IsPlaying
		{
			get { return m_coroutine != null; }
		}
	}
}

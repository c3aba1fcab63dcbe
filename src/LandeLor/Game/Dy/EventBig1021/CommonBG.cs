/*
 * Background built from a layout: InitializeFromLayout keeps the layout's root, and setup then
 * starts that root's in-animations, or does nothing if no layout was given.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1021 
{
	public class CommonBG : TransitionRoot, ILayoutUGUIPaste
	{
		private AbsoluteLayout m_lytRoot = null;

		public CommonBG()
		{

		}

		public bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			m_lytRoot = layout.Root;
			return true;
		}

		protected override IEnumerator ExecuteSetup()
		{
			if( null != m_lytRoot ) {
				m_lytRoot.StartAllAnimIn();
			}

			yield break;
		}
	}
}

/*
 * A list item that finds a layout node at initialisation. On appearing, it runs the base appear
 * step and waits for that transition to end before it starts looping the node's "logo_" sibling
 * animations.
 */
using System.Collections;
using System.Collections.Generic;
using Message = LandeLor.Game.Common.Message;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;
using LandeLor.Net;
using LandeLor.Game.Menu;

namespace LandeLor.Game.Dy
{
    public class GchTpComeOnListItem : UIObject
    {
		public int comeOnIndex;
		public int gachaID = -1;
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx m_uiModelImage;


		public LanbeTix.Gfx.RawImageEx modelImage
		{
			get { return this.m_uiModelImage; }
		}

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			// Co_Appear calls into this node after the transition ends, so it has to be found here
			// first.
			m_animInOutAbs = layout.FindViewByExId("root_top_gacha_list_gacha") as LanbeTix.Gfx.AbsoluteLayout;
            return true;
		}

		/// <summary>
		/// 再起動.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

            SubRefreshCount();

            yield break;
		}

		public void UpdateDisplay()
		{
			
		}

		public override void AppearMain()
		{
			StartCoroutine(Co_Appear());
		}

		private IEnumerator Co_Appear()
		{
			base.AppearMain();
			// Polls once per frame so the logo loop does not start while the appear transition is
			// still playing.
			while (isPlayTransition)
			{
				yield return null;
			}

			m_animInOutAbs.StartSiblingAnimLoop("logo_");
		}
    }
}

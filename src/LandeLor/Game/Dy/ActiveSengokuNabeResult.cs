/*
 * Result screen that, before running the base entry transition, sets every image in m_images to
 * one of ten cached atlas rects, chosen by the first transition argument.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSengokuNabeResult : CommuSingleResult
	{
		[SerializeField] private RawImageEx[] m_images;

		private Rect[] m_rectUv;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_rectUv = new Rect[10];
			for (int idx = 0; idx < 10; ++idx)
			{
				var uv = uvMan.GetUVData(string.Format("mov_{0:d2}", idx + 1));
				m_rectUv[idx] = uv.MakeUnityUVRect();
			}

			return true;
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			if (TransitionArgs != null)
			{
				int foodId = (int)TransitionArgs[0];
				// The argument is 1-based: a foodId of 1 selects mov_01 and 10 selects mov_10,
				// while values outside 1 to 10 index out of range.
				Rect uv = m_rectUv[foodId - 1];

				for (int i = 0; i < m_images.Length; ++i)
				{
					m_images[i].uvRect = uv;
				}
			}

			return base.ExecuteEntryTransition();
		}
	}
}

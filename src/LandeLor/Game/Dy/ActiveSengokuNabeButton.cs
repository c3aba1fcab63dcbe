/*
 * Selection button with a serialized number and a choice of nine atlas images. Deciding passes the
 * number to the owning ActiveSengokuNabeScene.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSengokuNabeButton : ActiveButtonBase
	{
		[SerializeField] private int m_number;

		[SerializeField] private RawImageEx m_image;

		private Rect[] m_rectUv;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_rectUv = new Rect[9];
			// Builds the names btn_01 through btn_09, so SetTexture accepts 0 to 8; for example,
			// index 2 shows btn_03.
			for(int idx = 0; idx < 9; ++idx)
			{
				var uv = uvMan.GetUVData(string.Format("btn_{0:d2}", idx + 1));
				m_rectUv[idx] = uv.MakeUnityUVRect();
			}

			return true;
		}

		public void SetTexture(int index)
		{
			m_image.uvRect = m_rectUv[index];
		}

		protected override void CallbackDecide()
		{
			var scene = m_scene as ActiveSengokuNabeScene;
			scene.OnClick(m_number);
		}
	}
}

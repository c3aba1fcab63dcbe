/*
 * Guide whose image switches between two atlas regions. Layout setup caches one UV rect per
 * TexType, with Single at index 0 and Multi at index 1, and SetTexture applies the chosen rect to
 * m_image.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSpaGuide : ActiveGuideBase
	{
		public enum TexType
		{
			Single,
			Multi,
		}

		[SerializeField] private RawImageEx m_image;

		private Rect[] m_rectUv;

		private readonly int TEXTYPE_NUM = Utility.EnumCount<TexType>();

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_rectUv = new Rect[TEXTYPE_NUM];
			TexUVData tex = uvMan.GetUVData("ev5_txt_01");
			m_rectUv[0] = tex.MakeUnityUVRect();

			tex = uvMan.GetUVData("ev5_txt_02");
			m_rectUv[1] = tex.MakeUnityUVRect();

			return true;
		}

		public void SetTexture(TexType type)
		{
			m_image.uvRect = m_rectUv[(int)type];
		}
	}
}

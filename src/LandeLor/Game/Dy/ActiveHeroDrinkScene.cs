/*
 * Camera-button scene that resolves m_abs by id and also passes the UV manager to
 * GetTouchImageRect.
 */
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveHeroDrinkScene : ActiveCameraButtonSceneBase
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_ev6_btn_end") as AbsoluteLayout;
			GetTouchImageRect(uvMan);

			return true;
		}
	}
}

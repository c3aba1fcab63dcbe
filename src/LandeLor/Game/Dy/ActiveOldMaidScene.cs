/*
 * Camera-button scene whose only addition is finding, by id, the layout view the shared base
 * animates.
 */
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveOldMaidScene : ActiveCameraButtonSceneBase
	{
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_ev_alice_btn_retire") as AbsoluteLayout;

			return true;
		}
	}
}

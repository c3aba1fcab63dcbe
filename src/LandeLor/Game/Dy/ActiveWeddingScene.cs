/*
 * Camera button scene whose only specialisation is finding its main layout under the wedding
 * end-button id.
 */
namespace LandeLor.Game.Dy {
	public class ActiveWeddingScene : ActiveCameraButtonSceneBase {
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_ev_wedding_btn_end") as LanbeTix.Gfx.AbsoluteLayout;
			return true;
		}
	}
}

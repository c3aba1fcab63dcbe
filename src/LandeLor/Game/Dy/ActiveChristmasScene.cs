/*
 * Camera-button parent scene that resolves its own absMain view by id. Turning camera mode on or
 * off plays that view's in_01 or out_01 pair. Camera clicks are answered by the onClickCamera
 * delegate, which must be assigned, and enable requests are forwarded to m_button.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveChristmasScene : CommuSingleScene, ActiveCameraButtonBase.IParentScene
	{
		[UnityEngine.SerializeField] private ActiveCameraButtonBase m_button;

		private AbsoluteLayout m_abs;

		public System.Func<bool> onClickCamera;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_ev7_btn_switch") as AbsoluteLayout;

			return true;
		}

		protected override AbsoluteLayout absMain
		{
			get { return m_abs; }
		}

		public bool OnClickCamera()
		{
			return onClickCamera();
		}

		public void SetCameraMode(bool on)
		{
			if (on)
			{
				m_abs.StartSiblingAnimGoStop("go_in_01", "st_in_01");
			}
			else
			{
				m_abs.StartSiblingAnimGoStop("go_out_01", "st_out_01");
			}
		}

		public void SetEnableCameraButton(bool on)
		{
			m_button.SetEnable(on);
		}
	}
}

/*
 * Camera-button parent whose mode and enable hooks do nothing. It only resolves absMain from the
 * layout and answers clicks through onClickCamera.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveCleaningScene : CommuSingleScene, ActiveCameraButtonBase.IParentScene
	{
		[UnityEngine.SerializeField] private ActiveCameraButtonBase m_button;

		private AbsoluteLayout m_abs;

		public System.Func<bool> onClickCamera;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_3_touch_btn_end") as AbsoluteLayout;

			return true;
		}

		protected override AbsoluteLayout absMain
		{
			get { return m_abs; }
		}

		public bool OnClickCamera()
		{
			// With no delegate assigned, the answer is false, so a button in non-camera mode sees
			// no change and never calls SetCameraMode.
			if(onClickCamera == null)
			{
				return false;
			}
			return onClickCamera();
		}

		public void SetCameraMode(bool on)
		{
		}

		public void SetEnableCameraButton(bool on)
		{
		}
	}
}

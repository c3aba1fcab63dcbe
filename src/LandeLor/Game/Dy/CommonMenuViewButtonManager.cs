/*
 * Links the view button to the slide menu and the camera. When the button is chosen,
 * OnCallback_PreDecide moves the slide menu according to the button's current mode and then
 * switches the scene's camera mode.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ビュー:ボタン管理
	/// </summary>
	public class CommonMenuViewButtonManager : LayoutUGUIScriptBase
	{
		[SerializeField] private CommonMenuSlideManager		m_manager;
		[SerializeField] private CommonMenuViewButton	m_button;

		/// <summary>
		/// 初期化.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			OnEnable();

			return true;
		}

		private void OnEnable()
		{
			// Each enable resets the button to ROLL and its k01 wait pose.
			m_button.ForceOffIdle(DyCameraControl.eMode.ROLL);
		}

		/// <summary>
		/// コールバック_ボタン決定前処理.
		/// </summary>
		public void OnCallback_PreDecide()
		{
			DyCameraControl.eMode mode = DyScene.Instance.CameraControl.Mode;
			// Branches on the button's mode before the button's OnFinishOffAnim flips it, so ROLL
			// and MOVE here mean the mode being left.
			switch (m_button.mode)
			{
				case DyCameraControl.eMode.ROLL:
					{
						//扇ビューに移行
						m_manager.LeaveForView();
					}
					break;
				case DyCameraControl.eMode.MOVE:
					{
						//ボタンビューに移行
						m_manager.AppearForView();
					}
					break;
			}

			//モード変更.
			DyScene.Instance.CameraControl.ChangeMode();
		}

		/// <summary>
		/// コールバック_ボタン決定.
		/// </summary>
		public void OnCallback_Decide()
		{

		}

		/// <summary>
		/// ボタン操作有効を設定.
		/// </summary>
		public void SetEnableButton(bool on)
		{
			m_button.SetEnable(on);
		}
	}
}

/*
 * A numbered menu button. At initialization it picks its image region from its number. After the
 * base class handles a state change, a completed press from Off to OffIdle is reported to the
 * common menu with that number.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuPlayableButton : AnimButtonBaseEx
	{
		[SerializeField]
		CommonMenu m_commonMenu;
		[SerializeField]
		int m_number = -1;
		
		public CommonMenuPlayableButton() { }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			LanbeTix.Gfx.TexUVData texUVData = null;

			// Numbers 0 to 3 map to main regions 1 to 4, and 4 to 11 map to regular regions 1 to
			// 8; for example, 6 gives com_m_menu_btn_regular3. Any other number logs an error and
			// leaves the image as it was.
			if (0 <= m_number && m_number <= 3)
			{
				int btnNumber = m_number + 1;
				texUVData = uvMan.GetUVData(string.Format("com_m_menu_btn_main{0}", btnNumber));
			}
			else if (4 <= m_number && m_number <= 11)
			{
				int btnNumber = (m_number - 4) + 1;
				texUVData = uvMan.GetUVData(string.Format("com_m_menu_btn_regular{0}", btnNumber));
			}

			if (texUVData != null)
			{
				LanbeTix.Gfx.RawImageEx[] rawImages = animTarget.GetComponentsInChildren<LanbeTix.Gfx.RawImageEx>();
				if (0 < rawImages.Length)
				{
					LanbeTix.Gfx.RawImageEx rawImage = rawImages[0];

					rawImage.uvRect = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(texUVData);
				}
			}
			else
			{
				Debug.LogError("unknown button number. number[" + m_number + "]");
			}

			return true;
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			if (preState == State.Off && nextState == State.OffIdle)
			{
				m_commonMenu.OnClick_PlayableButton(m_number);
			}
		}
	}
}

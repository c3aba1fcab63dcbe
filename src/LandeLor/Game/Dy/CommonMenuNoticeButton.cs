/*
 * A numbered notice button. On initialization it points its first raw image at the texture region
 * named from its number plus one. A completed press, from Off to OffIdle, calls the common menu's
 * notice handler with that number.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuNoticeButton : AnimButtonBaseEx
	{
		[SerializeField]
		CommonMenu m_commonMenu;
		[SerializeField]
		int m_number = -1;
		
		public CommonMenuNoticeButton() { }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			LanbeTix.Gfx.RawImageEx[] rawImages = animTarget.GetComponentsInChildren<LanbeTix.Gfx.RawImageEx>();
			// If the animated target has no raw image, the region lookup is skipped entirely.
			if (0 < rawImages.Length)
			{
				LanbeTix.Gfx.RawImageEx rawImage = rawImages[0];
				// Example: m_number 0 selects com_m_btn_sub1, and 2 selects com_m_btn_sub3.
				LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData(string.Format("com_m_btn_sub{0}", m_number + 1));

				rawImage.uvRect = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
			}

			return true;
		}

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off && nextState == State.OffIdle)
			{
				m_commonMenu.OnClick_NoticeButton(m_number);
			}
		}
	}
}

/*
 * Heart gauge display with two jobs. SetHeartType swaps the fill image's UV rect, looked up when
 * the layout is set up. SetHeartGauge shows the level by parking the mask animation on a single
 * frame.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class CommuSingleHeartGauge : LayoutUGUIScriptBase {
		private AbsoluteLayout m_abs;
		private Rect[] m_rect;
		[UnityEngine.SerializeField]
		private RawImageEx m_image;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("swfrm_heart_bar_anim_mask") as AbsoluteLayout;
			m_rect = new Rect[CommuSingleScene.HEART_TYPE_COUNT];
			TexUVData uvd = uvMan.GetUVData("heart_in");
			m_rect[(int)CommuSingleScene.HeartType.Normal] = LayoutUGUIUtility.MakeUnityUVRect(uvd);
			uvd = uvMan.GetUVData("heart_in_ev3");
			// If the Halloween atlas entry is missing, that slot keeps its default Rect and only
			// the normal heart has an image.
			if (uvd != null) {
				m_rect[(int)CommuSingleScene.HeartType.Halloween] = LayoutUGUIUtility.MakeUnityUVRect(uvd);
			}
			OnEnable();
			return true;
		}

		private void OnEnable()
		{
		}

		public void SetHeartType(CommuSingleScene.HeartType heart)
		{
			if (m_rect == null) {
				return;
			}
			m_image.uvRect = m_rect[(int)heart];
		}

		public void SetHeartGauge(float gauge)
		{
			if (m_abs == null) {
				return;
			}
			// The gauge value is truncated to a frame number: 37.8 becomes frame 37, and looping
			// from that frame to itself holds the bar still.
			int frame = (int)gauge;
			m_abs.StartSiblingAnimLoop(frame, frame);
		}
	}
}

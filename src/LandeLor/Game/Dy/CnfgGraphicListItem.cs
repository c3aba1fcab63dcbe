/*
 * Graphics setting row that keeps the selected rendering quality and mirrors it on its button
 * parts. A part reports a press through OnClick_RenderingQuality, which stores the value, redraws
 * and then notifies onCallbackChangeQuality.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy {
	public class CnfgGraphicListItem : UIObject {
		[SerializeField]
		private List<CnfgGraphicListItemBtnParts> m_btnParts;
		public GameSettings.RenderingQuality renderingQuality;

		public System.Action<GameSettings.RenderingQuality> onCallbackChangeQuality { get; set; }

		public void UpdateDisplay()
		{
			// Only RenderingQuality parts are touched. The part matching the current quality is
			// shown decided and made untouchable so it cannot be pressed again, and every other
			// part is reset and re-enabled.
			for (int i = 0; i < m_btnParts.Count; ++i) {
				CnfgGraphicListItemBtnParts parts = m_btnParts[i];
				if (parts.partsType == CnfgGraphicListItemBtnParts.PartsType.RenderingQuality) {
					if (parts.renderingQuality == renderingQuality) {
						parts.ForceDecideIdle();
						parts.SetEnableTouch(false);
					} else {
						parts.ForceOffIdle();
						parts.SetEnableTouch(true);
					}
				}
			}
		}

		public void OnClick_RenderingQuality(GameSettings.RenderingQuality quality)
		{
			// The redraw runs before the callback, so a listener already sees the buttons in their
			// new state.
			renderingQuality = quality;
			UpdateDisplay();
			if (onCallbackChangeQuality != null) {
				onCallbackChangeQuality(quality);
			}
		}
	}
}

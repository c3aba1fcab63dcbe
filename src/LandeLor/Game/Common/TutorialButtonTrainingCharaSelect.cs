/*
 * Narrows the tutorial highlight to the one character item whose ID is passed as the first
 * parameter.
 */
using LandeLor.Game.Dy;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Common
{
	public class TutorialButtonTrainingCharaSelect : TutorialButton
	{
		private CmnCharaItem m_charaItem;
		private bool m_hasNormalTouchLayer;
		private int m_normalTouchLayer;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_charaItem = transform.GetParentComponent<CmnCharaItem>();

			return true;
		}

		public override void SetButtonLayer(TutorialManager.Step step, object[] param = null)
		{
			if (m_button == null)
			{
				return;
			}

			// The layer seen on the first call is kept as the normal one and restored on every
			// call, so a highlight from an earlier step is undone.
			if (m_hasNormalTouchLayer == false)
			{
				m_normalTouchLayer = m_button.touchLayer;
				m_hasNormalTouchLayer = true;
			}
			m_button.touchLayer = m_normalTouchLayer;

			if (m_validStep.Contains(step) == true)
			{
				// param must hold an int at index 0 whenever the step is valid; e.g. { 12 }
				// highlights only the item whose charaID is 12.
				int charaID = (int)param[0];
				if (m_charaItem.charaID == charaID)
				{
					m_button.touchLayer = 4;
				}
			}
		}
	}
}

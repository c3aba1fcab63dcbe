/*
 * During a valid tutorial step, highlights only the list item whose itemID matches the first
 * parameter, and sets layer 1 on all other items.
 */
using LandeLor.Game.Dy;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Common
{
	public class TutorialButtonTrainingItemSelect : TutorialButton
	{
		private CmnListItemItem m_item;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_item = transform.GetParentComponent<CmnListItemItem>();

			return true;
		}

		public override void SetButtonLayer(TutorialManager.Step step, object[] param = null)
		{
			if (m_validStep.Contains(step) == true)
			{
				if (m_item == null)
				{
					m_item = transform.GetParentComponent<CmnListItemItem>();
				}
				int itemID = (int)param[0];
				if (m_item.itemID == itemID)
				{
					var parts = transform.GetParentComponent<CmnListItemItemBtnParts>();
					// State changes of the surrounding button parts are also routed through
					// OnChangeState, so they reach the tutorial check too.
					parts.onChangeState += OnChangeState;

					m_button.touchLayer = 4;

					return;
				}
			}

			m_button.touchLayer = 1;
		}
	}
}

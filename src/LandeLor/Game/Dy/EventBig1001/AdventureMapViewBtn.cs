/*
 * Adventure-map button that reports its ButtonType to the parent view when its state moves from
 * Off to OffIdle, and does nothing if no parent is set.
 */
using LanbeTix.Gfx;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy.EventBig1001
{
	public class AdventureMapViewBtn : AnimButtonBaseEx
	{
		public AdventureMapView m_parent_view;

		public AdventureMapView.ButtonType m_ButtonType = AdventureMapView.ButtonType.None;

        protected override void CallbackChangeState(State preState, State nextState)
        {
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		private void CallbackDecide()
		{
			if (null == m_parent_view)
			{
				return;
			}
			m_parent_view.NotifiedClickButton(m_ButtonType);
		}
	}
}

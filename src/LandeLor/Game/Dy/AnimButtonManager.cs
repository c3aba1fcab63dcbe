/*
 * Collects touch events that buttons report during a frame and applies them in its own Update to a
 * single focused button. Focus goes to the first button that reported a press when none is held.
 * That button's down, exit and click events become On, Exit and Decide calls in that order. Events
 * for any other button are dropped when the three lists are cleared at the end of each Update.
 */
namespace LandeLor.Game.Dy
{
	public class AnimButtonManager : LanbeTix.SingletonBehaviour<AnimButtonManager>
	{
		private System.Collections.Generic.List<AnimButtonBaseEx> m_onDownBtnList = new System.Collections.Generic.List<AnimButtonBaseEx>(8);

		private System.Collections.Generic.List<AnimButtonBaseEx> m_onExitBtnList = new System.Collections.Generic.List<AnimButtonBaseEx>(8);

		private System.Collections.Generic.List<AnimButtonBaseEx> m_onClickBtnList = new System.Collections.Generic.List<AnimButtonBaseEx>(8);

		public AnimButtonBaseEx focusButton
		{
			get;
			private set;
		}

		private void Update()
		{
			// Focus is taken only from presses, so an exit or click alone cannot start an
			// interaction.
			if (focusButton == null && 0 < m_onDownBtnList.Count)
			{
				focusButton = m_onDownBtnList[0];
			}
			if (focusButton != null)
			{
				bool isAction = false;
				if (m_onDownBtnList.Contains(focusButton))
				{
					isAction = true;
					focusButton.On();
				}
				if (m_onExitBtnList.Contains(focusButton))
				{
					isAction = true;
					focusButton.Exit();
				}
				if (m_onClickBtnList.Contains(focusButton))
				{
					isAction = true;
					focusButton.Decide();
				}
				// Focus is released when the button leaves the active hierarchy, or when it had no
				// event this frame and has returned to OffIdle.
				if (!focusButton.gameObject.activeInHierarchy || (!isAction && focusButton.currentState == AnimButtonBaseEx.State.OffIdle))
				{
					focusButton = null;
				}
			}
			m_onDownBtnList.Clear();
			m_onExitBtnList.Clear();
			m_onClickBtnList.Clear();
		}

		public void OnDown(UnityEngine.EventSystems.BaseEventData evantData, AnimButtonBaseEx _btn)
		{
			m_onDownBtnList.Add(_btn);
		}

		public void OnExit(UnityEngine.EventSystems.BaseEventData evantData, AnimButtonBaseEx _btn)
		{
			m_onExitBtnList.Add(_btn);
		}

		public void OnClick(UnityEngine.EventSystems.BaseEventData evantData, AnimButtonBaseEx _btn)
		{
			m_onClickBtnList.Add(_btn);
		}
	}
}

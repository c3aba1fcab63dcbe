/*
 * Raises the attached button's touch layer to 4 while the tutorial is at one of the steps in
 * m_validStep and sets it to 1 otherwise. It also tells the running tutorial whenever the button
 * changes from Off to OffIdle. InitializeFromLayout must run first, because until it finds the
 * button both layer methods do nothing.
 */
using System;
using UnityEngine;
using LandeLor.Game.Dy;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Common
{
	public class TutorialButton : LayoutUGUIScriptBase
	{
		[SerializeField]
		protected TutorialManager.Step[] m_validStep;

		protected AnimButtonBaseEx m_button;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_button = GetComponent<AnimButtonBaseEx>();
			if (m_button != null)
			{
				m_button.onChangeState += OnChangeState;
			}
			return true;
		}

		public virtual void SetButtonLayer(TutorialManager.Step step, object[] param = null)
		{
			if (m_button == null)
			{
				return;
			}

			if (m_validStep.Contains(step) == true)
			{
				m_button.touchLayer = 4;
			}
			else
			{
				m_button.touchLayer = 1;
			}
		}

		public void ResetButtonLayer()
		{
			if (m_button == null)
			{
				return;
			}

			m_button.touchLayer = 1;
		}

		protected void OnChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			if (TutorialManager.IsValid == false)
			{
				return;
			}

			if (preState == AnimButtonBaseEx.State.Off &&
				nextState == AnimButtonBaseEx.State.OffIdle)
			{
				TutorialManager.Instance.TouchButton();
			}
		}
	}
}

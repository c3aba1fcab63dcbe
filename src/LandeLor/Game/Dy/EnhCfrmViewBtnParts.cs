/*
 * Animated button on the confirmation screen: when its state moves from Off to OffIdle, a
 * Decide-type part with a root view set calls that view's OnClick_Execute. Illegal parts do
 * nothing.
 */
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class EnhCfrmViewBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Decide,
		}
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;
		[SerializeField] private EnhCfrmView m_root;

		public PartsType partsType { get { return m_partsType; } }

		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			// Only this exact transition counts as a press. Other state changes only run the base
			// handling.
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		#region Callback
		private void CallbackDecide()
		{
			if (m_root == null) { return; }
			switch (m_partsType)
			{
			case PartsType.Decide: m_root.OnClick_Execute(); break;
			default: break;
			}
		}
		#endregion
	}
}

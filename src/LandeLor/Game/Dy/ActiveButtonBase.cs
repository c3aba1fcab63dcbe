/*
 * Base for scene buttons that report a decision: only the Off to OffIdle state change triggers the
 * subclass's CallbackDecide.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public abstract class ActiveButtonBase : AnimButtonBaseEx
	{
		[SerializeField] protected TransitionRoot m_scene;

		protected abstract void CallbackDecide();

		protected override void CallbackChangeState(State preState, State nextState)
		{
			if (preState == State.Off
				&& nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}
	}
}

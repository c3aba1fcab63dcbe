/*
 * Lets code outside the animator react to a state's enter and update events by assigning
 * delegates, which are invoked with the animator's arguments unchanged. An unset delegate makes
 * the event a no-op.
 */
using System;
using UnityEngine;

namespace LandeLor.Game
{
	/// <summary>
	/// アニメーターのステートの開始・更新を外へ知らせるステートマシンビヘイビア.
	/// </summary>
	public class AppStateMachineBehaviour : StateMachineBehaviour
	{
		/// <summary>ステート開始時に呼ばれる.</summary>
		public Action<Animator, AnimatorStateInfo, int> onStateEnter { get; set; }

		/// <summary>ステート更新時に呼ばれる.</summary>
		public Action<Animator, AnimatorStateInfo, int> onStateUpdate { get; set; }

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// The delegate is read once per event, so a reassignment takes effect from the next
			// state callback.
			if (onStateEnter != null)
			{
				onStateEnter(animator, stateInfo, layerIndex);
			}
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (onStateUpdate != null)
			{
				onStateUpdate(animator, stateInfo, layerIndex);
			}
		}
	}
}

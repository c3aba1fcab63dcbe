/*
 * Forwards Animator state enter and exit events to optional Action callbacks that other code
 * assigns at runtime. When a callback is null, only the base handling runs.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// ステートマシンのビヘイビアー
	/// </summary>
	public class DyStateMachineBehaviour : StateMachineBehaviour {
		/// <summary>
		/// Plain assignment replaces any earlier callback, while += chains several.
		/// </summary>
		public Action stateEnterCallback = null;
		public Action stateExitCallback = null;

		/// <summary>
		/// ステートの開始時処理
		/// </summary>
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (stateEnterCallback != null) {
				stateEnterCallback();
			}
		}

		/// <summary>
		/// ステートの終了時処理
		/// </summary>
		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateExit(animator, stateInfo, layerIndex);

			if (stateExitCallback != null) {
				stateExitCallback();
			}
		}
	}
}

using System;
using UnityEngine;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// Forwards Animator state enter and exit to callbacks assigned from code.
    /// </summary>
    public class ShUIStateMachineBehaviour : StateMachineBehaviour
    {
        public Action stateEnterCallback;
        public Action stateExitCallback;

        // OnStateEnter is called when a transition starts and the state machine
        // starts to evaluate this state
        override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // Callbacks are optional; an unassigned one is skipped.
            if (null != stateEnterCallback)
            {
                stateEnterCallback();
            }
        }

        // OnStateExit is called when a transition ends and the state machine
        // finishes evaluating this state
        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            if (null != stateExitCallback)
            {
                stateExitCallback();
            }
        }
    }
}

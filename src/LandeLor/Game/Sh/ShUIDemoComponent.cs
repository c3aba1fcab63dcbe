/*
 * Plays the Animator state "demo" on demand: Play activates the object, hooks the state machine
 * behaviour's enter and exit callbacks and clears isDone. When that behaviour reports a state
 * exit, the object deactivates itself and isDone turns true for callers to poll.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// ステート状態実装.
    /// </summary>
    public class ShUIDemoComponent : MonoBehaviour
    {
        /// <summary>
        /// アニメーター.
        /// </summary>
        private Animator mAnimator;
        /// <summary>
        /// ステート検知ビヘイビア.
        /// </summary>
        private ShUIStateMachineBehaviour mStateMachine;

        public bool isDone { get; private set; }

        void Awake()
        {
            mAnimator = GetComponent<Animator>();
            mStateMachine = mAnimator.GetBehaviour<ShUIStateMachineBehaviour>();
        }

        void StateEnter()
        {
            
        }

        void StateExit()
        {
            gameObject.SetActive(false);

            isDone = true;
        }

        public void Play()
        {
            gameObject.SetActive(true);
            mStateMachine.stateExitCallback = StateExit;
            mStateMachine.stateEnterCallback = StateEnter;
            isDone = false;
            mAnimator.Play("demo");
        }
    }
}

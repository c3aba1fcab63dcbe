/*
 * Wraps the Animator on the same GameObject so it plays one state at a time and tracks that
 * state's progress. Play points the controller's AppStateMachineBehaviour callbacks at
 * OnStateEnter and OnStateUpdate. Those two methods then fill playLength, normalizedTime and
 * playedTime, and set the isPlaying and isDone flags. OnStateUpdate also sets animator.speed each
 * update from ShTimeBehaviour's pause flag, its time scale and this component's speed. OnDisable
 * and OnEnable save and resume a state that was still playing.
 */
using LandeLor.Core;
using UnityEngine;

namespace LandeLor.Game.Sh
{
    public class ShAnimator : MonoBehaviour
    {
        /// <summary>
        /// Cached from the same GameObject in Awake, and every other method assumes it is set, so a
        /// subclass that overrides Awake must call base.
        /// </summary>
        protected Animator animator { get; private set; }
        /// <summary>
        /// Set again on each Play to the controller's AppStateMachineBehaviour, whose callbacks are
        /// then pointed at this instance.
        /// </summary>
        protected AppStateMachineBehaviour behaviour { get; private set; }


        /// <summary>
        /// 現在アニメーションの再生ステート名
        /// ディセイブル後、再度イネーブルされた際に、切れたアニメーションを復帰させるのに使います。
        /// </summary>
        public string currentPlayName { get; private set; }
        /// <summary>
        /// 現在の再生位置を 0 ~ 1で表します.
        /// </summary>
        public float normalizedTime { get; private set; }
        /// <summary>
        /// 再生済み時間( 秒 ).
        /// </summary>
        public float playedTime { get; private set; }
        /// <summary>
        /// ステートのプレイ時間( 秒 )
        /// </summary>
        public float playLength { get; private set; }
        /// <summary>
        /// 速度.
        /// </summary>
        public float speed { get; set; }
        /// <summary>
        /// プレイ中かどうかを返します
        /// </summary>
        public bool isPlaying { get; private set; }
        /// <summary>
        /// 再生が終了したかどうかを返します
        /// </summary>
        public bool isDone { get; private set; }

        /// <summary>
        /// Copy of normalizedTime taken in OnDisable, which OnEnable uses as the restart point.
        /// </summary>
        private float mDiableNormalizedTime;


        protected virtual void Awake()
        {
            this.animator = GetComponent<Animator>();
            this.speed = 1f;
        }

        private void OnEnable()
        {
            // Only a state that had not finished is resumed; a done or stopped animation stays
            // stopped on re-enable.
            if (this.isPlaying )
            {
                this.Play( currentPlayName, this.mDiableNormalizedTime );
                // OnStateEnter is fed the layer 0 info directly, so playLength and the time fields
                // are filled again right after the restart.
                var info = this.animator.GetCurrentAnimatorStateInfo( 0 );
                this.OnStateEnter( this.animator, info, 0 );
            }
        }

        private void OnDisable()
        {
            if (this.isPlaying)
            {
                this.mDiableNormalizedTime = this.normalizedTime;
            }
        }

        /// <summary>
        /// ステートに入った時.
        /// </summary>
        protected virtual void OnStateEnter(Animator anim, AnimatorStateInfo stateInfo, int layerIndex)
        {
            this.playLength = stateInfo.length;
            this.normalizedTime = stateInfo.normalizedTime;
            // Example: a 2 s state entered at normalizedTime 0.25 gives playedTime 0.5 s.
            this.playedTime = stateInfo.normalizedTime * stateInfo.length;
        }
        /// <summary>
        /// ステートが更新された時.
        /// </summary>
        protected virtual void OnStateUpdate(Animator anim, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Pause forces speed 0; otherwise the clip runs at the global time scale multiplied by
            // this component's speed.
            if (ShTimeBehaviour.isPaused)
            {
                this.animator.speed = 0f;
            }
            else
            {
                this.animator.speed = ShTimeBehaviour.timeScale * this.speed;
            }

            this.normalizedTime = stateInfo.normalizedTime;
            // While paused or at speed 0, playedTime keeps its last value.
            if ( 0f < this.animator.speed )
            {
                // Scaled by animator.speed, so a 2 s state at normalizedTime 0.5 and speed 1.5
                // gives 1.5 s.
                this.playedTime = stateInfo.normalizedTime * stateInfo.length * this.animator.speed;
            }

            // normalizedTime は 1 で繰り返して行くので、再生終了はこれで判定する.
            if (1f <= stateInfo.normalizedTime)
            {
                this.playedTime = this.playLength;
                this.isDone = true;
                // ループせず、そのまま終了.
                this.isPlaying = false;
            }
        }

        public virtual void Play(string stateName, float startNormalizedTime = 0f)
        {
            this.isDone = false;
            this.isPlaying = true;

            this.currentPlayName = stateName;
            this.playedTime = 0.0f;
            this.normalizedTime = 0.0f;

            // Requires an AppStateMachineBehaviour on the controller; assigning the delegates
            // replaces any handlers set by an earlier call.
            this.behaviour = this.animator.GetBehaviour<AppStateMachineBehaviour>();
            this.behaviour.onStateEnter = new System.Action<Animator, AnimatorStateInfo, int>(this.OnStateEnter);
            this.behaviour.onStateUpdate = new System.Action<Animator, AnimatorStateInfo, int>(this.OnStateUpdate);

            // Layer -1 lets the Animator find the layer that holds the state, and Update(0)
            // applies the change at once instead of at the next animator tick.
            this.animator.Play(stateName, -1, startNormalizedTime);
            this.animator.Update(0.0f);
        }

        /// <summary>
        /// ステートが存在するか確認します
        /// </summary>
        public bool ExistState(string stateName)
        {
            if (null == this.animator)
            {
                return false;
            }
            if (null == this.animator.runtimeAnimatorController)
            {
                return false;
            }
            // Compares against the controller's animation clip names, so it returns true only when
            // some clip carries exactly this name.
            var clips = this.animator.runtimeAnimatorController.animationClips;
            if (clips == null)
            {
                return false;
            }
            for (int i = 0; i < clips.Length; ++i)
            {
                if (clips[i].name == stateName)
                {
                    return true;
                }
            }

            return false;
        }

        public virtual void Stop()
        {
            // Marks the state done as well as stopped, so OnEnable will not resume it.
            this.animator.Stop();
            this.isDone = true;
            this.isPlaying = false;
        }

        public virtual Vector3 GetPosition()
        {
            return this.transform.localPosition;
        }

        public virtual Quaternion GetRotation()
        {
            return this.transform.localRotation;
        }

        public virtual Vector3 GetScale()
        {
            return this.transform.localScale;
        }
    }
}

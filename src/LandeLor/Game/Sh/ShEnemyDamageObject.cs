/*
 * Drives a damage floor's animation for the ShEnemyObject base: the empty begin, update and
 * path-loop hooks leave movement to the base, while the play, stop and pause hooks forward to an
 * Animator found among the object's children, doing nothing when there is none.
 */
namespace LandeLor.Game.Sh
{
    /// <summary>
    /// ダメージ床移動クラス.
    /// </summary>
    public class ShEnemyDamageObject : ShEnemyObject
    {
        #region メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void DoBegin()
        {
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void DoUpdateMain()
        {
        }

        /// <summary>
        /// 床のアニメーター(子に持っていれば)
        /// </summary>
        private UnityEngine.Animator bodyAnimator
        {
            get
            {
                // Looked up on first use and cached; when no child has an Animator, the search
                // runs again on every access.
                if (null == mBodyAnimator)
                {
                    mBodyAnimator = GetComponentInChildren<UnityEngine.Animator>();
                }
                return mBodyAnimator;
            }
        }
        private UnityEngine.Animator mBodyAnimator;
        /// <summary>
        /// Speed restored on resume; starting at 1 means resuming without an earlier pause gives
        /// normal speed.
        /// </summary>
        private float mPrevAnimSpeed = 1.0f;

        protected override void PlayAnimInner(string stateName)
        {
            // Skips state names that layer 0 doesn't have instead of calling Play with them.
            if (null == bodyAnimator || !bodyAnimator.HasState(0, UnityEngine.Animator.StringToHash(stateName)))
            {
                return;
            }
            bodyAnimator.Play(stateName);
        }

        protected override void StopAnimInner()
        {
            if (null == bodyAnimator)
            {
                return;
            }
            bodyAnimator.Stop();
        }

        protected override void PauseAnimInner(bool paused)
        {
            if (null == bodyAnimator)
            {
                return;
            }
            if (paused)
            {
                // Saves the speed only when it is positive, so a second pause keeps the first
                // value: speed 1.5, paused twice, still resumes at 1.5.
                if (0 < bodyAnimator.speed)
                {
                    mPrevAnimSpeed = bodyAnimator.speed;
                }
                bodyAnimator.speed = 0.0f;
            }
            else
            {
                bodyAnimator.speed = mPrevAnimSpeed;
            }
        }

        /// <summary>
        /// 行動パスのループ直前: 床は行動パスに沿って動くだけなので、ループで切り替えるものはない
        /// </summary>
        protected override void ActionPathAnimLoopInner()
        {
        }
        #endregion メソッド
    }
}

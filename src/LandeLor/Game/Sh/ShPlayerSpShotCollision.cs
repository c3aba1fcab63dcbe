/*
 * Times a trigger collider that deals special-shot damage to enemies it touches, switching it on
 * and off through one per-frame delegate held in mUpdater. A single window set by EmitCollision
 * waits, runs, then idles, while a repeat pattern set by EmitRepeatCollision alternates active and
 * waiting phases until its count is used up. ActiveCollision and DeactiveCollision enable or
 * disable the collider, and every phase clock advances by the pause-scaled frame time. Initialize
 * must run first, since it fetches the collider and owning player that the other methods use.
 */
namespace LandeLor.Game.Sh
{
    using System;
    using UnityEngine;

    public class ShPlayerSpShotCollision : MonoBehaviour
    {
        /// <summary>
        /// Optional veto: when set, its result decides whether an entered enemy takes damage.
        /// </summary>
        public Func<ShEnemyObject, bool> onTriggerEnter;
        public Action<ShEnemyObject> onTriggerExit;
        /// <summary>
        /// Called each time the collider is switched on, including each active phase of a repeat
        /// pattern.
        /// </summary>
        public Action<ShPlayerSpShotCollision> onActiveCollision;
        private System.Action mUpdater;
        private float mElapsedTime;
        private float mStartTime;
        private float mEndTime;
        private Collider mCollider;
        private ShEnemyCollision mEnemyColli;
        private float mRepeatNextTime;
        private float mRepeatStartTime;
        private float mRepeatSpan;
        private int mRepeatCount;
        private float mRepeatDuration;
        private int mRepeatCurrentCount;
        private float mRepeatCurrentTime;

        private void ActiveCollision()
        {
            this.mCollider.enabled = true;
            this.mUpdater = new System.Action(this.Update_Run);
            if (this.onActiveCollision != null) {
                this.onActiveCollision(this);
            }
            return;
        }

        private void DeactiveCollision()
        {
            this.mCollider.enabled = false;
            this.mUpdater = new System.Action(this.Update_Idle);
            return;
        }

        public void EmitCollision()
        {
            this.EmitCollision(0f, 100f);
            return;
        }

        public void EmitCollision(float time)
        {
            this.EmitCollision(0f, time);
            return;
        }

        /// <summary>
        /// Both times are measured from this call on one clock, so start 1 and end 3 give two
        /// seconds of contact, and an end at or below start leaves the collider on for about one
        /// frame. A start of zero or less activates at once.
        /// </summary>
        public void EmitCollision(float start, float end)
        {
            this.mElapsedTime = 0f;
            this.mStartTime = start;
            this.mEndTime = end;
            if (0f < start) {
                this.DeactiveCollision();
                this.mUpdater = new System.Action(this.Update_StartWait);
            } else {
                this.ActiveCollision();
            }
            return;
        }

        /// <summary>
        /// Example with start 0, span 1, count 3 and duration 0.5: active 0 to 0.5, waits until 1,
        /// active 1 to 1.5, waits until 2, active 2 to 2.5, then idles. A count of zero or less
        /// does nothing.
        /// </summary>
        public void EmitRepeatCollision(float start, float span, int count, float duration)
        {
            if (count > 0) {
                // A non-positive span collapses the pattern to one window.
                if (0f >= span) {
                    count = 1;
                    span = 0f;
                }
                // When each window would last as long as the gap or longer, the windows would
                // touch, so they merge into one covering all of them: span 0.5, count 3 and
                // duration 0.5 give one 1.5 second window.
                if (span <= duration) {
                    duration = span * (count - 1) + duration;
                    span = 0f;
                    count = 1;
                }
                this.mRepeatCount = count;
                this.mRepeatDuration = duration;
                this.mRepeatSpan = span;
                this.mRepeatStartTime = start;
                this.mRepeatCurrentCount = 0;
                this.mRepeatCurrentTime = 0f;
                if (0f < start) {
                    this.RepeatWait();
                } else {
                    this.RepeatStart();
                }
            }
            return;
        }

        private void RepeatStart()
        {
            this.ActiveCollision();
            // Ends this window at start + span × index + duration on the mRepeatCurrentTime clock;
            // the count increments afterwards, so the index here is zero-based.
            this.mRepeatNextTime = this.mRepeatStartTime + this.mRepeatSpan * this.mRepeatCurrentCount + this.mRepeatDuration;
            this.mUpdater = new System.Action(this.Update_RepeatRun);
            this.mRepeatCurrentCount++;
            return;
        }

        private void RepeatWait()
        {
            this.DeactiveCollision();
            // Next window opens at start + span × windows already opened; on the first call from
            // EmitRepeatCollision the count is 0, so this is just start.
            this.mRepeatNextTime = this.mRepeatStartTime + this.mRepeatSpan * this.mRepeatCurrentCount;
            this.mUpdater = new System.Action(this.Update_RepeatWait);
            return;
        }

        public void Initialize(ShPlayer player_)
        {
            this.player = player_;
            this.damageRate = 1f;
            this.mCollider = base.GetComponent<Collider>();
            this.DeactiveCollision();
            this.onTriggerEnter = null;
            this.onActiveCollision = null;
            this.mUpdater = new System.Action(this.Update_Idle);
            return;
        }

        public bool isIdling
        {
            get
            {
                // Delegate equality compares target and method, so a freshly built delegate
                // matches the stored one when both point at the same method.
                return (this.mUpdater == new System.Action(this.Update_Idle));
            }
        }

        /// <summary>
        /// True only in the single-window run phase; during repeat active phases mUpdater holds
        /// Update_RepeatRun, so this reads false.
        /// </summary>
        public bool isCollisionActive
        {
            get
            {
                return (this.mUpdater == new System.Action(this.Update_Run));
            }
        }

        public void KillCollision()
        {
            this.DeactiveCollision();
            return;
        }

        private void OnTriggerEnter(Collider collider)
        {
            // Colliders without an ShEnemyCollision component are ignored.
            this.mEnemyColli = collider.GetComponent<ShEnemyCollision>();
            if (null != this.mEnemyColli) {
                ShEnemyObject enemy = this.mEnemyColli.enemy;
                bool flag = true;
                if (this.onTriggerEnter != null) {
                    flag = this.onTriggerEnter(enemy);
                }
                if (flag) {
                    // Damage is the player's special power scaled by damageRate, so owners that
                    // split one shot over several hits lower the rate.
                    float power = this.player.status.GetSpPower() * this.damageRate;
                    enemy.DamageSpAttack(this.player, power, enemy.position);
                }
            }
            return;
        }

        private void OnTriggerExit(Collider collider)
        {
            ShEnemyCollision enemyColli = collider.GetComponent<ShEnemyCollision>();
            if (this.onTriggerExit != null && null != enemyColli) {
                this.onTriggerExit(enemyColli.enemy);
            }
            return;
        }

        public Vector3 GetPosition()
        {
            return base.transform.localPosition;
        }

        public void SetPosition(Vector3 posi)
        {
            base.transform.localPosition = posi;
            return;
        }

        public void SetScale(Vector3 scale)
        {
            base.transform.localScale = scale;
            return;
        }

        private void Update()
        {
            this.mUpdater();
            return;
        }

        private void Update_Idle()
        {
            return;
        }

        private void Update_Run()
        {
            this.mElapsedTime += ShTimeBehaviour.deltaTime_PauseScale;
            // mElapsedTime has counted since the emit call, so the window closes at the emit's end
            // time rather than end seconds after activation.
            if (this.mElapsedTime >= this.mEndTime) {
                this.DeactiveCollision();
            }
            return;
        }

        private void Update_RepeatRun()
        {
            this.mRepeatCurrentTime += ShTimeBehaviour.deltaTime_PauseScale;
            if (this.mRepeatCurrentTime >= this.mRepeatNextTime) {
                this.RepeatWait();
                // After the last window closes, the wait phase that RepeatWait just set is
                // replaced by idle so no further window opens.
                if (this.mRepeatCurrentCount >= this.mRepeatCount) {
                    this.mUpdater = new System.Action(this.Update_Idle);
                }
            }
            return;
        }

        private void Update_RepeatWait()
        {
            this.mRepeatCurrentTime += ShTimeBehaviour.deltaTime_PauseScale;
            if (this.mRepeatCurrentTime >= this.mRepeatNextTime) {
                this.RepeatStart();
            }
            return;
        }

        private void Update_StartWait()
        {
            this.mElapsedTime += ShTimeBehaviour.deltaTime_PauseScale;
            if (this.mElapsedTime >= this.mStartTime) {
                this.ActiveCollision();
            }
            return;
        }

        public ShPlayer player { get; private set; }

        public float damageRate { get; set; }
    }
}

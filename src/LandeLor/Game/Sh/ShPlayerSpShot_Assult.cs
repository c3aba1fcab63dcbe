/*
 * Special shot that fires a bullet effect and reopens its hit colliders several times over one
 * timed demo, splitting the player's special power across those openings. PlayInner starts the
 * demo timer, the first collider window and the emit timer; Update_WaitCollison reopens the
 * windows at each span, then Update_WaitEnd waits for the demo timer before calling the base Stop.
 * Each enemy touched gets one hit effect per play, tracked in mDicHitFx and killed in StopInner
 * along with the bullet effect and the sound.
 */
namespace LandeLor.Game.Sh
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using LanbeTix;

    public class ShPlayerSpShot_Assult : ShPlayerSpShot
    {
        [SerializeField]
        private ShFxAnimModelObject m_bulletFxPrefab;
        /// <summary>
        /// One entry per level, read with level - 1, so levels 1 to 3 fit the three defaults; the
        /// same holds for m_collisionEmitCount.
        /// </summary>
        [SerializeField]
        private float[] m_demoTimeTable = new float[] { 2f, 3f, 4f };
        [SerializeField]
        private int[] m_collisionEmitCount = new int[] { 1, 1, 1 };
        [SerializeField]
        private ShFxObject m_prefabHit;
        private ShFxObject mFxBullet;
        private ShTimer mTimer;
        private ShTimer mColliEmitTimer;
        private float mColliEffectiveTime;
        private float mColliEmitSpan;
        private int mColliEmitCount;
        private System.Action mUpdate;
        private Dictionary<ShEnemyObject, ShFxObject> mDicHitFx;

        protected override void InitializeInner()
        {
            this.mTimer = new ShTimer();
            this.mColliEmitTimer = new ShTimer();
            this.mDicHitFx = new Dictionary<ShEnemyObject, ShFxObject>();
            return;
        }

        private bool OnTrigger_Enter(ShEnemyObject enemy)
        {
            // Only the first contact with an enemy in a play spawns a hit effect; returning true
            // lets every contact deal damage.
            if (!this.mDicHitFx.ContainsKey(enemy)) {
                ShFxObject item = SingletonBehaviour<ShFxController>.Instance.Emit(this.m_prefabHit, enemy.position, 0f, false, false);
                this.mDicHitFx.Add(enemy, item);
            }
            return true;
        }

        protected override void PlayInner()
        {
            this.mDicHitFx.Clear();
            this.mFxBullet = SingletonBehaviour<ShFxController>.Instance.Emit(this.m_bulletFxPrefab, Vector3.zero, 0f, true, false);
            // Turns the bullet effect to face the opposite way about the up axis.
            this.mFxBullet.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
            this.mTimer.Begin(this.demoTime);
            ShSound.PlaySE_SpShot(base.player);
            // Example: demoTime 4 and colliEmitCount 4 give a 1 second span, windows of 0.3
            // seconds each and a damage rate of 0.25, so four hits add up to one full special
            // power.
            this.mColliEmitSpan = this.demoTime / this.colliEmitCount;
            this.mColliEmitTimer.Begin(this.mColliEmitSpan);
            this.mColliEffectiveTime = this.mColliEmitSpan * 0.3f;
            // Counts windows opened so far, including the one opened just below.
            this.mColliEmitCount = 1;
            float damageRate = 1f / this.colliEmitCount;
            this.ForEachCurrentLeveltCollision(delegate (ShPlayerSpShotCollision colli, int index) {
                colli.EmitCollision(this.mColliEffectiveTime);
                colli.damageRate = damageRate;
                colli.onTriggerEnter = new Func<ShEnemyObject, bool>(this.OnTrigger_Enter);
            });
            this.mUpdate = new System.Action(this.Update_WaitCollison);
            return;
        }

        protected override void StopInner()
        {
            foreach (ShEnemyObject obj2 in this.mDicHitFx.Keys) {
                ShFxObject obj3 = this.mDicHitFx[obj2];
                obj3.Kill();
            }
            this.mDicHitFx.Clear();
            if (null != this.mFxBullet) {
                this.mFxBullet.Kill();
                this.mFxBullet = null;
            }
            ShSound.StopSE_SpShot(base.player);
            return;
        }

        protected override void UpdateInner()
        {
            this.mUpdate();
            return;
        }

        private void Update_WaitCollison()
        {
            // Each elapsed span opens another window; with colliEmitCount 3, windows open at 0,
            // one span and two spans, then the end wait begins.
            if (this.mColliEmitTimer.IsElapsed()) {
                this.mColliEmitCount++;
                this.ForEachCurrentLeveltCollision(delegate (ShPlayerSpShotCollision colli, int index) {
                    colli.EmitCollision(this.mColliEffectiveTime);
                });
                if (this.mColliEmitCount >= this.colliEmitCount) {
                    this.mUpdate = new System.Action(this.Update_WaitEnd);
                } else {
                    this.mColliEmitTimer.Begin(this.mColliEmitSpan);
                    this.mUpdate = new System.Action(this.Update_WaitCollison);
                }
            }
            return;
        }

        private void Update_WaitEnd()
        {
            // The demo timer began at play, so the end wait covers only what remains of demoTime.
            if (this.mTimer.IsElapsed()) {
                base.Stop();
            }
            return;
        }

        private float demoTime
        {
            get
            {
                return this.m_demoTimeTable[base.level - 1];
            }
        }

        private int colliEmitCount
        {
            get
            {
                return this.m_collisionEmitCount[base.level - 1];
            }
        }
    }
}

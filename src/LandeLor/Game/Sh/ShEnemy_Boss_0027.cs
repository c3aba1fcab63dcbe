/*
 * A boss enemy whose behaviour follows a scripted action table: it enters, fires for a fixed time,
 * then repeatedly charges forward and pulls back, and enough player hits can stun it. Gimmick
 * entries in the table reach OnGimmick, which picks a Begin method. Each Begin method resets the
 * shared timer with SetTime and installs an update delegate, which UpdateInner_Living calls every
 * frame after advancing the timer. The delegates report progress by writing condition and result,
 * the same values the table's Wait_Condition and JumpResult entries name. A stun during the
 * approach or wind-up ends the charge early with a Failure result, which leads to the
 * damage-return branch.
 */
namespace LandeLor.Game.Sh
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using LanbeTix;
    using static LanbeTix.Math;
    using EasingFunc = LanbeTix.Math.Tween.EasingFunc;

    public class ShEnemy_Boss_0027 : ShEnemyBossObject
    {
        /// <summary>
        /// Spawn position, applied in DoBegin and returned by startPosition; unlike the fields
        /// below it is not serialized.
        /// </summary>
        private Vector3 m_startPosition = new Vector3(0.0f, -20.0f, -20.0f);
        [SerializeField]
        private float m_moveDistance = 1.5f;
        [SerializeField]
        private float m_moveTime = 5.0f;
        [SerializeField]
        private float m_standbyTime = 2.0f;
        [SerializeField]
        private float m_standbyAnimSpeed = 2.0f;
        [SerializeField]
        private float m_attackTime = 0.5f;
        [SerializeField]
        private float m_attackPosition = 2.0f;
        [SerializeField]
        private bool m_enableAvoid = true;
        [SerializeField]
        private float m_returnSpeed = 2.0f;
        [SerializeField]
        private int m_stunThreshold = 500;
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_stunRecoverRate = 0.5f;
        [SerializeField]
        private float m_stunCenterRatio = 2.0f;
        [SerializeField]
        private float m_stunSpRatio = 3.0f;
        [SerializeField]
        private float m_shotTime = 5.0f;
        [SerializeField]
        private float m_damageBlinkSpan = 0.1f;
        [SerializeField]
        private float m_damageBlinkTime = 1.0f;
        [SerializeField]
        private ShFxObject m_fxAttack;
        [SerializeField]
        private Vector3 m_fxPosition;
        [SerializeField]
        private string m_animNameStandby;
        [SerializeField]
        private float m_transitionStandby;
        [SerializeField]
        private string m_animNamePreAttack;
        [SerializeField]
        private float m_transitionPreAttack;
        [SerializeField]
        private string m_animNameAttack;
        [SerializeField]
        private float m_transitionAttack;
        [SerializeField]
        private EasingFunc m_moveFunc;
        [SerializeField]
        private EasingFunc m_standbyAnimFunc;
        /// <summary>
        /// Stun points per weapon attribute; AddStun clamps the attribute to 0..7, so this table
        /// needs at least eight entries.
        /// </summary>
        [SerializeField]
        private short[] m_stunAttributeTable;
        [SerializeField]
        private Color m_damageBlinkColor;

        /// <summary>
        /// Position captured when each charge begins; the return move always ends here, snapping to
        /// it exactly.
        /// </summary>
        private Vector3 mWaitPosition;
        private Vector3 mStartPosition;
        private Vector3 mEndPosition;
        /// <summary>
        /// One "already hit this charge" flag per player index, with five slots (0 to 4); cleared
        /// at every charge start.
        /// </summary>
        private List<bool> mPlayerDamagedList;
        /// <summary>
        /// Stun points gathered during the current charge; partly carried into the next one by
        /// m_stunRecoverRate.
        /// </summary>
        private int mStunCount;
        /// <summary>
        /// Shared timer: mTimeRate is mTimeCurrent / mTimeLength, and a rate of 1 or more means the
        /// current phase is done.
        /// </summary>
        private float mTimeLength;
        private float mTimeCurrent;
        private float mTimeRate;
        private BoxCollider mAttackColli;
        private Common.BlinkComponent mDamageBlinker;
        private MaterialPropertyBlock mBodyMpb;
        private bool mPrevPause;

        private ActionData[] s_DeadActionDataTable = new[] {
            ActionData.DeadExplosion(),
            ActionData.Wait( 5.0f ),
            ActionData.Term(),
        };
        /// <summary>
        /// Counting from zero, entry 2 is InvincibleOFF, entry 12 the RETURN gimmick and entry 18
        /// the DAMAGE_RETURN gimmick, matching the numbers passed to the jump entries; keep them in
        /// step when editing the table. ShotCondition(6) uses the same value as Condition.ShotEnd.
        /// </summary>
        private ActionData[] s_ActionDataTable = new[] {
            ActionData.InvincibleON(),
            ActionData.Move( 3.0f, new Vector3( 0.0f, 0.0f, -10.0f ), EasingFunc.OutQuint ),
            ActionData.InvincibleOFF(),
            ActionData.Gimmick( ActionMode.WAIT ),
            // 待機モーションを見せたいので始まり時間調整
            ActionData.Child(0, 7.0f),
            ActionData.Wait_DestoryChild(),

            // 射撃
            ActionData.Gimmick( ActionMode.SHOT ),
            ActionData.ShotCondition(6),

            // 突進攻撃
            ActionData.Gimmick( ActionMode.ATTACK ),
            ActionData.Wait_Condition( Condition.Attacked ),
            ActionData.JumpResult( Result.Success, 12 ),
            ActionData.JumpResult( Result.Failure, 18 ),

            // ダメージなし
            ActionData.Gimmick( ActionMode.RETURN ),
            ActionData.Wait_Condition( Condition.Returned ),
            ActionData.Jump( 2 ),

            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),

            // ダメージあり
            ActionData.Gimmick( ActionMode.DAMAGE_RETURN ),
            ActionData.Wait_Condition( Condition.Returned ),
            ActionData.Jump( 2 ),
        };

        protected override ActionData[] deadActionData { get { return this.s_DeadActionDataTable; } }
        protected override ActionData[] actionData { get { return this.s_ActionDataTable; } }

        /// <summary>
        /// Per-frame behaviour for the current gimmick; it is swapped by the Begin methods and
        /// compared by CanStun to detect an active charge.
        /// </summary>
        private Action onUpdateAction { get; set; }
        protected override Vector3 startPosition { get { return m_startPosition; } }

        public override void Create()
        {
            base.Create();

            // May find nothing; EnableAttackCollision tolerates a null result.
            this.mAttackColli = Utility.SearchComponentRecursively<BoxCollider>("attack_collision", this.transform);

            this.mPlayerDamagedList = new List<bool>(5);
            for (int i = 0; i < this.mPlayerDamagedList.Capacity; i++) {
                this.mPlayerDamagedList.Add(false);
            }
            ClearPlayerDamageList();
            this.mDamageBlinker = GetComponent<Common.BlinkComponent>();
            this.mBodyMpb = new MaterialPropertyBlock();
        }

        protected override void DoBegin()
        {
            base.DoBegin();
            this.mDamageBlinker.Clear();
            this.bodyAnimSpeed = 1.0f;
            // Non-zero length so mTimeRate is a finite number before the first SetTime.
            this.mTimeLength = 1.0f;
            this.mStunCount = 0;

            transform.position = m_startPosition;

            this.onGimmick = OnGimmick;
            // The boss idles until the action table issues its first gimmick.
            this.onUpdateAction = this.UpdateAction_Wait;

            EnableAttackCollision(false);
            PlayAnimation(m_animNameStandby, 0.0f, 1.0f);
        }

        private void EnableAttackCollision(bool flag)
        {
            if (null == this.mAttackColli) { return; }

            this.mAttackColli.enabled = flag;
        }

        protected override void UpdateInner_Living()
        {
            // While a player special skill plays, the timer freezes, pausing every timed phase;
            // the update delegate still runs with the old rate.
            if (!ShPlayerController.Instance.spSkillPlaying)
            {
                this.mTimeCurrent += ShTimeBehaviour.deltaTime_PauseScale;
                this.mTimeRate = mTimeCurrent / mTimeLength;
            }

            if (null != this.onUpdateAction)
            {
                this.onUpdateAction();
            }
        }

        private void OnGimmick(int gimmickId)
        {
            switch (gimmickId)
            {
                // Unknown IDs, including WAIT, fall to the default and leave the boss idle.
                case ActionMode.ATTACK:
                    this.BeginAction_Attack();
                    break;
                case ActionMode.RETURN:
                    this.BeginAction_Return();
                    break;
                case ActionMode.DAMAGE_RETURN:
                    // Blink first so the return starts together with the damage flash; DamageBlink
                    // ignores the call if a blink is already running.
                    this.DamageBlink();
                    this.BeginAction_Return();
                    break;
                case ActionMode.SHOT:
                    this.BeginAction_Shot();
                    break;
                default:
                    this.onUpdateAction = this.UpdateAction_Wait;
                    break;
            }
        }

        private static class Condition
        {
            public const int Idle = 0;
            public const int Move = 1;
            public const int Standby = 2;
            public const int Attacking = 3;
            public const int Attacked = 4;
            public const int Returned = 5;
            public const int ShotEnd = 6;
        }

        private static class Result
        {
            public const int Success = 0;
            public const int Failure = 1;
        }

        private static class ActionMode
        {
            public const int WAIT = 0;
            public const int ATTACK = 1;
            public const int RETURN = 2;
            public const int DAMAGE_RETURN = 3;
            public const int SHOT = 4;

        }

        /// <summary>
        /// Restarts the timer for a new phase of length t seconds; the rate then rises from 0 to 1
        /// as time passes.
        /// </summary>
        private void SetTime(float t)
        {
            this.mTimeLength = t;
            this.mTimeCurrent = 0.0f;
            this.mTimeRate = 0.0f;
        }
        private bool IsTimeElapsed()
        {
            return (1.0f <= mTimeRate);
        }

        private void BeginAction_Shot()
        {
            SetTime(m_shotTime);
            this.onUpdateAction = this.UpdateAction_Shot;
        }
        private void UpdateAction_Shot()
        {
            if (!IsTimeElapsed()) { return; }

            // ShotEnd has the value 6 passed to ShotCondition in the action table.
            this.condition = Condition.ShotEnd;
            this.onUpdateAction = UpdateAction_Wait;
        }

        private void BeginAction_Attack()
        {
            // Stun decays at each charge start: with the default rate of 0.5, a count of 300
            // becomes 150, so hits from earlier charges count only partly.
            mStunCount = (int)(this.mStunCount * m_stunRecoverRate);

            // Each player can be hurt at most once per charge.
            ClearPlayerDamageList();
            this.mWaitPosition = position;
            this.mStartPosition = this.mWaitPosition;
            // The approach is relative, e.g. from (0,0,-10) with the default distance 1.5 it ends
            // at (0,0,-8.5).
            this.mEndPosition = this.mStartPosition + Vector3.forward * m_moveDistance;
            this.condition = Condition.Move;
            SetTime(m_moveTime);
            this.onUpdateAction = this.UpdateAction_Attack;
        }
        private void UpdateAction_Attack()
        {
            // Three phases run in order: Move, Standby, Attacking. There is no Attacked case, so
            // after the charge or a stun this delegate does nothing until a return begins.
            switch (this.condition)
            {
                case Condition.Move:
                    this.position = Tween.Evaluate(this.m_moveFunc, this.mStartPosition, this.mEndPosition, this.mTimeRate);
                    if (IsTimeElapsed())
                    {
                        PlayAnimation(m_animNamePreAttack, m_transitionPreAttack, 1.0f);
                        SetTime(m_standbyTime);
                        this.condition = Condition.Standby;
                    }
                    break;
                case Condition.Standby:
                    // The wind-up speeds up the animation from 1 to m_standbyAnimSpeed (default 2)
                    // along the easing curve over the standby time.
                    this.bossAnimator.speed = Tween.Evaluate(this.m_standbyAnimFunc, 1.0f, this.m_standbyAnimSpeed, this.mTimeRate);
                    if (IsTimeElapsed())
                    {
                        this.condition = Condition.Attacking;
                        SetTime(m_attackTime);
                        PlayAnimation(m_animNameAttack, m_transitionAttack, 1.0f);
                        // The lunge starts from wherever the approach left the boss.
                        this.mStartPosition = this.position;
                        // This is an absolute world point, (0,0,-2) by default, not an offset from
                        // the boss.
                        this.mEndPosition = Vector3.back * m_attackPosition;

                        EnableAttackCollision(true);
                        // Invincible for the lunge, and the hit box is live only in this phase.
                        this.invincible = true;
                        SingletonBehaviour<ShFxController>.Instance.Emit(this.m_fxAttack, m_fxPosition, 0.0f, false, false);
                        // With avoid enabled, every living player is switched to emergency as the
                        // lunge starts.
                        if (m_enableAvoid)
                        {
                            ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) => {
                                p.ChangeEmergency();
                            });
                        }
                    }
                    break;
                case Condition.Attacking:
                    this.position = Tween.Evaluate(EasingFunc.OutCubic, this.mStartPosition, this.mEndPosition, this.mTimeRate);
                    if (IsTimeElapsed())
                    {
                        this.invincible = false;

                        EnableAttackCollision(false);
                        this.condition = Condition.Attacked;
                        // Success makes the table take the plain return branch.
                        this.result = Result.Success;
                    }
                    break;
            }
        }
        /// <summary>
        /// Speeds are applied even when the state is already playing; only the state change itself
        /// is skipped.
        /// </summary>
        private void PlayAnimation(string state, float transition, float speed)
        {
            this.bodyAnimSpeed = speed;
            this.bossAnimator.speed = speed;
            if (this.playAnimStateName == state) { return; }

            // A transition of zero or less switches immediately; any positive value crossfades
            // over that time.
            if (0.0f >= transition)
            {
                PlayAnim(state);
            }
            else
            {
                CrossAnim(state, transition);
            }
        }

        private void BeginAction_Return()
        {
            EnableAttackCollision(false);
            this.bodyAnimSpeed = 1.0f;
            PlayAnimation(m_animNameStandby, m_transitionStandby, 1.0f);

            this.mStartPosition = position;
            this.mEndPosition = this.mWaitPosition;

            var distance = (this.mEndPosition - this.mStartPosition).magnitude;
            // Return time scales with distance, e.g. 3 units at the default speed 2 takes 1.5 s. A
            // zero distance gives a zero length, and the first frame with positive delta makes the
            // rate infinite, which counts as elapsed.
            var time = distance / m_returnSpeed;
            SetTime(time);
            this.onUpdateAction = this.UpdateAction_Return;
        }
        private void UpdateAction_Return()
        {
            this.position = Tween.Evaluate(EasingFunc.InOutCubic, this.mStartPosition, this.mEndPosition, this.mTimeRate);
            if (!IsTimeElapsed()) { return; }

            // Snap to the exact wait point so easing error cannot build up over repeated charges.
            this.position = this.mWaitPosition;
            // Returned is what both return branches of the table wait for before jumping back.
            this.condition = Condition.Returned;
            this.onUpdateAction = this.UpdateAction_Wait;
        }
        private void UpdateAction_Wait()
        {
        }

        private bool CanStun()
        {
            // Stun only counts during a charge's approach and wind-up, not during the lunge or the
            // return.
            if (this.onUpdateAction != this.UpdateAction_Attack) { return false; }

            switch (this.condition)
            {
                case Condition.Move:
                case Condition.Standby:
                    return true;
                default:
                    return false;
            }
        }

        protected override void OnPostDirectDamage(ShPlayer player)
        {
            if (!CanStun()) { return; }

            AddStun(player);
        }
        protected override void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
        {
            if (!CanStun()) { return; }

            AddStun(bullet.player);
        }

        /// <summary>
        /// Adds weighted stun points and, once the threshold is reached, ends the charge as a
        /// Failure.
        /// </summary>
        private void AddStun(ShPlayer player)
        {
            var attrIndex = player.GetWeaponAttr();
            attrIndex = Mathf.Clamp(attrIndex, 0, 7);
            var addStun = (int)this.m_stunAttributeTable[attrIndex];
            float spRate = 1.0f;
            // The special-skill multiplier takes precedence over the controllable-player one. With
            // a table value of 40: 40 normally, 80 for a controllable player (ratio 2), 120 during
            // a special skill (ratio 3).
            if (ShPlayerController.Instance.spSkillPlaying)
            {
                spRate = m_stunSpRatio;
            }
            else if (player.controlable)
            {
                spRate = m_stunCenterRatio;
            }
            // Truncated to int, so small values with fractional ratios round down.
            addStun = (int)(addStun * spRate);
            this.mStunCount += addStun;
            if (this.mStunCount >= m_stunThreshold)
            {
                // The count is reset so the next charge starts from zero, not from the decayed
                // value.
                this.mStunCount = 0;

                // The delegate stays UpdateAction_Attack, but with condition Attacked it stops
                // moving the boss; Failure makes the table take the damage-return branch.
                this.condition = Condition.Attacked;
                this.result = Result.Failure;
            }
        }

        protected override void UpdateInner_Dead()
        {
        }

        protected override void OnDeadStart()
        {
            // Freezes the body animation while the death sequence runs.
            this.bodyAnimSpeed = 0.0f;
        }

        protected override void OnDeadEnd()
        {
        }

        protected override void DoTriggerEnter(Collider collider)
        {
            var player = collider.gameObject.GetComponent<ShPlayer>();
            // Non-player colliders are ignored.
            if (null == player) { return; }

            // player.index selects one of the five flags, so it must be in 0..4.
            if (mPlayerDamagedList[player.index])
            {
                // ダメージ済
                return;
            }
            mPlayerDamagedList[player.index] = true;
            // The first contact in a charge applies hitDamage with knockback; later contacts in
            // the same charge are skipped.
            player.DamageWithHitback(this.hitDamage, this);
        }
        private void ClearPlayerDamageList()
        {
            for (int i = 0; i < mPlayerDamagedList.Count; i++)
            {
                mPlayerDamagedList[i] = false;
            }
        }

        private void DamageBlink()
        {
            if (null == this.mDamageBlinker) { return; }
            if (this.mDamageBlinker.isBlinking) { return; }  // 点滅中に新しい点滅にしない

            this.mDamageBlinker.Begin(this.m_damageBlinkSpan, this.m_damageBlinkTime, this.OnDamageBlinkTop, this.OnDamageBlinkBottom);
        }
        /// <summary>
        /// Called at each blink toggle; sets the additive color to black on every renderer through
        /// the shared property block.
        /// </summary>
        private void OnDamageBlinkTop()
        {
            this.mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, Color.black);
            for (int i = 0; i < this.renderers.Length; i++)
            {
                this.renderers[i].SetPropertyBlock(this.mBodyMpb);
            }
        }
        private void OnDamageBlinkBottom()
        {
            // Applies the damage color to every renderer; alternating with OnDamageBlinkTop
            // produces the flash.
            this.mBodyMpb.SetColor(ShConst.ShaderPropId_AddColor, this.m_damageBlinkColor);
            for (int i = 0; i < this.renderers.Length; i++)
            {
                this.renderers[i].SetPropertyBlock(this.mBodyMpb);
            }
        }
    }
}

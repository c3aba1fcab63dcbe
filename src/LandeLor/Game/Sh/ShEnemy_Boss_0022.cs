//========================================================================================
/*!
@file   ShEnemy_Boss_0022.cs
@brief  ボス敵UGR 対月比女神.
*/
//========================================================================================
using System;
using System.Collections.Generic;
using UnityEngine;

//========================================================================================
namespace LandeLor.Game.Sh
{
    /// <summary>
    /// エネミー: ボス:クイナ＝アコナイト(休眠形態).
    /// 実装: クイナ＝アコナイト.
    /// </summary>
    public class ShEnemy_Boss_0022 : ShEnemyBossObject
    {
        /// <summary>
        /// 行動を表す定数.
        /// </summary>
        private static class ActionMode
        {
            /// <summary>
            /// Ids carried by the table's Gimmick rows. OnGimmick starts the attack, return or shot
            /// phase for 1 to 3; any other id, WAIT included, leaves the boss on the empty
            /// UpdateAction_Wait handler.
            /// </summary>
            public const int WAIT = 0;
            public const int ATTACK = 1;
            public const int RETURN = 2;
            public const int SHOT = 3;
        }

        /// <summary>
        /// 状態を表す定数.
        /// </summary>
        private static class Condition
        {
            /// <summary>
            /// Values written to the shared condition field as phases progress. The table's
            /// Wait_Condition and ShotCondition rows name Attacked, Returned and ShotEnd, and
            /// CanStun accepts only Standby.
            /// </summary>
            public const int Idle       = 0;
            public const int Standby    = 1;
            public const int Attacking  = 2;
            public const int Attacked   = 3;
            public const int Returned   = 4;
            public const int ShotEnd    = 5;
        }

        /// <summary>
        /// 実行結果を表す定数.
        /// </summary>
        private static class Result
        {
            /// <summary>
            /// Written to result when a charge ends: Success when the lunge runs to completion,
            /// Failure when stun cuts it short during standby. The two JumpResult rows choose
            /// between these.
            /// </summary>
            public const int Success    = 0;
            public const int Failure    = 1;
        }

        [SerializeField] float m_fadeCycle = 3.00f; // 消えていく時の時間.
        [SerializeField] float m_fadeMax = 1.00f;   // 消えていく時の開始時のAlpha.
        [SerializeField] float m_fadeMin;           // 消えていく時の終了時のAlpha.

        [SerializeField] Vector3 m_startPosition = new Vector3(0.0f, -20.0f, -20.0f);

        /// <summary>
        /// Distance the boss creeps along +Z during the standby phase, measured from where the
        /// attack began.
        /// </summary>
        [SerializeField] float m_walkDistance = 1.5f;
        /// <summary>
        /// m_attackStandbyTime and m_attackTime are the standby and lunge lengths in seconds. The
        /// lunge ends at Vector3.back * m_attackPosition, (0, 0, -2) by default, which is used as
        /// an absolute position rather than an offset from the boss.
        /// </summary>
        [SerializeField] float m_attackStandbyTime = 5.0f;
        [SerializeField] float m_attackTime = 0.5f;
        [SerializeField] float m_attackPosition = 2.0f;
        /// <summary>
        /// Turned on when the lunge starts, and turned off when the lunge ends and when a return
        /// begins.
        /// </summary>
        [SerializeField] BoxCollider m_attackCollider;

        /// <summary>
        /// When true, every living player is switched to emergency mode at the moment the lunge
        /// starts.
        /// </summary>
        [SerializeField] bool m_enableAvoid = true;
        
        /// <summary>
        /// Return duration is distance divided by this speed: 3 units back at 2.0 takes 1.5
        /// seconds.
        /// </summary>
        [SerializeField] float m_returnSpeed = 2.0f;

        /// <summary>
        /// Stun points needed to break a charge during standby. Leftover points are scaled by
        /// m_stunRecoverRate at the start of each attack, so 80 points at 0.5 become 40.
        /// </summary>
        [SerializeField] int m_stunThreshold = 100;
        [SerializeField, Range(0,1)] float m_stunRecoverRate = 0.5f;
        /// <summary>
        /// Multipliers applied to a hit's table value: m_stunSpRatio while an SP skill is playing,
        /// otherwise m_stunCenterRatio when the hitting player is controlable, otherwise 1.
        /// </summary>
        [SerializeField] float m_stunCenterRatio = 2.0f;
        [SerializeField] float m_stunSpRatio = 3.0f;
        [SerializeField] ShFxObject m_fxScratch;
        [SerializeField] Vector3 m_scratchOffset;
        /// <summary>
        /// Stun value per weapon attribute. The attribute is clamped to 0–7 before indexing, so at
        /// most the first eight entries are read.
        /// </summary>
        [SerializeField] short[] m_stunAttributeTable;

        /// <summary>
        /// Length of the shot phase; UpdateAction_Shot only waits this out and then sets ShotEnd.
        /// </summary>
        [SerializeField] float m_shotTime = 5.0f;
        
        //状態遷移テーブル【行動順で記載】
        ShEnemyBossObject.ActionData[] s_DeadActionDataTable =
        {
            ActionData.DeadExplosion(),
            ActionData.Wait(5.0f),
            ActionData.Term(),  // Term確認
        };

        //状態遷移テーブル【行動順で記載】
        ShEnemyBossObject.ActionData[] s_ActionDataTable =
        {
            // ボス登場アクション.
            ActionData.InvincibleON(),  // 無敵状態ONにする.
            ActionData.Move( 3.0f, new Vector3( 0.0f, 0.0f, -12.0f ),
                    LanbeTix.Math.Tween.EasingFunc.OutQuint ),     // 手前まで飛んでくる
            ActionData.InvincibleOFF(), // 無敵状態OFFにする.

            // 攻撃行動ループ.
            ActionData.Gimmick(ActionMode.WAIT),

            ActionData.Child(0, 7.0f),                   // 敵出現
            ActionData.Wait_DestoryChild(),                 // 敵が強制消滅するか、時間が経過するまで待つ

            ActionData.Gimmick(ActionMode.ATTACK),     // 突撃移動開始
            ActionData.Wait_Condition(Condition.Attacked),      // 突撃終了を待機
            ActionData.JumpResult(Result.Success, 10),   // 命中した時
            ActionData.JumpResult(Result.Failure, 20),   // 命中しなかった時

            ActionData.Gimmick(ActionMode.RETURN),
            ActionData.Wait_Condition(Condition.Returned),

            ActionData.Jump(2),

            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),

            // 射撃.
            ActionData.Gimmick(ActionMode.RETURN),
            ActionData.Wait_Condition(Condition.Returned),

            ActionData.Gimmick(ActionMode.SHOT),
            ActionData.ShotCondition(Condition.ShotEnd),

            ActionData.Jump(2),
        };

        /// <summary>
        /// Counting the action table's entries from zero, 10 is the first RETURN gimmick, 20 is the
        /// RETURN that leads into the shot, and 2 is InvincibleOFF. These are the numbers carried
        /// by the JumpResult and Jump rows, and the seven Wait() rows keep the shot block at 20.
        /// </summary>
        protected override ActionData[] deadActionData { get { return s_DeadActionDataTable; } }
        protected override ActionData[] actionData { get { return s_ActionDataTable; } }


        /// <summary>
        /// Per-frame handler for the current phase. Each BeginAction method installs its Update
        /// method, which swaps back to UpdateAction_Wait when the phase is done. CanStun compares
        /// this delegate against UpdateAction_Attack.
        /// </summary>
        private Action onUpdateAction { get; set; }
        /// <summary>
        /// Captured at attack start; each return tweens back to it.
        /// </summary>
        private Vector3 mWaitPosition;
        private Vector3 mStartPosition;
        private Vector3 mEndPosition;

        /// <summary>
        /// One flag per player index, so that a lunge damages each player at most once; cleared at
        /// the start of every attack.
        /// </summary>
        private List<bool> mPlayerDamagedList;

        /// <summary>
        /// Accumulated stun points. They are reset in DoBegin and on reaching the threshold, and
        /// decayed at each attack start.
        /// </summary>
        int mStunCount;

        /// <summary>
        /// Shared phase timer: mTimeRate is mTimeCurrent / mTimeLength, so 1.0 or more means the
        /// phase has elapsed. The rate is not clamped and keeps rising past 1.
        /// </summary>
        float mTimeLength;
        float mTimeCurrent;
        float mTimeRate;

        bool mPrevPause;

        /// <summary>
        /// 開始座標.
        /// </summary>
        protected override Vector3 startPosition { get { return m_startPosition; } }


        /// <summary>
        /// 生成.
        /// </summary>
        public override void Create()
        {
            base.Create();

            // A new List has Count 0 whatever its capacity, so five false entries are appended by
            // looping up to Capacity. Indices 0–4 can then be written directly by player.index.
            mPlayerDamagedList = new List<bool>(5);
            for (int i  = 0; i < mPlayerDamagedList.Capacity; ++i )
            {
                mPlayerDamagedList.Add(false);
            }

            ClearPlayerDamageList();
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void DoBegin()
        {
            base.DoBegin();

            this.bodyAnimSpeed = 1.0f;

            // mTimeLength starts at 1, so rates computed before the first SetTime call divide by a
            // nonzero length.
            mTimeLength = 1.0f;
            mStunCount = 0;

            transform.position      = m_startPosition;

            // Routes the table's Gimmick rows into OnGimmick; until one arrives, the empty wait
            // handler runs.
            this.onGimmick          = this.OnGimmick;
            this.onUpdateAction     = UpdateAction_Wait;

            m_attackCollider.enabled = false;
        }

        /// <summary>
        /// [override]
        /// 生存中の更新.
        /// </summary>
        protected override void UpdateInner_Living()
        {
            // The timer stands still while an SP skill is playing, which stretches every phase by
            // that time. The current handler is still called each frame.
            if (false == ShPlayerController.Instance.spSkillPlaying)
            {
                this.mTimeCurrent += ShTimeBehaviour.deltaTime_PauseScale;
                this.mTimeRate = this.mTimeCurrent / this.mTimeLength;
            }

            if (null != this.onUpdateAction)
            {
                this.onUpdateAction();
            }
        }

        //--------------------------------------------------------------
        private void OnGimmick( int gimmickId )
        {
            switch( gimmickId )
            {
            case ActionMode.ATTACK:
                this.BeginAction_Attack();
                break;
            case ActionMode.RETURN:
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

        /// <summary>
        /// Restarts the timer for a phase lasting t seconds; mTimeRate stays 0 until the next timer
        /// tick.
        /// </summary>
        private void SetTime( float t )
        {
            this.mTimeLength = t;
            this.mTimeCurrent = 0.0f;
            this.mTimeRate = 0.0f;
        }

        private bool IsTimeElapsed()
        {
            if (1.0f <= this.mTimeRate)
            {
                return true;
            }
            return false;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 射撃.
        /// </summary>
        private void BeginAction_Shot()
        {
            // The shot phase only runs the timer. Once m_shotTime elapses, condition ShotEnd
            // satisfies the table's ShotCondition row.
            this.SetTime(this.m_shotTime);

            this.onUpdateAction = this.UpdateAction_Shot;
        }

        /// <summary>
        /// 射撃の更新.
        /// </summary>
        private void UpdateAction_Shot()
        {
            if (false == this.IsTimeElapsed())
            {
                return;
            }

            // 次へ.
            this.condition = Condition.ShotEnd;
            this.onUpdateAction = this.UpdateAction_Wait;
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 攻撃開始.
        /// </summary>
        private void BeginAction_Attack()
        {
            // Leftover stun decays before each charge; the int cast truncates, so 3 points at 0.5
            // become 1.
            this.mStunCount = (int)(this.mStunCount * this.m_stunRecoverRate);

            ClearPlayerDamageList();

            // The wait position is wherever the boss stands at attack start, and the creep target
            // lies m_walkDistance along +Z from it.
            this.mWaitPosition = position;
            this.mStartPosition = this.mWaitPosition;
            this.mEndPosition = mStartPosition + Vector3.forward * m_walkDistance;

            // Standby is the only state CanStun accepts, so hits count toward stun from here until
            // the lunge begins.
            condition = Condition.Standby;

            this.SetTime(this.m_attackStandbyTime);

            this.onUpdateAction = this.UpdateAction_Attack;
        }

        /// <summary>
        /// 攻撃の経過.
        /// </summary>
        private void UpdateAction_Attack()
        {
            // AddStun may set condition to Attacked in mid-standby. Then neither case matches, and
            // this handler idles until a RETURN gimmick replaces it.
            switch( condition )
            {
            // 待機状態.
            case Condition.Standby:
                {
                    // Linear creep: a mTimeRate of 0.5 puts the boss halfway along the walk, and
                    // Lerp holds the end point once the rate passes 1.
                    this.position = Vector3.Lerp(this.mStartPosition, this.mEndPosition, this.mTimeRate);

                    if(IsTimeElapsed())
                    {
                        condition = Condition.Attacking;

                        this.bossAnimator.Play("attack");

                        this.SetTime(this.m_attackTime);

                        // The lunge starts from wherever the creep ended, with the timer restarted
                        // for m_attackTime.
                        this.mStartPosition = this.position;
                        this.mEndPosition = Vector3.back * this.m_attackPosition;

                        m_attackCollider.enabled    = true;

                        this.invincible     = true;     // 無敵状態.

                        LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( m_fxScratch, m_scratchOffset, 0 ); // エフェクト発生

                        // プレイヤー回避モード.
                        if (true == this.m_enableAvoid)
                        {
                            ShPlayerController.Instance.ForEachLivingPlayer((ShPlayer p) => {
                                p.ChangeEmergency();
                            });
                        }

                    }
                }
                break;
            case Condition.Attacking:
                {
                    // OutCubic easing carries the boss from the creep end to the absolute lunge
                    // end point.
                    this.position = LanbeTix.Math.Tween.Evaluate( LanbeTix.Math.Tween.EasingFunc.OutCubic, this.mStartPosition, this.mEndPosition, this.mTimeRate);

                    if(IsTimeElapsed())
                    {
                        // A lunge that runs its full time always reports Success; Failure comes
                        // only from AddStun. Invincibility and the attack collider both end here.
                        this.invincible     = false;    // 無敵状態.
                        m_attackCollider.enabled = false;

                        condition = Condition.Attacked;
                        this.result = Result.Success;
                    }
                }
                break;
            }
        }

        //--------------------------------------------------------------
        /// <summary>
        /// 復帰開始.
        /// </summary>
        private void BeginAction_Return()
        {
            // Switches the attack collider off whichever phase preceded the return.
            this.m_attackCollider.enabled = false;

            this.mStartPosition = position;
            this.mEndPosition = this.mWaitPosition;
            float distance = (this.mEndPosition - this.mStartPosition).magnitude;
            // If the boss is already at the wait position, time is 0. The next timer tick then
            // divides a positive elapsed time by 0, the rate becomes infinite, and the return
            // completes on that frame.
            float time = distance / this.m_returnSpeed;

            this.SetTime(time);

            this.onUpdateAction = this.UpdateAction_Return;
        }

        private void UpdateAction_Return()
        {
            this.position   = LanbeTix.Math.Tween.Evaluate( LanbeTix.Math.Tween.EasingFunc.InOutCubic, this.mStartPosition, this.mEndPosition, this.mTimeRate );

            if(false == IsTimeElapsed())
            {
                return;
            }

            // Snaps to the wait position, because the final rate is usually past 1.
            this.position   = this.mWaitPosition;

            this.condition  = Condition.Returned;
            this.onUpdateAction = this.UpdateAction_Wait;
        }

        private void UpdateAction_Wait()
        {
        }

        /// <summary>
        /// スタン可能か確認.
        /// </summary>
        private bool CanStun()
        {
            // 攻撃中のみ干渉を受ける.
            if (onUpdateAction != UpdateAction_Attack)
            {
                // Stun builds only in an attack's standby phase. Comparing onUpdateAction with
                // UpdateAction_Attack compares delegates by target and method, so the check passes
                // only while the attack handler is installed.
                return false;
            }

            // 待機状態の時のみ.
            if (Condition.Standby != condition)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// [override]
        /// 直接ダメージ後の通知.
        /// </summary>
        /// <param name="player">ダメージを与えたプレイヤー.</param>
        protected override void OnPostDirectDamage(ShPlayer player)
        {
            // Direct hits add stun from the damaging player only when CanStun passes.
            if (false == this.CanStun())
            {
                return;
            }

            this.AddStun(player);
        }
        //--------------------------------------------------------------
        /// <summary>
        /// [override]
        /// 射撃ダメージ後の通知.
        /// </summary>
        /// <param name="bullet">弾オブジェクト.</param>
        /// <param name="collider">衝突したコライダー.</param>
        protected override void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
        {
            if (false == this.CanStun())
            {
                return;
            }

            // Bullet hits credit stun to the bullet's owning player, so that player's weapon
            // attribute and control state set the amount.
            this.AddStun(bullet.player);
        }

        //--------------------------------------------------------------
        // スタン処理.
        private void AddStun( ShPlayer player )
        {
            // Example: attribute 9 clamps to 7. If entry 7 holds 20 and a controlable player hits
            // outside an SP skill, 20 * 2 gives 40 points.
            int weaponAttribute = player.GetWeaponAttr();
            weaponAttribute = Mathf.Clamp( weaponAttribute, 0, 7 );
            int stun = this.m_stunAttributeTable[weaponAttribute];

            float rate = 1;
            if (ShPlayerController.Instance.spSkillPlaying)
            {
                rate = this.m_stunSpRatio;
            }
            else if(player.controlable)
            {
                rate = this.m_stunCenterRatio;
            }
            stun = (int)(stun * rate);

            this.mStunCount += stun;

            // Reaching the threshold ends the charge at once: the count goes to 0, condition
            // Attacked releases the Wait_Condition row, and result Failure picks the Failure jump.
            // The lunge and its effect never start.
            if( this.mStunCount >= this.m_stunThreshold )
            {
                this.mStunCount = 0;
                this.condition = Condition.Attacked;
                this.result = Result.Failure;
            }
        }

        /// <summary>
        /// [override]
        /// 撃破後の経過.
        /// </summary>
        protected override void UpdateInner_Dead()
        {
        }

        /// <summary>
        /// [override]
        /// 撃破開始時処理.
        /// </summary>
        protected override void OnDeadStart()
        {
            this.bodyAnimSpeed  = 0.0f;
        }

        /// <summary>
        /// [override]
        /// 撃破終了時処理.
        /// </summary>
        protected override void OnDeadEnd()
        {
        }

        /// <summary>
        /// 接触判定.
        /// </summary>
        protected override void DoTriggerEnter( Collider collider )
        {
            // Colliders without an ShPlayer are ignored. Each player is hit once per attack,
            // because its flag stays set until ClearPlayerDamageList runs at the next
            // BeginAction_Attack; player.index must lie within 0–4.
            ShPlayer player = collider.gameObject.GetComponent<ShPlayer>();
            if(null == player)
            {
                return;
            }

            if( false != mPlayerDamagedList[player.index])
            {
                return;
            }
            mPlayerDamagedList[player.index] = true;

            player.DamageWithHitback( this.hitDamage, this );
        }

        private void ClearPlayerDamageList()
        {
            // Keeps the list length and only resets each flag to false.
            for(int i = 0; i < mPlayerDamagedList.Count; ++i)
            {
                mPlayerDamagedList[i] = false;
            }
        }
    }
}

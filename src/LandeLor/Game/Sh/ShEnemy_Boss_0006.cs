/*
 * Runs a boss with two sub-parts, A and B, each holding its own life pool apart from the boss's
 * health. The action table drives movement, animation and shots, while player bullets that hit a
 * sub-part's collider drain that part's pool. Once both pools are empty the shared condition
 * becomes 1, the value named by the table's JumpCondition(1, 20) row. Playing the "reload" state
 * revives both parts and sets condition back to 0. CanShotAction lets each part's shot start only
 * while that part has life.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// エネミー: ボス: バーナード.
    /// 実装: 超氷結のミバル：キド.
    /// </summary>
    public class ShEnemy_Boss_0006 : ShEnemyBossObject
    {
        /// <summary>
        /// Values written to condition: 0 while at least one sub-part has life left, 1 once both
        /// are emptied. The value 1 is also what cmdDefineValue is checked against to block
        /// sub-part damage.
        /// </summary>
        const int DEF_CHILD_NONE = 0;
        const int DEF_CHILD_INVINCIBLE = 1;

        /// <summary>
        /// Share of initialHealth given to each sub-part at begin; with initialHealth 1000 and the
        /// default 0.3, each part starts with 300.
        /// </summary>
        [SerializeField] float m_childLifeRate = 0.3f;
        /// <summary>
        /// Effect emitted where a sub-part's pool runs out; when unassigned the part is only
        /// hidden.
        /// </summary>
        [SerializeField] ShFxObject m_childDestroyFxPrefab;

        [SerializeField] Vector3 m_startPosition = new Vector3(0.0f, 0.0f, -20.0f);
        protected override Vector3 startPosition { get { return m_startPosition; } }

        //状態遷移テーブル【行動順で記載】
        ShEnemyBossObject.ActionData[] s_ActionDataTable =
        {
            ActionData.InvincibleON(),                 // 無敵ON
            ActionData.Dissolve(0.0f, 1.0f, LanbeTix.Math.Tween.EasingFunc.OutQuad),

            ActionData.ShotSetStartNode(1, "sub_A_posi"),   // A攻撃開始位置
            ActionData.ShotSetStartNode(2, "sub_B_posi"),   // B攻撃開始位置

            ActionData.Move( 3.0f, new Vector3(0.0f, 0.0f, -10.0f), LanbeTix.Math.Tween.EasingFunc.OutQuint),     // 手前まで飛んでくる
            ActionData.Wait(3.0f),
            ActionData.InvincibleOFF(),                 // 無敵OFF

            ActionData.Define(0),
            ActionData.AnimCross("standby", 0.2f),
            ActionData.Child(0, 7.0f),
            ActionData.Wait_DestoryChild(),
            ActionData.JumpCondition(1, 20),

            ActionData.Define(1),   // 分身死亡した時のみ
            ActionData.AnimCross("standby_att", 0.2f),
            ActionData.Wait(1.5f),
            ActionData.Shot(7.0f),
            ActionData.Jump(7),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),
            ActionData.Wait(),         // 攻撃終わるまで待機.
            ActionData.InvincibleON(),
            ActionData.AnimPlay("reload"),
            ActionData.Wait(3.0f),
            ActionData.InvincibleOFF(),
            ActionData.Jump(8),
        };

        //状態遷移テーブル【行動順で記載】
        ShEnemyBossObject.ActionData[] s_DeadActionDataTable =
        {
            ActionData.DeadExplosion(),        // スキル終了判定、消えるまで待機
            ActionData.Wait(3.0f),
            ActionData.Term(),  // Term確認
        };

        protected override ActionData[] actionData { get { return s_ActionDataTable; } }
        protected override ActionData[] deadActionData { get { return s_DeadActionDataTable; } }

        /// <summary>
        /// One sub-part: its visible core object, the collider that bullets are matched against,
        /// and a life pool kept apart from the boss's health. boss is stored so Damage can reach
        /// the boss's destroy effect prefab.
        /// </summary>
        class SubInfo
        {
            public int id;
            public ShEnemy_Boss_0006 boss;
            public GameObject core;
            public ShEnemyCollision collision;

            public float initialLife;
            public float life;

            public SubInfo(int id_)
            {
                id = id_;
            }

            public void SetActive(bool active)
            {
                core.SetActive(active);
                collision.gameObject.SetActive(active);
            }

            public void ResetLife()
            {
                life = initialLife;
            }

            /// <summary>
            /// Subtracts from this part's pool only. Once life is at or below zero, the destroy
            /// effect, if set, is emitted at the collider's position and scaled up by 1.2, and the
            /// part is hidden. life is not clamped, so it may go negative.
            /// </summary>
            public void Damage(float damage)
            {
                life -= damage;
                if (isLifeEmpty)
                {
                    if (null != boss.m_childDestroyFxPrefab)
                    {
                        ShFxObject fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(boss.m_childDestroyFxPrefab, collision.transform.position);
                        fx.MultiplyStartScale(1.2f);
                    }

                    SetActive(false);
                }
            }

            /// <summary>
            /// Zero counts as empty, so a part brought exactly to 0 is treated as destroyed.
            /// </summary>
            public bool isLifeEmpty { get { if (0.0f >= life) { return true; } return false; } }
        }

        protected override System.Collections.Generic.List<string> excludeMaterialContainsNames { get { return mExcludeList; } }
        private System.Collections.Generic.List<string> mExcludeList;

        List<SubInfo> mSubList;

        public override void Create()
        {
	    	// The exclusion list is filled before base.Create() runs, so the
	    	// excludeMaterialContainsNames override returns a non-null list from that call onward.
	    	mExcludeList = new System.Collections.Generic.List<string>();
	    	mExcludeList.Add("bs0006_00_");
		    mExcludeList.Add("bs0006_00_scr_");
            
            
            base.Create();

            // Index 0 is part A (sub_A, collision_sub_a) and index 1 is part B; CanShotAction
            // reads the parts by these indices.
            mSubList = new List<SubInfo>(2);
            mSubList.Add(new SubInfo(0));
            mSubList.Add(new SubInfo(1));

            mSubList[0].boss = this;
            mSubList[0].core = LanbeTix.Utility.SearchGameObjectRecursively("sub_A", transform);
            mSubList[0].collision = LanbeTix.Utility.SearchComponentRecursively<ShEnemyCollision>("collision_sub_a", transform);
            mSubList[0].collision.CalcColliderSize();

            mSubList[1].boss = this;
            mSubList[1].core = LanbeTix.Utility.SearchGameObjectRecursively("sub_B", transform);
            mSubList[1].collision = LanbeTix.Utility.SearchComponentRecursively<ShEnemyCollision>("collision_sub_b", transform);
            mSubList[1].collision.CalcColliderSize();
        }

        protected override void DoBegin()
        {
            base.DoBegin();

            for (int i = 0; i < mSubList.Count; ++i)
            {
                SubInfo info = mSubList[i];
                // Pools are sized after base.DoBegin() and reset to full, so every begin starts
                // both parts at initialHealth times m_childLifeRate.
                info.initialLife = initialHealth * m_childLifeRate;
                info.ResetLife();
            }
        }

        protected override void UpdateInner_Living()
        {

        }

        protected override void UpdateInner_Dead()
        {

        }

        protected override void OnDeadStart()
        {
        }

        protected override void OnDeadEnd()
        {
        }

        protected override void OnAnimPlay(string stateName)
        {
            //分身再生成
            if (stateName == "reload")
            {
                // Reached when the table's AnimPlay("reload") row plays that state. Both parts are
                // shown again with full pools and condition returns to 0, so it reads 1 again only
                // after both are destroyed anew.
                for (int i = 0; i < mSubList.Count; ++i)
                {
                    mSubList[i].SetActive(true);
                    mSubList[i].ResetLife();
                }

                condition = DEF_CHILD_NONE;
            }
        }

        protected override void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
        {
            // Hits on the boss's own collider never touch the sub-parts or condition.
            if(collision.enemyCollider == collider)
            {
                return;
            }

            // While cmdDefineValue equals 1, the number given to the table's Define(1) row,
            // sub-parts take no damage and condition is left as it was.
            if(DEF_CHILD_INVINCIBLE == cmdDefineValue)
            {
                return;
            }

            for (int i = 0; i < mSubList.Count; ++i)
            {
                SubInfo info = mSubList[i];

                // lastReceiveDamage goes to the first part whose collider matches. A collider
                // matching neither part still falls through to the condition update.
                if (info.collision.enemyCollider == collider)
                {
                    info.Damage(lastReceiveDamage);
                    break;
                }
            }

            // condition is recomputed after each hit that passes the checks above, and it becomes
            // 1 only when both pools are at or below zero. Example: A at 0 and B at 50 leaves
            // condition at 0.
            bool allZero = true;
            for (int i = 0; i < mSubList.Count; ++i)
            {
                if(!mSubList[i].isLifeEmpty)
                {
                    allZero = false;
                }
            }

            if(allZero)
            {
                condition = DEF_CHILD_INVINCIBLE;
            }
            else
            {
                condition = DEF_CHILD_NONE;
            }
        }


        protected override bool CanShotAction(int actionIndex)
        {
            // Index 0 is always allowed. Indices 1 and 2 match the ShotSetStartNode(1,
            // "sub_A_posi") and (2, "sub_B_posi") rows and are allowed only while part A or part B
            // still has life. Any other index is refused.
            switch(actionIndex)
            {
                case 0: //本体攻撃位置へ移動
                    {
                        return true;
                    }
                case 1: //A攻撃
                    {
                        if(false == mSubList[0].isLifeEmpty)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                case 2: //B攻撃
                    {
                        if (false == mSubList[1].isLifeEmpty)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                default:
                    {
                        break;
                    }

            }

            return false;
        }

        
    }
}

/*
 * Pooled enemy base: SetWaveEnemyData and SetActionPathAnimator must come first, then Begin scales
 * the stats, allocates UI and switches the per-frame delegate mUpdate from Update_Idle to
 * Update_Main. Each main frame moves the enemy along its action path, runs the pause and shot
 * timers, calls the subclass hook, checks range and the defence line, and advances hit effects and
 * blinking. Player bullets and special attacks enter through Damage and DamageSpAttack. These fill
 * the shared mFinalDamage record, which ReduceHealth then reads. At zero health Kill runs
 * StartDead, which installs a death delegate; Update_Dead runs it until the object returns to the
 * pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
    public abstract class ShEnemyObject : ShObject
    {
        /// <summary>
        /// ReduceHealth shows a damage popup only when at least this many seconds have passed since
        /// the previous popup; hits in between are summed into mDamageDisplayValue and shown
        /// together with the next popup.
        /// </summary>
        private const float DAMAGE_DISPLAY_SPAN = 0.25f;
        /// <summary>
        /// When hits from the same player are at least this many seconds apart, the summed popup
        /// value is reset to zero before the new hit is added.
        /// </summary>
        private const float DMAMGE_DISPLAY_CLEAR_TIME = 1f; 
		
        public int groupId { get; set; }

#region Parameter info

        /// <summary>
        /// Contact damage against a player, set in Begin to db.crash_damage × attackRatio and
        /// passed to DamageWithHitback in DoTriggerEnter.
        /// </summary>
        public float hitDamage { get; private set; }
        public bool invincible { get; set; }
        public bool pauseShot { get; set; }
        /// <summary>
        /// When true, CanDealDamage also requires the controller to report this enemy inside its
        /// damage area.
        /// </summary>
        public bool enableDamageArea = true;
        /// <summary>
        /// Offset from the wave data, added to the action path position on every
        /// UpdateActionTransform.
        /// </summary>
        public Vector3 wavePosition { get; private set; }

        /// <summary>
        /// Either the wave data's own floatArgs list (the same reference) or a fresh eight-slot
        /// list from CreateArgList.
        /// </summary>
        public List<float> argList { get; private set; }
        /// <summary>
        /// Begin sets this to null before DoBegin and invokes it after, so only a callback assigned
        /// during DoBegin runs.
        /// </summary>
        public Action beginMainCallback { get; set; }
        /// <summary>
        /// Invoked from StartDead; Begin does not clear it, so it stays assigned across reuse from
        /// the pool.
        /// </summary>
        public Action<ShEnemyObject> deadBeginCallback { get; set; }
        public Action<ShEnemyObject> deadEndCallback { get; set; }

        /// <summary>
        /// This frame's displacement, recomputed in PausableUpdate; StartDead takes the starting
        /// death speed and direction from it.
        /// </summary>
        public Vector3 move { get; private set; }
        public Vector3 moveDirecition { get; set; }
        public BoxCollider effectiveArea { get; set; }
        public bool enableCheckOutOfRange { get; set; }


        public bool isDead { get; private set;}
        /// <summary>
        /// Node in the controller's active list; ReturnToPool removes the enemy only when both this
        /// and controller are set, then nulls it.
        /// </summary>
        public LinkedListNode<ShEnemyObject> activeListNode { get; set; }
        public float sortValue {get; set;}
        public EnemyBulletType bulletType {get; set;}

        public ShEnemyActionPathAnimator actionPathAnimator {get; private set;}
        /// <summary>
        /// Multiplier on path playback in UpdateActionTransform: set to 1 by PlayActionPath, ramped
        /// or zeroed by the pause states, and set to 0 by DoKill.
        /// </summary>
        public float actionPathSpeed {get; protected set;}
        /// <summary>
        /// True when the wave's action name is "-1"; UpdateActionTransform then leaves the
        /// transform alone.
        /// </summary>
        public bool manualAction {get; private set;}
        public ShMissionWaveEnemyData waveData {get; private set;}
        public ShEnemyCollision collision {get; private set;}
        public LandeLor.Game.Common.DbBattleEnemy enemyDB {get; private set;}
        public Material bodyMaterial {get; private set;}
        public Renderer[] renderers {get; private set;}
        /// <summary>
        /// Makes DoKill run at most once per life; ResetHealth clears it.
        /// </summary>
        public bool isKilled {get; protected set;}
        public ShUIEnemyLife uiLife {get; private set;}
        public ShUIEnemyDamage uiDamage {get; private set;}

        public float attackRatio {get; private set;}
        public float lifeRatio {get; private set;}
        /// <summary>
        /// Set to 1 in Begin and applied to every base damage in MakeFinalDamage; subclasses may
        /// change it.
        /// </summary>
        public float finalDamageRatio {get; protected set;}
        /// <summary>
        /// Set through SetOverrideDamageEfficiency. When true, the fixed displayDamageEfficiency
        /// replaces the computed one for the popup, hit sound and common hit effect; the damage
        /// amount is unchanged.
        /// </summary>
        public bool overrideDisplayDamageEffeciency {get; private set;}
        public DamageEfficiency displayDamageEfficiency {get; private set;}

#endregion


#region 座標参照系

        public Vector3 position 
        {
            get { return transform.position; } 
            set { transform.position = value; } 
        }
        /// <summary>
        /// World position projected onto the y = 0 plane.
        /// </summary>
        public Vector3 groundPosition 
        { 
            get 
            { 
                Vector3 tmp = position;
                tmp.y = 0;

                return tmp;
            }
        }

        public Vector3 localPosition
        {
            get { return transform.localPosition; }
            set { transform.localPosition = value; }
        }
        public Quaternion localRotation
        {
            get { return transform.localRotation; }
            set { transform.localRotation = value; }
        }
#endregion

        /// <summary>
        /// True while a hitback delegate is installed; Update_Main invokes that delegate every
        /// frame.
        /// </summary>
        public bool isHitBacking
        {
            get
            {
                if (mHitbackAction != null)
                {
                    return true;
                }
                return false;
            }

        }

        public ShEnemyController controller { get; set; }

#region 遭遇後の状態
        /// <summary>
        /// Group data looked up by enemy id in Begin; its attackScale and lifeScale feed
        /// attackRatio and lifeRatio.
        /// </summary>
        public ShMissionEnemyGroupData questGroupData { get; private set; }
        public float initialHealth { get; private set; }
        public float prevHealth { get; private set; }
        public float currentHealth { get; private set; }
        /// <summary>
        /// Damage from the most recent ReduceHealth; StartDead compares it with prevHealth to
        /// detect overkill.
        /// </summary>
        public float lastReceiveDamage { get; private set; }
        /// <summary>
        /// Remaining fraction of health, e.g. 30 left of 120 gives 0.25; ReduceHealth clamps
        /// currentHealth at zero, so the value does not go negative.
        /// </summary>
        public float healthRate
        {
            get
            {
                return currentHealth / initialHealth;
            }
        }
        /// <summary>
        /// Zero and any negative value both count as empty.
        /// </summary>
        public bool isEmptyHealth
        {
            get
            {
                if (0 >= currentHealth) return true;
                return false;
            }
        }

        /// <summary>
        /// Needs waveData from SetWaveEnemyData; without it the enemy counts as normal, which also
        /// makes Begin use the non-boss coefficients.
        /// </summary>
        public bool isBoss
        {
            get
            {
                if (waveData == null) return false;
                return waveData.IsBoss();
            }
        }
#endregion

#region ここからメインループ

        private ShDemoTimer mHitbackTimer;
        private Action mHitbackAction;
        private Vector3 mMoveStartPosition;
        private Vector3 mMoveEndPosition;

        /// <summary>
        /// Scratch result of the latest damage calculation, overwritten on every hit. ReduceHealth
        /// and the hit effect calls read it afterwards, so MakeFinalDamage must run before them.
        /// </summary>
        private class FinalDamageInfo
        {
            public float damage;
            public DamageEfficiency efficiency;

            public ShFxObject fxCommonPrefab;
            public ShFxObject fxWeaponPrefab;
            public bool isCritical;
            /// <summary>
            /// Last critical-roll time for each player index (five slots); a critical result is
            /// reused for hits within 0.2 s.
            /// </summary>
            public float[] prevDamageTimeTable;

            public FinalDamageInfo()
            {
                prevDamageTimeTable = new float[5];
            }
        }
        FinalDamageInfo mFinalDamage;

        /// <summary>
        /// Current per-frame state: Update_Idle until Begin, Update_Main while alive, Update_Dead
        /// during the death sequence, then Update_Idle again.
        /// </summary>
        private Action mUpdate;
        private ShDemoTimer mUpdateTimer;

        /// <summary>
        /// Set by a successful accuracy roll in Damage; the next MakeFinalDamageFromPlayerBullet
        /// consumes it so the bonus is scored once.
        /// </summary>
        bool mAccuracyHit;

        /// <summary>
        /// Runs before Create and Begin: creates the timers, the scratch record and the five
        /// time-hit slots, and starts in the idle state.
        /// </summary>
        protected override void DoObjectAwake()
        {
            mHitbackTimer = new ShDemoTimer();
            mUpdateTimer = new ShDemoTimer();

            mFinalDamage = new FinalDamageInfo();

            mHitbackAction = null;
            mUpdate = Update_Idle;

            TimeHitInit();
        }
        /// <summary>
        /// bodyMaterial is a runtime Material made in InitializeMaterial, and Unity does not free
        /// such materials with the GameObject, so it is destroyed here after the subclass hook.
        /// </summary>
        void OnDestroy()
        {
            DoOnDestroy();
            if (null != bodyMaterial)
            {
                Destroy(bodyMaterial);
                bodyMaterial = null;
            }
        }
        protected virtual void DoOnDestroy() { }

        protected override void PausableUpdate()
        {
            // prevPosition is captured before the state delegate runs, so move holds exactly this
            // frame's displacement from path or death motion.
            prevPosition = position;
            mUpdate();
            move = position - prevPosition;
        }
        protected override void PausableInPause()
        {

        }

        /// <summary>
        /// Create requires an ShEnemyCollision in the children and at least one Renderer, because
        /// InitializeMaterial reads renderers[0].
        /// </summary>
        public override void Create()
        {
            base.Create ();
            mPauseTimer = new ShDemoTimer();
            collision = GetComponentInChildren<ShEnemyCollision>();
			collision.CalcColliderSize();
            InitializeMaterial();
            InitializeDamageBlink();
            InitializeSkinnedMeshRenderer();
        }
        void InitializeSkinnedMeshRenderer()
        {
            var renderers = GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                // Skinned meshes then keep updating their bounds even while not visible to any
                // camera.
                renderers[i].updateWhenOffscreen = true;
            }
        }
        /// <summary>
        /// Substrings of material names that keep their own material instead of the shared body
        /// material; null gives every renderer the body material.
        /// </summary>
        protected virtual List<string> excludeMaterialContainsNames
        {
            get
            {
                return null;
            }
        }
        void InitializeMaterial()
        {
            // Inactive children are included, so parts shown later also receive the body material
            // and are covered by SetDisplay and ForEachRenderes.
            renderers = GetComponentsInChildren<Renderer>(true);
            // One copy of the first renderer's shared material becomes the body material, so tints
            // set on it through _AddColor or color reach every renderer using it at once.
            bodyMaterial = new Material(renderers[0].sharedMaterial);

            for (int index = 0; index < renderers.Length; ++index)
            {
                bool isBodyMaterial = true;
                if (excludeMaterialContainsNames != null)
                {
                    for (int i = 0; i < excludeMaterialContainsNames.Count; ++i)
                    {
                        // Reading Renderer.material gives that renderer its own instance, and its
                        // name is tested against each excluded substring.
                        if (renderers[index].material.name.Contains(excludeMaterialContainsNames[i]))
                        {
                            isBodyMaterial = false;
                            break;
                        }
                    }
                }
                if (isBodyMaterial)
                {
                    renderers[index].material = bodyMaterial;
                }
            }
        }

        // 何もしない場合
        private void Update_Idle()
        {}

        // メインループ
        private void Update_Main()
        {
            // Order matters: the path transform is applied first, so the shot, subclass, range and
            // defence checks all see this frame's position. An out-of-range or defence-line exit
            // returns the object to the pool mid-update, yet the remaining steps still run this
            // frame.
            UpdateActionTransform();

            mPauseUpdate();

            UpdateShot();

            DoUpdateMain();
            CheckOutOfRange();

            TimeHitFxUpdate();

            if (mHitbackAction != null)
            {
                mHitbackAction();
            }
			mDamageBlinkUpdate();
            CheckOverrunDefenceLine();
            // The shot clock advances last, so UpdateShot in this frame used the previous total.
            UpdateTime();
        }
        void UpdateTime()
        {
            if (false == pauseShot)
            {
                // Accumulates scaled delta time only while shots are not paused, so the shot
                // interval counts unpaused time only.
                mShotUpdateTime += ShTimeBehaviour.deltaTime_Scale;
            }
        }

        public bool overranDefenceLine { get; private set; }
        void CheckOverrunDefenceLine()
        {
            // Runs only in defence mode and at most once per Begin, which resets
            // overranDefenceLine.
            if (!ShScene.Instance.isDefenceMode) return;
            if (overranDefenceLine) return;
            if (!ShEnemyController.Instance.ContainsDefenceLine(this)) return;

            // The defence status is notified before Erase returns the object to the pool; the
            // explosion effect then uses the last position.
            ShScene.Instance.defenceStatus.Overrun(this);
            overranDefenceLine = true;
            Erase();
            EmitDeadStartFx(position);
        }


        // 詳細データを流し込む
        public void SetWaveEnemyData(ShMissionWaveEnemyData wed)
        {
            // Must come before Begin, because isBoss, PlayActionPath, the pause states and
            // UpdateShot all read waveData.
            waveData = wed;
            wavePosition = wed.offset;
            argList = wed.floatArgs;
        }

        // 倒される/敵の登場から始める
        public virtual void Begin(LandeLor.Game.Common.DbBattleEnemy db)
        {
            // Requires SetWaveEnemyData and SetActionPathAnimator beforehand and a non-null
            // controller, because PlayActionPath reads waveData and the animator and
            // UpdateActionTransform reads controller.
            enemyDB = db;

            // EnemyGroupDB取得
            ShMissionEnemyGroupData enemyGroup = LanbeTix.SingletonBehaviour<ShMissionEventController>.Instance.GetEnemyGroupInfo(db.id);
            if (questGroupData != enemyGroup)
            {
                questGroupData = enemyGroup;
            }

            // アイコンのサイズ取得(ボス/ザコ)
            float iconSizeRatio = 1.0f;
            // Boss and normal enemies each take their own HP and attack coefficients from the
            // sortie data.
            float iconAttackRatio = 1.0f;
            if (isBoss)
            {
                 iconSizeRatio = Database.Instance.school.sortieData.bossHpUpCoef;
                 iconAttackRatio = Database.Instance.school.sortieData.bossAtkUpCoef;
            }
            else
            {
                 iconSizeRatio = Database.Instance.school.sortieData.enemyHPUpCoef;
                 iconAttackRatio = Database.Instance.school.sortieData.enemyAtkUpCoef;

            }
            // Example: enemyAttackScale 1, group attackScale 1.2 and bossAtkUpCoef 1.5 give
            // attackRatio 1.8, so crash_damage 100 becomes hitDamage 180.
            attackRatio = Database.Instance.battle.enemyAttackScale * questGroupData.attackScale * iconAttackRatio;
            // Example: db.life 1000 with factors 1, 1 and 2 gives initialHealth 2000.
            lifeRatio = Database.Instance.battle.enemyLifeScale * questGroupData.lifeScale * iconSizeRatio;
            finalDamageRatio = 1f;

            overrideDisplayDamageEffeciency = false;
            displayDamageEfficiency = DamageEfficiency.Normal;

            hitDamage = db.crash_damage * attackRatio;
            initialHealth = db.life * lifeRatio;
            // Sets current and previous health to the initial value and clears isKilled, so a
            // reused pooled object can die again.
            ResetHealth();

            moveDirecition = Vector3.forward;

            gameObject.SetActive(true);
            // Moves the collision back to layer 14 and clears isDead, so hits register again.
            SetDead(false);
            invincible = false;
            pauseShot = false;
            beginMainCallback = null;
            deadEndCallback = null;

            // dispScale is a percentage: 150 gives a uniform scale of 1.5.
            Vector3 scale = Vector3.one * ((float)db.dispScale / 100f);
            transform.localScale = scale;

            // Clears any blink or death tint left from a previous use of this pooled object.
            ResetColor();

            uiLife = LanbeTix.SingletonBehaviour<ShUIController>.Instance.AllocEnemyLife(this);
            // The allocated gauge is kept separately because ChangeLifeUI may replace uiLife
            // later; ReturnUI frees only this one.
            mAllocedUILife = uiLife;
            // Flag bit 2 hides the life gauge; MakeFinalDamage also forces damage to zero for the
            // same bit.
            if(EnemyFlags1.HasFlag(enemyDB.flags1, 2))
            {
                uiLife.SetDisplay(false);
            }
            uiDamage = LanbeTix.SingletonBehaviour<ShUIController>.Instance.AllocEnemyDamage(this);

            DoBegin();

            if (beginMainCallback != null)
            {
                beginMainCallback();
            }

            // Runs after DoBegin and the callback. It resets the shot and pause timers, starts the
            // path and places the enemy at its first path position.
            PlayActionPath();

            // The main loop is installed only after all state above is set.
            mUpdate = Update_Main;

            // The next displayed hit then starts a fresh popup total, whichever player lands it.
            mPrevDisplayPlayer = null;
            overranDefenceLine = false;
        }

        /// <summary>
        /// Only x and z are tested. Leaving effectiveArea's bounds on either axis returns the
        /// object straight to the pool, with no death effects, score or drops.
        /// </summary>
        void CheckOutOfRange()
        {
            if (false == enableCheckOutOfRange)
            {
                return;
            }
            if(null == effectiveArea)
            {
                return;
            }

            bool isOutOfRadius = false;

            if(false == LanbeTix.Utility.IsRanged(transform.position.x, effectiveArea.bounds.min.x, effectiveArea.bounds.max.x))
            {
                isOutOfRadius = true;
            }
            if(false == LanbeTix.Utility.IsRanged(transform.position.z, effectiveArea.bounds.min.z, effectiveArea.bounds.max.z))
            {
                isOutOfRadius = true;
            }

            if(isOutOfRadius)
            {
                ReturnToPool();
            }
        }

        /// <summary>
        /// Keeps a pooled enemy from running its main loop before its next Begin.
        /// </summary>
        public void ResetPreAppear()
        {
            mUpdate = Update_Idle;
        }

        private ShUIEnemyLife mAllocedUILife;

#endregion

#region 制御

        /// <summary>
        /// Shared exit path: frees the UI, marks the object unused, deactivates it and removes it
        /// from the active list; it does not reset mUpdate.
        /// </summary>
        protected void ReturnToPool()
        {
            ReturnUI();
            use = false;
            gameObject.SetActive(false);

            if ( (null != controller) && (null != activeListNode) )
            {
                controller.DeactiveFromList(this);
                activeListNode = null;
            }

        }
        /// <summary>
        /// プールへの返却 (プールの FreeAll から)
        /// </summary>
        public override void Free()
        {
            ReturnToPool();
        }

        public void ReturnFromCutScene()
        {
            // With worldPositionStays false the local transform values are kept under the pool
            // parent.
            transform.SetParent(poolParent, false);
            ReturnToPool();
        }

        // 位置
        public void SetPosition(Vector3 worldPosi)
        {
            transform.position = worldPosi;
        }

        // 画面内に入っているか
        protected bool CheckInViewport()
        {	
            // The collider bounds corners are scaled by localScale and offset by position, then
            // projected through the character camera. The method returns true only when none of
            // the four edge tests falls outside the 0..1 viewport range.
            var minWorldPosition = position + Vector3.Scale(collision.colliderBounds.min, transform.localScale);
            var maxWorldPosition = position + Vector3.Scale(collision.colliderBounds.max, transform.localScale);
            var minViewportPosition = LanbeTix.SingletonBehaviour<ShCameraManager>.Instance.characterCamara.WorldToViewportPoint(maxWorldPosition);
            var maxViewportPosition = LanbeTix.SingletonBehaviour<ShCameraManager>.Instance.characterCamara.WorldToViewportPoint(minWorldPosition);
            
            if (minViewportPosition.x < 0f) return false;
            if (maxViewportPosition.x > 1f) return false;
            if (maxViewportPosition.y > 1f) return false;
            if (minViewportPosition.y < 0f) return false;
            return true;
        }

        protected bool CanDealDamage()
        {
            // Checks run in order, and the first failing one blocks damage.
            if (ShScene.isPaused) return false;

            if (invincible) return false; // 無敵状態

            // While the special shot is playing, an enemy at zero health can still be hit, so a
            // vetoed Kill gets another chance; otherwise zero health blocks further damage.
            if ((false == LanbeTix.SingletonBehaviour<ShPlayerSpShotController>.Instance.isPlaying) && isEmptyHealth)
            {
                return false; // 体力0
            }

            if(ShPlayerController.Instance.isLivingEmpty)
            {
                return false; // プレーヤーが全滅している
            }

            if(enableDamageArea && !ShEnemyController.Instance.ContainsDamageArea(this))
            {
                return false; // ダメージエリア外
            }

            return true;
        }
        public void DamageSpAttack(ShPlayer player, float damage, Vector3 hitPosition)
        {
            // A blocked special attack is dropped silently, with no accuracy roll.
            if (false == CanDealDamage())
            {
                return;
            }

            OnPreDirectDamage(player);

            // Passing isSpAttack as true lets flag bit 8 zero the damage; no weapon hit effect
            // prefab is given.
            MakeFinalDamage(player.GetWeaponAttr(), damage, null, player, true);

            // isCritical keeps its value from the last bullet hit, so it is cleared here to keep
            // special-attack popups non-critical.
            mFinalDamage.isCritical = false; // クリティカルはしない

            // This path calls Kill without DropItem, unlike both bullet paths.
            ReduceHealth(player);
            if (isEmptyHealth)
            {
                Kill(player);
            }

            OnPostDirectDamage(player);

            return;
        }
        protected virtual void OnPreDirectDamage(ShPlayer player)
        {
        }
        protected virtual void OnPostDirectDamage(ShPlayer player)
        {
        }

        protected virtual void OnPreBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
        {
        }
        protected virtual void OnPostBulletDamage(ShBulletObjectPlayer bullet, Collider collider)
        {
        }

        /// <summary>
        /// Returns false when damage is blocked or the accuracy roll misses, and true once the hit
        /// has been processed, even when the resulting damage is zero.
        /// </summary>
        public virtual bool Damage(ShBulletObjectPlayer playerBullet, Vector3 hitPosition, Collider collider_)
        {
            mAccuracyHit = false;

            if (false == CanDealDamage()) // 無敵状態
            {
                return false;
            }
            // Flag bit 32 turns on the per-hit accuracy roll.
            if (EnemyFlags1.HasFlag(enemyDB.flags1, 32))
            {
                if(false == CheckAccuracyHit(playerBullet.player))
                {
                    return false;
                }
            }

            OnPreBulletDamage(playerBullet, collider_);

            // The weapon's hit type selects one-shot damage or continuous per-frame damage; any
            // other value is handled as continuous.
            HitProcType procType = playerBullet.player.weapon.hitProcType;
            switch(procType)
            {
            case HitProcType.Bullet:
                Damage_Bullet(playerBullet, hitPosition);
                break;

            case HitProcType.Time_Near:
            default:
                Damage_Time(playerBullet, hitPosition);
                break;
            }

            OnPostBulletDamage(playerBullet, collider_);

            return true;
        }
        bool CheckAccuracyHit(ShPlayer player)
        {
            // With flag bit 16, a player off the center form line always misses.
            int flags1 = enemyDB.flags1;
            if (EnemyFlags1.HasFlag(flags1, 16))
            {
                if (false == player.isCenterFormLine)
                {
                    return false;
                }
            }
            LandeLor.Game.Common.DbBattleConfig config = ShScene.battleDb.config;
            float accuracyMin = config.accuracyMin;
            float accuracyMax = config.accuracyMax;
            float PAccuracy = Mathf.Clamp(player.status.accuracy, accuracyMin, accuracyMax);
            // Maps the clamped accuracy onto 0..1 between the configured minimum and maximum.
            float rateAccuracyMinMax = (PAccuracy - accuracyMin) / (accuracyMax - accuracyMin);
            // Example: accuracyMin 0, accuracyMax 100 and player accuracy 75 give 0.75; with hit
            // rates 5000..9000 the threshold becomes 8000.
            int hitRateMax = (int)Mathf.Lerp(config.accuracyHitMinRate, config.accuracyHitMaxRate, rateAccuracyMinMax);
            // Random.Range with int arguments excludes the upper bound, so check lies in 0..9999;
            // with a threshold of 8000 the hit lands when check < 8000, an 80 % chance.
            int check = UnityEngine.Random.Range(0, 10000);
            if(check >= hitRateMax)
            {
                // 命中判定失敗
                return false;
            }
            mAccuracyHit = true;
            return true;
        }

        void Damage_Time(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
            if (isDead)
            {
                return;
            }

            //ユニットのやられ判定
            ShEnemyObject.TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];
            // An idle slot (no hit for more than 3 frames) starts a new contact. A repeat hit from
            // the same bullet continues the contact. A different bullet from the same player
            // restarts it with a new start time and effect.
            if (timeHitInfo.IsElapsed())
            {
                TimeHitBegin(playerBullet, hitPosition);
            }
            else if (timeHitInfo.bulletInstID == playerBullet.GetInstanceID())
            {
                TimeHitContinue(playerBullet, hitPosition);
            }
            else
            {
                TimeHitBegin(playerBullet, hitPosition);
            }
        }

		/// <summary>
		/// One TimeHitInfo per player index 0..4, created once in Awake and reused.
		/// </summary>
		List<TimeHitInfo> mTimeHitInfoList;
		private void TimeHitInit()
		{
			mTimeHitInfoList = new List<TimeHitInfo>(5);
			for (int i = 0; i < 5; ++i)
			{
				mTimeHitInfoList.Add( new TimeHitInfo());
			}
		}
		/// <summary>
		/// Records this hit's frame and time, shifts the old time into prevTime, and stores the
		/// bullet's instance id for continuation checks.
		/// </summary>
		void TimeHitUpdateInfo(ShBulletObjectPlayer playerBullet)
		{
			TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];
			timeHitInfo.frame = ShTimeBehaviour.frame;
			timeHitInfo.prevTime = timeHitInfo.time;
			timeHitInfo.time = ShTimeBehaviour.time;
			timeHitInfo.bulletInstID = playerBullet.GetInstanceID();
		}
        void TimeHitBegin(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
            TimeHitUpdateInfo(playerBullet);
            ShEnemyObject.TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];
            // prevTime equals startTime here; TimeHitDamage uses one frame's delta on a begin,
            // because there is no earlier time to subtract.
            timeHitInfo.startTime = ShTimeBehaviour.time;
            timeHitInfo.prevTime = timeHitInfo.startTime;
            
            // Damage is applied first, so if it kills the enemy TimeHitFxEmit returns early on
            // isDead, while the common hit effect below is still emitted.
            TimeHitDamage(playerBullet, hitPosition, true);
            TimeHitFxEmit(playerBullet, hitPosition);
            EmitCommonHitFx(mFinalDamage.fxCommonPrefab, hitPosition);
        }

        void TimeHitContinue(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
            TimeHitUpdateInfo(playerBullet);
            TimeHitDamage(playerBullet, hitPosition, false);

            TimeHitFxContinue(playerBullet, hitPosition);
        }
		/// <summary>
		/// Continuous damage equals distance power × seconds since this slot's previous hit, e.g.
		/// previous hit at 3.00 and current hit at 3.05 give 0.05 × power.
		/// </summary>
		void TimeHitDamage(ShBulletObjectPlayer playerBullet, Vector3 hitPosition, bool isBegin)
        {
			TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];
            
            float timeDiff = timeHitInfo.time - timeHitInfo.prevTime;

            // The first hit of a contact, or a slot never damaged yet, uses one frame's
            // pause-scaled delta as the time step.
            if(timeHitInfo.prevDamageFrame < 0 || isBegin)
            {
                timeDiff = ShTimeBehaviour.deltaTime_PauseScale;
            }
            else if(timeHitInfo.prevDamageFrame == timeHitInfo.frame)
            {
                // A second continuous hit from the same player in the same frame is ignored, so
                // damage accrues at most once per frame per player.
                return;
            }
            timeHitInfo.prevDamageFrame = timeHitInfo.frame;

			MakeFinalDamageFromPlayerBullet(playerBullet, timeDiff);
            BeginDamageBlink();

            // Running total for the contact; only Clear resets it.
            timeHitInfo.totalDamage += mFinalDamage.damage;

            // The common hit effect appears only when ReduceHealth showed a popup, so the effect
            // rate follows the popup span.
            if (ReduceHealth(playerBullet.player))
            {
                // 体力表示をしたときのみエフェクトを表示させる。(xapp - 2316)
                EmitCommonHitFx(mFinalDamage.fxCommonPrefab, hitPosition);
            }

            if (isEmptyHealth)
            {
                // Drops are placed before Kill, while the enemy's state is still that of the
                // living enemy.
                DropItem(playerBullet.player);
                Kill(playerBullet.player);
            }
        }
        void TimeHitFxEmit(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
            if (isDead)
            {
                return;
            }

			TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];
            
            if(null != timeHitInfo.hitFx)
            {
                timeHitInfo.hitFx.Kill();
            }

            // Any previous effect for this slot is killed first; Emit may return null, which
            // leaves the slot without an effect.
            timeHitInfo.hitFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(playerBullet.prefabHit, hitPosition, 0f, false, true);
            if(null == timeHitInfo.hitFx)
            {
                return;
            }

            Vector3 dir = playerBullet.moveDirection;
            dir.y = 0f;
            
            // Angle is in degrees. For dir (1,0,0) it is 90, negated to −90, and AngleAxis(−90,
            // down) turns forward toward +x; for negative x the sign stays positive and the effect
            // turns toward −x. The effect therefore faces the bullet's horizontal travel.
            float rad = Vector3.Angle(Vector3.forward, dir);
            if(dir.x > 0f)
            {
               rad *= -1f;
            }


            timeHitInfo.hitFx.transform.localRotation = Quaternion.AngleAxis(rad, Vector3.down);
        }

        /// <summary>
        /// A continuing contact moves the existing effect to the latest hit point instead of
        /// emitting a new one.
        /// </summary>
        void TimeHitFxContinue(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
			TimeHitInfo timeHitInfo = mTimeHitInfoList[playerBullet.player.index];

            if(null == timeHitInfo.hitFx)
            {
                return;
            }
            timeHitInfo.hitFx.transform.position = hitPosition;
        }
        /// <summary>
        /// Called from Update_Main and StartDead. It stops the effects of slots idle for more than
        /// 3 frames, or of every used slot once the enemy is dead.
        /// </summary>
        void TimeHitFxUpdate()
        {
            for(int i = 0; i < mTimeHitInfoList.Count; ++i)
            {
                TimeHitInfo ti = mTimeHitInfoList[i];
                // A bullet id of 0 marks a cleared, unused slot.
                if(0 == ti.bulletInstID)
                {
                    continue;
                }

                if(ti.IsElapsed() || isDead)
                {
                    TimeHitFxStop(ti);
                }
            }
        }

        void TimeHitFxStop(TimeHitInfo thi)
        {
            // The slot is cleared only when it holds an effect; a slot without one keeps its ids
            // and is checked again on the next update.
            if(null != thi.hitFx)
            {
                thi.hitFx.Kill();
                thi.Clear();
            }
        }

        void Damage_Bullet(ShBulletObjectPlayer playerBullet, Vector3 hitPosition)
        {
            // A negative time step tells MakeFinalDamageFromPlayerBullet to use the full distance
            // power without time scaling.
            MakeFinalDamageFromPlayerBullet(playerBullet, -1f);

            ReduceHealth (playerBullet.player);
            if (isEmptyHealth)
            {
                DropItem(playerBullet.player);
                Kill (playerBullet.player);
            }
            else
            {
                // The hit effects and blink run only when the enemy survives; a kill relies on the
                // death effects instead.
                EmitHitFx(hitPosition, mFinalDamage.fxCommonPrefab, mFinalDamage.fxWeaponPrefab);
            }
        }

        /// <summary>
        /// Final damage = base × finalDamageRatio × attribute efficiency × spDamageRatio. Example:
        /// base 200, ratio 1, efficiency 1.5 and spDamageRatio 1 give 300.
        /// </summary>
        void MakeFinalDamage(int wep_attr, float baseDamage, ShFxObject weaponHitFxPrefab, ShPlayer player, bool isSpAttack)
        {
            bool isForceZero = false;
            int enemyAttr = enemyDB.GetAttrEff(wep_attr);
            int flags1 = enemyDB.flags1;
            // Flag bit 2 always zeroes damage, bit 16 zeroes it for players off the center line,
            // and bit 8 zeroes it for special attacks.
            if (EnemyFlags1.HasFlag(flags1, 2))
            {
                isForceZero = true;
            }
            if (EnemyFlags1.HasFlag(flags1, 16) && player != null)
            {
                if (false == player.isCenterFormLine)
                {
                    isForceZero = true;
                }
            }
            if (isSpAttack && EnemyFlags1.HasFlag(flags1, 8))
            {
                isForceZero = true;
            }


            if (isForceZero)
            {
                baseDamage = 0;
                // The forced attribute −2 also drives the efficiency used for the multiplier,
                // popup and effects.
                enemyAttr = -2;
            }

            baseDamage *= finalDamageRatio;

            float eff = Database.Instance.battle.GetDamageEfficiency(enemyAttr);
            float finalDamage = baseDamage * eff;
            finalDamage *= ShPlayerController.Instance.spDamageRatio;

            mFinalDamage.damage = finalDamage;
            // This controller-wide switch zeroes the applied damage, but the efficiency and
            // effects are still computed from the attribute.
            if (ShEnemyController.Instance.forceZeroDamage)
            {
                mFinalDamage.damage = 0;
            }

            if(overrideDisplayDamageEffeciency)
            {
                mFinalDamage.efficiency = displayDamageEfficiency;
            }
            else
            {
                // The enum value is the attribute plus 3, so the forced attribute −2 gives enum
                // value 1.
                mFinalDamage.efficiency = (DamageEfficiency)(enemyAttr + 3);
            }

            mFinalDamage.fxCommonPrefab = LanbeTix.SingletonBehaviour<ShFxController>.Instance.GetHitCommonFxPrefab(mFinalDamage.efficiency);
            // For the two weakest efficiencies, an enemy-specific invalid-hit effect replaces the
            // common one when InvalidHitFxType is positive.
            if (DamageEfficiency.VeryBad == mFinalDamage.efficiency
             || DamageEfficiency.Bad == mFinalDamage.efficiency)
            {
                if (0 < enemyDB.InvalidHitFxType)
                {
                    mFinalDamage.fxCommonPrefab = LanbeTix.SingletonBehaviour<ShFxController>.Instance.GetInvalidFxPrefab(enemyDB.InvalidHitFxType);
                }
            }

            mFinalDamage.fxWeaponPrefab = weaponHitFxPrefab;
        }
        void MakeFinalDamageFromPlayerBullet(ShBulletObjectPlayer playerBullet, float timeDiff)
        {
            ShPlayerWeapon weapon = playerBullet.player.weapon;

            bool resultIsCritical = false;

            // The critical result is rolled at most once per 0.2 s per player. Example: a roll at
            // 5.00 is reused for hits at 5.05 and 5.15, and a hit at 5.20 rolls again. The table
            // starts at zero.
            if (LanbeTix.TimeWrapper.time - mFinalDamage.prevDamageTimeTable[playerBullet.player.index] >= 0.2f)
            {
                mFinalDamage.isCritical = playerBullet.player.status.CheckCritical();
                mFinalDamage.prevDamageTimeTable[playerBullet.player.index] = LanbeTix.TimeWrapper.time;
            }
            resultIsCritical = mFinalDamage.isCritical;

            float baseDamage = 0f;
            // 時間経過タイプの場合、時間差分を計算する(Ex.レーザ兵器(Xapp-2462))
            if (0.0 > timeDiff)
            {
                // A negative time step marks a one-shot bullet hit, which takes the whole
                // distance-scaled power.
                baseDamage = playerBullet.CalcDistancePower(position, resultIsCritical);
            }
            else
            {
                baseDamage = playerBullet.CalcDistancePower(position, resultIsCritical);
                // A continuous hit scales the power by elapsed seconds, e.g. power 400 over 0.05 s
                // gives 20.
                baseDamage *= timeDiff;
            }

            this.MakeFinalDamage(playerBullet.player.GetWeaponAttr(), baseDamage, playerBullet.prefabHit, playerBullet.player, false);

            if (mAccuracyHit)
            {
                // The flag is consumed here, so one accuracy roll yields at most one bonus.
                mAccuracyHit = false;
                ScoreAccuracyHit(playerBullet.player);
            }
        }
        void ScoreAccuracyHit(ShPlayer player)
        {
            int flags1 = enemyDB.flags1;
            if (false == EnemyFlags1.HasFlag(flags1, 64))
            {
                return;
            }
            // ボーナス
            LandeLor.Game.Common.DbBattleConfig config = ShScene.battleDb.config;

            // Example: damage 250 with accuracyBonusRatio 2000 gives (int)(250 × 2000 / 10000) =
            // 50; results below zero are raised to 0.
            int bonusScore = (int)(mFinalDamage.damage * config.accuracyBonusRatio / 10000f);
            bonusScore = Mathf.Max(0, bonusScore);

            ShScene.Instance.record.AddScore(player, player.MakeScoreWithBonus(bonusScore));

            ShUIScoreBonus uiScoreBonus = LanbeTix.SingletonBehaviour<ShUIController>.Instance.AllocScoreBonus();
            if (null != uiScoreBonus)
            {
                uiScoreBonus.Show(player, bonusScore);
            }
        }

        /// <summary>
        /// A null player, as in contact kills from DoTriggerEnter, drops nothing; otherwise both an
        /// item drop and an energy drop are requested.
        /// </summary>
        public void DropItem(ShPlayer player)
        {
            if (null == player)
            {
                return;
            }
            LanbeTix.SingletonBehaviour<ShDropItemController>.Instance.DropItem(this, player, position);
            LanbeTix.SingletonBehaviour<ShDropItemController>.Instance.DropEnergy(this, player, position);
        }

        public void EmitHitFx(Vector3 position, ShFxObject commonPrefab, ShFxObject weaponPrefab)
        {
            EmitCommonHitFx(commonPrefab, position);
            EmitWeaponHitFx(weaponPrefab, position);
			BeginDamageBlink();
        }
        public void EmitWeaponHitFx(ShFxObject weaponFxPrefab, Vector3 posi)
        {
            // The weapon effect is placed one unit above the hit point.
            ++posi.y;
            LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(weaponFxPrefab, posi, 0f, false, true);
        }
        private void EmitCommonHitFx(ShFxObject prefab, Vector3 posi)
        {
            // The common effect sits 0.2 above the hit point with a random rotation between 0 and
            // 180, and its time is recorded.
            posi.y += 0.2f;
            LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(prefab, posi, 180.0f * UnityEngine.Random.value, true, true);
            mPrevCommonHitFxTime = Time.time;
        }

        Action mDamageBlinkUpdate;
        int mDamageBlinkCount;
		private void InitializeDamageBlink()
		{
			mDamageBlinkUpdate = DamageBlink_Idle;
		}
		/// <summary>
		/// The first call only counts; the second (count 2) clears the white add-color and moves on
		/// to the cooldown state.
		/// </summary>
		private void DamageBlink_Exec()
		{
			mDamageBlinkCount ++;
			if(2 > mDamageBlinkCount)
			{
				return;
			}
            
			mDamageBlinkCount = 0;
			mDamageBlinkUpdate = DamageBlink_Exec2;
            bodyMaterial.SetColor("_AddColor", new Color(0, 0, 0, 0));
		}
		private void DamageBlink_Exec2()
		{
			mDamageBlinkCount ++;
			if(2 > mDamageBlinkCount)
			{
				return;
			}
			// Two more updates pass before the blink returns to idle and can start again.
			mDamageBlinkCount = 0;
			mDamageBlinkUpdate = DamageBlink_Idle;
		}
		private void DamageBlink_Idle()
		{
		}

		/// <summary>
		/// Ignored unless the blink is idle. The white add-color then stays for two main updates,
		/// followed by two updates of cooldown.
		/// </summary>
		private void BeginDamageBlink()
		{
			if(DamageBlink_Idle != mDamageBlinkUpdate)
			{
				return;
			}
			mDamageBlinkUpdate = DamageBlink_Exec;
			mDamageBlinkCount = 0;
            bodyMaterial.SetColor("_AddColor", new Color(1, 1, 1, 0));
		}

        public void EmitDeadStartFx(Vector3 position)
        {
            // fxScale is a percentage: 150 multiplies the effect's start scale by 1.5.
            ShFxObject fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(FxID.Enemy_ExpCmn01, position, false);
            fx.SetStartRotation(180.0f * UnityEngine.Random.value);
            var effectScale = enemyDB.fxScale * (1.0f / 100.0f);
            fx.MultiplyStartScale(effectScale);
        }
        public void EmitDeadEndFx(Vector3 position)
        {
            LanbeTix.SingletonBehaviour<ShFxController>.Instance.EmitParticle(FxID.Exp_S, position, 180.0f * UnityEngine.Random.value, false);
        }

        public void Kill(ShPlayer killPlayer)
        {
            // The special-shot controller can veto a kill; health stays as reduced, so a later hit
            // can still kill.
            if (LanbeTix.SingletonBehaviour<ShPlayerSpShotController>.Instance.CanKillEnemy() == false)
            {
                return;
            }
            if(isKilled)
            {
                return;
            }

            isKilled = true;
            DoKill(killPlayer);
        }

        /// <summary>
        /// Default death handling: scores the kill, empties the gauge and health, stops path
        /// playback, and starts the death sequence.
        /// </summary>
        protected virtual void DoKill(ShPlayer killPlayer)
        {
            ApplyKilledPlayerParam(killPlayer);
            // LifeUI 非表示
            if (null != uiLife)
            {
                uiLife.SetLifeRate(0f);
            }

            currentHealth = 0f;
            actionPathSpeed = 0f;
            StartDead();
        }

        public void Erase()
        {
            ReturnToPool();
        }

        /// <summary>
        /// Frees only the gauge allocated in Begin; a gauge set through ChangeLifeUI without that
        /// allocation is left alone.
        /// </summary>
        public void ReturnUI()
        {
            if(null != mAllocedUILife)
            {
                mAllocedUILife.Free();
                mAllocedUILife = null;
                this.uiLife = null;
            }
            if (null != uiDamage)
            {
                uiDamage.Free();
                uiDamage = null;
            }
        }

#endregion

#region ヘルスパラメータ制御


        public float GetLifeRate()
        {
            return currentHealth / initialHealth;
        }

        /// <summary>
        /// The collision moves to layer 30 when dead and to layer 14 when alive; isDead is updated
        /// even without a collision object.
        /// </summary>
        public void SetDead(bool dead)
        {
            if (null != collision)
            {
                if(dead)
                {
                    collision.gameObject.layer = 30;
                }
                else
                {
                    collision.gameObject.layer = 14;
                }
            }
            isDead = dead;
        }



#endregion

        /// <summary>
        /// Assumes the collider's object has an ShPlayer. When the hitback reports true, the enemy
        /// kills itself with no player, so no score or drops are credited.
        /// </summary>
        protected virtual void DoTriggerEnter(Collider collider)
        {
            // 体当たり
            ShPlayer p = collider.gameObject.GetComponent<ShPlayer>();
            if (p.DamageWithHitback (hitDamage, this) == true)
            {
                Kill(null); // 敵から死亡する
            }
        }

        /// <summary>
        /// Only colliders on layer 13 are forwarded to DoTriggerEnter.
        /// </summary>
        public void OnTriggerEnter(Collider collider)
        {
            // レイヤー指定
            if (collider.gameObject.layer != 13)
            {
                return;
            }
            DoTriggerEnter(collider);
        }

        /// <summary>
        /// Replaces any wave list with eight slots holding PositiveInfinity until SetArg overwrites
        /// them.
        /// </summary>
        public void CreateArgList()
        {
            argList = new List<float>(8);
            for (int i = 0; i < 8; ++i)
            {
                argList.Add(Single.PositiveInfinity);
            }   
        }

        public void SetArg(int index, float value)
        {
            argList[index] = value;
        }

        protected void ApplyKilledPlayerParam(ShPlayer player)
        {
            // A null killer, as in a contact kill, adds no score or kill count.
            if (null == player)
            {
                return;
            }

            ShScene.Instance.record.AddScore(player, player.MakeScoreWithBonus(enemyDB.baseScore));
            ShScene.Instance.record.AddKillCount(player, this);
        }
        
        
        
#region 体力ゲージと残り体力
        //-----------------------------------------------------------------
        // 体力ゲージと残り体力
        //-----------------------------------------------------------------

        bool IsDisplayDamagePlayer(ShPlayer player)
        {
            // A popup is shown only for a controllable player, and only while a damage UI is
            // allocated.
            if (null == player)
            {
                return false;
            }
            if (false == player.controlable)
            {
                return false;
            }
            if (null == uiDamage)
            {
                return false;
            }
            return true;
        }

        void ClearDisplayDamageInfo()
        {
            // Restarts the popup window from now and empties the running total and critical mark.
            mPrevDamageDisplayTime = LanbeTix.TimeWrapper.time;
			mDamageDisplayValue = 0f;
            mIsDisplayCritical = false;
        }

        /// <summary>
        /// Applies mFinalDamage.damage, updates the gauge and the damage record, and returns true
        /// only when a damage popup was shown during this call.
        /// </summary>
        protected bool ReduceHealth(ShPlayer player)
        {
            lastReceiveDamage = mFinalDamage.damage;
            prevHealth = currentHealth;
            currentHealth -= mFinalDamage.damage;

            if (0f > currentHealth)
            {
                currentHealth = 0;
            }

            // 体力ゲージのUI変更
            if(uiLife != null) uiLife.ChangeLifeRate(healthRate);

            // 敵に与えたダメージ
            ShScene.Instance.record.AddDealtTotalDamage(player, mFinalDamage.damage);
            
            if (IsDisplayDamagePlayer(player))
            {
                // passedTime is measured from the previous popup before any reset below.
                float passedTime = LanbeTix.TimeWrapper.time - mPrevDamageDisplayTime;
                // When the player changes, the totals are cleared but passedTime keeps its older
                // value, so the new player's first hit usually shows at once.
                if (mPrevDisplayPlayer != player)
                {
                    ClearDisplayDamageInfo();
                    mPrevDisplayPlayer = player;
                }
                else
                {
                    if (passedTime >= ShEnemyObject.DMAMGE_DISPLAY_CLEAR_TIME)
                    {
                        mDamageDisplayValue = 0;
                    }
                }

                if (mFinalDamage.isCritical)
                {
                    mIsDisplayCritical = true;
                }
                mDamageDisplayValue += mFinalDamage.damage;

                // Trace for one player: popup at 10.0; a hit at 10.1 (0.1 < 0.25) is only summed;
                // a hit at 10.3 (0.3 s) shows both hits together.
                if (passedTime < DAMAGE_DISPLAY_SPAN)
                {
                    return false;
                }
                // The hit sound plays only when the enemy survives the hit.
                if (false == isEmptyHealth)
                {
                    ShSound.PlaySE_Hit(mFinalDamage.efficiency);
                }
                uiDamage.Show((int)mDamageDisplayValue, mFinalDamage.efficiency, mIsDisplayCritical);
                
                ClearDisplayDamageInfo();

                return true; // 表示したとき
            }
            return false;
        }

        public void HideUIDamage()
        {
            if (null == uiDamage)
            {
                return;
            }
            mDamageDisplayValue = 0;
            uiDamage.Hide();
        }
		
		/// <summary>
		/// Used in Begin and available for revival: restores full health, clears the last damage
		/// and allows Kill again.
		/// </summary>
		public void ResetHealth()
        {
            currentHealth = initialHealth;
            prevHealth = currentHealth;
            lastReceiveDamage = 0f;
            isKilled = false;
        }

#endregion


        public string playAnimStateName { get; private set; }

        protected abstract void DoUpdateMain();
        protected abstract void DoBegin();

        public void PlayAnim(string stateName)
        {
            // The requested state name is recorded, and a new play or crossfade clears the paused
            // flag.
            playAnimStateName = stateName;

            PlayAnimInner(stateName);
            pausedAnim = false;
        }

        public void StopAnim()
        {
            StopAnimInner();
        }

        public void CrossAnim(string stateName, float transitionDuration)
        {
            playAnimStateName = stateName;

            CrossAnimInner(stateName, transitionDuration);

            pausedAnim = false;
        }


        protected abstract void PlayAnimInner(string stateName);
        protected abstract void StopAnimInner();
        protected abstract void PauseAnimInner(bool paused);

        // アニメーションのループ直前に発生する
        protected abstract void ActionPathAnimLoopInner();

        protected virtual void CrossAnimInner(string stateName, float transitionDuration)
        {

        }

        public bool pausedAnim { get; private set; }
        /// <summary>
        /// Forwards to the subclass only when the paused state actually changes.
        /// </summary>
        public void PauseAnim(bool paused)
        {
            if (pausedAnim != paused)
            {
                pausedAnim = paused;
                PauseAnimInner(paused);
            }
        }


        #region Appear時にデータ設定されるモノの初期化

        public void ResetTransform()
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }
        public void ResetColor()
        {
            // Clears the add-color used by the blink and restores the white base color changed by
            // StartDead.
            bodyMaterial.SetColor("_AddColor", new Color(0.0f, 0.0f, 0.0f, 0.0f));
            bodyMaterial.color = Color.white;
        }
        #endregion

        #region 編成制御と一時停止制御
        //-----------------------------------------------------------------
        // 編成制御
        //-----------------------------------------------------------------

        // 編成画面
        public void ToFormation()
        {
            // The formation screen hides the enemy and both UI pieces; ToGame and ToPause show
            // them again.
            if (null != uiDamage)
            {
                uiDamage.SetActive(false);
            }

            if (null != uiLife)
            {
                uiLife.SetActive(false);
            }

            gameObject.SetActive(false);
        }
        // ゲーム画面
        public void ToGame()
        {
            if (null != uiDamage)
            {
                uiDamage.SetActive(true);
            }

            if (null != uiLife)
            {
                uiLife.SetActive(true);
            }

            gameObject.SetActive(true);
        }
        // ポーズ画面
        public void ToPause()
        {
            if (null != uiDamage)
            {
                uiDamage.SetActive(true);
            }

            if (null != uiLife)
            {
                uiLife.SetActive(true);
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Toggles every renderer found in InitializeMaterial, inactive children included.
        /// </summary>
        public void SetDisplay(bool displayed)
        {
            for (int i = 0; i < renderers.Length; ++i)
            {
                renderers[i].enabled = displayed;
            }
        }

        public void ChangeLifeUI(ShUIEnemyLife newUi)
        {
            // Changes the gauge that ReduceHealth and DoKill update without freeing the previous
            // one.
            uiLife = newUi;
        }

        #endregion

        #region 一時停止＆ショットの実装部

        #region 一時停止動作

        Action mPauseUpdate;
        float mPausePrevActionPathSpeed;
        ShDemoTimer mPauseTimer;

        /// <summary>
        /// Without pause info the pause logic stays idle; otherwise it watches the path time for
        /// the pause start.
        /// </summary>
        private void ResetPauseData()
        {
            if (waveData.pauseInfo == null)
            {
                this.mPauseUpdate = PauseUpdate_Idle;
            }
            else
            {
                this.mPauseUpdate = PauseUpdate_Watch;
            }
        }

        void PauseUpdate_Idle()
        {

        }
        void PauseUpdate_Watch()
        {
            ShMissionWavePauseInfo pauseInfo = waveData.pauseInfo;
            // Example: startTime 2, speed 0.5, span 1. At played time 2.02 the 0.02 overrun
            // shortens the ramp-down timer to 0.48. The path then stops for 1 s minus any overrun
            // and ramps back up over 0.5 s.
            if (actionPathAnimator.playedTime < pauseInfo.startTime)
            {
                return;
            }
            float overtime_ = actionPathAnimator.playedTime - pauseInfo.startTime;
            mPausePrevActionPathSpeed = actionPathSpeed;
            // A positive speed value is used as the ramp duration; zero or below stops the path at
            // once and skips both ramps.
            if (pauseInfo.speed > 0)
            {
                mPauseTimer.Begin(pauseInfo.speed - overtime_);
                mPauseUpdate = PauseUpdate_Start;
            }
            else
            {
                actionPathSpeed = 0f;
                mPauseTimer.Begin(pauseInfo.span - overtime_);
                mPauseUpdate = PauseUpdate_Run;
            }
        }
        void PauseUpdate_Start()
        {
            float rate = mPauseTimer.ElapsedRate01();
            // Lerps path speed from the saved value down to zero across the ramp timer.
            actionPathSpeed = Mathf.Lerp(mPausePrevActionPathSpeed, 0f, rate);
            if (mPauseTimer.IsElapsed())
            {
                // Time past the timer's target is carried into the next phase, so the total
                // duration stays aligned with the path clock.
                float overtime_ = mPauseTimer.GetElapsedTime() - mPauseTimer.targetTime;  // pauseInfo.speed;
                mPauseTimer.Begin(waveData.pauseInfo.span - overtime_);
                mPauseUpdate = PauseUpdate_Run;
            }
        }
        void PauseUpdate_Run()
        {
            if (mPauseTimer.IsElapsed() == false)
            {
                return;
            }
            // Path speed is restored to the saved value as the hold ends; with ramps,
            // PauseUpdate_End then recomputes it from zero upward.
            actionPathSpeed = mPausePrevActionPathSpeed;

            if (0 < waveData.pauseInfo.speed)
            {
                float overtime_ = mPauseTimer.GetElapsedTime() - mPauseTimer.targetTime; // pauseInfo.span;
                mPauseTimer.Begin(waveData.pauseInfo.speed - overtime_);
                mPauseUpdate = PauseUpdate_End;
            }
            else
            {
                mPauseUpdate = PauseUpdate_Idle;
            }
        }
        void PauseUpdate_End()
        {
            float rate = mPauseTimer.ElapsedRate01();
            // Lerps path speed from zero back up to the saved value across the ramp timer.
            actionPathSpeed = Mathf.Lerp(0f, mPausePrevActionPathSpeed, rate);
            if (mPauseTimer.IsElapsed())
            {
                
                mPauseUpdate = PauseUpdate_Idle;
            }
        }

        #endregion

        #region 攻撃動作

        float mLastShotTime;
        int mShotCount;
        float mShotUpdateTime;
        /// <summary>
        /// A shot fires when shots are not paused, shot info exists, the path time is valid and
        /// within 0..playLength and past startTime, the count is not exhausted, and span has
        /// elapsed on the shot clock.
        /// </summary>
        private void UpdateShot()
        {
            if (pauseShot)
            {
                return;
            }
            if (null == waveData.shotInfo)
            {
                return;
            }
            ShMissionWaveShotInfo shotInfo = this.waveData.shotInfo;

            // 行動が0を超えているか判定
            if(float.IsNaN(actionPathAnimator.playedTime)) return;

            if (actionPathAnimator.playedTime < shotInfo.startTime)
            {
                return;
            }
            if (0 <= shotInfo.count)
            {
                if (mShotCount >= shotInfo.count)
                {
                    return;
                }
            }

            if(actionPathAnimator.playedTime < 0f)
            {
                return;
            }
            if(actionPathAnimator.playedTime > actionPathAnimator.playLength)
            {
                return;
            }

            // Example: span 1.5. ResetAttackData sets the last shot to −1.5, so the first eligible
            // check fires at once; the next fires after 1.5 more seconds of shot clock.
            float dt = mShotUpdateTime - mLastShotTime;
            if (dt >= shotInfo.span)
            {
                Shot(waveData.shotInfo);
                mLastShotTime = mShotUpdateTime;
            }
        }
        private void ResetAttackData()
        {
            // The last-shot time starts at −span, so the first eligible update fires at once;
            // mShotUpdateTime itself is not reset here.
            mShotCount = 0;
            mLastShotTime = 0f;
            if (waveData.shotInfo != null)
            {
                mLastShotTime = -waveData.shotInfo.span;
            }
        }

        Transform mCurrentShotStartTform;
        /// <summary>
        /// The optional start transform is kept in a field so the targeted Attack_ methods can
        /// reuse it.
        /// </summary>
        protected void Shot(ShMissionWaveShotInfo si, Transform startTform = null)
        {
            mCurrentShotStartTform = startTform;
            ShEnemyFireObject firer = ShEnemyController.Instance.fireController.GetFire(EnemyFireType.Forward);
            ShMissionWaveShotInfo.Method method = (ShMissionWaveShotInfo.Method)si.shotMethod;
            switch (method)
            {
            case ShMissionWaveShotInfo.Method.Three_Way:
                // Three bullets with spread bounds −7 and 7; Front and any unknown method fire a
                // single bullet with no spread.
                firer.FireToForward(null, this, mCurrentShotStartTform, si.offset, (EnemyBulletType)si.bulletType, 3, -7f, 7f);
                break;
            case ShMissionWaveShotInfo.Method.Random:
                Attack_Random(si);
                break;
            case ShMissionWaveShotInfo.Method.LifeGreater_C:
                Attack_LifeGreater(si, true);
                break;
            case ShMissionWaveShotInfo.Method.LifeGreater:
                Attack_LifeGreater(si, false);
                break;
            case ShMissionWaveShotInfo.Method.LifeLess_C:
                Attack_LifeLess(si, true);
                break;

            case ShMissionWaveShotInfo.Method.LifeLess:
                Attack_LifeLess(si, false);
                break;

            case ShMissionWaveShotInfo.Method.FormHigh:
                Attack_Form(si, true);
                break;
            case ShMissionWaveShotInfo.Method.FormLow:
                Attack_Form(si, false);
                break;

            case ShMissionWaveShotInfo.Method.Front:
            default:
                firer.FireToForward(null, this, mCurrentShotStartTform, si.offset, (EnemyBulletType)si.bulletType, 1, 0, 0);
                break;
            }

            // Counted even when a targeted method found no player to aim at.
            mShotCount ++;
        }

        /// <summary>
        /// Aims a single bullet at the chosen player's current position; with no player, nothing is
        /// fired.
        /// </summary>
        void Attack_TargetPlayer(ShMissionWaveShotInfo si, ShPlayer targetPlayer)
        {
            if (null == targetPlayer)
            {
                return;
            }

            ShEnemyFireObject firer = ShEnemyController.Instance.fireController.GetFire(EnemyFireType.Forward);

            Vector3 targetPosition = targetPlayer.currentPosition;
            firer.Fire(this, mCurrentShotStartTform, (EnemyBulletType)si.bulletType, si.offset, targetPosition, 1, 0, 0);
        }

        void Attack_Form(ShMissionWaveShotInfo si, bool isHigh)
        {
            ShPlayer p = ShPlayerController.Instance.ChooseFormPriority(isHigh);
            Attack_TargetPlayer(si, p);
        }
        void Attack_LifeGreater(ShMissionWaveShotInfo si, bool withCenter)
        {
            ShPlayer p = ShPlayerController.Instance.ChooseLifeGreater(withCenter);
            Attack_TargetPlayer(si, p);
        }
        void Attack_LifeLess(ShMissionWaveShotInfo si, bool withCenter)
        {
            ShPlayer p = ShPlayerController.Instance.ChooseLifeLess(withCenter);
            Attack_TargetPlayer(si, p);
        }
        void Attack_Random(ShMissionWaveShotInfo si)
        {
            ShPlayer p = ShPlayerController.Instance.ChooseRandomAllMember();
            Attack_TargetPlayer(si, p);
        }

        #endregion

        #region 移動動作

        /// <summary>
        /// Drives the transform from the action path unless manual, at speed = wave actionSpeed ×
        /// controller actionAnimationSpeed × actionPathSpeed.
        /// </summary>
        void UpdateActionTransform()
        {
            if (manualAction)
            {
                return;
            }

            // Example: actionSpeed 1.2, controller speed 1 and actionPathSpeed 0.5 give 0.6.
            float speed = waveData.actionSpeed * controller.actionAnimationSpeed;
            speed *= actionPathSpeed;
            actionPathAnimator.speed = speed;
            Vector3 position = actionPathAnimator.GetPosition();
            if (waveData.mirror)
            {
                Quaternion rotation = actionPathAnimator.GetRotation();
                Vector3 euler = rotation.eulerAngles;
                // Negating x and reflecting the y and z Euler angles mirrors both path position
                // and facing across the YZ plane.
                euler.y = 360f - euler.y;
                euler.z = 360f - euler.z;
                transform.localRotation = Quaternion.Euler(euler);
                position.x = -position.x;
            }
            else
            {
                transform.localRotation = actionPathAnimator.GetRotation();
            }
            // The world position is overwritten with path position plus the wave offset every
            // call.
            transform.position = position;
            transform.position += wavePosition;
        }

        public void SetActionPathAnimator(ShEnemyActionPathAnimator anim)
        {
            actionPathAnimator = anim;
        }

        /// <summary>
        /// Resets the shot and pause timers and installs the loop and end callbacks before starting
        /// playback.
        /// </summary>
        public void PlayActionPath()
        {
            ResetAttackData();
            ResetPauseData();
            actionPathSpeed = 1f;
            actionPathAnimator.speed = waveData.actionSpeed;
            actionPathAnimator.loop = waveData.actionLoop;
            actionPathAnimator.loopCallback = ActionPathAnimLoopCallback;
            actionPathAnimator.endCallback = ActionPathAnimEndCallback;

            // "-1" means no path: the enemy is moved manually and the animator is not started.
            if (waveData.actionName == "-1")
            {
                manualAction = true;
            }
            else
            {
                manualAction = false;
                string data_waveName = waveData.actionName;
                actionPathAnimator.Play(data_waveName, 0f);
                // The transform is applied immediately, so the enemy starts at the path origin
                // rather than at its old position.
                UpdateActionTransform();
            }

            // Requires uiLife allocated by Begin beforehand.
            uiLife.UpdatePosition();
        }


        /// <summary>
        /// Returns false when dead. Otherwise each path loop resets the shot count and pause state
        /// so they repeat per cycle.
        /// </summary>
        private bool ActionPathAnimLoopCallback()
        {
            if (isDead)
            {
                return false;
            }
            ResetAttackData();
            ResetPauseData();
            ActionPathAnimLoopInner();
            return true;
        }

        /// <summary>
        /// A living enemy that reaches the end of a non-looping path is erased; a dead one is left
        /// to its death sequence.
        /// </summary>
        private void ActionPathAnimEndCallback()
        {
            if(!isDead)
            {
                Erase();
            }
        }

        #endregion

        #endregion

        #region 死亡動作
        /// <summary>
        /// The death delegate returns true once finished, after which Update_Dead erases the enemy.
        /// </summary>
        Func<bool> mDeadAction;
        LanbeTix.Math.ICurveEvaluator mDeadSpline;
        void StartDead()
        {
            // Death grey: the add-color is cleared and the base color is halved.
            bodyMaterial.SetColor("_AddColor", Color.clear);
            bodyMaterial.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            ShSound.PlaySE_KillEnemy(this);
            EmitDeadStartFx(position);
            StopAnim();

            // Converts last frame's displacement into units per second, e.g. a move of 0.1 with a
            // delta of 0.02 gives 5; a standstill faces forward with speed 0.
            mDeadSpeed = move.magnitude / ShTimeBehaviour.deltaTime_Scale;
            if (mDeadSpeed <= 0f)
            {
                mDeadSpeed = 0;
                mDeadStartMoveDir = Vector3.forward;
            }
            else
            {
                mDeadStartMoveDir = move.normalized;
            }
            if (deadBeginCallback != null)
            {
                deadBeginCallback(this);
            }
            // Tutorials always sink. No previous health means immediate. deadActionRate of 100 or
            // more always sinks. Otherwise an overkill of at least double the previous health is
            // immediate, and all other cases are decided by a deadActionRate roll.
            if (ShScene.Instance.isTutorial)
            {
                DeadStart_Sink();
            }
            else if (prevHealth <= 0)
            {
                DeadStart_Immediately();
            }
            else if (100 <= enemyDB.deadActionRate)
            {
                DeadStart_Sink();
            }
            else
            {
                // Example: prevHealth 50 and last damage 120 give 2.4, so the death is immediate;
                // damage 60 gives 1.2, which falls through to the roll.
                float reduceLifeRate = lastReceiveDamage / prevHealth; 
                if (reduceLifeRate >= 2f)
                {
                    DeadStart_Immediately();
                }
                else if (LanbeTix.RandomUtil.Range100(enemyDB.deadActionRate))
                {
                    DeadStart_Sink();
                }
                else
                {
                    DeadStart_Immediately();
                }
            }

            mUpdate = Update_Dead;
            // The collision switches to the dead layer only after the death action is chosen.
            SetDead(true); // dead laerに変更

            // isDead is now true, so every used hit-effect slot stops at once.
            TimeHitFxUpdate();
        }



        void EndDead(bool fx = true)
        {
            if (deadEndCallback != null)
            {
                deadEndCallback(this);
            }
            if (fx)
            {
                EmitDeadEndFx(position);
            }
        }

        /// <summary>
        /// Update_Dead runs the death delegate each frame; when it returns true the state goes idle
        /// and the object returns to the pool.
        /// </summary>
        private void Update_Dead()
        {
            if (mDeadAction())
            {
                mUpdate = Update_Idle;
                Erase();
            }
        }
        void DeadStart_Immediately()
        {
            mDeadAction = Dead_Immediately;
        }
        /// <summary>
        /// Ends on the first dead update without the end explosion effect.
        /// </summary>
        bool Dead_Immediately()
        {
            EndDead(false);
            return true;
        }
        void DeadStart_Slide()
        {
            // Turns away from the center: left of x = 0 curves −90°, right curves +90°, and
            // exactly zero picks a random side.
            if (position.x < 0)
            {
                mDeadAngle = -90;
            }
            else if (position.x > 0)
            {
                mDeadAngle = 90;
            }
            else
            {
                mDeadAngle = 90 * LanbeTix.RandomUtil.RandomSign();
            }
            mUpdateTimer.Begin(5f);
            mDeadAction = Dead_Slide;
        }
        bool Dead_Slide()
        {
            float dif;
            if (mDeadSpeed > 1f)
            {
                dif = -1;
            }
            else
            {
                dif = 1f;
            }
            // Speed drifts toward 1 by one unit per second, while the direction rotates gradually
            // to the full angle over the 5 s timer.
            mDeadSpeed += dif * ShTimeBehaviour.deltaTime_PauseScale;
            float theta = mUpdateTimer.ElapsedRate01() * mDeadAngle;
            Quaternion qternion = Quaternion.AngleAxis(theta, Vector3.up);
            Vector3 dir = qternion * mDeadStartMoveDir;
            Vector3 delta = dir * mDeadSpeed * ShTimeBehaviour.deltaTime_PauseScale;
            position += delta;

            if (mUpdateTimer.IsElapsed() == false)
            {
                return false;
            }
            EndDead(true);
            return true;
        }

        float mDeadSpeed;
        float mDeadAngle;
        Vector3 mDeadStartMoveDir;
        float mDeadTime;
        void DeadStart_Sink()
        {
            mSinkTime = 0;
            mDeadTime = 0;
            mDeadAction = Dead_Sink;
            mMoveStartPosition = position;
        }
        float mSinkTime;
        /// <summary>
        /// Each frame UpdateActionTransform first resets the position to the stopped path point, so
        /// the drop below is the total fall rather than an increment; with a manual action that
        /// reset returns early and the drops add up.
        /// </summary>
        bool Dead_Sink()
        {
            LandeLor.Game.Common.BattleDatabase battleDb = Database.Instance.battle;

            UpdateActionTransform();
            mSinkTime += ShScene.deltaTime;
            // Example: enemyDeadGravity 9.8 at sinkTime 1 gives 0.5 × 9.8 × 1 = 4.9 units below
            // the path point.
            float y = 0.5f * battleDb.enemyDeadGravity * mSinkTime * mSinkTime;
            Vector3 delta = Vector3.down * y;
            position += delta;

            mDeadTime += ShScene.deltaTime;
            if (mDeadTime >= battleDb.enemyDeadCrashFxTime)
            {
                // Subtracting the interval instead of zeroing keeps the crash effects on a steady
                // rhythm.
                mDeadTime -= battleDb.enemyDeadCrashFxTime;
                LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(FxID.Enemy_CrashCmn, position, true);
            }

            // The sink ends once sinkTime reaches enemyDeadTime, with the end callback and
            // explosion.
            if (mSinkTime < battleDb.enemyDeadTime)
            {
                return false;
            }
            EndDead(true);
            return true;
        }

        #endregion

		#region Kind

        /// <summary>
        /// Subclasses call this to fix the displayed efficiency regardless of attribute; passing
        /// false restores the computed one.
        /// </summary>
        protected void SetOverrideDamageEfficiency(bool bOverride, DamageEfficiency eff = DamageEfficiency.Normal)
        {
            this.overrideDisplayDamageEffeciency = bOverride;
            this.displayDamageEfficiency = eff;
        }

		#endregion

        float mPrevCommonHitFxTime;

        #region 体力ゲージと残り体力
        private float mPrevDamageDisplayTime;
        private float mDamageDisplayValue;
        private bool mIsDisplayCritical;
        private ShPlayer mPrevDisplayPlayer;
        #endregion


        public virtual void SetValue(int v)
        {
        }

        /// <summary>
        /// Applies the action to every renderer collected in InitializeMaterial.
        /// </summary>
        public void ForEachRenderes(Action<Renderer> action)
        {
            for(int i = 0; i < renderers.Length; ++i)
            {
                action(renderers[i]);
            }
        }

        /// <summary>
        /// Per-player state for continuous hits: the current bullet id, the frames and times of
        /// recent hits, the attached effect, and the running damage total.
        /// </summary>
        private class TimeHitInfo
        {
            public int bulletInstID;
            public int frame;
            public int prevDamageFrame;
            public float time;
            public float prevTime;
            public float totalDamage;
            public ShFxObject hitFx;
            public float startTime;

            public TimeHitInfo()
            {
                Clear();
            }
            /// <summary>
            /// Example: last hit on frame 100 is not elapsed at frame 103 (100 &lt; 100 is false)
            /// but is elapsed at frame 104 (100 &lt; 101).
            /// </summary>
            public bool IsElapsed()
            {
                if(frame < ShTimeBehaviour.frame - 3)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Resets the slot to unused: bullet id 0, frame −2, no effect, and a prevDamageFrame
            /// of −1 so the next damage is treated as a first hit.
            /// </summary>
            public void Clear()
            {
                bulletInstID = 0;
                frame = -2;
                time = 0f;
                totalDamage = 0f;
                startTime = 0f;

                hitFx = null;
                prevDamageFrame = -1;
            }
        }

    }
}

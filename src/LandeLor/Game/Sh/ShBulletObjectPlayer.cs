/*
 * Player bullet that, once fired, moves each frame along moveDirection and turns Unity trigger
 * contacts into damage on enemies and enemy bullets. OnTriggerEnter and OnTriggerStay record
 * contacts in mHitList stamped with the frame, and OnTriggerExit removes them. UpdateHit, run from
 * DoUpdateMain, picks which recorded hits to act on and dispatches them by layer. The piercing
 * count decides both that pick (nearest hit only, or every hit) and what happens after a counted
 * hit: at 0 the bullet is freed, above 0 it loses one piercing and slows, and below 0 it stays.
 * Create builds per-instance data, Alloc resets state, and Standby sets owner, position and
 * parameters.
 */
using LanbeTix;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// プレイヤーの弾.
	/// </summary>
	public class ShBulletObjectPlayer : ShBulletObject
	{
		/// <summary>
		/// ヒット情報.
		/// </summary>
		private class HitInfo
		{
			/// <summary>
			/// フレーム.
			/// </summary>
			public int						frame		= 0;
			/// <summary>
			/// ヒットした相手.
			/// </summary>
			public UnityEngine.Collider		collider	= null;
			/// <summary>
			/// Enter判定.
			/// </summary>
			public bool						isEnter		= false;
		}

		//==========================================================================
		// instance
		//==========================================================================
		/// <summary>
		/// マズルエフェクト.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject	m_prefabMuzzle	= null;


		/// <summary>
		/// Gets the prefab muzzle.
		/// </summary>
		/// <value>The prefab muzzle.</value>
		public ShFxObject				prefabMuzzle	{ get { return m_prefabMuzzle; } }


		/// <summary>
		/// マズルエフェクトサブの設定
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject	m_prefabMuzzleSub	= null;

		/// <summary>
		/// マズルエフェクト.
		/// </summary>
		public ShFxObject				prefabMuzzleSub	{ get { return m_prefabMuzzleSub; } }

		/// <summary>
		/// ヒットエフェクト.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject	m_prefabHit		= null;

		/// <summary>
		/// ヒットエフェクト.
		/// </summary>
		public ShFxObject				prefabHit		{ get { return m_prefabHit; } }

		/// <summary>
		/// プレイヤー.
		/// </summary>
		public ShPlayer					player			{ get; set; }

		/// <summary>
		/// 周囲の弾無視.
		/// </summary>
		public bool						isIgnore		{ get; set; }

		/// <summary>
		/// 特殊フラグ.
		/// </summary>
		public bool						isSpecial		{ get; set; }

		/// <summary>
		/// ベース大きさ.
		/// </summary>
		public UnityEngine.Vector3		baseScale		{ get; private set; }

		/// <summary>
		/// ロックオンしている敵.
		/// </summary>
		public ShEnemyObject			lockOnEnemy		{ get; set; }

		/// <summary>
		/// ロックオンしているとき.
		/// </summary>
		public ShBulletObjectEnemy		lockOnBullet	{ get; set; }

		/// <summary>
		/// 物理判定を持つコリジョン.
		/// </summary>
		public ShBulletObjectPlayer_Collision	collision	{ get; private set; }

		/// <summary>
		/// Character bullet data stored by Standby; its life and speed are scaled into the values
		/// given to SetupParameter.
		/// </summary>
		public LandeLor.Game.Common.DbBulletChara bulletDB { get; private set; }

		/// <summary>
		/// 生成.
		/// </summary>
		public override void Create ()
		{
			// 作成時の大きさを保存
			baseScale = transform.localScale;


			// The hit list exists only after Create and is cleared by Alloc, so Create has to run
			// before Alloc or any trigger callback.
			mHitList = new System.Collections.Generic.List<HitInfo>(16);
			
			// Renderer.material gives each renderer its own material instance; keying by name
			// keeps one entry per name, and when names repeat the last renderer's material wins.
			System.Collections.Generic.Dictionary<string, UnityEngine.Material >	loadMaterials = new System.Collections.Generic.Dictionary<string, UnityEngine.Material>();
			UnityEngine.Renderer[] renderers = GetComponentsInChildren<UnityEngine.Renderer>();

			for (int i = 0; i < renderers.Length; i++)
			{
				var mat = renderers[i].material;
				loadMaterials[mat.name] = mat;
			}

			mMaterialList = new System.Collections.Generic.List<UnityEngine.Material>(0x08);
			foreach (var mat in loadMaterials.Values)
			{
				mMaterialList.Add(mat);
			}

			// Without a collision prefab, the collision component is looked up among the children,
			// inactive ones included. Otherwise a new instance is parented with worldPositionStays
			// false, which keeps its local transform, and then set up.
			if (null == m_collisionPrefab)
			{
				collision = GetComponentInChildren<ShBulletObjectPlayer_Collision>(true);
			}
			else
			{
				var obj = UnityEngine.Object.Instantiate(m_collisionPrefab);
				obj.transform.SetParent(this.transform,false);

				collision = obj;
				obj.Setup();
			}
		}

		/// <summary>
		/// アロケート.
		/// </summary>
		public override void Alloc()
		{
			// プレイヤーの弾は後ろから前
			this.moveDirection = UnityEngine.Vector3.back;

			// 無視しない
			isIgnore = false;

			// 初期状態はロックオンが無い
			lockOnEnemy = null;
			lockOnBullet = null;

			// Lock-ons are cleared before base.Alloc and the hit list after it, so no contact
			// recorded during an earlier use reaches the next UpdateHit.
			base.Alloc ();
			mHitList.Clear ();
		}

		/// <summary>
		/// Kill this instance.
		/// </summary>
		public override void Kill()
		{
			// The killed flag makes repeated calls harmless, so several hits handled in one
			// UpdateHit free the bullet to ShBulletManager only once.
			if (killed) return;
			killed = true;

			LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.FreeForPlayer(this);
		}


		//==========================================================================
		// public method
		//==========================================================================
		/// <summary>
		/// 準備.
		/// </summary>
		/// <param name="owner">弾の発射元.</param>
		/// <param name="startPosition">始点.</param>
		/// <param name="direction">方向.</param>
		private void StandbyCommon(ShPlayer owner, UnityEngine.Vector3 startPosition, UnityEngine.Vector3 direction)
		{
			// Scaling from baseScale, captured in Create, instead of the current scale keeps the
			// owner's factor from compounding across reuses.
			displayScale = baseScale * owner.MakeBulletScale();

			this.player = owner;
			this.position = startPosition;
			this.moveDirection = direction;
			UpdateRotation();
		}

		/// <summary>
		/// キャラDB弾パラメータの設定.
		/// </summary>
		private void SetupCharaParam(LandeLor.Game.Common.DbBulletChara db)
		{
			// DB values are stored scaled: life 250 becomes 2.5 and speed 35 becomes 3.5.
			float life = db.life/100f;
			float speed = db.speed/10f;
			float shot = player.status.GetStartAttackPower();

			SetupParameter(life,speed,shot,0,0);
		}

		/// <summary>
		/// 準備.
		/// </summary>
		/// <param name="owner">弾の発射元.</param>
		/// <param name="startPosition">始点.</param>
		/// <param name="direction">方向.</param>
		public virtual void Standby(ShPlayer owner, UnityEngine.Vector3 startPosition, UnityEngine.Vector3 direction, LandeLor.Game.Common.DbBulletChara db)
		{
			// StandbyCommon has to come first, because SetupCharaParam reads the attack power from
			// player, which StandbyCommon assigns.
			StandbyCommon(owner,startPosition,direction);

			bulletDB =  db;

			SetupCharaParam(db);


			// Piercing is copied from the owner's weapon at fire time, and OnTrigger then counts
			// it down per counted hit.
			piercing = owner.weapon.piercing;
		}

		/// <summary>
		/// 全体の更新開始.
		/// </summary>
		/// <returns><c>true</c>, if update begin was done, <c>false</c> otherwise.</returns>
		protected override bool DoUpdateBegin()
		{
			return true;
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		/// <returns><c>true</c>, if update main was done, <c>false</c> otherwise.</returns>
		protected override bool DoUpdateMain()
		{
			// Distance per frame is speed times the pause-scaled delta time from GetFrameSpeed;
			// for example, speed 3.5 at 0.02 seconds moves the bullet 0.07 units along
			// moveDirection.
			this.moveDistance = this.GetFrameSpeed();

			// 移動
			UnityEngine.Vector3 velocity = this.moveDirection * this.moveDistance;
			this.transform.position += velocity;

			// 向き
			UpdateRotation();

			// ヒット更新
			this.UpdateHit();

			return false;
		}

		/// <summary>
		/// ヒット更新.
		/// </summary>
		protected void UpdateHit()
		{
			// Nothing happens until at least one contact has been recorded.
			var currentList = this.MakeCurrentHitList();
			if (null == currentList)	return;
			if (currentList.IsEmpty())	return;

			// このフレームでヒットした物のみとりだす
			// 更新を行うかどうか判定

			bool isOnTriggerUpdate = true;
			// isOnTriggerUpdate true means only the nearest hit is handled. That happens at
			// piercing 0, or with a negative piercing whose hit type is neither Time_Area nor
			// Bullet. Positive piercing, and negative piercing with those two types, handle every
			// hit.
			if (0 < piercing)
			{
				isOnTriggerUpdate = false;
			}
			else if ( 0 == piercing )
			{
				isOnTriggerUpdate = true;
			}
			else
			{
				switch (player.weapon.hitProcType)
				{
					case HitProcType.Time_Area:	isOnTriggerUpdate = false;	break;
					case HitProcType.Bullet:
						if (0 > piercing)
						{
							isOnTriggerUpdate = false;
						}
						break;
				}
			}

			if (isOnTriggerUpdate)
			{
				// 接触処理
				float minDistance = 999999;
				HitInfo minHitInfo = null;
				for (int i = 0; i < currentList.Count; i++)
				{
					// Distance is compared on the horizontal plane, with y zeroed and squared; a
					// candidate must be closer than the starting value 999999 (about 1000 units)
					// to be chosen.
					var diff = this.position - currentList[i].collider.transform.position;
					diff.y = 0;

					float distance = diff.sqrMagnitude;
					if (minDistance > distance)
					{
						minDistance = distance;
						minHitInfo = currentList[i];
					}
				}

				if (minHitInfo == null) return;
				this.OnTrigger(minHitInfo);
			}
			else
			{
				for (int i = 0; i < currentList.Count; i++)
				{
					this.OnTrigger(currentList[i]);
				}
			}
		}


		/// <summary>
		/// 接触処理.
		/// </summary>
		/// <param name="hi">ヒット情報.</param>
		private void OnTrigger(HitInfo hi)
		{
			if (hi == null)	return;

			// レイヤー毎に対処
			bool isKill = false;

			switch ((LandeLor.Game.Common.UserLayer)hi.collider.gameObject.layer)
			{
				case LandeLor.Game.Common.UserLayer.Enemy:			isKill = OnTrigger_Enemy(hi);			break;
				case LandeLor.Game.Common.UserLayer.EnemyBullet:	isKill = OnTrigger_EnemyBullet(hi);		break;
				default: return;
			}

			// Clearing isEnter after a handled hit makes the enter-only checks skip this collider
			// on later frames until a fresh enter is recorded; colliders of other layers return
			// above and keep their flag.
			hi.isEnter = false;

			// 貫通処理
			if (isKill)
			{

				// isKill here means the hit counted. With piercing 2, the first counted hit leaves
				// 1 and multiplies currentSpeed by piercingSpeedDecayRate, and the second reaches
				// 0 and kills. With piercing 0, the first counted hit kills.
				if (piercing == 0)
				{
					this.Kill();
				}
				else if (0 < piercing)
				{
					var cfg = player.config;
					piercing--;
					if ( 0 >= piercing )
					{
						this.Kill();
					}
					else
					{
						// 移動速度減衰
						currentSpeed *= cfg.piercingSpeedDecayRate;
					}
				}
				else
				{
					// -1 の場合は消えない.
				}
			}

		}

		/// <summary>
		/// ヒットリストの更新.
		/// </summary>
		private System.Collections.Generic.List<HitInfo> MakeCurrentHitList()
		{
			// Returns null for an empty list, which UpdateHit treats the same as no hits.
			if (mHitList.IsEmpty())
			{
				return null;
			}

			var list = new System.Collections.Generic.List<HitInfo>(32);

			switch (player.weapon.hitProcType)
			{
				// Time_Area takes every recorded contact, older frames included. Other hit types
				// keep only the entries stamped with the newest frame, so frames 10, 12, 12 yield
				// the two entries of frame 12.
				case HitProcType.Time_Area:
					{
						list.AddRange(mHitList);
					}
					break;
				default:
					{
						// 最新の物を引っ張ってくる
						int biggest = -1;
						for (int i = 0; i < mHitList.Count; i++)
						{
							var hit = mHitList[i];
							if (biggest < hit.frame)
							{
								biggest = hit.frame;
							}
						}

						for (int i = 0; i < mHitList.Count; i++)
						{
							if (mHitList[i].frame == biggest)
							{
								list.Add(mHitList[i]);
							}
						}
					}
					break;
			}


			return list;
		}

		/// <summary>
		/// Updates the rotation.
		/// </summary>
		protected virtual void		UpdateRotation()
		{
			// 向きが0で目的の動きに行く事を避ける
			if (moveDirection.IsZero()) return;

			// Reached only with a non-zero direction, since LookRotation needs one; the rotation
			// is written as a local rotation.
			var q0 = UnityEngine.Quaternion.LookRotation( moveDirection );
			this.transform.localRotation = q0;
		}



		/// <summary>
		/// 移動方向に沿った回転値に更新.
		/// </summary>
		public void UpdateRotation( UnityEngine.Vector3 move_dir )
		{
			// Stores the direction as well, so the next DoUpdateMain also moves the bullet along
			// it.
			moveDirection = move_dir;
			UpdateRotation();
		}

		/// <summary>
		/// 全体の更新終了.
		/// </summary>
		/// <returns><c>true</c>, if update end was done, <c>false</c> otherwise.</returns>
		protected override bool DoUpdateEnd()
		{
			return true;
		}

		/// <summary>
		/// トリガー判定の登録.
		/// </summary>
		protected virtual void DoOnTrigger(UnityEngine.Collider colli_, bool enter)
		{
			// While isIgnore is set, no contact is recorded or refreshed; existing entries stay as
			// they are.
			if (isIgnore)
			{
				return;
			}

			// レイヤー毎に対処
			switch ( (LandeLor.Game.Common.UserLayer)colli_.gameObject.layer)
			{
			case LandeLor.Game.Common.UserLayer.Enemy:		// 当たり判定を行う
				break;
			case LandeLor.Game.Common.UserLayer.EnemyBullet:	// 貫通する弾は無視
				// Enemy bullets that do not affect health are never recorded.
				if ( IsThroughBulletCollider(colli_) )
				{
					return;
				}
				break;

			default:
				return;
			}

			// ヒットをオンにする
			bool registerNew = true;
			for (int i = 0; i < mHitList.Count; i++)
			{
				var hit = mHitList[i];

				if (hit.collider == colli_)
				{
					// The enter flag is overwritten only on the first call of a new frame, so an
					// Enter followed by a Stay in the same frame keeps isEnter true.
					if (hit.frame != ShTimeBehaviour.frame)
					{
						hit.isEnter = enter;
					}
					hit.frame = ShTimeBehaviour.frame;
					registerNew = false;

					break;
				}
			}

			// 新規ヒット
			if (registerNew)
			{
				var hi = new HitInfo();
				hi.frame = ShTimeBehaviour.frame;
				hi.collider = colli_;
				hi.isEnter = enter;

				mHitList.Add(hi);
			}
		}


		/// <summary>
		/// トリガー離脱時の処理
		/// </summary>
		protected virtual void DoOnTriggerExit(UnityEngine.Collider colli_)
		{
			HitInfo removeHit = null;

			for (int i = 0; i < mHitList.Count; i++)
			{
				var hit = mHitList[i];

				if (hit.collider == colli_)
				{
					removeHit = hit;
					break;
				}
			}


			if (null != removeHit)
			{
				// Removing the entry stops further processing of that collider; an exit for a
				// collider that was never recorded changes nothing.
				mHitList.Remove(removeHit);
			}
			else
			{
				// エラー
			}
		}


		/// <summary>
		/// 接触(敵の弾).
		/// </summary>
		/// <param name="hi">ヒット情報.</param>
		private bool OnTrigger_EnemyBullet(HitInfo hi)
		{
			// Returns true for any enemy bullet that gets past the enter check, whether or not its
			// health changed, so the caller counts it against piercing.
			var bullet = hi.collider.GetComponent<ShBulletObjectEnemy>();
			if (null == bullet)
			{
				return false;
			}

			// 弾貫通ならノータッチ
			if ( player.weapon.isHitProcBullet )
			{
				// For bullet-type weapons, only the enter contact counts.
				if ( false == hi.isEnter )
				{
					return	false;
				}
			}

			// ヘルスに影響を与える物を探す
			switch (bullet.bulletEffect)
			{
				case EnemyBulletEffect.Breakable:
				case EnemyBulletEffect.Fire:
				case EnemyBulletEffect.Snow:
					SubEnemyBulletHealth(bullet);
					break;

				case EnemyBulletEffect.Stop:
					// 敵ビームのあたり判定だと死んでいるためフェイルセイブとして死んで無い時だけに限定.
					bool			isStopping	= true;
					// A Stop bullet destroyed by this hit is not told to stop. A surviving one has
					// to be a ShBulletObjectEnemy_Stop, because the cast fails otherwise.
					if (SubEnemyBulletHealth(bullet))
					{
						isStopping = false;
					}

					// 止まる
					if (isStopping)
					{
						var s = (ShBulletObjectEnemy_Stop)bullet;
						s.BeginStop();
					}
					break;

				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// コリジョンを貫通するかどうかの処理.
		/// </summary>
		/// <returns><c>true</c>, if through bullet collider was ised, <c>false</c> otherwise.</returns>
		/// <param name="colli">Colli.</param>
		private bool IsThroughBulletCollider(UnityEngine.Collider colli)
		{
			var bullet = colli.GetComponent<ShBulletObjectEnemy>();
			if (null == bullet)
			{
				// A collider without ShBulletObjectEnemy is treated as pass-through; the effects
				// listed below are the same ones OnTrigger_EnemyBullet handles.
				return true;
			}

			// ヘルスに影響を与える物は干渉する
			switch (bullet.bulletEffect)
			{
			case EnemyBulletEffect.Breakable:
			case EnemyBulletEffect.Stop:
			case EnemyBulletEffect.Fire:
			case EnemyBulletEffect.Snow:
				return false;

			default:
				break;
			}

			return true;
		}

		/// <summary>
		/// 敵の弾のヘルス減少.
		/// </summary>
		/// <returns><c>true</c>, if damage was subed, <c>false</c> otherwise.</returns>
		/// <param name="enemyBullet">Enemy bullet.</param>
		protected bool SubEnemyBulletHealth(ShBulletObjectEnemy enemyBullet)
		{
			// ヘルスを操作できない物はアウト
			if (0 >= enemyBullet.initialHealth)
			{
				return false;
			}

			// 0で止まっている物はアウト
			if (enemyBullet.isHealthEmpty)
			{
				return false;
			}

			// Bullets with no starting health, or already at zero, returned false above. isSpecial
			// sets health straight to 0. Otherwise the damage comes from the bullet's
			// receiveDamage table, indexed by the player's weapon attribute, and health is clamped
			// at 0. For example, health 5 and damage 3 leave 2 and return false; a second hit
			// gives -1, clamped to 0, which kills the bullet and returns true.
			if (isSpecial)
			{
				enemyBullet.health = 0;
			}
			else
			{
				// 武器属性を参照して減算
				int weaponAttr = player.GetWeaponAttr();

				int subValue = enemyBullet.bulletDb.receiveDamage[weaponAttr];
				enemyBullet.health -= subValue;
				if (0 > enemyBullet.health)
				{
					enemyBullet.health = 0;
				}
			}

			if (0 >= enemyBullet.health)
			{
				enemyBullet.KillFromPlayerBullet();
				enemyBullet.Kill();

				return true;
			}
			return false;
		}

		/// <summary>
		/// 接触(敵).
		/// </summary>
		/// <param name="hi">ヒット情報.</param>
		private bool OnTrigger_Enemy(HitInfo hi)
		{
			// 貫通弾でEnter判定でないのならノータッチ
			if (0 < piercing)
			{
				// Piercing bullets hit an enemy only on the enter contact, so a lingering overlap
				// does not hit again every frame.
				if (false == hi.isEnter)
				{
					return false;
				}
			}

			// Enemy-layer colliders need a ShEnemyCollision component here, since its enemy is
			// read directly.
			var enemyCollision = hi.collider.GetComponent<ShEnemyCollision>();

			var enemy = enemyCollision.enemy;
			if (null == enemy)
			{
				return false;
			}

			// 最初に死んでいないか判定
			if (enemy.isDead)
			{
				return false;
			}

			// 出現中は当たらない.
			if( ((LandeLor.Game.Common.UserLayer)enemy.collision.gameObject.layer) == LandeLor.Game.Common.UserLayer.Ignore )
			{
				return	false;
			}

			// 無敵設定中は当たらない.
			if( enemy.invincible )
			{
				return	false;
			}

			// 弾貫通ならノータッチ
			if (player.weapon.isHitProcBullet)
			{
				if (false == hi.isEnter)
				{
					return false;
				}
			}

			// 射線合わせ
			UnityEngine.Vector3		targetPos	= enemy.position;

			// The value Damage returns decides whether this hit counts against piercing in
			// OnTrigger; the enemy's own position is passed as the target.
			bool kill = enemy.Damage(this, targetPos, hi.collider);

			return kill;
		}

		/// <summary>
		/// コライダー設定時の処理.
		/// </summary>
		/// <param name="collider">Collider.</param>
		public virtual void OnTriggerEnter(UnityEngine.Collider collider)
		{
			// Unity calls OnTriggerEnter, OnTriggerStay and OnTriggerExit; enter and stay differ
			// only in the enter flag passed on.
			DoOnTrigger(collider, true);
		}

		/// <summary>
		/// コライダー滞在処理.
		/// </summary>
		/// <param name="collider">Collider.</param>
		public virtual void OnTriggerStay(UnityEngine.Collider collider)
		{
			DoOnTrigger(collider, false);
		}

		/// <summary>
		/// コライダー終了時の処理.
		/// </summary>
		/// <param name="collider">Collider.</param>
		public virtual void OnTriggerExit(UnityEngine.Collider collider)
		{
			DoOnTriggerExit(collider);
		}

		/// <summary>
		/// 経過速度を取得.
		/// </summary>
		/// <returns>The frame speed.</returns>
		protected virtual float GetFrameSpeed()
		{
			return	this.currentSpeed * ShTimeBehaviour.deltaTime_PauseScale;
		}

		/// <summary>
		/// 距離補正した攻撃力を取得する.
		/// isCritical = True：クリティカルヒットのダメージを取得する.
		/// </summary>
		/// <returns>The weapon attack power.</returns>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="isCritical">Is critical.</param>
		public float CalcDistancePower( UnityEngine.Vector3 targetPosition ,bool isCritical)
		{

			// Distance runs from startPosition to the target; the calculation is left to the
			// owner's status.
			float dist = player.status.GetDistanceAttackPower(this.startPosition, targetPosition,isCritical);
			
			return dist;
		}


		//==========================================================================
		// protected member
		//==========================================================================
		/// <summary>
		/// 物理コライダーのプレハブ.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShBulletObjectPlayer_Collision		m_collisionPrefab		= null;

		/// <summary>
		/// ヒット情報のリスト.
		/// </summary>
		private System.Collections.Generic.List<HitInfo>	mHitList		= null;

	
		/// <summary>
		/// 素材リスト.
		/// </summary>
		private System.Collections.Generic.List<UnityEngine.Material>	mMaterialList	= null;

	
		public UnityEngine.GameObject objDefault;

	}
}

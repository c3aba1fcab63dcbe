/*
 * Base enemy bullet that moves straight along moveDirection at currentSpeed while facing its
 * travel. It takes its life, speed, power and health from a DbBulletEnemy record and damages a
 * player on first trigger contact. Kill queues release with ShBulletManager, which frees the
 * object on its next frame pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	/// <summary>
	/// 敵可動オブジェクト抽象クラス.
	/// </summary>
	public class ShBulletObjectEnemy : ShBulletObject {
		///////////////////////////////////////////////// VARIABLE.

		/// <summary>
		/// 発射元の敵.
		/// </summary>
		public ShEnemyObject owner;

		private List<Action> mActionList;

		/// <summary>
		/// 終点.
		/// </summary>
		public Vector3 endPosition { get; protected set; }

		/// <summary>
		/// 弾データ.
		/// </summary>
		public DbBulletEnemy bulletDb { get; private set; }

		/// <summary>
		/// 弾のエフェクト.
		/// </summary>
		public EnemyBulletEffect bulletEffect { get; private set; }

		public int onTriggerCount { get; private set; }

		/// <summary>
		/// ボックスコライダ.
		/// </summary>
		public BoxCollider boxCollider { get; private set; }

		/// <summary>
		/// プレイヤー.
		/// </summary>
		/// <value>The target player.</value>
		public ShPlayer targetPlayer { get; private set; }

		/// <summary>
		/// 始点のなるTransform.
		/// </summary>
		/// <value>The start node.</value>
		public Transform startNode { get; set; }

		/// <summary>
		/// 始点のオフセット.
		/// </summary>
		/// <value>The start offset.</value>
		public Vector3 startOffset { get; set; }

		///////////////////////////////////////////////// METHOD.
		///////////////////////////////////////////////// Override

		public override void Alloc() {
			base.Alloc();
			onTriggerCount = 0;
			// The BoxCollider is looked up again on every allocation.
			boxCollider = GetComponent<BoxCollider>();
			startNode = null;
			startOffset = Vector3.zero;
		}

		protected override void DoObjectAwake() {
			base.DoObjectAwake();
		}

		protected override bool DoUpdateBegin() {
			// Begin and end each finish within a single frame.
			return true;
		}

		protected override bool DoUpdateMain() {
			
			moveDistance = currentSpeed * ShTimeBehaviour.deltaTime_PauseScale;
			Vector3 moveVector = moveDirection * moveDistance;

			transform.position += moveVector;
			transform.localRotation = Quaternion.LookRotation(moveDirection);
			return false;
		}

		protected override bool DoUpdateEnd() {
			return true;
		}

		public bool isEmptyTriggerCount {
			get {
				if(0 >= onTriggerCount) {
					return true;
				}

				return false;
			}
		}

		public bool isLockable { get; private set; }

		private void OnTriggerEnter(Collider collider) {
			if(collider.gameObject.layer != 13) {
				return;
			}

			bool isKill = false;

			ShPlayer player = collider.GetComponent<ShPlayer>();

			if(null != player) {
				// Only the first player contact deals damage and calls OnPostTriggerEnter, but
				// every player contact increments onTriggerCount, which isEmptyTriggerCount reads.
				if(0 >= onTriggerCount) {
					isKill = player.BulletDamageWithHitback(this);
					OnPostTriggerEnter(this, player, isKill);
				}
				++onTriggerCount;
			}

			// The bullet dies only when BulletDamageWithHitback says so.
			if(isKill) {
				Kill();
			}
		}

		protected virtual void OnPostTriggerEnter(ShBulletObjectEnemy bullet, ShPlayer player, bool isKill) {
		}

		public virtual void KillFromPlayerBullet() {}

		public override void Kill() {
			// Queues release with ShBulletManager instead of calling the base Kill; the manager
			// calls Free later.
			SingletonBehaviour<ShBulletManager>.Instance.FreeForEnemy(this);
		}

		public virtual void SetupParameter(DbBulletEnemy db) {
			this.bulletDb = db;
			bulletEffect = (EnemyBulletEffect)db.fxId;

			isLockable = false;
			if(db.lockable != 0) {
				isLockable = true;
			}

			// owner must be set first. Power is the record's power times the owner's attackRatio,
			// truncated: 100 × 1.25 gives 125.
			int power = (int)((float)db.power*owner.attackRatio);
			// Life and speed are stored in hundredths: life 250 becomes 2.5 s and speed 800
			// becomes 8 units per second.
			SetupParameter(db.life / 100f, db.speed / 100f, power, db.health);
		}

		public virtual BoxCollider GetBoxColliderComponent() {
			return boxCollider;
		}

		public virtual void Ready() {}

		public virtual ShFxObject damageFxPrefab { get { return null; } }
	}
}

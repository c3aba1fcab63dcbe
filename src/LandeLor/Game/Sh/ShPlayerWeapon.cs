/*
 * Base class for a player's weapon. Standby loads the weapon and bullet data for the equipped
 * level and derives magazine size, reload, rapid interval and fire time. Callers drive Fire and
 * Stop, and each PausableUpdate runs the current action delegate: idle, bullet firing, timed
 * firing or reload. Bullet-type weapons fire on the rapid timer and subtract the bullets the
 * subclass allocated through Alloc, while other hit types drain the magazine over fireTime. An
 * empty magazine starts a reload. Lock-on targets live in a ShPlayerWeaponLockOn capped by
 * remaining bullets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh {
	[Serializable]
	public abstract class ShPlayerWeapon : PausableBehaviour {
		public bool enableTurnInFiring = true;
		/// <summary>
		/// Bullets allocated by the current shot. It is cleared before each DoFire, so its Count is
		/// what that shot consumed.
		/// </summary>
		private List<ShBulletObjectPlayer> mBulletList;
		/// <summary>
		/// Time spent in timed firing. It is reset to 0 when a reload finishes and by ResetState.
		/// </summary>
		private float mFireElapsedTime;
		private ShDemoTimer mRapidTimer;
		private ShDemoTimerWithoutScale mReloadTimer;
		private int mSkillFireCount;

		protected abstract bool DoFire();
		protected abstract void DoStop();

		public ShPlayer	  player { get; private set; }
		protected Vector3 targetPosition { get; private set; }
		public int oneGameTotalFireCount { get; private set; }
		
		public DbWeapon weaponDB { get; private set; }
		public DbBulletChara bulletDB { get; private set; }
		protected ShPlayerWeaponLockOn lockOn { get; private set; }
		/// <summary>
		/// For example, 12 of 30 gives 0.4. With maxBulletCount at 0, float division yields NaN or
		/// infinity instead of throwing.
		/// </summary>
		public float bulletsRate {
			get {
				return ( float )remainBulletCount / ( float )maxBulletCount;
			}
		}

		public int fireCount { get; private set; }
		public int remainBulletCount { get; private set; }
		public int maxBulletCount { get; private set; }

		/// <summary>
		/// 弾が存在しない
		/// </summary>
		public bool isBulletEmpty {
			get {
				if( remainBulletCount <= 0 ) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 弾が満タン
		/// </summary>
		public bool isBulletFull {
			get {
				if( maxBulletCount <= remainBulletCount ) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// ロックオン武器か
		/// </summary>
		public bool isLockOnWeapon {
			get {
				if( weaponDB.lockon != 0 ) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 撃つ時間
		/// </summary>
		public float fireTime { get; private set; }

		/// <summary>
		/// 連射間隔
		/// </summary>
		public float rapidTime { get; private set; }

		/// <summary>
		/// 武器装備のリロード時間
		/// </summary>
		public float weaponReloadTime { get; private set; }

		/// <summary>
		/// リロードに要する時間
		/// </summary>
		public float reloadTime { get; private set; }

		public int piercing { get; private set; }

		public HitProcType hitProcType { get; private set; }

		/// <summary>
		/// 撃つと吹く攻撃か。火炎放射のように撃ってすぐ撃ち終わりじゃない場合はfalse
		/// </summary>
		public bool isHitProcBullet {
			get {
				var result = true;

				switch( hitProcType ) {
				case HitProcType.Bullet://まあ普通です。
					break;

				case HitProcType.Time_Near:
				//撃って吹く飛び道具じゃないので遮断します。
					result = false;
					break;

				case HitProcType.Time_Area:
					result = false;
					break;

				default:
					result = false;
					break;
				}

				return result;
			}
		}

		/// <summary>
		/// Reload state is the action delegate itself; there is no separate flag.
		/// </summary>
		public bool isReloading {
			get {
				if( action == ActionReload ) {
					return true;
				}
				return false;
			}
		}

		public bool isFiring { get; private set; }

		/// <summary>
		/// Returns 1 when not reloading, otherwise the reload timer's elapsed fraction from 0 to 1.
		/// </summary>
		public float reloadRate {
			get {
				if( isReloading ) {
					return mReloadTimer.ElapsedRate01();
				}

				return 1f;
			}
		}

		public Action onBeginToReload { get; set; }
		public Action onEndToReload { get; set; }
		public Action onBeginToFire { get; set; }
		public Action onOneFired { get; set; }
		public Action onEndToFire { get; set; }
		public Action onEndToFireUser { get; set; }
		/// <summary>
		/// Per-frame state delegate. PausableUpdate invokes it without a null check, so it must be
		/// set in PausableStart before the first update.
		/// </summary>
		private Action action { get; set; }

		protected override void PausableAwake() {
			base.PausableAwake();
			lockOn = new ShPlayerWeaponLockOn();
		}

		protected override void PausableStart() {
			base.PausableStart();

			mRapidTimer  = new ShDemoTimer();
			mReloadTimer = new ShDemoTimerWithoutScale();
			action = ActionIdle;
			mBulletList = new List<ShBulletObjectPlayer>( 32 );
		}

		protected override void PausableUpdate() {
			base.PausableUpdate();

			action();
			UpdatePosition();
		}

		private void UpdatePosition() {
		}

		private void ActionIdle() {
		}

		/// <summary>
		/// Returns null when the bullet or its chosen prefab is missing. Vector3.Angle is unsigned,
		/// so the angle is negated for targets with x &gt; 0. For a target straight to the right,
		/// (1,0,0), the angle 90 becomes -90 and SetStartRotation receives 90. For a target to the
		/// left, it receives -90.
		/// </summary>
		protected ShFxObject EmitMuzzleFx( ShBulletObjectPlayer playerBullet, Vector3 emitPosi ) {
			if( null == playerBullet ) {
				return null;
			}

			var isCenter = false;
			if( player.isCenterFormLine ) {
				isCenter = true;
			}

			ShFxObject e;
			if( isCenter ) {
				e = playerBullet.prefabMuzzle;
			} else {
				e = playerBullet.prefabMuzzleSub;
			}

			if( null == e ) {
				return null;
			}

			var shootDestitation = targetPosition - player.currentPosition;
			shootDestitation.y = 0;
			var angle = Vector3.Angle( Vector3.forward, shootDestitation );
			if( shootDestitation.x > 0f ) {
				angle *= -1f;
			}

			var fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( e, emitPosi, 0f, false, true ) ;
			if( null != fx ) {
				fx.SetStartRotation( -angle );

				var scale = player.MakeBulletScale();
				fx.MultiplyStartScale( scale );
			}

			return fx;
		}

		private void StartFire_Bullet() {
			mRapidTimer.Begin( rapidTime );
			action = ActionMain_Bullet;
		}

		/// <summary>
		/// The rapid timer restarts only after a successful DoFire, so a failed shot is retried on
		/// the next frame. For example, 10 remaining with 3 allocated leaves 7.
		/// </summary>
		private void ActionMain_Bullet() {
			if( !mRapidTimer.IsElapsed() ) {
				return;
			}

			mBulletList.Clear();

			if( isBulletEmpty ) {
				// Reload first calls Stop, so the end-of-fire callbacks and DoStop run before
				// reloading begins.
				Reload();
				return;
			}

			var result = DoFire();

			if( result ) {
				ShSound.PlaySE_CharacterShot( this );
				fireCount++;
				oneGameTotalFireCount += mBulletList.Count;
				remainBulletCount -= mBulletList.Count;
				mRapidTimer.Begin( rapidTime );
				player.gauge.SetBulletRate( bulletsRate );

				if( null != onOneFired ) {
					onOneFired();
				}
			}
		}

		/// <summary>
		/// Fires once immediately; ActionMain_Time then runs every frame.
		/// </summary>
		private void StartFire_Time() {
			action = ActionMain_Time;

			var result = DoFire();
			if( result ) {
				ShSound.PlaySE_CharacterShot( this );
				fireCount++;

				if( null != onOneFired ) {
					onOneFired();
				}
			}
		}

		/// <summary>
		/// The magazine shrinks linearly over fireTime. With rapid 0.1 and 30 bullets, fireTime is
		/// 3, and after 1.5 elapsed the remaining count is 15. The int cast reaches 0 once less
		/// than one bullet's worth is left. Here fireCount rises per frame, not per bullet.
		/// </summary>
		private void ActionMain_Time() {
			fireCount++;
			mFireElapsedTime += ShTimeBehaviour.deltaTime_PauseScale;

			var firePower = 1.0f - Mathf.Clamp01( mFireElapsedTime / fireTime );
			remainBulletCount = ( int )( maxBulletCount * firePower );
			player.gauge.SetBulletRate( bulletsRate );

			DoUpdate_Time();

			if( isBulletEmpty ) {
				// Timed firing does not count allocations, so the whole magazine is credited at
				// once.
				oneGameTotalFireCount += maxBulletCount;
				mBulletList.Clear();
				Reload();
				return;
			}
		}

		protected virtual void DoUpdate_Time() {
		}

		/// <summary>
		/// Refills only when the timer elapses. Until then, isReloading stays true and Fire is
		/// ignored.
		/// </summary>
		private void ActionReload() {
			if( mReloadTimer.IsElapsed() ) {
				mFireElapsedTime = 0;
				remainBulletCount = maxBulletCount;
				player.gauge.SetBulletRate( 1f );
				action = ActionIdle;

				if( null != onEndToReload ) {
					onEndToReload();
				}
			}
		}

		/// <summary>
		/// Returns to idle without refilling, so remainBulletCount keeps its current value.
		/// </summary>
		public void StopReload() {
			if( !isReloading ) {
				return;
			}

			action = ActionIdle;
		}

		/// <summary>
		/// Requires lockOn, which PausableAwake creates, and must run before Fire. The database
		/// values are divided by 100, so a stored rapid of 15 becomes 0.15. fireTime is the time to
		/// empty the magazine at that rate, for example 0.15 × 20 = 3.
		/// </summary>
		public void Standby( ShPlayer player_, int wepId ) {
			weaponDB = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetDbData( wepId );
			lockOn.Initialize( this );
			bulletDB = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetBulletChara( weaponDB.bullet_id );
			transform.SetParent( player_.transform );
			player                = player_;

			var weaponDb = LanbeTix.SingletonBehaviour<Database>.Instance.weapon;
			var lv       = player.charaStatus.equipWeaponLv;
			maxBulletCount    = weaponDb.MakeCurrentBulletCount( weaponDB, lv );

			weaponReloadTime  = (float)weaponDb.MakeCurrentReload( weaponDB, lv ) / 100f;
			rapidTime         = (float)weaponDb.MakeCurrentRapid( weaponDB, lv ) / 100f;
			piercing          = weaponDb.MakeCurrentPiercing( weaponDB, lv );
			hitProcType       = ( HitProcType )weaponDB.hit_type;
			fireTime          = rapidTime * maxBulletCount;
		}

		/// <summary>
		/// Meant to be called repeatedly: the first call starts firing, and later calls only
		/// retarget. While reloading, every call is ignored.
		/// </summary>
		public void Fire( Vector3 target_, float rapidScale = 1.0f ) {
			if( isReloading ) {
				return;
			}

			if( !isFiring ) {
				if( !CanBegin() ) {
					return;
				}
				isFiring = true;
				targetPosition = target_;
				fireCount = 0;

				if( isHitProcBullet ) {
					StartFire_Bullet();
				} else {
					StartFire_Time();
				}

				if( null != onBeginToFire ) {
					onBeginToFire();
				}
			} else {
				if( !CanBegin() ) {
					OnEndToFire();
					return;
				}
				targetPosition = target_;
			}

			DoUpdateMuzzleEffect();
		}

		protected virtual bool CanBegin() {
			return true;
		}

		protected virtual void KillMuzzleFx() {
		}

		/// <summary>
		/// During a reload this returns after clearing locks and the muzzle effect, leaving the
		/// reload running. Otherwise it idles and, if empty, starts a reload through ReloadInner so
		/// Stop is not re-entered.
		/// </summary>
		public void Stop() {
			ShSound.StopSE_CharacterShot( this );
			lockOn.ClearLockList();
			KillMuzzleFx();

			if( isReloading ) {
				//リロード中に、ローラーダッシュ等で止まった時。
				return;
			}

			if( isFiring ) {
				OnEndToFire();
				DoStop();
			}

			isFiring = false;
			action = ActionIdle;

			if( isBulletEmpty ) {
				ReloadInner();
			}
		}

		private void OnEndToFire() {
			if( null != onEndToFire ) {
				onEndToFire();
			}

			if( null != onEndToFireUser ) {
				onEndToFireUser();
			}
		}

		/// <summary>
		/// When Stop already began a reload because the magazine was empty, ReloadInner's
		/// isReloading guard makes this second start a no-op.
		/// </summary>
		public void Reload() {
			Stop();
			ReloadInner();
		}

		/// <summary>
		/// リロード処理を外に出したもの。
		/// 弾が空になった時の処理をスキップするために用意した。
		/// </summary>
		private void ReloadInner() {
			if( isReloading ) {
				return;
			}

			KillMuzzleFx();
			// The player's status turns the weapon's base reload time into the actual duration.
			reloadTime = player.status.GetReloadTime( weaponReloadTime );
			mReloadTimer.Begin( reloadTime );
			action = ActionReload;

			if( null != onBeginToReload ) {
				onBeginToReload();
			}
		}

		/// <summary>
		/// Leaves isFiring, the timers and the lock list untouched.
		/// </summary>
		public void ResetState() {
			mFireElapsedTime = 0;
			oneGameTotalFireCount = 0;
			action = ActionIdle;
			remainBulletCount = maxBulletCount;
		}

		protected virtual void DoUpdateMuzzleEffect() {
		}

		/// <summary>
		/// Subclasses allocate through this so that ActionMain_Bullet can count the bullets and
		/// subtract them from the magazine.
		/// </summary>
		protected ShBulletObjectPlayer Alloc() {
			var a = LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.AllocForPlayer( player );
			mBulletList.Add( a );
			return a;
		}

		#region スキル攻撃関係

		protected virtual void DoSkillFireStandby() {
		}

		protected virtual bool DoSkillFire() {
			return DoFire();
		}
		#endregion

		/// <summary>
		/// Flattened to the XZ plane. When the target sits on the muzzle horizontally, Normalize
		/// leaves a zero vector.
		/// </summary>
		protected Vector3 MakeFireDirectionFromMuzzle() {
			var muzzle = player.GetMuzzlePosition();
			var dir    = targetPosition - muzzle;
			dir.y = 0;
			dir.Normalize();
			return dir;
		}

		/// <summary>
		/// Maps Vector3.back onto the aim direction, which is why callers multiply it by
		/// Vector3.back.
		/// </summary>
		protected Quaternion MakeFireRotation() {
			var dir      = MakeFireDirectionFromMuzzle();
			var rotation = Quaternion.FromToRotation( Vector3.back, dir );
			return rotation;
		}

		public void SetTargetPosition( Vector3 target_ ) {
			targetPosition = target_;
		}

		/// <summary>
		/// Divides power by rapidTime, so 10 with a rapid of 0.2 gives 50 per second.
		/// </summary>
		public float GetPowerPerSec( float power ) {
			var rate = 1f / rapidTime;
			power *= rate;
			return power;
		}
		#region 自動ロックオン関係

		/// <summary>
		/// ロックオン中の目標数
		/// </summary>
		public int lockOnTargetCount {
			get {
				if( null == lockOn ) {
					return 0;
				}
				return lockOn.lockCount;
			}
		}

		/// <summary>
		/// 1ターゲット以上ロックオンしているか
		/// </summary>
		public bool hasLockOnTarget {
			get {
				if( 0 < lockOnTargetCount ) {
					return true;
				} else {
					return false;
				}
			}
		}

		/// <summary>
		/// ロックマークを表示するか
		/// </summary>
		private bool CheckLockMark() {
			var result = true;

			//ユーザーロックの場合は表示しない
			if( 2 == weaponDB.lockon ) {
				result = false;
			}

			//武器非表示中（必殺顕現中とか）は表示しない
			if( !player.controlable ) {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// ロックオンするターゲットを追加する
		/// </summary>
		/// <param name="bullet"></param>
		public bool AddLockTarget( ShBulletObjectEnemy bullet ) {
			if( null == lockOn ) {
				return false;
			}

			if( isReloading ) {
				return false;
			}

			// Unlike the enemy overload, a locked bullet plays no lock-on sound.
			var dispLockMark = CheckLockMark();
			return lockOn.AddTarget( bullet, dispLockMark );
		}

		/// <summary>
		/// ロックオンするターゲットを追加する
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public bool AddLockTarget( ShEnemyObject target ) {
			if( null == lockOn ) {
				return false;
			}

			if( isReloading ) {
				return false;
			}

			var dispLockMark = CheckLockMark();
			var lockAdd = lockOn.AddTarget( target, dispLockMark );

			if( lockAdd ) {
				ShSound.PlaySE_LockOn( this );
			}

			return lockAdd;
		}

		/// <summary>
		/// ロックリストに敵の弾を追加する
		/// </summary>
		/// <param name="listEnemy"></param>
		/// <param name="listBullet"></param>
		/// <returns></returns>
		public bool AddLockTargetList( List<ShEnemyObject> listEnemy, List<ShBulletObjectEnemy> listBullet ) {
			// Returns true whenever either list is non-null, even if nothing was locked.
			var result = false;
			if( null != listEnemy ) {
			result = true;
				for( var i = 0; i < listEnemy.Count; i++ ) {
					AddLockTarget( listEnemy[i] );
				}
			}

			if( null != listBullet ) {
				result = true;
				for( var i = 0; i < listBullet.Count; i++ ) {
					AddLockTarget( listBullet[i] );
				}
			}

			return result;
		}

		/// <summary>
		/// クリアする
		/// </summary>
		public void ClearLockOn() {
			if( null == lockOn ) {
				return;
			}
			lockOn.ClearLockList();
		}
		#endregion
	}
}

/*
 * Abstract base for pooled bullets that drives each one through a per-frame state machine held in
 * mUpdate. Alloc resets per-use state and enters the begin step, which waits for DoUpdateBegin to
 * return true. The main step counts down life, calls DoUpdateMain and rewrites rotation and scale.
 * When life runs out or the hook asks to end, it calls DoUpdatePreEnd and moves to the end step,
 * which waits for DoUpdateEnd, fires onEnd, calls Kill and goes idle. Free returns the object to
 * its pool and deactivates it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;

namespace LandeLor.Game.Sh {
	/// <summary>
	/// 弾OBJECT抽象クラス.
	/// </summary>
	public abstract class ShBulletObject : ShObject {
		#region Constant.

		/// <summary>
		/// Unit directions for whole degrees 0 to 360, shared by all bullets and filled by
		/// MakeAngleDirection.
		/// </summary>
		private static List<Vector3> mDirectionList;
		#endregion

		#region Field.
		/// <summary>
		/// 現在のターゲットレイヤー.
		/// </summary>
		public UserLayer currentTargetLayer { get; set; }

		/// <summary>
		/// 画面内を向くか否か.
		/// </summary>
		public bool isBillboard;

		/// <summary>
		/// 距離スケール処理をするか.
		/// </summary>
		public bool isPersScaling;

		/// <summary>
		/// ターゲットレイヤー.
		/// </summary>
		public UserLayer targetLayer;

		/// <summary>
		/// 現在の威力.
		/// </summary>
		public float power { get; protected set; }

		/// <summary>
		/// 現在の命.
		/// </summary>
		public float currentLife { get; protected set; }

		/// <summary>
		/// 現在速度.
		/// </summary>
		public float currentSpeed { get; set; }

		/// <summary>
		/// 初期の命.
		/// </summary>
		public float initialLife { get; protected set; }

		/// <summary>
		/// 初期速度.
		/// </summary>
		public float initialSpeed { get; protected set; }

		/// <summary>
		/// プレハブのスケール.
		/// </summary>
		public Vector3 prefabScale { get; protected set; }

		/// <summary>
		/// 見た目のスケール.
		/// </summary>
		public Vector3 displayScale { get; protected set; }

		/// <summary>
		/// 初期の体力.
		/// </summary>
		public int initialHealth { get; private set; }

		/// <summary>
		/// 現在の体力.
		/// </summary>
		public int health { get; set; }

		/// <summary>
		/// ソート用.
		/// </summary>
		public float sortValue { get; set; }

		/// <summary>
		/// 貫通度
		/// </summary>
		public int piercing { get; set; }

		/// <summary>
		/// 破壊されたか.
		/// </summary>
		public bool killed { get; protected set; }

		/// <summary>
		/// 耐久力がなくなったか否か.
		/// </summary>
		public bool isHealthEmpty {
			get {
				// Zero or negative health counts as empty, so SetupParameter's default of 0 reads
				// as empty at once.
				if(0 >= this.health) {
					return true;
				}
				
				return false;
			}
		}

		/// <summary>
		/// 移動距離.
		/// </summary>
		public float moveDistance { get; protected set; }

		/// <summary>
		/// 目的地.
		/// </summary>
		public Vector3 target { get; private set; }

		/// <summary>
		/// 目的地があるか.
		/// </summary>
		public bool isTargeted { get; private set; }

		/// <summary>
		/// 自分で決めた移動方向(外から設定可能).
		/// </summary>
		public Vector3 moveDirection { get; set; }

		/// <summary>
		/// 座標.
		/// </summary>
		public Vector3 position {
			get {
				return transform.position;
			}
			set {
				transform.position = value;
			}
		}

		/// <summary>
		/// 開始時の位置.
		/// </summary>
		public Vector3 startPosition { get; private set; }

		/// <summary>
		/// 寿命カウントが空になったか.
		/// </summary>
		public bool isLifeEmpty {
			get {
				if(0.0f >= this.currentLife) {
					return true;
				}
				
				return false;
			}
		}

		/// <summary>
		/// LinkedList用ノード.
		/// </summary>
		public LinkedListNode<ShBulletObject> node { get; set; }

		/// <summary>
		/// 衝突判定半径.
		/// </summary>
		public float collisionRadius { get; protected set; }
		
		/// <summary>
		/// 弾の終了時.
		/// </summary>
		public Action<ShBulletObject> onEnd { get; set; }

		/// <summary>
		/// プールへ帰る時.
		/// </summary>
		public Action<ShBulletObject> onFree { get; set; }

		/// <summary>
		/// アクション
		/// </summary>
		private Action mUpdate;

		#endregion

		#region Initialize
		protected override void DoObjectAwake() {
			// Captured once when the object wakes, so the per-frame scale rewrite always starts
			// from the prefab's own scale.
			this.prefabScale = transform.localScale;
			this.displayScale = Vector3.one;
		}
		#endregion
		
		#region Update
		protected override void PausableUpdate() {
			// Keeps the position from before this frame's movement. mUpdate is set only by Alloc,
			// so Alloc must run before the first update.
			this.prevPosition = position;
			mUpdate.Invoke();
		}

		private void OnDestroy() {
			Utility.DestroyMaterial(gameObject);
		}
		
		/// <summary>
		/// 寿命更新.
		/// </summary>
		/// <returns>寿命がなくなっているか否か.</returns>
		private bool UpdateLife() {
			// A non-positive initialLife means there is no time limit. Otherwise life drains by
			// pause-scaled time and is clamped at 0: 1.5 s at 0.5 s per frame reads 1.0, 0.5, then
			// 0, and returns true on the third frame.
			if(0.0f < this.initialLife) {
				this.currentLife -= ShTimeBehaviour.deltaTime_PauseScale;
				if(0.0f >= currentLife) {
					currentLife = 0.0f;
					return true;
				}
			}
			
			return false;
		}
		#endregion

		#region State of Update.

		#region Begin
		private void UpdateBegin() {
			// Begin repeats each frame until the hook returns true. Then the start position is
			// recorded and the main step runs in the same frame.
			if(DoUpdateBegin()) {
				this.startPosition = position;
				mUpdate = UpdateMain;
				this.UpdateMain();
			}
		}

		/// <summary>
		/// lateBeginの処理.
		/// </summary>
		/// <returns>処理が終わったか否か.</returns>
		protected abstract bool DoUpdateBegin();
		#endregion

		#region Main
		private void UpdateMain() {
			bool isKill = false;

			// 寿命チェック.
			if(UpdateLife()) {
				isKill = true;
			}

			// The hook runs even on the frame life expires, so it still moves the bullet on its
			// last frame.
			if(DoUpdateMain()) {
				isKill = true;
			}

			if(isBillboard) {
				transform.localRotation *= ShCameraManager.Instance.inverseCharacterRotation;
			}

			// Scale is rebuilt from prefabScale each frame, so it never compounds. Prefab (2,2,2)
			// with displayScale (1,0.5,1) and a perspective factor of 0.5 gives (1,0.5,1).
			Vector3 viewScale = Vector3.Scale(prefabScale, displayScale);

			if(this.isPersScaling) {
				float persScale = ShUtil.GetPersScale(position.z);
				
				viewScale *= persScale;
			}

			transform.localScale = viewScale;

			if(isKill) {
				// The state switches before UpdateEnd runs, so if DoUpdateEnd returns false the
				// end step is retried on later frames, while DoUpdatePreEnd runs only once.
				mUpdate = UpdateEnd;
				DoUpdatePreEnd();
				UpdateEnd();
			}
		}

		

		/// <summary>
		/// lateUpdateの処理.
		/// </summary>
		/// <returns>mUpdateを終了するか.</returns>
		protected abstract bool DoUpdateMain();
		#endregion

		#region End
		private void UpdateEnd() {
			// onEnd fires before Kill, and the idle state then keeps later updates from repeating
			// this.
			if(DoUpdateEnd()) {
				if(null != onEnd) {
					onEnd(this);
				}
				Kill();
				mUpdate = UpdateIdle;
			}
		}

		/// <summary>
		/// lateEndの処理.
		/// </summary>
		/// <returns>処理が終わったか否か.</returns>
		protected abstract bool DoUpdateEnd();
		#endregion
		
		#region Idle
		private void UpdateIdle() {
		}
		#endregion

		#region DoPreEnd
		/// <summary>
		/// 終了前の処理.
		/// </summary>
		protected virtual void DoUpdatePreEnd() {
		}
		#endregion

		#endregion

		#region Method

		/// <summary>
		/// 終点を設定し、終点までしか移動しないようにする.
		/// </summary>
		public void SetTarget(Vector3 t) {
			// Only stored here; subclasses such as the fireball read target and isTargeted. Alloc
			// clears isTargeted.
			this.target = t;
			this.isTargeted = true;
		}

		/// <summary>
		/// アロケート.
		/// </summary>
		public override void Alloc() {
			base.Alloc();
			
			// Life, speed, power and position are not reset here; SetupParameter and the caller
			// supply them.
			this.onEnd = null;
			this.onFree = null;
			this.killed = false;
			this.collisionRadius = 0.0f;
			this.currentTargetLayer = this.targetLayer;
			this.gameObject.SetActive(true);
			
			this.isTargeted = false;

			this.displayScale = Vector3.one;
			
			mUpdate = UpdateBegin;

		}

		protected void SetupParameter(float life_, float speed_, float power_, int health_ = 0, int piercing_ = 0) {
			// A life of 0 turns off expiry in UpdateLife.
			currentLife = life_;
			initialLife = life_;
			initialSpeed = speed_;
			currentSpeed = speed_;
			health = health_;
			initialHealth = health_;
			power = power_;
			piercing = piercing_;
		}

		public void SetLife(float initialLife_) {
			currentLife = initialLife_;
			initialLife = initialLife_;
		}

		public void ResetLife() {
			currentLife = initialLife;
		}

		/// <summary>
		/// 座標を設定する、プールから取得したOBJECTを再利用する場合にSetTemporaryDataを呼ばないなら必要.
		/// </summary>
		public void ResetPosition(Vector3 startPosi) {
			this.startPosition = startPosi;
			position = startPosi;
		}

		/// <summary>
		/// OBJECT開放.
		/// </summary>
		public override void Free() {
			if(null != onFree) {
				// onFree runs before the base release and before node is cleared.
				onFree(this);
			}
			
			base.Free();
			
			node = null;
			
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 破壊.
		/// </summary>
		public virtual void Kill() {
			// ShBulletObjectEnemy overrides this to queue the release in ShBulletManager instead
			// of freeing at once.
			killed = true;
			Free();
		}

		/// <summary>
		/// ヒットテスト.
		/// </summary>
		/// <returns>The test.</returns>
		/// <param name="hit">Hit.</param>
		public virtual bool HitTest(out RaycastHit hit) {
			// Sweeps a sphere of collisionRadius, which is 0 after Alloc unless set, from the
			// current position along moveDirection for moveDistance, against the
			// currentTargetLayer mask.
			Ray ray = new Ray(position, moveDirection);
			if(
				Physics.SphereCast(
					ray,
					this.collisionRadius,
					out hit,
					this.moveDistance,
					(int)currentTargetLayer
				)) {
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// ヒットした時.
		/// </summary>
		/// <param name="hitResult">ヒット結果.</param>
		public virtual void HitCallback(RaycastHit hitResult) {
		}

		public static void MakeAngleDirection() {
			mDirectionList = new List<Vector3>(361);
			// There are 361 entries so that 360 itself is valid. Degree d is forward rotated d
			// degrees about the Y axis: 0 gives (0,0,1) and 90 gives (1,0,0).
			for(int i = 0; i <= 360; ++i) {
				Quaternion qAngle = Quaternion.AngleAxis((float)i, Vector3.up);
				Vector3 dir = qAngle * Vector3.forward;
				mDirectionList.Add(dir);
			}
		}
		
		public static Vector3 GetAngleDirection(int degree) {
			// Only one wrap is applied, so inputs from -360 to 360 work: -90 maps to 270, which
			// gives (-1,0,0). Values outside that range throw.
			if(0 > degree) {
				degree += 360;
			}
			return mDirectionList[degree];
		}

		public float GetLifeProgress() {
			// Fraction of life spent, clamped to 0..1: an initial 2 s with 0.5 s left gives 0.75.
			float progress = 1f - (currentLife / initialLife);
			progress = Mathf.Clamp01(progress);
			return progress;
		}

		#endregion
	}
}

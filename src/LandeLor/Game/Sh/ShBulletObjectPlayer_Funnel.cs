/*
 * Funnel attack that strikes a locked-on enemy or enemy bullet after a delay. Setup picks the
 * animation hash and binds the position, end-check and damage delegates for whichever target is
 * set, so it must run before the begin update. DoUpdateBegin spawns the attack effect at the
 * target, and DoUpdateMain counts down the hit timer and applies damage once. The bullet ends when
 * the target ends or when the attack effect is killed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayer_Funnel : ShBulletObjectPlayer 
	{
		[SerializeField]
		private ShFxObject m_attackFx;
		[SerializeField]
		private ShFxObject m_hitFx;
		public int attackAnimPattern;
		/// <summary>
		/// Delay in pause-scaled seconds from the start of the attack effect to the damage; copied
		/// into mHitTime at each begin.
		/// </summary>
		[SerializeField]
		private float m_hitTime;

		private ShFxAnimModelObject mFxAttack;
		private int mAttackAnimHashId;
		private float mHitTime;

		/// <summary>
		/// Points to UpdateHit_Run until the hit lands, then to UpdateHit_Idle, so damage is
		/// applied once.
		/// </summary>
		private Action mUpdateHit;
		private List<int> mAnimHashList;
		private Func<Vector3> mGetPosition;
		private Func<bool> mCheckEnd;
		private Action mDamage;

		/// <summary>
		/// Builds hashes for states "bullet_01" onward; with attackAnimPattern 3, indices 0 to 2
		/// map to bullet_01 to bullet_03.
		/// </summary>
		public override void Create()
		{
			base.Create();

			mAnimHashList = new List<int>();
			for(int i=0; i<attackAnimPattern; ++i) {
				string name = "bullet_" + (i + 1).ToString("D2");
				mAnimHashList.Add( Animator.StringToHash(name) );
			}
		}

		public override void Alloc()
		{
			base.Alloc();
		}
		
		/// <summary>
		/// Returns true without spawning anything if the target has already ended.
		/// </summary>
		protected override bool DoUpdateBegin()
		{
			if(mCheckEnd()) {
				return true;
			}

			mFxAttack = ShFxController.Instance.Emit(m_attackFx, mGetPosition(), 0f, false) as ShFxAnimModelObject;
			mFxAttack.Play(mAttackAnimHashId);
			// Tying the effect's kill callback to Kill ends this bullet when the attack effect is
			// killed.
			mFxAttack.killCallback = KillFxAttack;
			mFxAttack.MultiplyStartScale(displayScale);
			mUpdateHit = UpdateHit_Run;
			mHitTime = m_hitTime;

			return true;
		}

		protected override bool DoUpdateMain()
		{
			if(mCheckEnd()) {
				return true;
			}

			mUpdateHit();

			return false;
		}

		/// <summary>
		/// Counts down with pause-scaled time; the hit effect is raised 1 unit above the target
		/// position.
		/// </summary>
		private void UpdateHit_Run()
		{
			mHitTime -= ShTimeBehaviour.deltaTime_PauseScale;
			if(0d >= mHitTime) {
				var pos = mGetPosition();
				mDamage();
				pos.y += 1f;
				ShFxController.Instance.Emit(m_hitFx, pos).MultiplyStartScale(displayScale);
				mUpdateHit = UpdateHit_Idle;
			}
		}

		private void UpdateHit_Idle()
		{

		}

		private void KillFxAttack(ShFxObject fx)
		{
			Kill();
		}


		#region 敵用設定

		private bool CheckEnd_Enemy()
		{
			if(null == lockOnEnemy) {
				return true;
			}
			if(lockOnEnemy.isDead) { 
				return true;
			}
			return false;
		}

		private void Damage_Enemy()
		{
			lockOnEnemy.Damage(this, mGetPosition(), lockOnEnemy.collision.enemyCollider);
		}

		private Vector3 GetPosition_Enemy()
		{
			return lockOnEnemy.position;
		}

		#endregion


		#region 敵の弾用設定

		private bool CheckEnd_Bullet()
		{
			if(null == lockOnBullet) {
				return true;
			}
			if(lockOnBullet.isHealthEmpty) { 
				return true;
			}
			if(!lockOnBullet.use) {
				return true;
			}
			return false;
		}

		private void Damage_Bullet()
		{
			SubEnemyBulletHealth(lockOnBullet);
		}

		private Vector3 GetPosition_Bullet()
		{
			return lockOnBullet.position;
		}

		#endregion		

		#region 敵or弾の設定

		/// <summary>
		/// animIndex must be below attackAnimPattern. When both targets are set, the enemy
		/// delegates win because they are assigned last.
		/// </summary>
		public void Setup(int animIndex)
		{
			mAttackAnimHashId = mAnimHashList[animIndex];

			if(null != lockOnBullet) {
				mGetPosition = GetPosition_Bullet;
				mCheckEnd = CheckEnd_Bullet;
				mDamage = Damage_Bullet; 
			}

			if(null != lockOnEnemy) {
				mGetPosition = GetPosition_Enemy;
				mCheckEnd = CheckEnd_Enemy;
				mDamage = Damage_Enemy;
			} 
		}

		#endregion
	}
}

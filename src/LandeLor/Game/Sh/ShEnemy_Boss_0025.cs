/*
 * Runs a boss that loops between a child phase and a shot phase, each started when a Gimmick entry
 * of the action table calls OnGimmick. OnGimmick swaps two per-frame delegates that
 * UpdateInner_Living calls in turn: one drives a move table through the shared ShEnemyBossMove,
 * and the other times the shot phase. Each finished step sets a bit in waitFlag, which is given to
 * the table's Wait_Flag and ShotFlag entries.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using static LanbeTix.Math;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 敵ボス.
	/// [0025]初戦ボス3章
	/// </summary>
	public class ShEnemy_Boss_0025 : ShEnemyBossObject
	{
		/// <summary>
		/// SHOT_END only leaves both delegates idle.
		/// </summary>
		const int GIMMICK_ID_CHILD_START = 1;

		const int GIMMICK_ID_SHOT_START = 2;

		const int GIMMICK_ID_SHOT_END = 3;

		/// <summary>
		/// Bits of waitFlag: 1 when the child move ends, 2 when the shot timer ends, 4 when the
		/// shot move ends.
		/// </summary>
		const int FLAG_CHILD_MOVE_END = 1;

		const int FLAG_SHOT_END = 2;

		const int FLAG_SHOT_MOVE_END = 4;

		[SerializeField]
		BulletPool m_bulletPool;

		float mShotTime;

		System.Action mShotUpdate;

		[SerializeField]
		Vector3 m_startPosition = new Vector3(0.0f, 0.0f, -20.0f);

		[SerializeField]
		ShEnemyBossMove.MoveData[] m_childModeMoveData;

		[SerializeField]
		ShEnemyBossMove.MoveData[] m_shotModeMoveData;

		[SerializeField]
		float m_shotModeTime = 7.0f;


		ShEnemyBossMove mMove;

		System.Action mMoveUpdate;
		
		 readonly ShEnemyBossObject.ActionData[] s_DeadActionDataTable =
		{
			ShEnemyBossObject.ActionData.DeadExplosion(),
			ShEnemyBossObject.ActionData.Wait(5.0f),
			ShEnemyBossObject.ActionData.Term(),
		};
		
		 /// <summary>
		 /// Counting from zero, index 3 is the child-start Gimmick entry that Jump(3) names.
		 /// </summary>
		 readonly ShEnemyBossObject.ActionData[] s_ActionDataTable =
		{
			// 無敵解除待ち
			ShEnemyBossObject.ActionData.InvincibleOFF(),

			// 前に近づいてくる.
			ShEnemyBossObject.ActionData.Move( 3.0f, new Vector3(0.0f, 0.0f, -11.0f), Tween.EasingFunc.OutQuint ),
			ShEnemyBossObject.ActionData.Wait(3.0f),

			// 子モード開始.
			ShEnemyBossObject.ActionData.Gimmick(GIMMICK_ID_CHILD_START),
			ShEnemyBossObject.ActionData.Child(0, 100.0f ),
			ShEnemyBossObject.ActionData.Wait_DestoryChild(),
			ShEnemyBossObject.ActionData.Wait_Flag( FLAG_CHILD_MOVE_END ),

			// 撃ちモード開始.
			ShEnemyBossObject.ActionData.Gimmick(GIMMICK_ID_SHOT_START),
			ShEnemyBossObject.ActionData.ShotFlag( FLAG_SHOT_END ),
			ShEnemyBossObject.ActionData.Wait_Flag( FLAG_SHOT_MOVE_END ),

			// 繰り返し.
			ShEnemyBossObject.ActionData.Jump(3),
		};


		protected override ShEnemyBossObject.ActionData[] deadActionData
		{
			get { return s_DeadActionDataTable; }
		}

		protected override ShEnemyBossObject.ActionData[] actionData
		{
			get { return s_ActionDataTable; }
		}

		protected override Vector3 startPosition
		{
			get { return m_startPosition; }
		}

		public override void Create()
		{
			base.Create();

			// Created once with the child move data; OnGimmick calls Setup again with each phase's
			// data.
			mMove	= new ShEnemyBossMove(this, m_childModeMoveData, true);
			
			onGimmick = OnGimmick;

			// Registers m_bulletPool with the bullet manager under the fixed id 15.
			SingletonBehaviour<ShBulletManager>.Instance.RegisterEnemyExtraPool(15, m_bulletPool);
		}

		/// <summary>
		/// 行動開始前に一度だけ呼ばれるメソッド.
		/// </summary>
		protected override void DoBegin()
		{
			base.DoBegin();

			mShotUpdate = ShotUpdate_Idle;
			// UpdateInner_Living calls both delegates without a null check, so they must be set
			// here first.
			mMoveUpdate = MoveUpdate_Idle;
		}

		void OnGimmick( int gimmickId )
		{
			// Every gimmick first idles both updates, so a new phase never keeps running the
			// previous phase's updates.
			mShotUpdate = ShotUpdate_Idle;
			mMoveUpdate = MoveUpdate_Idle;

			switch(gimmickId)
			{
			case GIMMICK_ID_CHILD_START:
				// Only the child start clears waitFlag, so the shot flags from the last loop stay
				// set until the loop comes back here.
				waitFlag	= 0;	// フラグ初期化
				mMove.Setup(this, m_childModeMoveData, false);
				mMoveUpdate	= MoveUpdate_Child;
				break;
			case GIMMICK_ID_SHOT_START:
				mMove.Setup(this, m_shotModeMoveData, false);
				mMoveUpdate		= MoveUpdate_Shot;
				mShotTime		= 0.0f;
				mShotUpdate		= ShotUpdate_Run;
				break;
			case GIMMICK_ID_SHOT_END:
				break;
			}
		}

		void MoveUpdate_Idle()
		{}

		void MoveUpdate_Child()
		{
			mMove.Update();
			// After the move stops, the flag is ORed in again every frame, which changes nothing.
			if( mMove.isPlaying ){ return; }
			waitFlag	|= FLAG_CHILD_MOVE_END;
		}

		void MoveUpdate_Shot()
		{
			mMove.Update();
			if( mMove.isPlaying ){ return; }
			waitFlag	|= FLAG_SHOT_MOVE_END;
		}
		
		/// <summary>
		/// 生存状態の更新.
		/// </summary>
		protected override  void UpdateInner_Living()
		{
			mShotUpdate();
			mMoveUpdate();
		}

		void ShotUpdate_Idle()
		{}

		void ShotUpdate_Run()
		{
			mShotTime	+= ShTimeBehaviour.deltaTime_PauseScale;

			// With the default 7 s, the timer runs for 7 s of accumulated delta time, sets the
			// flag once and goes idle.
			if( mShotTime >= m_shotModeTime )
			{
				mShotUpdate		= ShotUpdate_Idle;

				waitFlag		|= FLAG_SHOT_END;
			}
		}
		
		/// <summary>
		/// 死亡開始時のコールバック.
		/// </summary>
		protected override void OnDeadStart()
		{
		}

		protected override void UpdateInner_Dead()
		{}

		/// <summary>
		/// 死亡終了時のコールバック.
		/// </summary>
		protected override void OnDeadEnd()
		{}
	}
}

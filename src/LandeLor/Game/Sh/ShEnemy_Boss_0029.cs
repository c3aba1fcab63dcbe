/*
 * Drives a boss that alternates a child-move phase with a timed shot phase; the action table
 * orders the phases and each one is entered through OnGimmick. Each phase installs a mover and,
 * for shots, a timer delegate. UpdateInner_Living runs the shot delegate and then the move
 * delegate every frame. Both report completion by OR-ing bits into the base class's waitFlag,
 * which the table's Wait_Flag entries wait on.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShEnemy_Boss_0029 : ShEnemyBossObject
	{
		/// <summary>
		/// Gimmick IDs the action table passes to OnGimmick; SHOT_END only leaves both updaters
		/// idle.
		/// </summary>
		private const int GIMMICK_ID_CHILD_START = 1;
		private const int GIMMICK_ID_SHOT_START = 2;
		private const int GIMMICK_ID_SHOT_END = 3;

		private const int FLAG_CHILD_MOVE_END = 1;
		private const int FLAG_SHOT_END = 2;
		private const int FLAG_SHOT_MOVE_END = 4;

		[SerializeField]
		private Common.BulletPool m_bulletPool = null;
		[SerializeField]
		private EnemyBulletType m_bulletType;
		[SerializeField]
		private Vector3 m_startPosition = new Vector3(0.0f, 0.0f, -20.0f);
		[SerializeField]
		private float m_shotModeTime = 7.0f;
		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_childModeMoveData = null;
		[SerializeField]
		private ShEnemyBossMove.MoveData[] m_shotModeMoveData = null;

		private float mShotTime = 0.0f;
		private System.Action mShotUpdate = null;
		private ShEnemyBossMove mMove = null;
		private System.Action mMoveUpdate = null;

		public ShEnemy_Boss_0029()
		{
			
		}

		override protected ActionData[] deadActionData
		{
			get
			{
				return s_DeadActionDataTable;
			}
		}

		private ActionData[] s_DeadActionDataTable = new ActionData[]
		{
			ActionData.DeadExplosion(),
			ActionData.Wait(5.0f),
			ActionData.Term(),
		};

		override protected ActionData[] actionData
		{
			get
			{
				return s_ActionDataTable;
			}
		}

		private ActionData[] s_ActionDataTable = new ActionData[]
		{
			ActionData.InvincibleOFF(), // 無敵解除
			ActionData.Move(3.0f, new Vector3(0.0f, 0.0f, -11.0f), LanbeTix.Math.Tween.EasingFunc.OutQuint),
			ActionData.Wait(3.0f),

			ActionData.Gimmick(GIMMICK_ID_CHILD_START), // サブ攻撃タートルシェル開始
			ActionData.Child(0, 100.0f), // 子が死ぬか、4以上敵死亡まで移動

			ActionData.Wait_DestoryChild(), // サブ終了待機 タートル破壊 or 4以上敵死亡

			ActionData.Wait_Flag(FLAG_CHILD_MOVE_END), // 子の移動終了待ち

			ActionData.Gimmick(GIMMICK_ID_SHOT_START), // ショット開始
			ActionData.ShotFlag(FLAG_SHOT_END),
			ActionData.Wait_Flag(FLAG_SHOT_MOVE_END), // ショット終了待ち

			// ループ
			ActionData.Jump(3),
		};

		override protected Vector3 startPosition
		{
			get
			{
				return m_startPosition;
			}
		}

		/// <summary>
		/// 生成して一回だけ初期化
		/// </summary>
		override public void Create()
		{
			base.Create();

			mMove = new ShEnemyBossMove(this, m_childModeMoveData, true);

			onGimmick = OnGimmick;

			// Registers this boss's bullet pool with the bullet manager under the configured
			// bullet type, once at creation.
			LanbeTix.SingletonBehaviour<ShBulletManager>.Instance.RegisterEnemyExtraPool((int)m_bulletType, m_bulletPool);
		}

		override protected void DoBegin()
		{
			base.DoBegin();

			// Both updaters start idle, so nothing moves or counts until the first gimmick.
			mShotUpdate = ShotUpdate_Idle;
			mMoveUpdate = MoveUpdate_Idle;
		}

		void OnGimmick(int gimmickId)
		{
			// Every gimmick first stops the running mover and shot timer.
			mShotUpdate = ShotUpdate_Idle;
			mMoveUpdate = MoveUpdate_Idle;

			switch (gimmickId)
			{
			case GIMMICK_ID_CHILD_START:
				// Clearing the flags drops bits left from the previous cycle, so the following
				// waits start fresh.
				waitFlag = 0;
				mMove.Setup(this, m_childModeMoveData, false);
				mMoveUpdate = MoveUpdate_Child;
				break;
			case GIMMICK_ID_SHOT_START:
				mMove.Setup(this, m_shotModeMoveData, false);
				mMoveUpdate = MoveUpdate_Shot;

				// Restarts the shot timer from zero for this phase.
				mShotTime = 0.0f;
				mShotUpdate = ShotUpdate_Run;
				break;
			case GIMMICK_ID_SHOT_END:
				break;
			}
		}

		void MoveUpdate_Idle()
		{
			// do nothing
		}

		void MoveUpdate_Child()
		{
			mMove.Update();
			if (mMove.isPlaying) { return; }

			waitFlag |= FLAG_CHILD_MOVE_END;
		}

		void MoveUpdate_Shot()
		{
			mMove.Update();
			if (mMove.isPlaying) { return; }

			waitFlag |= FLAG_SHOT_MOVE_END;
		}

		/// <summary>
		/// 独自更新
		/// </summary>
		override protected void UpdateInner_Living()
		{
			mShotUpdate();
			mMoveUpdate();
		}

		void ShotUpdate_Idle()
		{
			// do nothing
		}

		/// <summary>
		/// 弾発射
		/// </summary>
		void ShotUpdate_Run()
		{
			// The phase lasts m_shotModeTime, 7.0 by default, in pause-scaled time; the flag is
			// set once and the timer then goes idle.
			mShotTime += ShTimeBehaviour.deltaTime_PauseScale;
			if (mShotTime >= m_shotModeTime)
			{
				mShotUpdate = ShotUpdate_Idle;
				waitFlag |= FLAG_SHOT_END;
			}
		}

		override protected void OnDeadStart()
		{
			// NOP
		}

		override protected void UpdateInner_Dead()
		{
			// NOP
		}

		override protected void OnDeadEnd()
		{
			// NOP
		}
	}
}

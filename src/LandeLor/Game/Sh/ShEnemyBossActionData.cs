/*
 * Holds boss action enums and ShEnemyBossMove, which plays a list of timed, eased moves on a boss
 * transform. Each MoveData step tweens an offset from zero to its position over its time and adds
 * that offset to the position captured when the step began. The next step then starts from where
 * the boss ended. Update must be called each frame. Construction calls Setup and then Start, so
 * playback begins at once from the boss's current position.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShEnemyBossActionData
	{
		public enum Command : int
		{
			Jump,
			Wait,
			Attack,
			Move,
			TexColor,
			BaseColor,
			Discolor,

		}
		public enum AttackType : int
		{
			Normal,
			Fireball,
			Laser,
		}

	}

	public class ShEnemyBossMove
	{
		[System.Serializable]
		public class MoveData
		{
			public float time;
			public Vector3 position;
			public LanbeTix.Math.Tween.EasingFunc func;
		}

		MoveData[] mDataTable;
		int mIndex;
		float mTime;

		ShEnemyBossObject mBoss;
		Vector3 mStartPosition;
		Vector3 mStartOffset;

		public ShEnemyBossMove(ShEnemyBossObject boss, MoveData[] moveData, bool loop_)
		{
			Setup(boss, moveData, loop_);
		}

		public bool loop { get; set; }
		public bool isPlaying { get; set; }

		public void Setup(ShEnemyBossObject boss, MoveData[] dataTable, bool loop_)
		{
			isPlaying = false;
			mBoss = boss;
			mDataTable = dataTable;
			Start(loop_);
		}

		public void Start(bool loop_)
		{
			isPlaying = true;
			loop = loop_;
			mIndex = 0;
			mTime = 0f;
			// The base position is taken now, so the moves are relative to wherever the boss is
			// when Start runs.
			mStartPosition = mBoss.transform.position;
			mStartOffset = Vector3.zero;
		}

		public void Update()
		{
			// A null or empty table stops playback before isPlaying is checked.
			if (null == mDataTable)
			{
				isPlaying = false;
				return;
			}
			if (0 >= mDataTable.Length)
			{
				isPlaying = false;
				return;
			}

			if (!isPlaying)
			{
				return;
			}

			MoveData moveData = mDataTable[mIndex];
			// Time is scaled by the pause-aware delta and the controller's action speed.
			var deltaTime = ShTimeBehaviour.deltaTime_PauseScale * ShEnemyController.Instance.actionAnimationSpeed;
			mTime += deltaTime;
			float value = Mathf.Clamp01(mTime / moveData.time);
			Vector3 tweenPos = Math.Tween.Evaluate(moveData.func, mStartOffset, moveData.position, value);
			mBoss.transform.position = mStartPosition + tweenPos;
			// 経過時間が最大値を超えていたら次に進む
			if (mTime >= moveData.time)
			{
				// Leftover time carries into the next step. For example, a step of 1.0 reached at
				// 1.2 starts the next step at 0.2. When a loop wraps, the leftover is dropped.
				mTime -= moveData.time;
				mStartOffset = Vector3.zero;
				// The next step's offset is measured from where this step ended.
				mStartPosition = mBoss.transform.position;
				mIndex++;
				if (mIndex >= mDataTable.Length)
				{
					if (loop)
					{
						mIndex = 0;
						mTime = 0f;
					}
					else
					{
						isPlaying = false;
					}
				}
			}
		}

		public override string ToString()
		{
			if (null == mDataTable)
			{
				return "null";
			}
			if (0 >= mDataTable.Length)
			{
				return "size=0";
			}
			if (isPlaying)
			{
				var moveData = mDataTable[mIndex];
				// Shows the position, then the step index, the elapsed time and the step length.
				return string.Format("Posi={0}\n{1} : {2:F2} / {3:F2}", mBoss.transform.position, mIndex, mTime, moveData.time);
			}
			return "stop";
		}
	}
}

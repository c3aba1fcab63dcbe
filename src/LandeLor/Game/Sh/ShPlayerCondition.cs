/*
 * Applies a status condition carried by an enemy bullet to one player and runs it frame by frame.
 * ChangeFromEnemyBullet ends any running condition, records the new effect, and either switches
 * the player's action or starts a timed state through StartAction, which points mUpdate at
 * Update_Run. Update_Run calls the condition's per-frame callback until the timer elapses, then
 * OnEnd stops the effect, runs the end callback once and goes back to the idle update.
 */
namespace LandeLor.Game.Sh
{
	using System;
	using UnityEngine;

	public class ShPlayerCondition
	{
		public ShPlayer player { get; private set; }

		public ConditionEffect conditionEffect { get; private set;}

		private Action		mUpdate;

		private Action		mOnUpdate;
		private Action		mOnEnd;

		private ShDemoTimer	mTimer;

		private float		mTotal;
		private float		mCurrent;
		
		private ShFxObject	mFx;

		public ShPlayerCondition( ShPlayer p )
		{
			player = p;
			mTimer = new ShDemoTimer();
			mFx = null;
			Reset();
		}


		public void Reset()
		{
			conditionEffect = ConditionEffect.None;
			OnEnd();
		}


		public void Update()
		{
			// Never null after construction, because Reset calls OnEnd, which installs
			// Update_Idle.
			mUpdate();
		}


		public void ChangeFromEnemyBullet( ShBulletObjectEnemy bullet )
		{
			// The previous condition ends first so its end callback, such as clearing the slow
			// ratio, runs before the new one starts.
			OnEnd();

			conditionEffect = ( ConditionEffect ) bullet.bulletDb.effectProc;
			
			switch ( conditionEffect )
			{
				case ConditionEffect.Fire:
					player.ChangeAction( PlayerActionId.Damage, false );
					break;
				case ConditionEffect.Paralyze:
					player.ChangeAction( PlayerActionId.Paralyze, true );
					break;
				case ConditionEffect.Freeze:
					player.ChangeAction( PlayerActionId.Freeze, true );
					break;
				case ConditionEffect.Poison:
					{
						// With a barrier up, poison starts nothing, though conditionEffect still
						// reads Poison.
						if ( player.status.useBarrier ) return;

						StartAction(
							Update_Poison,
							End_Poison
						);
						// The duration is param[0] / 100 seconds. Total damage is param[1] per
						// second times that duration, times the owner's attack ratio, reduced by
						// poison resistance clamped to 0..1. For example, 300 and 10 with ratio 1
						// and resist 0.25 give 3 s and 22.5 total.
						mTimer.Begin( bullet.bulletDb.param[0] / 100.0f );
						mTotal = ( bullet.bulletDb.param[1] * mTimer.targetTime );
						mTotal *= bullet.owner.attackRatio;
						float resist = player.status.GetSkillTotalRatio(LandeLor.Game.Common.SkillEffect.ResistPosion);
						float decDmg = 1f - resist;
						decDmg = Mathf.Clamp01(decDmg);
						mTotal *= decDmg;
						mCurrent = 0.0f;
						mFx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( FxID.Cond_Poison, player.GetMuzzlePosition(), false );
					}
					break;
				case ConditionEffect.Slow:
					StartAction(
						Update_Slow,
						End_Slow
					);
					mTimer.Begin( bullet.bulletDb.param[0] / 100.0f );
					// The slow sets an evasion recover ratio that stays until End_Slow clears it.
					player.status.timeBonus.SetEvasionRecoverRatio(bullet.bulletDb.param[1]);
					player.ChangeAction( PlayerActionId.Damage, false );
					break;
				default:
					break;
			}
		}


		private void StartAction( Action onUpdate, Action onEnd )
		{
			mOnUpdate = onUpdate;
			mOnEnd = onEnd;
			mUpdate = Update_Run;
		}


		private void Update_Idle()
		{
		}


		private void Update_Run()
		{
			if ( null != mOnUpdate ) mOnUpdate();
			if ( false == mTimer.IsElapsed() ) return;
			OnEnd();
		}


		private void OnEnd()
		{
			StopFx();
			mUpdate = Update_Idle;
			mOnUpdate = null;
			// The end callback is cleared after it runs, so it fires only once.
			if ( null != mOnEnd )
			{
				mOnEnd();
				mOnEnd = null;
			}
		}


		private void StopFx()
		{
			if ( null == mFx ) return;
			mFx.Kill();
			mFx = null;
		}

		private void Update_Poison()
		{
			float	previous = mCurrent;

			// Each frame deals the growth of the cumulative share, so the hits add up to mTotal
			// whatever the frame rate.
			mCurrent = ( mTotal * mTimer.ElapsedRate01() );

			float	dmg = ( mCurrent - previous );

			player.Damage( dmg, false, false, false );

			if ( null != mFx )
			{
				mFx.transform.localPosition = player.GetMuzzlePosition();
			}
		}


		private void End_Poison()
		{
		}


		private void Update_Slow()
		{
		}


		private void End_Slow()
		{
			player.status.timeBonus.ClearEvasionRecoverRatio();
		}
	}
}

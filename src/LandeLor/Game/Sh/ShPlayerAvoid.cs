/*
 * Tracks a player's evasion capacity as a search radius that shrinks when power is spent and grows
 * back each frame, and sorts nearby enemy bullets and enemies into search, normal and emergency
 * bands around a predicted position. Predict clears the band lists, passes every active enemy
 * bullet and enemy through CheckInRangeBullet and CheckInRangeEnemy, sorts the hits by squared
 * distance, then picks an avoid type, checking bullets before enemies. MakeAvoidTargetPosition
 * then asks the danger-area manager for a safe spot and may lower or raise that type. UsePower
 * subtracts from the radius and Update restores it up to the config maximum. The band lists keep
 * their contents after Predict, so the count getters and the bonus count read the last prediction.
 */
namespace LandeLor.Game.Sh
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using LanbeTix;

	public class ShPlayerAvoid
	{
		public enum AvoidType
		{
			None,
			Normal,
			SingleEmergency,
			MultiEmergency,
			SingleEmergency_Enemy,
		}

		public enum AvoidDirType
		{
			Left,
			Right,
			Back,
		}

		public float searchDistance { get; private set; }

		public float searchSqrDistance { get; private set; }

		public AvoidType avoidType { get; private set; }

		public AvoidDirType direciton { get; private set; }

		public Vector3 targetPosition { get; private set; }

		public bool isAvoid
		{
			// True for every avoid type except None.
			get{ return avoidType == AvoidType.None ? false : true; }
		}

		private ShPlayer mPlayer;
		
		private List<ShBulletObject> mInSearchRangeBulletList;
		private List<ShEnemy_Child_Default> mInSearchRangeEnemyList;
		private List<ShBulletObject> mInNormalRangeBulletList;
		private List<ShBulletObject> mInEmergencyRangeBulletList;
		
		/// <summary>
		/// Refers to the band list object that supplied the current target, not a copy, so clearing
		/// that band also empties what this field sees.
		/// </summary>
		private List<ShBulletObject> mTargetBulletList;
		private ShBulletObject mTargetBullet;

		/// <summary>
		/// Position that Predict measures from; the range callbacks read it while the managers
		/// iterate.
		/// </summary>
		private Vector3 mTargetPosition;


		/// <summary>
		/// Band radii for the object being checked, recomputed by UpdateDistance for each bullet or
		/// enemy, so between calls they hold the values for the last object tested.
		/// </summary>
		private float mSearchDist;
		private float mSqrSearchDist;
		private float mNormalDist;
		private float mSqrNormalDist;
		private float mEmergencyDist;
		private float mSqrEmergencyDist;


		public ShPlayerAvoid(ShPlayer player_)
		{
			mPlayer = player_;
			
			mInSearchRangeEnemyList = new List<ShEnemy_Child_Default>(32);
			mInSearchRangeBulletList = new List<ShBulletObject>(32);
			mInNormalRangeBulletList = new List<ShBulletObject>(32);
			mInEmergencyRangeBulletList = new List<ShBulletObject>(32);

			ResetState();
		}


		/// <summary>
		/// 状態をリセットして構築します
		/// </summary>
		public void ResetState()
		{
			mTargetBullet = null;
			// A reset always restores the full radius from config.
			searchDistance = mPlayer.config.avoidSearchMaxDistance;
			searchSqrDistance = searchDistance * searchDistance;
			avoidType = AvoidType.None;
			ClearSearchList();
		}


		public void ClearSearchList()
		{
			mInSearchRangeEnemyList.Clear();
			mInSearchRangeBulletList.Clear();
			mInNormalRangeBulletList.Clear();
			mInEmergencyRangeBulletList.Clear();
		}


		public override string ToString()
		{
            return "Avoid S:" + searchDistance.ToString("F2") + " N:" + mPlayer.config.avoidNormalDistance + " E:" + mPlayer.config.avoidEmergencyDistance;
		}


		/// <summary>
		/// 回避力を更新
		/// </summary>
		public void Update()
		{
			// searchSqrDistance is refreshed only here, so after ReducePower it keeps the old
			// value until the next Update.
			RecoverSearchDistance();
			searchSqrDistance = searchDistance * searchDistance;
		}


		/// <summary>
		/// 回避力が0になっているかをチェックします
		/// </summary>
		/// <returns><c>true</c>, if power empty was ised, <c>false</c> otherwise.</returns>
		public bool IsPowerEmpty()
		{
			float usePower = GetPower();

			// A full radius never counts as empty, even if one use would cost more than the whole
			// radius.
			if ( mPlayer.config.avoidSearchMaxDistance <= searchDistance ) return false;
			// Empty means the radius is below max and also below one use's cost, e.g. max 3, cost
			// 0.2, radius 0.15 gives true.
			if ( usePower <= searchDistance ) return false;

			return true;
		}


		/// <summary>
		/// 回避力を消費します
		/// </summary>
		public void UsePower()
		{
			// A Normal avoid costs power only in a hard situation; every other type, None
			// included, always costs.
			switch ( avoidType )
			{
			case AvoidType.Normal:
				if ( IsHardAvoid() ) ReducePower();
				break;
			default:
				ReducePower();
				break;
			}
		}


		private void ReducePower()
		{
			float usePower = GetPower();

			// An avoid triggered by an enemy scales the cost by the highest avoidConstumeRate
			// among enemies in range, read as a percentage: cost 0.2 with rates 50 and 150 gives
			// 0.2 * 150 / 100 = 0.3. If no rate is above zero, square stays 0 and the cost becomes
			// zero.
			if ( AvoidType.SingleEmergency_Enemy == avoidType )
			{
				if ( false == mInSearchRangeEnemyList.IsEmpty() )
				{
					short square = 0;

					for ( int i = 0; i < mInSearchRangeEnemyList.Count; ++i )
					{
						var enemy = mInSearchRangeEnemyList[i];

						if ( enemy.enemyDB.avoidConstumeRate > square )
						{
							square = enemy.enemyDB.avoidConstumeRate;
						}
					}

					usePower *= square;
					usePower /= 100.0f;
				}
			}

			searchDistance -= usePower;
			// The radius is floored at zero and never goes negative.
			if ( 0.0f > searchDistance ) searchDistance = 0.0f;
		}


		public void ForceEmergency()
		{
			avoidType = AvoidType.MultiEmergency;
		}


		/// <summary>
		/// 自機の回避予測を開始
		/// </summary>
		public bool Predict( Vector3 position )
		{
			mTargetPosition = position;
			mTargetBullet = null;
			mInSearchRangeEnemyList.Clear();
			mInSearchRangeBulletList.Clear();
			mInNormalRangeBulletList.Clear();
			mInEmergencyRangeBulletList.Clear();
			avoidType = AvoidType.None;

			// The callbacks fill the band lists and set each hit's sortValue as a side effect.
			SingletonBehaviour<ShBulletManager>.Instance.ForEachActiveEnemyBullets( CheckInRangeBullet );
			ShEnemyController.Instance.ForEachActiveEnemy( CheckInRangeEnemy );

			// With nothing in range the type stays None.
			if ( mInSearchRangeBulletList.IsEmpty() && mInSearchRangeEnemyList.IsEmpty() ) return false;

			// Both lists sort ascending by sortValue, the squared distance, so index 0 is nearest.
			mInSearchRangeBulletList.Sort( BulletDistanceSort );
			mInSearchRangeEnemyList.Sort( EnemyDistanceSort );

			// A bullet decision wins, and enemies are considered only when no bullet decision is
			// made.
			if ( DecideToAvoidBullet() ) return true;
			if ( DecideToAvoidEnemy() ) return true;

			return false;
		}
		
		/// <summary>
		/// 回避時のボーナス敵個数
		/// </summary>
		public int GetAvoidBonusEnemyCount()
		{
			// Counts enemies from the last Predict whose data carries the AvoidBonus flag.
			if ( mInSearchRangeEnemyList.IsEmpty() ) return 0;

			var result = 0;

			for ( int i = 0; i < mInSearchRangeEnemyList.Count; ++i )
			{
				var enemy = mInSearchRangeEnemyList[i];

				if ( EnemyFlags1.HasFlag( enemy.enemyDB.flags1, EnemyFlags1.AvoidBonus ) )
				{
					++result;
				}
			}

			return result;
		}
		
		private bool DecideToAvoidEnemy()
		{
			if ( mInSearchRangeEnemyList.IsEmpty() ) return false;

			// Any enemy left in the search list is enough to trigger an enemy emergency.
			avoidType = AvoidType.SingleEmergency_Enemy;
			return true;
		}


		private bool DecideToAvoidBullet()
		{
			// The emergency band takes priority over the normal band.
			if ( 0 < mInEmergencyRangeBulletList.Count )
			{
				mInEmergencyRangeBulletList.Sort( BulletDistanceSort );

				// If the nearest bullet is already the current target, no new avoid starts.
				if ( mTargetBullet == mInEmergencyRangeBulletList[0] )
				{
					return false;
				}

				mTargetBulletList = mInEmergencyRangeBulletList;
				mTargetBullet = mInEmergencyRangeBulletList[0];
				
				// More than two bullets gives MultiEmergency, e.g. 3 bullets; one or two gives
				// SingleEmergency.
				if ( 2 < mInEmergencyRangeBulletList.Count )
				{
					avoidType = AvoidType.MultiEmergency;
				}
				else
				{
					avoidType = AvoidType.SingleEmergency;
				}

				return true;
			}

			if ( 0 < mInNormalRangeBulletList.Count )
			{
				mInNormalRangeBulletList.Sort( BulletDistanceSort );

				if ( mTargetBullet == mInNormalRangeBulletList[0] )
				{
					return false;
				}

				mTargetBulletList = mInNormalRangeBulletList;
				mTargetBullet = mInNormalRangeBulletList[0];
				avoidType = AvoidType.Normal;

				return true;
			}

			return false;
		}

		
		private int EnemyDistanceSort( ShEnemyObject a, ShEnemyObject b )
		{
			// The sign is tested instead of cast to int, so small float differences such as 0.3
			// still order correctly rather than truncating to 0.
			var dt = a.sortValue - b.sortValue;

			if ( 0.0f > dt ) return -1;
			if ( 0.0f < dt ) return 1;

			return 0;
		}


		private int BulletDistanceSort( ShBulletObject a, ShBulletObject b )
		{
			var dt = a.sortValue - b.sortValue;

			if ( 0.0f > dt ) return -1;
			if ( 0.0f < dt ) return 1;

			return 0;
		}


		public void MakeAvoidTargetPosition( Vector3 currentPosition )
		{
			Vector3	pos;
			// A positive result means a safe position was found and encodes the direction.
			int result = ShScene.Instance.dangerAreaManager.SearchSafetyPosition( currentPosition, out pos );

			if ( 0 < result )
			{
				targetPosition = pos;
				// Result 1 maps to Left, 2 to Right and 3 to Back.
				direciton = ( AvoidDirType )( result - 1 );

				// Once a safe spot exists, a multi-bullet emergency is treated as a single one.
				if ( AvoidType.MultiEmergency == avoidType )
				{
					avoidType = AvoidType.SingleEmergency;
				}
			}
			else
			{
				// With no safe spot, every non-Normal type, None included, becomes MultiEmergency.
				if ( AvoidType.Normal != avoidType )
				{
					avoidType = AvoidType.MultiEmergency;
				}
			}
		}


		private void UpdateDistance( float dot )
		{
			// The weight runs from 0.7 for an object to the side (dot 0) to 1.0 for one straight
			// along -z (dot 1). For example, radius 3 and dot 0.5 give wr 0.85, search 2.55,
			// normal 1.7 and emergency 0.85.
			dot = Mathf.Clamp01( dot );

			float wr = Mathf.Lerp( 0.7f, 1.0f, dot );

			mSearchDist = searchDistance * wr;
			mSqrSearchDist = mSearchDist * mSearchDist;
			mNormalDist = mPlayer.config.avoidNormalDistance * wr;

			// The normal and emergency radii are capped at the search radius, so a drained radius
			// shrinks every band. At radius 1 and dot 0.5, normal 1.7 drops to 0.85.
			if ( mNormalDist > mSearchDist ) mNormalDist = mSearchDist;
			
			mSqrNormalDist = mNormalDist * mNormalDist;
			mEmergencyDist = mPlayer.config.avoidEmergencyDistance * wr;

			if ( mEmergencyDist > mSearchDist ) mEmergencyDist = mSearchDist;
			
			mSqrEmergencyDist = mEmergencyDist * mEmergencyDist;
		}


		private void CheckInRangeEnemy( ShEnemyObject enemy )
		{
			// Only living ShEnemy_Child_Default enemies are tracked.
			if ( false == ( enemy is ShEnemy_Child_Default ) ) return;
			if ( enemy.isDead ) return;

			// The enemy must have moved toward +z since the last frame; a still enemy has a zero
			// move vector, so dot is 0 and it is rejected.
			Vector3 enemyMoveVector = ( enemy.position - enemy.prevPosition );
			float dot = Vector3.Dot( enemyMoveVector.normalized, Vector3.forward );

			if ( 0.0f >= dot ) return;

			Vector3 targetVector = ( enemy.position - mTargetPosition );
			// Height is flattened so only horizontal distance counts.
			targetVector.y = 0.0f;
			// A positive dot with back keeps only objects whose z is less than the target
			// position's.
			dot = Vector3.Dot( Vector3.back, targetVector.normalized );

			if ( 0.0f >= dot ) return;

			UpdateDistance( dot );

			float sqrDis = targetVector.sqrMagnitude;

			if ( sqrDis < mSqrSearchDist )
			{
				// The squared distance is stored for the sort in Predict.
				enemy.sortValue = sqrDis;
				mInSearchRangeEnemyList.Add( enemy as ShEnemy_Child_Default );
			}
		}


		private void CheckInRangeBullet( ShBulletObjectEnemy bullet )
		{
			Vector3	targetVector = ( bullet.position - mTargetPosition );
			targetVector.y = 0.0f;
			float dot = Vector3.Dot( Vector3.back, targetVector.normalized );

			if ( 0.0f >= dot ) return;

			// A laser is judged by its perpendicular distance from the player to the line through
			// position and endPosition (|cross| / length), ignoring the radius bands. Within half
			// the collider width it is emergency, within the full width it is normal, e.g. size.x
			// 2 with distance 0.8 gives emergency and 1.5 gives normal.
			if ( EnemyBulletEffect.Laser == bullet.bulletEffect )
			{
				BoxCollider collider = bullet.GetBoxColliderComponent();

				if ( null != collider )
				{
					Vector3	playerVector = ( mTargetPosition - bullet.position );
					playerVector.y = 0.0f;
					Vector3	bulletVector = ( bullet.endPosition - bullet.position );
					bulletVector.y = 0.0f;
					float crossDis = Vector3.Cross( bulletVector, playerVector ).magnitude;
					float bulletDist = bulletVector.magnitude;
					float dist = ( crossDis / bulletDist );
					Vector3 size = collider.size;

					if ( dist < ( size.x * 0.5f ) )
					{
						mInSearchRangeBulletList.Add( bullet as ShBulletObject );
						mInEmergencyRangeBulletList.Add( bullet as ShBulletObject );
					}
					else if ( dist < size.x )
					{
						mInSearchRangeBulletList.Add( bullet as ShBulletObject );
						mInNormalRangeBulletList.Add( bullet as ShBulletObject );
					}
				}
			}
			else
			{
				UpdateDistance( dot );

				float	sqrDis = targetVector.sqrMagnitude;

				// The three tests are independent; since emergency never exceeds search, any
				// emergency bullet is also in the search list.
				if ( sqrDis < mSqrSearchDist )
				{
					bullet.sortValue = sqrDis;
					mInSearchRangeBulletList.Add( bullet as ShBulletObject );
				}

				if ( sqrDis < mSqrNormalDist )
				{
					mInNormalRangeBulletList.Add( bullet as ShBulletObject );
				}

				if ( sqrDis < mSqrEmergencyDist )
				{
					mInEmergencyRangeBulletList.Add( bullet as ShBulletObject );
				}
			}
		}


		private void RecoverSearchDistance()
		{
			// Nothing to recover at full radius.
			if ( searchDistance >= mPlayer.config.avoidSearchMaxDistance )
			{
				return;
			}

			float reTm = 1.0f;

			// In a hard situation recovery runs at avoidOnlyRecoverRate of normal speed, read from
			// the shared config instance.
			if ( IsHardAvoid() ) reTm = ShPlayerConfig.Instance.avoidOnlyRecoverRate;

			// The per-second value is scaled by pause-aware delta time and by 1 plus the
			// EvasionRecover skill ratio: value 1, dt 0.016, skill 0.5 gives 0.024.
			float wk = mPlayer.config.avoidRecoverValue * ShTimeBehaviour.deltaTime_PauseScale * reTm;
			float ratio = 1.0f + mPlayer.status.GetSkillTotalRatio(LandeLor.Game.Common.SkillEffect.EvasionRecover);
			searchDistance += wk * ratio;

			if ( searchDistance > mPlayer.config.avoidSearchMaxDistance )
			{
				searchDistance = mPlayer.config.avoidSearchMaxDistance;
			}
		}


		private bool IsHardAvoid()
		{
			// Hard means exactly one living player, or two with at least one supporter; any other
			// count, zero included, is not hard.
			bool isHard = false;

			switch ( ShPlayerController.Instance.livingCount )
			{
				case 1:
					isHard = true;
					break;
				case 2:
					isHard = false;
					ShPlayerController.Instance.ForEachLivingPlayer(
						p =>
						{
							if ( true == p.status.isSupporter ) isHard = true;
						}
					);
					break;
			}
			return isHard;
		}


		private float GetPower()
		{
			// The friend avoid ratio is passed through the player's status to get one use's cost.
			float power = ShPlayerController.Instance.friend.GetAvoidRatio( mPlayer );

			return mPlayer.status.GetEvasionPower(power);
		}


		/// <summary>
		/// Band counts reflect the last Predict.
		/// </summary>
		public int GetEmergencyCount()
		{
			return mInEmergencyRangeBulletList.Count;
		}


		public int GetNormalCount()
		{
			return mInNormalRangeBulletList.Count;
		}


		public int GetSearchCount()
		{
			return mInSearchRangeBulletList.Count;
		}
	}
}

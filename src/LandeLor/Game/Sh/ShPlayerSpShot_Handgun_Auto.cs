/*
 * Fires a timed series of ground explosions on enemies while a single animated effect plays.
 * PlayInner shows the effect, splits damage evenly across the level's collisions, positions them
 * with MakeExplosivePosition and enters Update_Delay. After m_delay, Update_Run arms one collision
 * every m_wait. Update_End calls Stop once OnEndFx has reported the end of the effect and every
 * collision is idle.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 多数の爆発を出す
	/// </summary>
	public class ShPlayerSpShot_Handgun_Auto : ShPlayerSpShot
	{
		[SerializeField] float m_delay = 1.0f;
		[SerializeField] float m_wait = 0.5f;
		[SerializeField] float m_collisionStartWait = 0.7f;
		[SerializeField] float m_collisionActiveTime = 0.5f;

		[SerializeField] ShFxAnimModelObject m_fxPrefab = null;
		[SerializeField] ShFxAnimModelObject m_fxBombPrefab = null;

		ShFxAnimModelObject mFxInst;

		/// <summary>
		/// Set by PlayInner and cleared only by OnEndFx; Update_End waits on it.
		/// </summary>
		bool	mIsPlaying;
		List<ShPlayerSpShotCollision> mCurrentColliList;
		List<ShEnemyObject> mTargetList;
		float			mTime;
		/// <summary>
		/// The next collision that Update_Run arms; it runs from 0 up to the list count.
		/// </summary>
		int				mColliIndex;

		System.Action	mUpdate;

		protected override void InitializeInner()
		{
			this.mCurrentColliList = new List<ShPlayerSpShotCollision>( 8 );
			this.mTargetList = new List<ShEnemyObject>( 10 );
			this.mIsPlaying = false;
			this.mFxInst = Object.Instantiate<ShFxAnimModelObject>(m_fxPrefab);
			this.mFxInst.transform.SetParent(this.transform);
			this.mFxInst.transform.ResetLocal();
			this.mFxInst.onEnd = OnEndFx;

			this.mFxInst.gameObject.SetActive( false );
		}

		protected override void PlayInner()
		{
			this.mCurrentColliList = this.GetCurrentLevelCollisionList();
			this.mFxInst.gameObject.SetActive( true );
			this.mFxInst.Play("Take 001");
			ShSound.PlaySE_SpShot(this.player);

			int num = this.GetCurrentLevelCollisionCount();
			// Example: 4 collisions give each one 0.25 of the damage.
			float	damageRate	= 1.0f / num;
			this.ForEachCurrentLeveltCollision( ( colli, index ) => 
			{
				colli.damageRate = damageRate;
			} );

			this.MakeExplosivePosition();

			this.mTime = this.m_delay;
			this.mColliIndex = 0;
			this.mIsPlaying = true;
			this.mUpdate = Update_Delay;
		}

		private void	MakeExplosivePosition()
		{
			this.mTargetList.Clear();

			float healthTotal = 0.0f;
			var enemyList = ShEnemyController.Instance.MakeSpTargetList(this.player, 32);
			for(int i = 0;i < enemyList.Count; i++)
			{
				this.mTargetList.Add(enemyList[i]);
				healthTotal += enemyList[i].currentHealth;
			}

			if( this.mTargetList.IsEmpty() )
			{
				Vector3 back = Vector3.back * 6.0f;
				this.mCurrentColliList[0].SetPosition( back );

				float	degree	= 0.0f;
				// Example: with 4 collisions, slot 0 sits at (0,0,-6) and slots 1 to 3 sit 2 units
				// around it at 0, 90 and 180 degrees.
				float	step	= 360.0f / this.mCurrentColliList.Count;
				for( int i = 1; i < this.mCurrentColliList.Count; i++ )
				{
					Quaternion	qua = Quaternion.AngleAxis( degree, Vector3.up );
					Vector3	vec = qua * Vector3.back;
					vec *= 2.0f;
					this.mCurrentColliList[i].SetPosition( back + vec );

					degree += step;
				}
				return;
			}

			// Ascending by health, so the weakest enemies take the first explosions; distance
			// plays no part.
			this.mTargetList.Sort( ( ene1, ene2 ) =>
			{
				if ( ene1.currentHealth > ene2.currentHealth ) return 1;
				else if ( ene1.currentHealth < ene2.currentHealth ) return -1;

				return 0;
			} );

			if ( this.mTargetList.Count >= this.mCurrentColliList.Count )
			{
				this.ForEachCurrentLeveltCollision( ( colli, index ) =>
				{
					ShEnemyObject enemy = this.mTargetList[index];
					colli.SetPosition( enemy.groundPosition );
				} );
			}
			else
			{
				for ( int i = 0; i < this.mTargetList.Count; i++ )
				{
					this.mCurrentColliList[i].SetPosition( this.mTargetList[i].groundPosition );
				}

				int remainCount = this.mCurrentColliList.Count - this.mTargetList.Count;

				int vcount = remainCount;
				int[] vanishCounts = new int[this.mTargetList.Count];
				for ( int i = 0; i < vanishCounts.Length; i++ )
				{
					// Example: 5 collisions and targets with health 10 and 30 leave 3 extras;
					// 3*0.25 truncates to 0 and is raised to 1, then 3*0.75 gives 2, so the result
					// is [1,2].
					int num = (int)(remainCount * (this.mTargetList[i].currentHealth / healthTotal));
					if ( num <= 0 ) num = 1;
					if ( num > vcount ) num = vcount;
					vcount -= num;
					vanishCounts[i] = num;
					if ( 0 >= vcount ) break;
				}
				// Any rounding leftover goes to the first target, which is the weakest.
				if ( 0 < vcount ) vanishCounts[0] += vcount;

				// The extras fill the slots after those used for target centers and sit on a ring
				// at 0.7 times the collider's extents length.
				int index = this.mTargetList.Count;
				for ( int i = 0; i < this.mTargetList.Count; i++ )
				{
					Vector3 center = this.mTargetList[i].collision.enemyCollider.bounds.center;
					center.y = 0.0f;
					float range = this.mTargetList[i].collision.enemyCollider.bounds.extents.magnitude * 0.7f;
					float degree = 0.0f;
					float step = 360.0f / vanishCounts[i];
					for ( int j = 0; j < vanishCounts[i]; j++ )
					{
						Quaternion qua = Quaternion.AngleAxis( degree, Vector3.up );
						Vector3 offset = qua * Vector3.forward;
						offset *= range;
						this.mCurrentColliList[index].SetPosition( center + offset );
						index++;
						degree += step;
					}
				}
			}
		}

		protected override void StopInner()
		{
		}

		protected override void UpdateInner()
		{
			this.mUpdate();
		}

		private void	Update_Delay()
		{
			this.mTime -= ShTimeBehaviour.deltaTime_PauseScale;
			if ( 0.0f < mTime ) return;

			// Adding the interval to the remainder keeps the average spacing: a frame ending at
			// -0.02 with m_wait 0.5 leaves 0.48 for the next step.
			this.mTime += this.m_wait;
			mUpdate = Update_Run;
		}

		private void	Update_Run()
		{
			this.mTime -= ShTimeBehaviour.deltaTime_PauseScale;
			if ( 0.0f < mTime ) return;

			this.mTime += this.m_wait;

			ShPlayerSpShotCollision	colli = this.mCurrentColliList[this.mColliIndex];
			colli.onActiveCollision = OnActiveCollision;
			// Each collision goes live m_collisionStartWait after arming and stays live for
			// m_collisionActiveTime.
			colli.EmitCollision( m_collisionStartWait , m_collisionStartWait + m_collisionActiveTime );
			ShFxObject fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( this.m_fxBombPrefab, colli.transform.position, 0.0f );
			fx.MultiplyStartScale( colli.transform.localScale );
			this.mColliIndex++;

			// After the last collision is armed, the shot waits for the effect and the collisions
			// to finish.
			if ( this.mCurrentColliList.Count > this.mColliIndex ) return;

			mUpdate = Update_End;
		}

		private void	OnActiveCollision(ShPlayerSpShotCollision colli)
		{
			ShSound.PlaySE_SpShotBomb();
		}


		private void	Update_End()
		{
			// Ending needs both the effect to be finished and every collision in the level to be
			// idle.
			if ( true == this.mIsPlaying ) return;

			bool running = false;
			this.ForEachCurrentLeveltCollision((colli, index) =>
			{
				if (!colli.isIdling)
				{
					running = true;
				}
			});

			if (running) return;


			Stop();
		}


		private	void	OnEndFx(ShFxObject fx)
		{
			this.mFxInst.gameObject.SetActive( false );
			this.mIsPlaying = false;
		}

	}
}

/*
 * Places a chain of explosion collisions on the field and fires them one after another. PlayInner
 * binds the current level's collisions to pooled ColliInfo slots and builds the firing order. It
 * then positions the blasts with MakeExplosivePoint and fires the first one. After that, mUpdater
 * moves from Update_Play (one blast per m_chainTime) to Update_PostWait (waits m_postWait) to
 * Update_WaitEnd, which calls Stop once every slot reports idle. Hits are filtered through
 * mHitEnemyList, which all slots share for one play, and through each slot's own hitList;
 * ClearColli resets both lists on every Play and Stop.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
	public class ShPlayerSpShot_Bomb_02 : ShPlayerSpShot
	{
		//爆発後にランダムで時間差が発生するのでその時間(秒)
		[SerializeField] float m_chainTime = 0.3f;
		//当たり判定が爆発するまでの時間
		[SerializeField] float m_collisionStartWait = 0.5f;
		//爆発が継続する時間
		[SerializeField] float m_collisionActiveTime = 0.5f;
		//爆発が終わってから演出が終了するまでの時間
		[SerializeField] float m_postWait = 0.5f;
		/// <summary>
		/// When true, PlayInner builds the firing order with RandomUtil.MakeArray instead of
		/// ascending collision order.
		/// </summary>
		[SerializeField] bool m_randomEmit = false;

		[SerializeField] ShFxObject m_emitFxPrefab = null;

		/// <summary>
		/// One pooled explosion slot: Setup binds a collision, Emit arms it and spawns its effect,
		/// and OnCollisionTriggerEnter decides which enemies it may damage.
		/// </summary>
		private class ColliInfo
		{
			public ColliInfo( ShPlayerSpShot_Bomb_02 parent )
			{
				this.spshot = parent;
				this.colli = null;
				this.hitList = new LinkedList<ShEnemyObject>();
			}

			public ShPlayerSpShot_Bomb_02	spshot		{ get; private set; }
			public ShPlayerSpShotCollision	colli		{ get; private set; }
			public LinkedList<ShEnemyObject> hitList	{ get; private set; }

			/// <summary>
			/// False until Setup runs; an unbound slot counts as idle, so Update_WaitEnd does not
			/// wait on it.
			/// </summary>
			private bool	isActive	{ get; set; }

			public void	ClearHitList()
			{
				this.hitList.Clear();
			}
			public void	Setup( ShPlayerSpShotCollision co )
			{
				this.colli = co;
				this.isActive = true;
			}

			public void	Emit( ShPlayerSpShot_Bomb_02 spshot )
			{
				// The hooks are attached just before emitting, so this collision reports to this
				// slot's hit filter and sound.
				colli.onActiveCollision = OnActiveCollision;
				colli.onTriggerEnter = OnCollisionTriggerEnter;
				// The collision goes active m_collisionStartWait after emit and ends
				// m_collisionActiveTime later; with the defaults of 0.5 and 0.5 it is live from
				// 0.5 to 1.0.
				colli.EmitCollision(
						spshot.m_collisionStartWait,
						spshot.m_collisionStartWait + spshot.m_collisionActiveTime
					);
				ShFxObject fx = LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( spshot.m_emitFxPrefab, this.colli.transform.position, 0.0f );
				// The effect is scaled by the collision's local scale so the visual matches the
				// blast size.
				fx.MultiplyStartScale( this.colli.transform.localScale );
			}

			//アイドリングか？
			public bool	IsIdling()
			{
				if ( this.isActive == false ) return true;

				return ( this.colli.isIdling );
			}

			private void	OnActiveCollision(ShPlayerSpShotCollision colli)
			{
				ShSound.PlaySE_SpShotBomb();
			}

			private bool	OnCollisionTriggerEnter( ShEnemyObject enemy )
			{
				//ボスじゃない場合は前回のコリジョンでヒットしたものは無視
				if( enemy.isBoss == false )
				{
					for( int i = 0; i < this.spshot.mHitEnemyList.Count; i++ )
					{
						if( enemy == this.spshot.mHitEnemyList[i] )
						{
							return	false;
						}
					}
				}

				foreach ( ShEnemyObject ene in this.hitList )
				{
					if ( ene == enemy ) return false;
				}

				// Recorded in both lists: the shared list blocks later blasts for non-bosses, and
				// the local list blocks repeats within this blast.
				this.spshot.mHitEnemyList.Add( enemy );
				hitList.AddLast( enemy );

				return true;
			}
		}

		ShDemoTimer	mTimer;
		/// <summary>
		/// Firing order: each entry is an index into mColliInfoList, and mChainIndex points at the
		/// next entry to fire.
		/// </summary>
		int[]		mChainIndexTable;
		int			mChainIndex;
		List<ShEnemyObject>	mHitEnemyList; //爆発で複数回ヒットするのを阻止する為の管理

		private List<ShEnemyObject>			mTargetList = new List<ShEnemyObject>();
		List<ColliInfo>						mColliInfoList;
		int									currentCollisionCount { get; set; }
		private ColliInfo					mNextColliInfo;
		/// <summary>
		/// The current state step, called every frame from UpdateInner.
		/// </summary>
		System.Action mUpdater;

		protected override void InitializeInner()
		{
			this.mHitEnemyList = new List<ShEnemyObject>( 32 );
			this.mTimer = new ShDemoTimer();
			this.mChainIndexTable = new int[32];
			this.mUpdater = Update_Idle;
			InitializeCollision();

			// PlayInner binds collision i to slot i, so every level's collision list has to fit in
			// these 16 slots.
			this.mColliInfoList = new List<ColliInfo>( 16 );
			for( int i = 0; i < 16; i++ )
			{
				this.mColliInfoList.Add( new ColliInfo( this ) );
			}
		}

		private void	InitializeCollision()
		{
			// Kills the collisions of levels 1 to 3 so none of them is live before the first play.
			for (int level = 1; level <= 3; level++)
			{
				ForEachLevelCollision(level, (colli, index) =>
				{
					colli.KillCollision();
				});
			}
		}

		protected override void UpdateInner()
		{
			mUpdater();
		}

		private void	Update_Idle()
		{
		}

		private void	Update_Play()
		{
			if ( this.mTimer.IsElapsed() == false ) return;

			EmitNewCollision();
		}
		
		private void	Update_PostWait()
		{
			if ( this.mTimer.IsElapsed() == false ) return;

			this.mUpdater = Update_WaitEnd;
		}

		private void	EmitNewCollision()
		{
			// Fires the slot named by the current order entry. It then either schedules the next
			// slot after m_chainTime or, after the last one, starts the m_postWait timer. Example:
			// 3 collisions with m_chainTime 0.3 fire at 0, 0.3 and 0.6, and the post wait follows.
			this.mNextColliInfo = this.mColliInfoList[this.mChainIndexTable[this.mChainIndex]];
			this.mNextColliInfo.Emit( this );
			this.mChainIndex++;
			if ( this.mChainIndex >= this.mChainIndexTable.Length )
			{
				this.mTimer.Begin( m_postWait );
				this.mUpdater = Update_PostWait;
			}
			else
			{
				this.mUpdater = Update_Play;
				this.mNextColliInfo = this.mColliInfoList[this.mChainIndexTable[this.mChainIndex]];
				this.mTimer.Begin( m_chainTime );
			}
		}

		private void	Update_WaitEnd()
		{
			bool	running	= true;

			// Waits until every slot is idle, including slots not bound in this play.
			for( int i = 0; i < this.mColliInfoList.Count; i++ )
			{
				if( this.mColliInfoList[i].IsIdling() == false )
				{
					running	= false;
					break;
				}
			}

			if (!running) return;



			Stop();
		}


		protected override void PlayInner()
		{
			// Hit lists are cleared before binding, so enemies hit in a previous play can be hit
			// again.
			ClearColli();
			var collisionList = this.GetLevelCollisionList(this.level);
			for( int i = 0; i < collisionList.Count; i++ )
			{
				this.mColliInfoList[i].Setup( collisionList[i] );
			}

			// Tells MakeExplosivePoint how many slots to place.
			this.currentCollisionCount = collisionList.Count;

			if (m_randomEmit)
			{
				this.mChainIndexTable = RandomUtil.MakeArray(0, collisionList.Count);
			}
			else
			{
				this.mChainIndexTable = new int[collisionList.Count];
				for (int i = 0; i < collisionList.Count; i++)
				{
					this.mChainIndexTable[i] = i;
				}
			}
			this.mChainIndex = 0;

			// Positions have to be set here, because EmitNewCollision fires the first slot
			// immediately at the end of this method.
			this.MakeExplosivePoint();

			float	damageRate = 1.0f;
			this.ForEachCurrentLeveltCollision((colli, index) =>
			{
				colli.damageRate = damageRate;
			});
			EmitNewCollision();
		}

		protected override void StopInner()
		{
			ClearColli();
			this.mUpdater = Update_Idle;
		}

		private	void	ClearColli()
		{
			this.mHitEnemyList.Clear();
			for( int i = 0; i < this.mColliInfoList.Count; i++ )
			{
				this.mColliInfoList[i].ClearHitList();
			}
		}

		private	void	MakeExplosivePoint()
		{
			// Takes up to 32 targets and places one blast on each. Surplus blasts are spread
			// around the targets by health share, and with no targets all blasts gather behind the
			// origin.
			this.mTargetList.Clear();

			float healthTotal = 0.0f;
			var formationTransform = ShPlayerController.Instance.GetFormationTransform(PlayerFormId.Front_Center);
			var enemyList = ShEnemyController.Instance.MakeSpTargetList(this.player, 32);
			for(int i = 0;i < enemyList.Count; i++)
			{
				this.mTargetList.Add(enemyList[i]);
				healthTotal += enemyList[i].currentHealth;
			}

			if( this.mTargetList.IsEmpty() )
			{
				// Example: with 5 collisions, slot 0 sits at (0,0,-6) and slots 1 to 4 sit 2 units
				// around it at 0, 90, 180 and 270 degrees.
				Vector3 back = Vector3.back * 6.0f;
				this.mColliInfoList[0].colli.SetPosition( back );

				if ( 1 < this.currentCollisionCount )
				{
					float	degree	= 0.0f;
					float	step	= 360.0f / (this.currentCollisionCount-1);
					for( int i = 1; i < this.currentCollisionCount; i++ )
					{
						Quaternion	qua = Quaternion.AngleAxis( degree, Vector3.up );
						Vector3	vec = qua * Vector3.back;
						vec *= 2.0f;
						this.mColliInfoList[i].colli.SetPosition( back + vec );

						degree += step;
					}
				}
				return;
			}

			// Highest health comes first, and ties go to the enemy at the smaller flat distance to
			// the player, so the toughest and nearest enemies get the first slots.
			this.mTargetList.Sort( ( ene1, ene2 ) =>
			{
				if ( ene1.currentHealth < ene2.currentHealth ) return 1;
				else if ( ene1.currentHealth > ene2.currentHealth ) return -1;

				Vector3 dist1 = this.player.currentPosition - ene1.position;
				dist1.y = 0.0f;
				Vector3 dist2 = this.player.currentPosition - ene2.position;
				dist2.y = 0.0f;
				if ( dist1.sqrMagnitude < dist2.sqrMagnitude ) return -1;
				else if ( dist1.sqrMagnitude > dist2.sqrMagnitude ) return 1;

				return 0;
			} );

			// With at least as many targets as blasts, only the first currentCollisionCount
			// targets get one blast each.
			if ( this.currentCollisionCount <= this.mTargetList.Count )
			{
				for( int i = 0; i < this.currentCollisionCount; i++ )
				{
					Vector3 pos = this.mTargetList[i].collision.enemyCollider.bounds.center;
					pos.y = 0.0f;
					this.mColliInfoList[i].colli.SetPosition( pos );
				}
			}
			else
			{
				for (int i = 0; i < this.mTargetList.Count; i++)
				{
					Vector3 pos = this.mTargetList[i].collision.enemyCollider.bounds.center;
					pos.y = 0.0f;
					this.mColliInfoList[i].colli.SetPosition( pos );
				}

				// Example: 6 blasts and 2 targets with health 30 and 10 (total 40) leave 4 extras;
				// 4*0.75 gives 3 and 4*0.25 gives 1, so the result is [3,1]. Each target gets at
				// least 1, and no target gets more than what remains.
				int remainCount = this.currentCollisionCount - this.mTargetList.Count;

				int vcount = remainCount;
				int[] vanishCounts = new int[this.mTargetList.Count];
				for (int i = 0; i < vanishCounts.Length; i++)
				{
					int num = (int)(remainCount * (this.mTargetList[i].currentHealth / healthTotal));
					if ( num <= 0 ) num = 1;
					if ( num > vcount ) num = vcount;
					vcount -= num;
					vanishCounts[i] = num;
					if( 0 >= vcount ) break;
				}
				// Any rounding leftover goes to the first target, which is the healthiest.
				if ( 0 < vcount ) vanishCounts[0] += vcount;
				// The extra blasts fill the slots after those used for target centers.
				int index = this.mTargetList.Count;
				for (int i = 0; i < this.mTargetList.Count; i++)
				{
					Vector3 pos = this.mTargetList[i].collision.enemyCollider.bounds.center;
					pos.y = 0.0f;
					// Extras sit on a ring at 0.7 times the collider's extents length around the
					// target, evenly spaced; for example, 3 extras land at 0, 120 and 240 degrees.
					float maxRange = this.mTargetList[i].collision.enemyCollider.bounds.extents.magnitude * 0.7f;
					float tmpDegree = 0.0f;
					float stepDegree = 360.0f / vanishCounts[i];
					for (int j = 0; j < vanishCounts[i]; j++)
					{
						Quaternion qua = Quaternion.AngleAxis(tmpDegree, Vector3.up);
						Vector3 vec = qua * Vector3.forward;
						vec *= maxRange;
						Vector3 epos = pos + vec;
						this.mColliInfoList[index].colli.SetPosition( epos );
						index++;
						tmpDegree += stepDegree;
					}
				}
			}
		}
	}
}

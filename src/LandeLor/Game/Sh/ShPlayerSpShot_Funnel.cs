/*
 * Launches a set of drone objects. Each one follows a single enemy while its start animation
 * plays, then fires a beam whose collision damages only that enemy. InitializeInner builds a pool
 * sized for level 3 and precomputes the animator state hashes. PlayInner, through MakeList, takes
 * the level's count from the pool, shuffles the targets and starts each funnel m_shotSpan later
 * than the one before. Each FunnelObject steps its own states through mUpdate, and UpdateInner
 * calls Stop once no funnel in mCurrentList is still playing.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
	public class ShPlayerSpShot_Funnel : ShPlayerSpShot
	{
		//レベルによる発射数
		[SerializeField] int[] m_levelShotCountTable = null;
		//発射タイミングの間隔
		[SerializeField] float m_shotSpan;

		[SerializeField] GameObject m_funnelPrefab = null; //3D漏斗
		[SerializeField] ShFxObject m_fxMuzzlePrefab = null;
		[SerializeField] ShFxObject m_fxHitPrefab = null;
		[SerializeField] float m_collisionStartTime;
		[SerializeField] float m_collisionEndTime;

		[SerializeField] int m_pathStartIndex = 0;
		/// <summary>
		/// The number of distinct path states the funnels cycle through; MakeList wraps pathIndex
		/// back to 0 when it reaches this count.
		/// </summary>
		[SerializeField] int m_pathRange = 0;

		List<FunnelObject> mObjectList;
		List<FunnelObject> mCurrentList;
		List<int> mStateHashStartIdList;
		List<int> mStateHashBulletIdList;

		/// <summary>
		/// Steps through Standby, then Play, then an optional countdown, then the start animation
		/// while following the target, then the bullet animation with the beam shown, and finally
		/// Stop.
		/// </summary>
		private class FunnelObject
		{
			private ShEnemyObject mTarget;
			private System.Action	mUpdate;
			/// <summary>
			/// The position followed when there is no live target: Vector3.back * 5 by default, or
			/// the spot where the target died.
			/// </summary>
			private Vector3	mDummyTargetPosition;
			private float	mWait;

			/// <summary>
			/// Set on the first accepted hit, so the beam damages its target only once.
			/// </summary>
			private bool	mHit;
			private	LinkedList<ShEnemyObject>	mHitEnemyList;

			public FunnelObject()
			{
			}

			public int				index					{ get; private set; }
			public int				pathIndex				{ get; private set; }
			public ShPlayerSpShot_Funnel	funnel					{ get; private set; }
			public GameObject		gameObject				{ get; private set; }
			public bool				isPlaying				{ get; private set; }
			public Animator			animator				{ get; private set; }
			public ShPlayerSpShotCollision	colli			{ get; private set; }
			public Transform		laserTform				{ get; private set; }

			public void	Initialize( int index_, ShPlayerSpShot_Funnel funnel_, GameObject inst )
			{
				this.index			= index_;
				this.funnel			= funnel_;
				this.gameObject		= inst;
				inst.SetActive( false );

				this.animator		= inst.GetComponentInChildren<Animator>(true);
				this.colli			= inst.GetComponentInChildren<ShPlayerSpShotCollision>(true);
				this.colli.Initialize( funnel_.player );
				// Hits from this collision go through OnTriggerEnter, which accepts only the
				// assigned target.
				this.colli.onTriggerEnter = OnTriggerEnter;
				// The first transform under the instance whose name contains "laser"; it stays
				// hidden until the bullet state begins.
				this.laserTform		= LanbeTix.Utility.SearchContainsTransformRecursively("laser", inst.transform);
				this.laserTform.gameObject.SetActive(false);

				this.mHitEnemyList	= new LinkedList<ShEnemyObject>();
			}
			public void	Standby( int pathIndex_ )
			{
				this.pathIndex	= pathIndex_;
				this.mUpdate	= Update_Idle;
				this.mHit		= false;
				this.mDummyTargetPosition	= Vector3.back * 5;
				this.mHitEnemyList.Clear();
			}
			public void Play( float wait, ShEnemyObject target )
			{
				this.isPlaying	= true;
				this.mTarget	= target;
				this.mWait		= wait;
				// A positive wait delays the start; a wait of zero or less starts the funnel this
				// frame.
				if ( 0.0f < wait )
				{
					this.mUpdate = Update_WaitStart;
				}
				else
				{
					Update_Start();
				}
			}

			public void Stop()
			{
				this.mHitEnemyList.Clear();
				this.isPlaying = false;
				this.animator.Stop();
				this.gameObject.SetActive(false);
				this.mUpdate = Update_Idle;
			}

			public void Update()
			{
				this.mUpdate();

				if (this.isPlaying)
				{
					// The animator follows the game time scale, so slowing or pausing the game
					// also slows the funnel animation.
					this.animator.speed	= ShTimeBehaviour.timeScale;
				}
			}

			private void	Update_Idle()
			{
			}

			private void	Update_WaitStart()
			{
				// Counts down with the pause-scaled delta, so the delay does not advance while the
				// game is paused.
				this.mWait	-= ShTimeBehaviour.deltaTime_PauseScale;
				if ( 0.0f < this.mWait ) return;

				Update_Start();
			}

			private void	Update_Start()
			{
				ShSound.PlaySE_SpShot(this.funnel.player);

				this.gameObject.SetActive(true);
				this.laserTform.gameObject.SetActive(false);

				int StateHash = funnel.mStateHashStartIdList[this.pathIndex];

				this.animator.Play(StateHash);
				AnimatorStateInfo	info			= this.animator.GetCurrentAnimatorStateInfo(0);
				float				colliStartTime	= this.funnel.m_collisionStartTime * 1.0f / ( this.animator.speed * info.speed );
				float				colliEndTime	= this.funnel.m_collisionEndTime   * 1.0f / ( this.animator.speed * info.speed );

				this.mUpdate = Update_StartIn;

				Update_StartIn();
			}

			private void	Update_StartIn()
			{
				CheckTarget();

				this.gameObject.transform.localPosition	= GetTargetPosition();
				AnimatorStateInfo	info = this.animator.GetCurrentAnimatorStateInfo(0);

				// Following continues until the start state finishes, that is, until its
				// normalized time reaches 1.
				if ( 1.0f > info.normalizedTime ) return;

				this.colli.EmitCollision();
				this.animator.Play(funnel.mStateHashBulletIdList[pathIndex]);
				// Updating with zero time applies the bullet state now, so the state info read
				// next frame belongs to that state rather than to the finished start state.
				this.animator.Update(0.0f);
				this.laserTform.gameObject.SetActive(true);
				this.mUpdate = Update_Run;
			}

			private void	Update_Run()
			{
				CheckTarget();

				this.gameObject.transform.localPosition	= GetTargetPosition();
				AnimatorStateInfo	info = this.animator.GetCurrentAnimatorStateInfo(0);

				// Once the bullet state finishes, the collision is killed and the funnel is
				// hidden.
				if ( 1.0f > info.normalizedTime ) return;

				this.colli.KillCollision();
				Stop();
			}

			private	void	CheckTarget()
			{
				if ( null == this.mTarget ) return;

				// A dead target is dropped and its last position kept. Since null never equals an
				// enemy, the funnel deals no more hits after that.
				if ( true == this.mTarget.isDead )
				{
					this.mDummyTargetPosition = this.mTarget.position;
					this.mTarget = null;
				}
			}

			private	Vector3	GetTargetPosition()
			{
				if( null == this.mTarget ) return this.mDummyTargetPosition;
				return this.mTarget.position;
			}

			private bool	OnTriggerEnter(ShEnemyObject enemy)
			{
				// Only the assigned target counts, and only for its first contact.
				if ( enemy != this.mTarget ) return false;
				if ( this.mHit ) return false;
				this.mHit = true;

				ShPlayer player = funnel.player;
				Vector3	position = GetTargetPosition();
				LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(this.funnel.m_fxHitPrefab, position, 0.0f);
				return true;
			}
		}

		protected override void InitializeInner()
		{
			// The level 3 entry sizes the pool, so it has to be the largest count, and the table
			// needs at least three entries.
			int maxShotCount = m_levelShotCountTable[2];

			mObjectList = new List<FunnelObject>( maxShotCount );
			mCurrentList = new List<FunnelObject>( maxShotCount );

			{
				GameObject funnelRoot = new GameObject("funnel");
				funnelRoot.transform.SetParent( this.transform, false );

				this.mStateHashStartIdList = new List<int>( maxShotCount );
				this.mStateHashBulletIdList = new List<int>( maxShotCount );
				for (int i = 0; i < maxShotCount; i++)
				{
					// States are named "start_NN" and "bullet_NN", with NN two digits from
					// m_pathStartIndex + i; for example, a start index of 3 gives start_03,
					// start_04 and so on.
					int id = m_pathStartIndex + i;
					string numStr = id.ToString("D2");

					string name = "start_" + numStr;
					this.mStateHashStartIdList.Add( Animator.StringToHash( name ) );
					name = "bullet_" + numStr;
					this.mStateHashBulletIdList.Add( Animator.StringToHash( name ) );
				}
				
				for (int i = 0; i < maxShotCount; i++)
				{
					GameObject inst = Object.Instantiate(m_funnelPrefab);
					inst.SetParent( funnelRoot, false );
					
					FunnelObject funel = new FunnelObject();
					funel.Initialize( i, this, inst );

					mObjectList.Add( funel );
				}
			}
		}


		protected override void UpdateInner()
		{
			bool running = true;
			for (int i = 0; i < this.mCurrentList.Count; i++)
			{
				FunnelObject fobject = this.mCurrentList[i];

				fobject.Update();
				// A funnel still waiting to start already has isPlaying set by Play, so it keeps
				// the shot running.
				if ( fobject.isPlaying ) running = false;

			}

			if (running)
			{
				Stop();
			}
		}

		protected override void PlayInner()
		{
			this.MakeList();
			List<ShEnemyObject> list = ShEnemyController.Instance.MakeSpTargetList(this.player, 32);
			// Shuffled so that each play pairs funnels with different enemies.
			LanbeTix.RandomUtil.SwapList( list );

			float	wait	= 0.0f;

			for( int i = 0; i < this.mCurrentList.Count; i++ )
			{
				FunnelObject fobject = this.mCurrentList[i];

				ShEnemyObject enemy	= null;

				if( false == LanbeTix.ListExtension.IsEmpty( list ) )
				{
					int index = i;
					// With fewer targets than funnels, the extras all aim at the first enemy of
					// the shuffled list; with no targets, the funnel gets null and flies to its
					// dummy position.
					if ( index >= list.Count ) index = 0;
					enemy = list[index];
				}

				fobject.Play( wait, enemy );
				// Start delays grow by m_shotSpan: 0, span, 2*span, and so on.
				wait += this.m_shotSpan;
			}
		}

		private void	MakeList()
		{
			this.mCurrentList.Clear();

			// level is 1-based, so level 1 reads entry 0.
			int num = this.m_levelShotCountTable[this.level - 1];
			float	damageRate	= 1.0f;

			int	pathIndex = 0;
			for (int i = 0; i < num; i++)
			{
				FunnelObject fobject = this.mObjectList[i];
				fobject.Standby( pathIndex );
				fobject.colli.damageRate = damageRate;
				this.mCurrentList.Add( fobject );

				pathIndex++;
				// Example: with m_pathRange 4, six funnels get paths 0,1,2,3,0,1.
				if ( pathIndex >= this.m_pathRange ) pathIndex = 0;
			}
		}

		protected override void StopInner()
		{
			for (int i = 0; i < this.mCurrentList.Count; i++)
			{
				this.mCurrentList[i].Stop();
			}

		}


	}
}

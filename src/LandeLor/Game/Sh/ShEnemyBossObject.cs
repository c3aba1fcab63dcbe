/*
 * Runs a boss enemy from a table of scripted action commands, alongside the shots and child
 * enemies those commands start. Each living frame reads the animation time, checks life
 * thresholds, advances the script, runs child emitters, calls the subclass hook and steps the
 * tween controllers. ParseAction executes entries back to back until one that ends the pass, and
 * UpdateAction calls it again when the waiter it left returns true. On kill the script switches to
 * deadActionData, and the dead update erases the boss once a Term entry runs. Create must precede
 * DoBegin, because ResetAction uses the controllers and timers that Create builds.
 */
namespace LandeLor.Game.Sh
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Subclasses supply the living and dead scripts, the start position and the per-frame and
	/// death hooks. They can veto shots through CanGroupShot and CanShotAction.
	/// </summary>
	public abstract class ShEnemyBossObject : ShEnemyObject
	{
		/// <summary>
		/// One script entry. Each factory sets only the fields its command reads, so fields are
		/// shared across commands. position carries RGB values for Discolor and BaseColor, and
		/// index carries a jump target, wait type, shot id, gimmick id or Define value.
		/// </summary>
		protected class ActionData
		{
			public enum Command
			{
				Jump,
				JumpCondition,
				JumpResult,
				Wait,
				Shot,
				ShotSetStartNode,
				ShotSetAnimTime,
				ShotCondition,
				ShotFlag,
				Child,
				Move,
				Invincible,
				TexColor,
				BaseColor,
				Discolor,
				Dissolve,
				DissolveLine,
				Gimmick,
				AnimPlay,
				AnimCross,
				AnimWait,
				AnimStop,
				Display,
				DeadExplosion,
				Define,
				Term,
			}

			/// <summary>
			/// These values are stored in a Wait entry's index, and ParseAction switches on them to
			/// choose the waiter. An index outside this set leaves the default ActionWait_Time
			/// waiter without restarting its timer.
			/// </summary>
			public static class WaitType
			{
				public const int	TIME			= 0;
				public const int	DESTROY_CHILD	= 1;
				public const int	LIFE_RATE		= 2;
				public const int	ANIM_TIME		= 3;
				public const int	CONDITION		= 4;
				public const int	FLAG			= 5;
			}

			// Parameters：
			public Command						command			{ get; private set; }
			public float						time			{ get; private set; }
			public Vector3						position		{ get; private set; }
			public LanbeTix.Math.Tween.EasingFunc	efunc			{ get; private set; }
			public Color						color			{ get; private set; }
			public int							index			{ get; private set; }
			public bool							flag			{ get; private set; }
			public float						floatValue		{ get; private set; }
			public string						stringValue		{ get; private set; }
			public float						startTime		{ get; private set; }
			public float						endTime			{ get; private set; }
			public List<float>					timeList		{ get; private set; }
			/// <summary>
			/// Compared with the boss's condition for JumpCondition, Wait_Condition and
			/// ShotCondition, and with result for JumpResult.
			/// </summary>
			public int							condition		{ get; private set; }
			public int							mask			{ get; private set; }

			// Functions：
			private ActionData( Command cmd_ ) { command = cmd_; timeList = new List<float>(); }

			/// <summary>
			/// Both overloads chain to the base constructor, which sets command and gives every
			/// entry its own timeList, so the Wait_AnimTime factories can append to it.
			/// </summary>
			private ActionData( Command cmd_, float time_ ) : this( cmd_ ) { time = time_; }

			private ActionData( Command cmd_, float time_, LanbeTix.Math.Tween.EasingFunc efunc_ ) : this( cmd_, time_ ) { efunc = efunc_; }

			public static ActionData Jump( int index_ )
			{
				// index is the table position to run next. ParseAction stores index - 1 and the
				// NextAction that follows adds one back, so Jump(3) resumes at entry 3.
				return new ActionData( Command.Jump ) { index = index_ };
			}

			public static ActionData JumpCondition( int cond_, int index_ )
			{
				return new ActionData( Command.JumpCondition ) { index = index_, condition = cond_ };
			}

			public static ActionData JumpResult( int result_, int index_ )
			{
				return new ActionData( Command.JumpResult ) { index = index_, condition = result_ };
			}

			public static ActionData Define( int v )
			{
				return new ActionData( Command.Define ) { index = v };
			}

			public static ActionData InvincibleON()
			{
				return new ActionData( Command.Invincible ) { flag = true };
			}

			public static ActionData InvincibleOFF()
			{
				return new ActionData( Command.Invincible ) { flag = false };
			}

			public static ActionData Child( int index, float time )
			{
				return new ActionData( Command.Child, time ) { index = index };
			}

			public static ActionData Wait( float time )
			{
				return new ActionData( Command.Wait, time ) { index = WaitType.TIME };
			}

			public static ActionData Wait_DestoryChild()
			{
				// The DESTROY_CHILD waiter reads only child and emitter counts, so the large time
				// has no effect on when this wait ends.
				return new ActionData( Command.Wait, 1000000.0f ) { index = WaitType.DESTROY_CHILD };
			}

			public static ActionData Wait_Life( float v )
			{
				// v is the fraction of initialHealth that must be lost after the wait starts. For
				// example, v = 0.1 with initialHealth 1000 and health 800 at the start resumes
				// once health is 700 or lower.
				return new ActionData( Command.Wait, 1000000.0f ) { index = WaitType.LIFE_RATE, floatValue = v };
			}

			/// <summary>
			/// The times come in start/end pairs of seconds within the current animation loop. The
			/// wait ends on any frame where mAnimTime lies inside a pair, bounds included.
			/// </summary>
			public static ActionData Wait_AnimTime( float animStartTime, float animEndTime )
			{
				ActionData act = new ActionData( Command.Wait );
				act.timeList.Add( animStartTime );
				act.timeList.Add( animEndTime );
				act.index = WaitType.ANIM_TIME;
				return act;
			}

			public static ActionData Wait_AnimTime( float s1, float e1, float s2, float e2  )
			{
				ActionData act = new ActionData( Command.Wait );
				act.timeList.Add( s1 );
				act.timeList.Add( e1 );
				act.timeList.Add( s2 );
				act.timeList.Add( e2 );
				act.index = WaitType.ANIM_TIME;
				return act;
			}

			public static ActionData Wait_Condition( int cond )
			{
				return new ActionData( Command.Wait ) { index = WaitType.CONDITION, condition = cond };
			}

			public static ActionData Wait_Flag( int mask )
			{
				return new ActionData( Command.Wait ) { index = WaitType.FLAG, mask = mask };
			}

			/// <summary>
			/// Leaves index at 0, which is WaitType.TIME, so this entry waits one second.
			/// </summary>
			public static ActionData Wait()
			{
				return new ActionData( Command.Wait, 1.0f );
			}

			public static ActionData Move( float time, Vector3 posi, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.Move, time, func ) { position = posi };
			}

			public static ActionData TexColor( float time, Color col, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.TexColor, time, func ) { color = col };
			}

			public static ActionData Discolor( float time, float blendR, float blendG, float blendB, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.Discolor, time, func ) { position = new Vector3( blendR, blendG, blendB ) };
			}

			public static ActionData Dissolve( float time, float target, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.Dissolve, time, func ) { floatValue = target };
			}

			public static ActionData DissolveLine( float time, float target, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.DissolveLine, time, func ) { floatValue = target };
			}

			public static ActionData BaseColor( float time, float baseR, float baseG, float baseB, LanbeTix.Math.Tween.EasingFunc func )
			{
				return new ActionData( Command.BaseColor, time, func ) { position = new Vector3( baseR, baseG, baseB ) };
			}

			public static ActionData Shot( float time )
			{
				ActionData a = new ActionData( Command.Shot, time );
				return a;
			}

			/// <summary>
			/// Each entry adds one window to mShotAnimTimeList and never removes it. Windows
			/// accumulate until SetupShot clears the list.
			/// </summary>
			public static ActionData ShotAnimTime( float start, float end )
			{
				return new ActionData( Command.ShotSetAnimTime ) { startTime = start, endTime = end };
			}

			public static ActionData ShotCondition( int cond_ )
			{
				return new ActionData( Command.ShotCondition ) { condition = cond_ };
			}

			public static ActionData ShotFlag( int mask_ )
			{
				return new ActionData( Command.ShotFlag ) { mask = mask_ };
			}

			/// <summary>
			/// shotId becomes a key in mShotTformDic. ShotGroup.Shot looks that key up by each shot
			/// info's position within its group.
			/// </summary>
			public static ActionData ShotSetStartNode( int shotId, string nodeName )
			{
				return new ActionData( Command.ShotSetStartNode ) { stringValue = nodeName, index = shotId };
			}

			public static ActionData Gimmick( int gimmickId )
			{
				return new ActionData( Command.Gimmick ) { index = gimmickId };
			}

			public static ActionData AnimPlay( string stateName )
			{
				return new ActionData( Command.AnimPlay ) { stringValue = stateName };
			}

			public static ActionData AnimCross( string stateName, float crossTime )
			{
				return new ActionData( Command.AnimCross ) { stringValue = stateName, floatValue = crossTime };
			}

			public static ActionData AnimWait()
			{
				return new ActionData( Command.AnimWait );
			}

			public static ActionData AnimStop()
			{
				return new ActionData( Command.AnimStop );
			}

			public static ActionData DeadExplosion()
			{
				return new ActionData( Command.DeadExplosion );
			}

			public static ActionData Term()
			{
				return new ActionData( Command.Term );
			}
		}

		/// <summary>
		/// Counts pause-scaled delta time only while boss.pauseShot is false. Once current reaches
		/// target, Update keeps returning true until Begin is called again. A target of 0 succeeds
		/// on the first unpaused Update.
		/// </summary>
		private class BossTimer
		{
			// Parameters：
			public float	target		= 0.0f;
			/// <summary>
			/// Elapsed time since the last Begin. It restarts at zero on each Begin.
			/// </summary>
			private float	current		= 0.0f;
			private ShEnemyBossObject boss;

			public BossTimer( ShEnemyBossObject boss_ ) { boss = boss_; }

			public void Begin( float target_ ) { current = 0.0f; target = target_; }

			/// <summary>
			/// Returns false without advancing while shots are paused, so a paused boss freezes
			/// every wait built on this timer.
			/// </summary>
			public bool Update()
			{
				if( boss.pauseShot )
				{
					return false;
				}

				current += ShTimeBehaviour.deltaTime_PauseScale;

				if( current >= target )
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Starts from the transform's position at construction. Each Apply writes the interpolated
		/// position straight to the transform, and Finish snaps it to end.
		/// </summary>
		protected class MoveCtrl : ValueController<Vector3>
		{
			// Parameters：
			public Transform	transform	{ get; private set; }

			// Functions：
			public MoveCtrl( Transform tform ) : base( tform.position ) { transform = tform; }

			protected override Vector3 Apply( float t )
			{
				transform.position = Vector3.Lerp( start, end, t );
				return transform.position;
			}

			protected override void Finish()
			{
				transform.position = end;
			}
		}

		protected class TexColorCtrl : ValueController<Color>
		{
			private ShEnemyObject mEnemy;

			/// <summary>
			/// Starts at white and writes each interpolated colour to the enemy's body material.
			/// </summary>
			public TexColorCtrl( ShEnemyObject ene ) : base( Color.white ) { mEnemy = ene; }

			protected override Color Apply( float t )
			{
				Color c = Color.Lerp( start, end, t );
				mEnemy.bodyMaterial.color = c;
				return c;
			}

			protected override void Finish()
			{
				mEnemy.bodyMaterial.color = end;
			}
		}

		/// <summary>
		/// Keeps no material of its own. The interpolated value reaches the boss only through
		/// onApply, which the constructor clears, so nothing visible changes until a subclass
		/// assigns it.
		/// </summary>
		protected class FloatValueCtrl : ValueController<float>
		{
			/// <summary>
			/// Called with the lerped value on each step and with end on Finish. It is skipped when
			/// null.
			/// </summary>
			public Action<float>	onApply = null;

			private ShEnemyBossObject mBoss;

			public FloatValueCtrl( ShEnemyBossObject boss, float initValue = 1.0f ) : base( initValue )
			{
				mBoss = boss;
				onApply = null;
			}

			protected override float Apply( float t )
			{
				float currValue = Mathf.Lerp( start, end, t );
				if( onApply != null )
				{
					onApply( currValue );
				}
				return currValue;
			}

			protected override void Finish()
			{
				if( onApply != null )
				{
					onApply( end );
				}
			}
		}

		/// <summary>
		/// Maps x, y and z to the three blend shader properties on the body material.
		/// </summary>
		protected class DiscolorCtrl : ValueController<Vector3>
		{
			private ShEnemyObject mEnemy;

			public DiscolorCtrl( ShEnemyObject ene ) : base( Vector3.zero ) { mEnemy = ene; }

			private void			SetColor( Vector3 c )
			{
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BlendR, c.x );
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BlendG, c.y );
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BlendB, c.z );
			}

			protected override Vector3	Apply( float t )
			{
				Vector3 c = Vector3.Lerp( start, end, t );
				SetColor( c );
				return c;
			}

			protected override void		Finish()
			{
				SetColor( end );
			}
		}

		/// <summary>
		/// Same scheme as DiscolorCtrl, but drives the base-colour shader properties.
		/// </summary>
		protected class BaseColorCtrl : ValueController<Vector3>
		{
			private ShEnemyObject mEnemy;

			public BaseColorCtrl( ShEnemyObject ene ) : base( Vector3.zero ) { mEnemy = ene; }

			private void			SetColor( Vector3 c )
			{
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BaseR, c.x );
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BaseG, c.y );
				mEnemy.bodyMaterial.SetFloat( ShConst.ShaderPropId_BaseB, c.z );
			}

			protected override Vector3	Apply( float t )
			{
				Vector3 c = Vector3.Lerp( start, end, t );
				SetColor( c );
				return c;
			}

			protected override void		Finish()
			{
				SetColor( end );
			}
		}

		/// <summary>
		/// Emits one wave entry's enemies through ShEnemyController, first after wait and then each
		/// next seconds. Update returns true once, on the frame the group finishes, and false
		/// afterwards. For example, wait 1, next 2 and count 3 emit near 1, 3 and 5 seconds and
		/// report done near 7.
		/// </summary>
		protected class EnemyGroup
		{
			// Parameters：
			public ShEnemyBossObject								boss			{ get; private set; }
			/// <summary>
			/// Set by ActionCommand_Child to the group's own list node, so UpdateChild_Run can
			/// unlink it without searching.
			/// </summary>
			public LinkedListNode<EnemyGroup>						node			{ get; set; }

			public int												emittedCount	{ get; private set; } = 0;

			private ShMissionWaveEnemyData							mWaveData;
			private Func<bool>										mUpdate;

			private ShEnemyBossObject.BossTimer						mEmitSpan;
			private ShEnemyBossObject.BossTimer						mEmitWait;

			// Functions：
			private EnemyGroup( ShEnemyBossObject boss_, ShMissionWaveEnemyData waveData, float wait )
			{
				boss		= boss_;
				mEmitSpan	= new ShEnemyBossObject.BossTimer( boss_ );
				mEmitWait	= new ShEnemyBossObject.BossTimer( boss_ );

				mWaveData = waveData;

				// With wait of zero or less, the first enemy is emitted inside the constructor,
				// before the group is even added to the active list.
				if( 0.0f >= wait )
				{
					Emit();
				}
				else
				{
					mEmitWait.Begin( wait );
					mUpdate = Update_Wait;
				}
			}

			public static EnemyGroup Create( ShEnemyBossObject boss, ShMissionWaveEnemyData childData, float wait )
			{
				EnemyGroup group = new EnemyGroup( boss, childData, wait );
				return group;
			}

			private void Emit()
			{
				ShEnemyController.Instance.MissionEnemyCallback(mWaveData);
				emittedCount++;
				mEmitSpan.Begin(mWaveData.next);
				mUpdate = Update_Run;
			}

			public bool Update()
			{
				return mUpdate();
			}

			private bool Update_Idle()
			{
				return false;
			}

			private bool Update_Wait()
			{
				if (!mEmitWait.Update())
				{
					return false;
				}
				Emit();
				return false;
			}

			private bool Update_Run()
			{
				if(!mEmitSpan.Update())
				{
					return false;
				}

				// Checked only after the span following an emission has elapsed, so the group
				// finishes one span after its last enemy. A count of zero or less still emits
				// once.
				if(emittedCount >= mWaveData.count)
				{
					mUpdate = Update_Idle;
					return true;
				}

				Emit();
				return false;
			}
		}

		/// <summary>
		/// Handles one boss attack entry. After the optional delay mAttackData.time it starts every
		/// ShotAction it owns, then keeps updating them until none is running.
		/// </summary>
		private class ShotGroup
		{
			// Parameters：
			public int	id			{ get; private set; }
			/// <summary>
			/// Delegate equality compares method and target, so this is true in the Wait and Run
			/// states.
			/// </summary>
			public bool	isRunning	{ get { return mUpdate != Update_Idle; } }

			private ShMissionWaveBossAttackData mAttackData;

			private List<ShotAction>	mShotList;
			private Action				mUpdate;
			private BossTimer			mWaitTimer;
			private ShEnemyBossObject	mBoss;

			// Functions：
			public ShotGroup( int id_, ShEnemyBossObject boss, ShMissionWaveBossAttackData ad )
			{
				// ShotAction ids are the shot infos' positions in ad.shotInfoList. The same ids
				// key mShotTformDic and are passed to CanShotAction.
				id				= id_;
				mBoss			= boss;
				mAttackData		= ad;
				mUpdate			= Update_Idle;
				mWaitTimer		= new BossTimer( boss );

				mShotList = new List<ShotAction>( 8 );

				for( int i = 0; i < ad.shotInfoList.Count; ++i )
				{
					ShMissionWaveShotInfo si = ad.shotInfoList[ i ];
					mShotList.Add( new ShotAction( i, boss, si ) );
				}
			}

			public void Begin()
			{
				if( mAttackData.time > 0.0f )
				{
					mWaitTimer.Begin( mAttackData.time );
					mUpdate = Update_Wait;
				}
				else
				{
					Shot();
				}
			}

			private void Update_Idle()
			{
			}

			private void Update_Wait()
			{
				if( !mWaitTimer.Update() )
				{
					return;
				}
				Shot();
			}

			/// <summary>
			/// Stops at the first shot whose registered start node is null, leaving mUpdate
			/// unchanged. From Update_Wait the elapsed timer retries every frame; from Begin with
			/// no delay the group stays idle. Actions begun earlier in the loop keep running either
			/// way.
			/// </summary>
			private void Shot()
			{
				for( int i = 0; i < mShotList.Count; ++i )
				{
					Transform startTform = null;
					if( mBoss.mShotTformDic.ContainsKey( i ) )
					{
						startTform = mBoss.mShotTformDic[ i ];
						// 開始ノードが指定されているにも関わらず見つからなかったら発射せず
						if( null == startTform )
						{
							return;
						}
					}
					mShotList[ i ].Begin( startTform );
				}
				mUpdate = Update_Run;
			}

			/// <summary>
			/// Every action is updated each frame, even after one has finished. The group goes idle
			/// only when all of them are idle.
			/// </summary>
			private void Update_Run()
			{
				bool running = false;

				for( int i = 0; i < mShotList.Count; ++i )
				{
					mShotList[ i ].Update();

					if( mShotList[ i ].isRunning )
					{
						running = true;
					}
				}

				if( !running )
				{
					mUpdate = Update_Idle;
				}
			}

			public void Update()
			{
				mUpdate();
			}
		}

		/// <summary>
		/// Fires its shot info through mBoss.Shot whenever span seconds of unpaused time have
		/// passed since the last shot. A positive count caps the number of shots; otherwise firing
		/// continues until CanShotAction returns false or the owner stops updating.
		/// </summary>
		private class ShotAction
		{
			// Parameters：
			public int			id			{ get; private set; }
			public bool			isRunning	{ get { return mUpdate != Update_Idle; } }

			private int						mCount;
			private ShMissionWaveShotInfo	mShotInfo;
			private float					mLastShotTime;
			private float					mUpdateTime;
			private Action					mUpdate;
			private ShEnemyBossObject		mBoss;
			private Transform				mStartTform;

			// Functions：
			public ShotAction( int id_, ShEnemyBossObject boss, ShMissionWaveShotInfo si )
			{
				id = id_;
				mShotInfo = si;
				mUpdate = Update_Idle;
				mBoss = boss;
			}

			public void Begin( Transform startTform )
			{
				// A vetoed or info-less action stays in Update_Idle, so it reports not running and
				// does not hold its group open.
				if( !mBoss.CanShotAction( id ) )
				{
					return;
				}

				if( null == mShotInfo )
				{
					return;
				}

				mCount = 0;
				// Starting 1000 seconds in the past makes the first Update fire at once for any
				// span up to 1000.
				mLastShotTime = -1000.0f;
				mUpdateTime = 0.0f;
				mUpdate = Update_Run;

				mStartTform = startTform;
			}

			public void Update()
			{
				mUpdate();
			}

			private void Update_Idle()
			{
			}

			private void Update_Run()
			{
				// Time accumulates only while shots are not paused, so pausing shifts every later
				// shot back by the paused duration.
				if(!mBoss.pauseShot)
				{
					mUpdateTime += ShTimeBehaviour.deltaTime_PauseScale;
				}

				// Checked each frame. A single false ends this run until the next Begin.
				if( !mBoss.CanShotAction( id ) )
				{
					mUpdate = Update_Idle;
					return;
				}

				float dt = mUpdateTime - mLastShotTime;
				if( dt >= mShotInfo.span )
				{
					mLastShotTime = mUpdateTime;
					++mCount;
					mBoss.Shot( mShotInfo, mStartTform );

					// For example, span 0.5 and count 3 fire on the first update, about 0.5 s
					// later and about 1.0 s later, then go idle.
					if( 0 < mShotInfo.count && mCount >= mShotInfo.count )
					{
						mUpdate = Update_Idle;
					}
				}
			}
		}

		/// <summary>
		/// A window in seconds of mAnimTime. UpdateAnimTimeShot starts the shot groups while
		/// mAnimTime is inside any window.
		/// </summary>
		private class ShotAnimTime
		{
			public float start;
			public float end;
			public ShotAnimTime( float start_, float end_ )
			{
				start = start_;
				end = end_;
			}
		}
		// Consts：
		private const	float		LIFEGAUGE_WIDTH		= 450.0f;
		/// <summary>
		/// DoBegin applies these to the life gauge: its width and its vertical anchored offset.
		/// </summary>
		private const	float		LIFEGAUGE_OFFSET_Y	= -70.0f;

		// Properties：
		protected MoveCtrl			moveCtrl			{ get; private set; }
		protected TexColorCtrl		texColCtrl			{ get; private set; }
		protected BaseColorCtrl		baseColCtrl			{ get; private set; }
		protected DiscolorCtrl		discolorCtrl		{ get; private set; }
		protected FloatValueCtrl	dissolveCtrl		{ get; private set; }
		protected FloatValueCtrl	dissolveLineCtrl	{ get; private set; }
		/// <summary>
		/// Invoked with the Gimmick entry's index and ignored when null. Create resets it to null,
		/// so subclasses must assign it after base.Create.
		/// </summary>
		protected Action<int>		onGimmick			{ get; set; }

		protected ShShaker			shaker				{ get; private set; }

		protected string			bodyAnimState		{ get; private set; } = null;
		protected float				bodyAnimSpeed		{ get; set; } = 1.0f;

		/// <summary>
		/// Subclass-set value that drives the script. JumpCondition, Wait_Condition and
		/// ShotCondition compare their condition against it.
		/// </summary>
		protected int				condition			{ get; set; } = 0;

		/// <summary>
		/// Bitmask tested by Wait_Flag and ShotFlag entries. Any bit shared with the entry's mask
		/// ends the wait.
		/// </summary>
		protected int				waitFlag			{ get; set; } = 0;

		/// <summary>
		/// Compared by JumpResult entries to choose a branch.
		/// </summary>
		protected int				result				{ get; set; } = 0;

		protected int				cmdDefineValue		{ get; private set; } = 0;

		protected Animator			bossAnimator		{ get; private set; } = null;
		/// <summary>
		/// Called with the level index each time WatchLife passes a threshold in m_lifeLevelTable.
		/// </summary>
		public Action<int>			onReduceLife		{ get; set; } = null;

		/// <summary>
		/// Must contain at least one entry, since ResetActionData reads index 0 directly. Every
		/// loop through it must reach an entry that ends a parse pass.
		/// </summary>
		protected abstract ActionData[]					actionData			{ get; }
		protected abstract void							UpdateInner_Living();
		protected abstract void							UpdateInner_Dead();
		protected abstract ActionData[]					deadActionData		{ get; }
		protected abstract void							OnDeadStart();
		protected abstract void							OnDeadEnd();
		protected abstract Vector3						startPosition		{ get; }

		// Members：
		private Action							mUpdateExplosion	= null;
		private ShDemoTimer						mEscapeTimer		= null;
		private	ShDemoTimer						mExpTimer			= null;
		public	float							explosionEmissionMinTime	= 0.1f;
		public	float							explosionEmissionMaxTime	= 0.3f;
		public	int								explosionEmissionCount		= 3;
		private List<UnityEngine.Transform>		mJointList			= null;

		/// <summary>
		/// Reset on Create and on kill, and advanced by unscaled delta time in DoUpdateMain.
		/// </summary>
		private float							mElapsedTime		= 0.0f;

		// Action：
		private bool							mTermAction			= false;
		private ActionData[]					mCurrentActionDataTable	= null;
		private ActionData						mCurrentData		= null;
		private int								mCurrentActionIndex	= 0;
		private BossTimer						mActionWaitTimer	= null;
		/// <summary>
		/// Polled by every UpdateAction. When it returns true, ParseAction resumes from
		/// mCurrentData.
		/// </summary>
		private Func<bool>						mActionWaiter		= null;
		private float							mLifeWaitStartHealth = 0.0f;
		private float							mLifeWaitThreshold = 0.0f;
		private int								mWaitCondition		= 0;
		private int								mWaitMask			= 0;

		// 今のアニメの再生経過時間（アニメ1周目が経過時間0）
		private float							mPrevAnimTime		= 0.0f;
		private float							mAnimTime			= 0.0f;
		private float							mAnimLength			= 0.0f;
		private float							mPrevAnimNormalizedTime	= 0.0f;
		private float							mPrevStateNormalizedTime	= 0.0f;
		private List<float>						mAnimTimeList		= null;

		// Life：
		[SerializeField]
		private float[]							m_lifeLevelTable	= new float[]{ 1.0f, 0.75f, 0.5f, 0.25f };
		/// <summary>
		/// m_lifeLevelTable holds healthRate thresholds in descending order. mLifeLevel is the
		/// index of the next threshold to test and equals the table length once all have fired.
		/// </summary>
		private int								mLifeLevel			= 0;

		// Updates：
		private Action							mUpdate				= null;

		// Animation：
		private string							mCurrentAnimState	= null;

		private bool							mInPause			= false;
		private string							mPauseAnimName		= null;
		private float							mPauseAnimNormalizedTime = 0.0f;

		// 子供のcreate：
		private BossTimer						mChildTimer			= null;
		private Action							mUpdateChild		= null;
		private List<EnemyGroup>				mRemoveChildEmitList	= null;
		private LinkedList<EnemyGroup>			mActiveChildEmitList	= null;
		private int								mChildEmitIndex		= 0;

		// 弾発射：
		private Action							mUpdateShot			= null;
		private List<ShotGroup>					mShotGroupList		= null;
		private Dictionary<int, Transform>		mShotTformDic		= null;
		private List<ShotAnimTime>				mShotAnimTimeList	= null;
		private bool							mRunShotAnimTime	= false;

		// Functions：
		public override void Create()
		{
			// Runs base.Create first. Then it clears the callbacks, builds the child and shot
			// state, the joint list and the tween controllers, and sets up the animator.
			base.Create();

			onGimmick = null;
			onReduceLife = null;
			bodyAnimSpeed = 1.0f;

			InitializeForChild();
			InitializeShot();

			shaker = GetComponent<ShShaker>();

			mEscapeTimer = new ShDemoTimer();
			mExpTimer = new ShDemoTimer();
			mUpdateExplosion = UpdateExplosion_Idle;

			mJointList = new List<Transform>( 100 );
			// Joints are the descendants of a transform named "JNT_root". If none is found the
			// list stays empty, and explosions fall back to the boss position.
			UnityEngine.Transform tform = LanbeTix.Utility.SearchComponentRecursively<Transform>( "JNT_root", transform );
			MakeJointList( tform );

			mUpdate = Update_Living;
			mElapsedTime = 0.0f;
			moveCtrl			= new MoveCtrl( transform );
			texColCtrl			= new TexColorCtrl( this );
			baseColCtrl			= new BaseColorCtrl( this );
			discolorCtrl		= new DiscolorCtrl( this );
			dissolveCtrl		= new FloatValueCtrl( this, 1.0f );
			dissolveLineCtrl	= new FloatValueCtrl( this, 1.0f );

			mActionWaitTimer = new BossTimer( this );

			bossAnimator = base.gameObject.GetComponentInChildren<Animator>();
			if( null != bossAnimator )
			{
				// AlwaysAnimate keeps the animator advancing when it is not rendered. The
				// animation-time waits and shot windows read its state every frame.
				bossAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}
		}

		/// <summary>
		/// Depth-first: each child is added after all of its descendants, and the root itself is
		/// never added.
		/// </summary>
		private void MakeJointList(Transform root)
		{
			if(null == root)
			{
				return;
			}

			foreach(Transform child in root)
			{
				MakeJointList(child);
				mJointList.Add(child);
			}
		}

		/// <summary>
		/// Resets the life level, builds the shot groups from waveData and restarts the living
		/// script from startPosition.
		/// </summary>
		protected override void DoBegin()
		{
			beginMainCallback	= BeginMainCallback;

			mLifeLevel = 0;
			SetupShot();
			ResetAction();

			// Pins the life gauge at a fixed width and offset instead of letting it follow the
			// boss position.
			uiLife.lookEnemyPosition = false;
			uiLife.SetWidth( LIFEGAUGE_WIDTH );
			RectTransform rtrans = uiLife.transform as RectTransform;
			rtrans.anchoredPosition = new Vector2( 0.0f, LIFEGAUGE_OFFSET_Y );

			if( null != bossAnimator )
			{
				bossAnimator.speed = bodyAnimSpeed;
			}

            mAnimTime = 0.0f;
		}

		protected override void DoUpdateMain()
		{
			mElapsedTime += ShTimeBehaviour.deltaTime;
			mUpdate();
		}

		/// <summary>
		/// Animation time is read first so waits and shot windows see this frame's value. Life
		/// thresholds fire their callbacks before the script's waiters are polled. Controllers step
		/// last, so tweens started by this frame's commands move on the same frame.
		/// </summary>
		private void Update_Living()
		{
			UpdateAnimTime();
			WatchLife();
			UpdateAction();
			mUpdateChild();
			UpdateInner_Living();
			UpdateCtrl();
		}

		/// <summary>
		/// アニメの経過時間を取得
		/// </summary>
		private void UpdateAnimTime()
		{
			// Reads layer 0. States whose length is infinite leave the previous times unchanged.
			if( null == bossAnimator )
			{
				return;
			}
			var stateInfo	= bossAnimator.GetCurrentAnimatorStateInfo( 0 );

			if( float.IsPositiveInfinity( stateInfo.length ) || float.IsNegativeInfinity( stateInfo.length ) )
			{
				return;
			}

			mPrevAnimTime	= mAnimTime;
			// Example: length 2, speed 1 and normalizedTime 2.25 give currentTime 4.5, loop 2 and
			// start 4, so mAnimTime is 0.5. With speed 2 the length becomes 4, currentTime 9 and
			// start 8, so mAnimTime is 1.
			mAnimLength		= stateInfo.length * bodyAnimSpeed;
			float currentTime = mAnimLength * stateInfo.normalizedTime;
			int loopNum = Mathf.FloorToInt( stateInfo.normalizedTime );
			float animStartTime = mAnimLength * loopNum;
			mAnimTime		= currentTime - animStartTime;
			// A zero-length state makes this division non-finite.
			mPrevAnimNormalizedTime = mPrevAnimTime / mAnimLength;
			mPrevStateNormalizedTime = stateInfo.normalizedTime;
		}

		/// <summary>
		/// 各種コントロールのUpdate
		/// </summary>
		private void UpdateCtrl()
		{
			moveCtrl.Update();
			texColCtrl.Update();
			baseColCtrl.Update();
			discolorCtrl.Update();
			dissolveCtrl.Update();
			dissolveLineCtrl.Update();
		}

		/// <summary>
		/// Runs no life watch and no child emitters. The dead script, the controllers, the subclass
		/// hook and the explosion bursts continue until a Term entry sets mTermAction.
		/// </summary>
		private void Update_Dead()
		{
			UpdateAction();
			UpdateCtrl();
			UpdateInner_Dead();
			mUpdateExplosion();

			// Term is executed inside UpdateAction above, so the boss is erased on the same frame
			// the dead script reaches it.
			if( !mTermAction ) { return; }

			EndExplosion();
			OnDeadEnd();
			Erase();
		}

		/// <summary>
		/// Advances at most one level per frame. Example with the default table and healthRate 0.7:
		/// one frame fires level 0 (0.7 &lt; 1.0), the next fires level 1 (0.7 &lt; 0.75), then it
		/// stops at 0.5. Level 0 fires on the first frame healthRate is below 1.0.
		/// </summary>
		private void WatchLife()
		{
			if(mLifeLevel >= m_lifeLevelTable.Length)
			{
				return;
			}

			if(healthRate < m_lifeLevelTable[mLifeLevel])
			{
				if( null != onReduceLife )
				{
					onReduceLife( mLifeLevel );
				}
				mLifeLevel++;
			}
		}

		/// <summary>
		/// Assigned as beginMainCallback in DoBegin. It starts the escape countdown from the
		/// database's bossEscapeTime.
		/// </summary>
		private void BeginMainCallback()
		{
			mEscapeTimer.Begin( LanbeTix.SingletonBehaviour<Game.Common.Database>.Instance.enemy.bossEscapeTime );
		}

		public bool IsEscapeTimeElapsed()
		{
			return mEscapeTimer.IsElapsed();
		}

		public float GetEscapeTimeProgress()
		{
			return mEscapeTimer.ElapsedRate01();
		}

		/// <summary>
		/// Loads the dead script and runs its leading entries immediately, before OnDeadStart, then
		/// switches the per-frame update to Update_Dead.
		/// </summary>
		protected override void DoKill( ShPlayer killPlayer )
		{
			ApplyKilledPlayerParam( killPlayer );
			SetDead( true );

			controller.SetBossDead();
			// ResetActionData sets shot updating to idle, and ParseAction sets child emitting to
			// idle. Living shots and child groups stop advancing unless the dead script restarts
			// them.
			ResetActionData( deadActionData );
			ParseAction();
			OnDeadStart();

			mElapsedTime = 0.0f;
			mUpdate		= Update_Dead;

			ShSound.StopAllVoice();
			LanbeTix.Singleton<ShSound>.Instance.enableInPlayCharacterVoice = false;
			Game.Common.GameSound.StopBGM( 0.5f );
		}

		/// <summary>
		/// オーバーライドして、演出で逃げるときに呼び出して下さい。
		/// </summary>
		public virtual void BeginEscape()
		{
			// Only sets invincibility. Overrides add the escape presentation.
			invincible = true;
		}

		/// <summary>
		/// オーバーライドして、演出で逃げ終わった時に呼び出して下さい。
		/// </summary>
		public virtual void EndEscape()
		{
			controller.SetBossEscaped();
			ReturnToPool();
		}

		public void DeadShake( float amplitude, float cycle, float time, Vector3 target )
		{
			if( null == shaker )
			{
				return;
			}

			shaker.Begin( amplitude, cycle, time, target );
		}

		public void SetDeadShakeAmplitude( float amplitude )
		{
			if( null == shaker )
			{
				return;
			}

			shaker.amplitude = amplitude;
		}

		/// <summary>
		/// Emits one burst now, then repeats bursts from UpdateExplosion_Excute until EndExplosion.
		/// The DeadExplosion command calls this.
		/// </summary>
		public void BeginExplosion()
		{
			DeadShake( 0.5f, 10.0f, 5.0f, new Vector3( 0.0f, -5.0f, -15.0f ) );
			EmitExplosion();
			mUpdateExplosion = UpdateExplosion_Excute;
		}

		public void EndExplosion()
		{
			if( null != shaker )
			{
				shaker.enabled = false;
			}
			mUpdateExplosion = UpdateExplosion_Idle;
		}

		private void UpdateExplosion_Idle()
		{
		}

		/// <summary>
		/// Each burst restarts mExpTimer with a random interval between the min and max times, so
		/// bursts keep recurring.
		/// </summary>
		private void UpdateExplosion_Excute()
		{
			if( mExpTimer.IsElapsed() )
			{
				EmitExplosion();
			}
		}

		/// <summary>
		/// Each burst plays one sound and emits explosionEmissionCount effects at random joints,
		/// and a joint may repeat. A count of zero or less plays only the sound.
		/// </summary>
		private void EmitExplosion()
		{
			ShSound.PlaySE_BossExplosion();
			for(int i=0; i<explosionEmissionCount; ++i)
			{
				if(LanbeTix.ListExtension.IsEmpty( mJointList ))
				{
					LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( FxID.Boss_Exp_L, position, false );
				}
				else
				{
					// Range with int arguments excludes the maximum, so rnd is always a valid
					// joint index.
					int rnd = UnityEngine.Random.Range( 0, mJointList.Count );
					Vector3 emitPos = mJointList[ rnd ].position;
					LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit( FxID.Boss_Exp_L, emitPos, false );
				}
			}

			mExpTimer.Begin( UnityEngine.Random.Range( explosionEmissionMinTime, explosionEmissionMaxTime ) );
		}

		/// <summary>
		/// Records the state for pause handling and zeroes the previous-time fields so a new state
		/// does not inherit the old progress.
		/// </summary>
		protected override void PlayAnimInner( string stateName )
		{
			if( null == bossAnimator )
			{
				return;
			}
			bossAnimator.Play( stateName );
			bossAnimator.speed = bodyAnimSpeed; // SPでbodyAnimSpeed以外を設定した場合に数フレーム早く変化しすぎる問題対策
			mCurrentAnimState = stateName;
			ResetAnimTime();
		}

		protected override void StopAnimInner()
		{
			bossAnimator.Stop();
		}

		protected override void CrossAnimInner( string stateName, float transitionDuration )
		{
			if( null == bossAnimator )
			{
				return;
			}

			bossAnimator.CrossFade( stateName, transitionDuration );
			mCurrentAnimState = stateName;
			ResetAnimTime();
		}

		private void ResetAnimTime()
		{
			mPrevStateNormalizedTime	= 0.0f;
			mPrevAnimTime				= 0.0f;
			mPrevAnimNormalizedTime		= 0.0f;
		}

		/// <summary>
		/// The first pause records the state's normalized time and clip name. A repeated pause
		/// request replays mCurrentAnimState at mPrevStateNormalizedTime and forces a zero-time
		/// evaluation to hold that pose. Unpausing replays the state at mPrevStateNormalizedTime
		/// when a clip name was captured.
		/// </summary>
		protected override void PauseAnimInner( bool paused )
		{
			if( null != bossAnimator )
			{
				if( paused )
				{
					bossAnimator.speed = 0.0f;
				}
				else
				{
					bossAnimator.speed = bodyAnimSpeed;
				}

				// mInPause is still the old value here, so this branch can tell a new pause from a
				// repeated one.
				if( paused )
				{
					if( !mInPause )
					{
						AnimatorStateInfo state = bossAnimator.GetCurrentAnimatorStateInfo( 0 );
						mPauseAnimNormalizedTime = state.normalizedTime;

						AnimatorClipInfo[] clipInfo = bossAnimator.GetCurrentAnimatorClipInfo( 0 );
						if( 0 < clipInfo.Length )
						{
							mPauseAnimName = clipInfo[ 0 ].clip.name;
						}
						else
						{
							mPauseAnimName = null;
						}
					}
					else if( null != mCurrentAnimState )
					{
						bossAnimator.Play( mCurrentAnimState, -1, mPrevStateNormalizedTime );
						bossAnimator.Update( 0.0f );
					}
				}
				else
				{
					// 停止前のアニメ状態からやり直す。
					if( null != mPauseAnimName )
					{
						// Resumes from mPrevStateNormalizedTime, the last value UpdateAnimTime
						// recorded, or zero if an animation call has reset it since.
						bossAnimator.Play( mCurrentAnimState, -1, mPrevStateNormalizedTime );
					}
				}
			}

			mInPause = paused;
		}

		/// <summary> モーション連動移動 </summary>
		protected override void ActionPathAnimLoopInner() { }

		/// <summary>
		/// Puts the boss at startPosition and returns the move, colour, base, discolour and
		/// dissolve controllers to their defaults before loading the living script.
		/// </summary>
		protected void ResetAction()
		{
			transform.position = startPosition;
			moveCtrl.SetCurrent( transform.position );
			texColCtrl.SetCurrent( Color.white );
            baseColCtrl.SetCurrent( Vector3.zero );
            discolorCtrl.SetCurrent( Vector3.zero );
            dissolveCtrl.SetCurrent( 1.0f );

			// The script's leading entries run here, before "standby" is requested.
			ResetActionData( actionData );
			ParseAction();
			PlayAnim( "standby" );
		}

		/// <summary>
		/// Also stops shot-group updates, clears the Term flag and points at entry 0. An empty
		/// table throws here.
		/// </summary>
		private void ResetActionData( ActionData[] tbl )
		{
			mUpdateShot = UpdateShot_Idle;
			mTermAction = false;
			mCurrentActionIndex = 0;
			mCurrentActionDataTable = tbl;
			mCurrentData = mCurrentActionDataTable[ mCurrentActionIndex ];
		}

		/// <summary>
		/// Each pass first sets child and shot updating to idle and the waiter to ActionWait_Time
		/// with whatever the timer last held. A pass that ends without choosing a waiter, such as
		/// after ShotSetStartNode, resumes next frame if that timer already reached its target.
		/// </summary>
		private void ParseAction()
		{
			mUpdateChild = UpdateChild_Idle;
			mUpdateShot = UpdateShot_Idle;
			mActionWaiter = ActionWait_Time;

			bool loop = true;

			// Stops only at entries that clear loop, so a run of entries with no such entry
			// between jumps never returns.
			do
			{
				switch( mCurrentData.command )
				{
					case ActionData.Command.Jump:
						// The index is also passed through Repeat with the table bounds before
						// NextAction advances it to the target.
						mCurrentActionIndex = mCurrentData.index -1;
						mCurrentActionIndex = LanbeTix.Math.Repeat( mCurrentActionIndex, 0, mCurrentActionDataTable.Length -1);
						break;
					case ActionData.Command.JumpCondition:
						if( mCurrentData.condition == condition )
						{
							// Shares the Jump handling. An unmatched condition simply moves on to
							// the next entry.
							goto case ActionData.Command.Jump;
						}
						break;
					case ActionData.Command.JumpResult:
						if( mCurrentData.condition == result )
						{
							goto case ActionData.Command.Jump;
						}
						break;
					case ActionData.Command.Wait:
						switch( mCurrentData.index )
						{
							case ActionData.WaitType.TIME:
								mActionWaitTimer.Begin( mCurrentData.time );
								mActionWaiter = ActionWait_Time;
								break;
							case ActionData.WaitType.DESTROY_CHILD:
								mActionWaiter = ActionWait_DestroyChild;
								break;
							case ActionData.WaitType.LIFE_RATE:
								mLifeWaitStartHealth = currentHealth;
								mLifeWaitThreshold = mCurrentData.floatValue;
								mActionWaiter = ActionWait_Life;
								break;
							case ActionData.WaitType.ANIM_TIME:
								mAnimTimeList = mCurrentData.timeList;
								mActionWaiter = ActionWait_AnimTime;
								break;
							case ActionData.WaitType.CONDITION:
								mWaitCondition = mCurrentData.condition;
								mActionWaiter = ActionWait_Condition;
								break;
							case ActionData.WaitType.FLAG:
								mWaitMask = mCurrentData.mask;
								mActionWaiter = ActionWait_Mask;
								break;
						}
						loop = false;	// 次のWaitActionまで記述されたActionは即時実行
						break;
					// Starts the shot groups and waits the entry's time. The next pass sets shot
					// updating back to idle, so the groups advance only until this wait ends.
					case ActionData.Command.Shot:
						ActionCommand_Shot();
						loop = false;
						break;
					case ActionData.Command.ShotSetAnimTime:
						ActionCommand_ShotSetAnimTime();
						break;
					case ActionData.Command.ShotSetStartNode:
						ActionCommand_ShotSetFromNode();
						loop = false;
						break;
					case ActionData.Command.ShotCondition:
						ActionCommand_ShotCondition();
						loop = false;
						break;
					case ActionData.Command.ShotFlag:
						ActionCommand_ShotFlag();
						loop = false;
						break;
					case ActionData.Command.Child:
						ActionCommand_Child();
						break;
					// Controllers are only started here. UpdateCtrl steps them each frame
					// afterwards.
					case ActionData.Command.Move:
						moveCtrl.easingFunc = mCurrentData.efunc;
						moveCtrl.Start( mCurrentData.position, mCurrentData.time );
						break;
					case ActionData.Command.Invincible:
						invincible = mCurrentData.flag;
						// Hides the life gauge while invincible and shows it again when
						// invincibility ends.
						uiLife.SetDisplay( !mCurrentData.flag );
						break;
					case ActionData.Command.TexColor:
						texColCtrl.easingFunc = mCurrentData.efunc;
						texColCtrl.Start( mCurrentData.color, mCurrentData.time );
						break;
					case ActionData.Command.BaseColor:
						baseColCtrl.easingFunc = mCurrentData.efunc;
						baseColCtrl.Start( mCurrentData.position, mCurrentData.time );
						break;
					case ActionData.Command.Discolor:
						discolorCtrl.easingFunc = mCurrentData.efunc;
						discolorCtrl.Start( mCurrentData.position, mCurrentData.time );
						break;
					case ActionData.Command.Dissolve:
						dissolveCtrl.easingFunc = mCurrentData.efunc;
						dissolveCtrl.Start( mCurrentData.floatValue, mCurrentData.time );
						break;
					case ActionData.Command.DissolveLine:
						dissolveLineCtrl.easingFunc = mCurrentData.efunc;
						dissolveLineCtrl.Start( mCurrentData.floatValue, mCurrentData.time );
						break;
					case ActionData.Command.Gimmick:
						if( null != onGimmick )
						{
							onGimmick( mCurrentData.index );
						}
						break;
					// Calls the animator directly rather than PlayAnimInner, so the previous-time
					// fields are not reset and bodyAnimSpeed is not reapplied. OnAnimPlay runs
					// before the animator call.
					case ActionData.Command.AnimPlay:
						bodyAnimState = mCurrentData.stringValue;
						mCurrentAnimState = mCurrentData.stringValue;
						OnAnimPlay( mCurrentData.stringValue );

						if( null != bossAnimator )
						{
							bossAnimator.Play( mCurrentData.stringValue );
						}
						break;
					case ActionData.Command.AnimCross:
						bodyAnimState = mCurrentData.stringValue;
						mCurrentAnimState = mCurrentData.stringValue;

						OnAnimCross( mCurrentData.stringValue );

						if( null != bossAnimator )
						{
							bossAnimator.CrossFade( mCurrentData.stringValue, mCurrentData.floatValue );
						}
						break;
					// Ends the pass. ActionWait_AnimWait then polls layer 0 until the state's
					// first loop completes.
					case ActionData.Command.AnimWait:
						mActionWaiter = ActionWait_AnimWait;
						loop = false;
						break;
					case ActionData.Command.AnimStop:
						if( null != bossAnimator )
						{
							bossAnimator.Stop();
						}
						break;
					case ActionData.Command.DeadExplosion:
						BeginExplosion();
						break;
					case ActionData.Command.Define:
						cmdDefineValue = mCurrentData.index;
						break;
					// Ends the pass and sets mTermAction, after which UpdateAction does nothing.
					// In the dead state this also triggers the erase.
					case ActionData.Command.Term:
						mTermAction = true;
						loop = false;
						break;
				}
				// Runs after every entry, including the one that ended the pass, so the next pass
				// starts at the entry after it.
				NextAction();
			} while( loop );
		}

		protected virtual void OnAnimCross( string stateName )
		{
		}

		protected virtual void OnAnimPlay( string stateName )
		{
		}

		/// <summary>
		/// アクションコマンドの実行、ウェイト状態判定を行う
		/// </summary>
		private void UpdateAction()
		{
			// Shot groups and animation shot windows advance before the waiter is polled, so a
			// wait ending this frame resumes the script after they update.
			if( mTermAction ) { return; }

			mUpdateShot();
			UpdateAnimTimeShot();

			if( mActionWaiter() )
			{
				ParseAction();
			}
		}

		// ウェイト状態判定用メソッド群
		private bool ActionWait_Time()
		{
			if( !mActionWaitTimer.Update() ) { return false; }
			return true;
		}

		private bool ActionWait_AnimTime()
		{
			// Reads the list in pairs. The test is per frame, so a window shorter than a frame can
			// be skipped entirely. For example, pair {1.0, 1.5} with mAnimTime 1.2 succeeds.
			for( int i = 0; i < mAnimTimeList.Count; i += 2 )
			{
				if( mAnimTimeList[ i ] <= mAnimTime && mAnimTime <= mAnimTimeList[ i + 1 ] )
				{
					return true;
				}
			}
			return false;
		}

		private bool ActionWait_Condition()
		{
			if( mWaitCondition == condition )
			{
				return true;
			}
			return false;
		}

		private bool ActionWait_Mask()
		{
			// Example: mask 0b0110 with waitFlag 0b0100 shares a bit and succeeds.
			if( 0 != (mWaitMask & waitFlag) )
			{
				return true;
			}
			return false;
		}

		private bool ActionWait_DestroyChild()
		{
			// Waits until the controller reports no living children, no emitter group is still
			// active and no SP skill is playing.
			int count = ShEnemyController.Instance.GetLivingChildCount();
			if( 0 < count ) { return false; }
			if( 0 < mActiveChildEmitList.Count ) { return false; }

			if( ShPlayerController.Instance.spSkillPlaying ) { return false; }

			return true;
		}

		private bool ActionWait_Life()
		{
			// The loss is measured against initialHealth, not the health at the start of the wait.
			// The wait ends once the lost fraction reaches the threshold.
			float currentDecreaseLife = mLifeWaitStartHealth - currentHealth;
			float decreaseLifeRatio = currentDecreaseLife / initialHealth;
			if( mLifeWaitThreshold > decreaseLifeRatio )
			{
				return false;
			}

			return true;
		}

		private bool ActionWait_AnimWait()
		{
			var stateInfo = bossAnimator.GetCurrentAnimatorStateInfo( 0 );
			if( float.IsPositiveInfinity( stateInfo.length ) || float.IsNegativeInfinity( stateInfo.length ) )
			{
				return false;
			}

			// The test is equivalent to normalizedTime reaching 1. A looping state passes once its
			// first loop ends.
			float currentTime = stateInfo.normalizedTime * stateInfo.length;

			if( currentTime < stateInfo.length )
			{
				return false;
			}
			return true;
		}

		private void NextAction()
		{
			// Wrapping to zero repeats the table even without a Jump entry.
			++mCurrentActionIndex;
			if( mCurrentActionIndex >= mCurrentActionDataTable.Length )
			{
				// 繰り返し
				mCurrentActionIndex = 0;
			}

			mCurrentData = mCurrentActionDataTable[ mCurrentActionIndex ];
		}

		// 子機雑魚

		private void InitializeForChild()
		{
			// The active list and the removal buffer are reused across Child commands, and the
			// timer caps how long emitting lasts.
			mActiveChildEmitList = new LinkedList<EnemyGroup>();
			mRemoveChildEmitList = new List<EnemyGroup>( 16 );
			mChildTimer = new BossTimer( this );
			mUpdateChild = UpdateChild_Idle;
		}

		private void ActionCommand_Child()
		{
			// Builds one EnemyGroup per entry of each boss child data, each with its own
			// MakeEmitTime delay. With no child list, the timer still runs with no groups.
			mChildEmitIndex = 0;
			mUpdateChild	= UpdateChild_Run;
			mChildTimer.Begin( mCurrentData.time );

			if( null == waveData.bossChildList )
			{
				return;
			}
			for( int i = 0; i < waveData.bossChildList.Count; ++i )
			{
				ShMissionWaveBossChildData childData = waveData.bossChildList[ i ];
				for( int j = 0; j < childData.childList.Count; ++j )
				{
					float wait = childData.MakeEmitTime();
					EnemyGroup group = EnemyGroup.Create( this, childData.childList[ j ], wait );
					group.node = mActiveChildEmitList.AddLast( group );
				}
			}
		}

		private void UpdateChild_Idle()
		{
		}

		private void UpdateChild_Run()
		{
			// Finished groups are collected first and unlinked afterwards, because removing from a
			// LinkedList during foreach throws.
			mRemoveChildEmitList.Clear();
			foreach( EnemyGroup g in mActiveChildEmitList )
			{
				if( g.Update() )
				{
					mRemoveChildEmitList.Add( g );
				}
			}

			// end処里したものを消す
			for( int i = 0; i < mRemoveChildEmitList.Count; ++i )
			{
				mActiveChildEmitList.Remove( mRemoveChildEmitList[ i ].node );
			}

			// When the Child entry's time elapses, groups still waiting or emitting are dropped,
			// and emitting stops.
			bool destroyChild = mChildTimer.Update();
			if( !destroyChild ) { return; }

			mActiveChildEmitList.Clear();
			mUpdateChild = UpdateChild_Idle;
		}

		// 弾発射

		private void InitializeShot()
		{
			mShotGroupList = new List<ShotGroup>( 8 );
			mShotAnimTimeList = new List<ShotAnimTime>(4);
			mRunShotAnimTime = false;
			mShotTformDic = new Dictionary<int, Transform>();
		}

		private void SetupShot()
		{
			// Shot groups are appended to the list that Create allocated, indexed by their
			// position in bossAttackList.
			if( null == waveData.bossAttackList )
			{
				return;
			}

			for( int i = 0; i < waveData.bossAttackList.Count; ++i )
			{
				ShMissionWaveBossAttackData ad = waveData.bossAttackList[ i ];
				mShotGroupList.Add( new ShotGroup( i, this, ad ) );
			}
			// Clears the animation shot windows that earlier ShotSetAnimTime entries added.
			mShotAnimTimeList.Clear();
		}

		private void ActionCommand_Shot()
		{
			// The entry's time becomes the script's wait, and the shot groups start alongside it.
			mActionWaiter = ActionWait_Time;
			mActionWaitTimer.Begin( mCurrentData.time );

			BeginShotGroup();
		}

		private void ActionCommand_ShotCondition()
		{
			mWaitCondition = mCurrentData.condition;
			mActionWaiter = ActionWait_Condition;

			BeginShotGroup();
		}

		private void ActionCommand_ShotFlag()
		{
			mWaitMask = mCurrentData.mask;
			mActionWaiter = ActionWait_Mask;

			BeginShotGroup();
		}

		private void ActionCommand_ShotSetAnimTime()
		{
			mShotAnimTimeList.Add( new ShotAnimTime( mCurrentData.startTime, mCurrentData.endTime ) );
		}

		private void ActionCommand_ShotSetFromNode()
		{
			// A failed search stores a null node under the index, which later blocks firing for
			// that shot position.
			UnityEngine.Transform tform = LanbeTix.Utility.SearchComponentRecursively<Transform>( mCurrentData.stringValue, transform );
			SetShotFromNode( mCurrentData.index, tform );
		}

		protected void SetShotFromNode( int index, Transform node )
		{
			// Re-registering an index replaces its node. Subclasses can call this directly.
			if( mShotTformDic.ContainsKey( index ) )
			{
				mShotTformDic[ index ] = node;
			}
			else
			{
				mShotTformDic.Add( index, node );
			}
		}

		private void BeginShotGroup()
		{
			// Groups already running are restarted through Begin, which resets their delay.
			mUpdateShot = UpdateShot_Run;

			for( int i = 0; i < mShotGroupList.Count; ++i )
			{
				if(!CanGroupShot( i ) )
				{
					continue;
				}

				// CanGroupShot vetoes by group index before each start.
				mShotGroupList[ i ].Begin();
			}
		}

		private void EndShotGroup()
		{
			mUpdateShot = UpdateShot_Idle;
		}

		private void UpdateShot_Idle()
		{
		}

		private void UpdateShot_Run()
		{
			// Shot updating switches itself off once every group is idle.
			bool running = false;

			for( int i = 0; i < mShotGroupList.Count; ++i )
			{
				mShotGroupList[ i ].Update();

				if( mShotGroupList[ i ].isRunning )
				{
					running = true;
				}
			}

			if( !running )
			{
				EndShotGroup();
			}
		}

		/// <summary>
		/// Default allows every group. Overrides gate by attack index.
		/// </summary>
		protected virtual bool CanGroupShot( int groupIndex )
		{
			return true;
		}

		/// <summary>
		/// Default allows every action. Overrides gate by shot info position, and a false stops a
		/// running action.
		/// </summary>
		protected virtual bool CanShotAction( int actionIndex )
		{
			return true;
		}

		private void UpdateAnimTimeShot()
		{
			// The early return leaves mRunShotAnimTime as it was, so shots already running are not
			// ended here.
			if( position.y < -1.0f )
			{
				// 画面外では発射しない
				return;
			}

			// Overlapping windows act as one. Example: with window 0.5–1.0, the groups start when
			// mAnimTime reaches 0.6 and end when it reads 1.1.
			bool recog = false;
			for( int i = 0; i < mShotAnimTimeList.Count; ++i )
			{
				ShotAnimTime ant = mShotAnimTimeList[ i ];

				if( ant.start <= mAnimTime && mAnimTime <= ant.end )
				{
					recog = true;
				}
			}
			if( recog )
			{
				// Edge-triggered: the groups start once on entering a window and end once on
				// leaving all windows.
				if( !mRunShotAnimTime )
				{
					mRunShotAnimTime = true;
					BeginShotGroup();
				}
			}
			else
			{
				if(mRunShotAnimTime)
				{
					mRunShotAnimTime = false;
					EndShotGroup();
				}
			}
		}
	}
}

/*
 * Fires a volley of animated homing missiles for a special shot. InitializeInner builds a pool
 * whose size is the third entry of m_levelShotCountTable. Each PlayInner copies the first
 * level-many missiles into mCurrentMissileList and gives each one a target and a staggered start
 * delay. Every MissileObject runs its own delegate state machine (idle, wait start, move, wait
 * end, end) driven from UpdateInner, and the shared current list lets them time their end phase
 * together. The whole shot stops once no missile in the current list reports isPlaying.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Sh
{
//* class ShPlayerSpShot_Missile			*
//************************************************************
public class ShPlayerSpShot_Missile : ShPlayerSpShot
{
	//[ Serialize fields ]-----------------------------------

	[SerializeField]
	private int[]			m_levelShotCountTable;
	[SerializeField]
	private GameObject		m_missilePrefab;
	[SerializeField]
	private float			m_shotSpan;
	[SerializeField]
	private ShFxObject		m_fxTailSmoke;
	[SerializeField]
	private ShFxObject		m_fxHit;
	[SerializeField]
	private int				m_pathStartIndex;
	[SerializeField]
	private int				m_pathEndIndex;

	//[ Methods ]--------------------------------------------

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void InitializeInner()
	{
		// ミサイルオブジェクトを生成
		int count = m_levelShotCountTable[2];
		mCurrentMissileList = new List<MissileObject>( count );
		// A single parent object under this shot's transform groups every pooled missile.
		var goParent = new GameObject( "missile" );
		goParent.transform.SetParent( transform, false );
		mMissileList		= new List<MissileObject>( count );
		// pathIndex cycles ids from m_pathStartIndex up to m_pathEndIndex and then wraps; for
		// example, start 1 and end 3 give ids 1, 2, 3, 1, 2, 3.
		for( int i = 0, pathIndex = 0; count > i; ++i )
		{
			var go = GameObject.Instantiate( m_missilePrefab );
			go.SetParent( goParent, true );
			var missile = new MissileObject();
			// The id doubles as the pathId that picks the "start_"/"end_" animation states.
			var missileId = m_pathStartIndex + pathIndex;
			missile.Initialize( this, missileId, go );
			mMissileList.Add( missile );
			++pathIndex;
			if( missileId >= m_pathEndIndex )
			{
				pathIndex = 0;
			}
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void UpdateInner()
	{
		// end stays true only if no current missile is still playing after this frame's update, so
		// an empty current list stops the shot at once.
		bool end = true;
		for( int i = 0; mCurrentMissileList.Count > i; ++i )
		{
			var missile = mCurrentMissileList[i];
			missile.Update();
			if( missile.isPlaying )
			{
				end = false;
			}
		}
		if( end )
		{
			Stop();
		}
	}

	/// <summary>
	/// 再生
	/// </summary>
	protected override void PlayInner()
	{
		// ミサイルを生成
		MakeMissile();
		var targetList = ShEnemyController.Instance.MakeSpTargetList( player, 32 );
		// The target list is reordered before assignment, so missile i takes whatever enemy now
		// sits at index i.
		LanbeTix.RandomUtil.SwapList( targetList );
		float time = 0.0f;
		for( int i = 0; mCurrentMissileList.Count > i; ++i )
		{
			var missile = mCurrentMissileList[i];
			ShEnemyObject target = null;
			// With an empty target list the missile keeps a null target: it flies its start path
			// and then stops without any end phase or damage.
			if( targetList.IsEmpty() == false )
			{
				int targetIndex = i;
				// When there are more missiles than targets, every extra missile takes the first
				// target; 3 targets and 5 missiles give indices 0, 1, 2, 0, 0.
				if( targetIndex >= targetList.Count )
				{
					targetIndex = 0;
				}
				target = targetList[targetIndex];
			}
			missile.Play( time, target );
			// Missile i waits i × m_shotSpan; a span of 0.1 gives 0, 0.1, 0.2 and so on.
			time += m_shotSpan;
		}
	}

	/// <summary>
	/// 停止
	/// </summary>
	protected override void StopInner()
	{
		for( int i = 0; mCurrentMissileList.Count > i; ++i )
		{
			mCurrentMissileList[i].Stop();
		}
	}

	/// <summary>
	/// ミサイルの数を調整
	/// </summary>
	private void MakeMissile()
	{
		// The list is cleared first so that missiles from a previous level's play are not carried
		// over.
		mCurrentMissileList.Clear();
		// level runs 1 to 3 and indexes the table. The count must not exceed the pool size (table
		// entry 2), because missiles are taken from the front of mMissileList.
		int count = m_levelShotCountTable[level - 1];
		const float damageRateTable = 1.0f;
		for( int i = 0; count > i; ++i )
		{
			mCurrentMissileList.Add( mMissileList[i] );
			mMissileList[i].damageRate =  damageRateTable;
		}
	}

	//** class MissileObject			*
	//********************************************************
	private class MissileObject
	{
		//[ Properties ]------------------------------------

		// 所属するSPショット
		public ShPlayerSpShot_Missile	missile {	get; private set;	}

		// id
		public int id { get; private set; }

		// ゲームオブジェクト
		public GameObject gameObject { get; private set; }

		// Animator
		public Animator animator { get; private set; }

		// パス番号
		public int pathId { get; private set; }

		// 攻撃対象
		public ShEnemyObject target { get; private set; }

		// 煙のエフェクト発生元
		public Transform	fxEmitter { get; private set; }

		// ダメージ係数
		public float damageRate {	get; set;	}

		// プレイヤー
		public ShPlayer player { get { return missile.player; } }

		// 再生中か？
		public bool isPlaying { get; private set; }

		// 射程最大地点(※パスの終端とは異なる)で待機中か？
		public bool isWaitEnd {	get; private set;	}

		//[ Methods ]---------------------------------------

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize( ShPlayerSpShot_Missile missile_, int id_, GameObject gobj )
		{
			missile = missile_;
			id = id_;
			pathId = id_;
			gameObject = gobj;
			// The missile stays hidden until Update_Start activates it.
			gameObject.SetActive( false );
			animator = gobj.GetComponentInChildren<Animator>( true );
			// The tail smoke is emitted at, and then follows, the transform named "fxEmitter"
			// inside the prefab.
			fxEmitter = LanbeTix.Utility.SearchComponentRecursively<Transform>( "fxEmitter", gameObject.transform );
			damageRate = 1.0f;
			mUpdate = Update_Idle;
		}

		/// <summary>
		/// 再生
		/// </summary>
		public void Play( float wait, ShEnemyObject target_ )
		{
			target = target_;
			mElapsedTime = 0.0f;
			// A zero or negative wait launches within this call, so the first missile (time 0)
			// starts during PlayInner itself.
			if( 0 < wait )
			{
				mTime = wait;
				mUpdate = Update_WaitStart;
			}
			else
			{
				Update_Start();
			}
			// This is set after the start branch, so isPlaying is true whichever branch ran.
			isPlaying = true;
			isWaitEnd = false;
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop()
		{
			if( null != mFxSmoke )
			{
				// Emission is stopped and the reference dropped, so UpdateFxSmoke no longer moves
				// that effect.
				mFxSmoke.StopEmission();
				mFxSmoke = null;
			}
			animator.Stop();
			gameObject.SetActive( false );
			mUpdate = Update_Idle;
			isPlaying = false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			mUpdate.Invoke();
			if( isPlaying )
			{
				// While playing, the animator speed follows ShTimeBehaviour.timeScale every frame.
				animator.speed = ShTimeBehaviour.timeScale;
			}
		}

		/// <summary>
		/// アイドル時の更新処理
		/// </summary>
		private void Update_Idle()
		{

		}

		/// <summary>
		/// 開始前待機処理
		/// </summary>
		private void Update_WaitStart()
		{
			mTime -= ShTimeBehaviour.deltaTime_PauseScale;
			// The overshoot past zero becomes the animation's start offset; for example, mTime 0.1
			// with a 0.15 step gives -0.05, so the start animation begins 0.05 s in.
			if( 0.0 < mTime )
			{
				return;
			}
			// 待機が終わったら開始
			mElapsedTime = Mathf.Abs( mTime );
			Update_Start();
		}

		/// <summary>
		/// 開始の処理
		/// </summary>
		private void Update_Start()
		{
			ShSound.PlaySE_SpShot( player );
			gameObject.SetActive( true );
			gameObject.transform.localPosition = Vector3.zero;
			// The state name is "start_" plus the two-digit pathId (pathId 3 gives "start_03"). It
			// plays on the default layer from mElapsedTime seconds in.
			animator.PlayInFixedTime( "start_" + pathId.ToString( "D2" ), -1, mElapsedTime );
			mUpdate = Update_Move;
			mFxSmoke = ShFxController.Instance.Emit( missile.m_fxTailSmoke, fxEmitter.transform.position );
		}

		/// <summary>
		/// 移動の処理
		/// </summary>
		private void Update_Move()
		{
			// ターゲットを見失っているならチェック
			CheckTargetLost();
			UpdateFxSmoke();
			var currentState = animator.GetCurrentAnimatorStateInfo( 0 );
			// The missile stays in the move phase until the start animation reaches normalizedTime
			// 1.
			if( 1.0f > currentState.normalizedTime )
			{
				return;
			}
			// If the target died in flight or was never given, the missile stops here without
			// damage. Otherwise it waits for the others.
			if( null == target )
			{
				Stop();
			}
			else
			{
				mUpdate = Update_WaitEnd;
			}
		}

		/// <summary>
		/// 射程の終わりの地点で他のミサイルを待っている処理
		/// </summary>
		private void Update_WaitEnd()
		{
			isWaitEnd = true;
			// The end animation is held until every other playing missile that still has a target
			// is also waiting. Stopped or targetless missiles do not block, so a missile whose
			// target dies in flight stops holding up the rest.
			bool end = true;
			for( int i = 0; missile.mCurrentMissileList.Count > i; ++i )
			{
				var other = missile.mCurrentMissileList[i];
				if( other.isPlaying != true )continue;
				if( (null != other.target) && (other.isWaitEnd != true) )
				{
					end = false;
					break;
				}
			}
			if( end )
			{
				// All waiting missiles see the same condition, so they switch to their "end_XX"
				// animations on the same frame.
				animator.Play( "end_" + pathId.ToString( "D2" ) );
				mUpdate = Update_End;
			}
		}

		/// <summary>
		/// 終了の処理
		/// </summary>
		private void Update_End()
		{
			// ターゲットを見失っているならチェック
			CheckTargetLost();
			UpdateFxSmoke();
			// Each frame the missile is moved onto the live target, or onto the target's last
			// recorded position once it has died.
			gameObject.transform.localPosition = GetTargetPosition();
			var currentState = animator.GetCurrentAnimatorStateInfo( 0 );
			if( 1.0f > currentState.normalizedTime )
			{
				return;
			}

			// ダメージを相手に与える
			if( null != target )
			{
				// Damage is dealt only if the target is still alive at the end; its amount is the
				// player's SP power × damageRate.
				target.DamageSpAttack( player, player.status.GetSpPower() * damageRate, target.position );
			}

			// 爆発エフェクトを再生
			ShFxController.Instance.Emit( missile.m_fxHit, GetTargetPosition() );

			// 停止
			Stop();
		}

		/// <summary>
		/// 煙エフェクトの位置を適用
		/// </summary>
		private void UpdateFxSmoke()
		{
			if( null == mFxSmoke )
			{
				return;
			}
			mFxSmoke.transform.position = fxEmitter.transform.position;
		}

		/// <summary>
		/// 追尾していたターゲットを見失ったかチェックし、機能できなくなったら解除する
		/// </summary>
		private void CheckTargetLost()
		{
			if( null == target )
			{
				return;
			}
			// The last position is recorded before the target is dropped, so GetTargetPosition
			// still has a point to return.
			if( target.isDead )
			{
				mDummyTargetPosition = target.position;
				target = null;
			}
		}
		
		/// <summary>
		/// ターゲットの現在座標を取得
		/// </summary>
		private Vector3 GetTargetPosition()
		{
			if( null == target )
			{
				return mDummyTargetPosition;
			}
			return target.position;
		}

		//[ Members ]---------------------------------------
		private float							mTime;
		private float							mElapsedTime;
		private System.Action					mUpdate;
		private Vector3							mDummyTargetPosition;
		private ShFxObject						mFxSmoke;
	}
	private List< MissileObject >			mMissileList;		// そのレベルで使用する数のすべてのミサイル
	private List< MissileObject >			mCurrentMissileList;// 実際に動作しているミサイル
}
}

/*
 * Fires a staggered row of projectiles that travel straight along -z for the current level.
 * InitializeInner puts a model copy under each level object's "start-N" transforms and wraps every
 * level collision in a ColliInfo, with the wrappers stored per level in mColliLvList. PlayInner
 * gives each of the current level's colliders an increasingly negative start time and switches to
 * Update_Active. Update_Active advances them every frame and stops the shot when none is still
 * playing. Each ColliInfo has its own delegate state machine: wait, move, end wait, idle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
//* class ShPlayerSpShot_Revolver			*
//************************************************************

public class ShPlayerSpShot_Revolver : ShPlayerSpShot
{
	//[ Serialize fields ]-----------------------------------

	[SerializeField]
	private GameObject		m_modelPrefab;
	[SerializeField]
	private Vector3			m_startPosition = new Vector3( 0.0f, 0.0f, -3.0f );
	[SerializeField]
	public float			m_speed         = 5.0f;
	[SerializeField]
	private float			m_span          = 0.5f;
	[SerializeField]
	private ShFxObject		m_muzzleFxPrefab;

	//[ Methods ]--------------------------------------------

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void InitializeInner()
	{
		// レベル毎所属リスト生成
		mColliLvList = new List< List< ColliInfo > >();
		// There is one list per level 1 to 3, indexed later by level - 1.
		for( int i = 0; 3 > i; ++i )
		{
			mColliLvList.Add( new List< ColliInfo >() );
		}

		// LvごとにLv数分の弾丸を表示する
		for( int lv = 0; 3 > lv; ++lv )
		{
			var goLv = GetLevelObject( lv + 1 );
			for( int i = 0; goLv.transform.childCount > i; ++i )
			{
				// Transforms named "start-0", "start-1" and so on are searched for, as many as the
				// level object has direct children.
				var tr = LanbeTix.Utility.SearchComponentRecursively< Transform >( "start-" + i, goLv.transform );
				var go = GameObject.Instantiate( m_modelPrefab );
				go.transform.SetParent( tr, false );
			}
		}

		// あたり判定情報初期化
		InitializeCollisionInfo();

		// Lv毎のあたり判定にエフェクト情報を登録
		for( int i = 0; 3 > i; ++i )
		{
			int lv = i + 1;
			ForEachLevelCollision( lv, ( colli, index ) =>
			{
				// Collisions are renamed, for example "bullet-lv2-0", and hidden until their
				// ColliInfo fires them.
				colli.name = "bullet-lv" + lv + "-" + index;
				colli.gameObject.SetActive( false );
				mColliLvList[i].Add( new ColliInfo( this, colli ) );
			} );
		}

		// 初期化終了
		mUpdater = Update_Idle;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	protected override void UpdateInner()
	{
		mUpdater();
	}

	/// <summary>
	/// アイドル時の更新
	/// </summary>
	private void Update_Idle()
	{
	}

	/// <summary>
	/// 弾が発射中の更新
	/// </summary>
	private void Update_Active()
	{
		bool active = false;
		// Only the current level's colliders are advanced; the other levels stay untouched.
		var currntColliList = mColliLvList[level - 1];
		for( int i = 0; currntColliList.Count > i; ++i )
		{
			var colli = currntColliList[i];
			if( colli.Update() )
			{
				active = true;
			}
		}

		// 動作中の弾が無ければ停止する
		if( active == false )
		{
			Stop();
		}
	}

	/// <summary>
	/// 再生
	/// </summary>
	protected override void PlayInner()
	{
		mUpdater = Update_Active;
		// 弾を動作させる
		float wait = 0.0f;
		var currntColliList = mColliLvList[level - 1];
		for( int i = 0; currntColliList.Count > i; ++i )
		{
			currntColliList[i].Play( wait );
			// Start times run 0, -m_span, -2·m_span and so on; with the default 0.5, the third one
			// fires after about 1.0 s of pause-scaled time.
			wait -= m_span;
		}

		// ダメージ率取得
		int colliCount = GetCurrentLevelCollisionCount();
		float damageRate = 1.0f;

		// あたり判定にダメージ率を設定
		ForEachCurrentLeveltCollision( ( colli, index ) =>
		{
			// Every collision of the current level gets the same rate of 1.0.
			colli.damageRate = damageRate;
		} );
	}

	/// <summary>
	/// 停止
	/// </summary>
	protected override void StopInner()
	{
		// Stopping only halts updates; each ColliInfo keeps its state until the next Play resets
		// it.
		mUpdater = Update_Idle;
	}

	//** class ColliInfo				*
	//********************************************************
	private class ColliInfo
	{
		//[ Methods ]--------------------------------------

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ColliInfo( ShPlayerSpShot_Revolver spshot, ShPlayerSpShotCollision colli )
		{
			mSpShot		= spshot;
			mColliGui 	= colli;
			mElapsedTime = 0.0f;
			mUpdater	= Update_Idle;
			isPlaying   = false;
			// The move direction is Vector3.back, (0, 0, -1).
			mMoveDir	= Vector3.back;
		}

		/// <summary>
		/// 再生
		/// </summary>
		public void Play( float initialTime = 0.0f )
		{
			isPlaying = true;
			mHit = false;
			mColliGui.enabled = true;
			mColliGui.onTriggerEnter = OnTriggerEnter;
			// Only an exact zero fires at once; a negative time is counted up to zero in
			// Update_Wait first.
			if( initialTime == 0.0f )
			{
				mColliGui.SetPosition( mSpShot.m_startPosition );
				mUpdater = Update_Move;
				mElapsedTime = 0.0f;
				mColliGui.gameObject.SetActive( true );
				mColliGui.EmitCollision();
				ShFxController.Instance.Emit( mSpShot.m_muzzleFxPrefab, mColliGui.transform.position );
				ShSound.PlaySE_SpShot( mSpShot.player );
			}
			else
			{
				mUpdater = Update_Wait;
				mElapsedTime = initialTime;
				mColliGui.gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// 更新し再生中かを返す
		/// </summary>
		public bool Update()
		{
			// Time advances before the state runs, so Update_Wait sees the new value and
			// Update_EndWait fires on the very next update after its reset to 0.
			mElapsedTime += ShTimeBehaviour.deltaTime_PauseScale;
			mUpdater();
			return isPlaying;
		}

		/// <summary>
		/// 更新のアイドル
		/// </summary>
		private void Update_Idle()
		{
		}

		/// <summary>
		/// 移動前の待機
		/// </summary>
		private void Update_Wait()
		{
			if( 0.0f > mElapsedTime )
			{
				return;
			}
			mColliGui.gameObject.SetActive( true );
			mColliGui.EmitCollision();
			float time = mElapsedTime;
			// On release the collider is offset along mMoveDir by the time already past zero.
			Vector3 pos = mSpShot.m_startPosition + mMoveDir * time;
			mColliGui.SetPosition( pos );
			ShFxController.Instance.Emit( mSpShot.m_muzzleFxPrefab, mColliGui.transform.position );
			ShSound.PlaySE_SpShot( mSpShot.player );
			mUpdater = Update_Move;
		}

		/// <summary>
		/// 移動中
		/// </summary>
		private void Update_Move()
		{
			var pos = mColliGui.GetPosition();
			// Past z = -20 the collider is disabled and the end wait begins.
			if( pos.z < -20.0f )
			{
				mColliGui.enabled = false;
				mElapsedTime = 0.0f;
				mUpdater = Update_EndWait;
			}
			else
			{
				// The collider moves m_speed units per pause-scaled second along -z; at the
				// default 5 it takes about 3.4 s to go from z -3 to past -20.
				var move = mMoveDir * mSpShot.m_speed * ShTimeBehaviour.deltaTime_PauseScale;
				pos += move;
				mColliGui.SetPosition( pos );
			}
		}

		/// <summary>
		/// 終了待機
		/// </summary>
		private void Update_EndWait()
		{
			// Because mElapsedTime was reset to 0 and is advanced first, this hides the collider
			// and reports not playing on the next Update.
			if( 0.0f <= mElapsedTime )
			{
				mColliGui.gameObject.SetActive( false );
				isPlaying = false;
			}
		}

		/// <summary>
		/// あたり判定始動イベント
		/// </summary>
		private bool OnTriggerEnter( ShEnemyObject enemy )
		{
			return true;
		}

		//[ Properties ]-----------------------------------

		/// <summary>
		/// 再生中か？
		/// </summary>
		public bool isPlaying {	get; private set;	}

		//[ Members ]--------------------------------------
		private ShPlayerSpShot_Revolver		mSpShot;
		private ShPlayerSpShotCollision		mColliGui;
		private float						mElapsedTime;
		private System.Action				mUpdater;
		private Vector3						mMoveDir;
		private bool						mHit;
	}
	private List< List< ColliInfo > >		mColliLvList;
	private System.Action					mUpdater;
}

}

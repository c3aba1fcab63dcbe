/*
 * Fires the current level's bullets one at a time, m_shotSpan apart. Each bullet travels along -z,
 * pierces up to m_piercingCount distinct enemies and shudders briefly at each hit. InitializeInner
 * creates one BulletInfo per child of each level object. PlayInner picks the level's list and
 * fires the first bullet; UpdateInner fires the rest as mShotTimer elapses and updates every
 * bullet already in mActiveList. Once all bullets are fired and every active one has reached its
 * end state, the shot stops and the player returns to the idle action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
//* class ShPlayerSpShot_SRifle			*
//************************************************************

public class ShPlayerSpShot_SRifle : ShPlayerSpShot
{
	//[ Serialize fields ]-----------------------------------

	[SerializeField]
	private ShFxObject			m_modelPrefab;				// モデル
	[SerializeField]
	private ShFxObject			m_muzzleFxPrefab;			// エフェクト
	[SerializeField]
	private ShFxObject			m_hitFxPrefab;				// エフェクト

	[SerializeField]
	private float				m_speed;					// 移動速度
	[SerializeField]
	private float				m_vibrationTime;			// 当たったときにブルル震える時間
	[SerializeField]
	private AnimationCurve		m_vibrationCurve;			// ブルル震える時間のカーブ
	[SerializeField]
	private float				m_vibrationAmplitude;		// ブルル震える時間の振幅
	[SerializeField]
	private float				m_shotSpan;					// 銃の発射間隔
	[SerializeField]
	private int					m_piercingCount;			// 弾の貫通数

	//[ Methods ]--------------------------------------------

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void InitializeInner()
	{
		mShotTimer = new ShDemoTimer();
		// The outer list is indexed by level - 1 and holds one inner list per level 1 to 3.
		mBulletList = new List< List< BulletInfo > >( 3 );
		mActiveList = new List< BulletInfo >( 3 );
		// LvごとにLv数分の弾丸を表示する
		for( int lv = 0; 3 > lv; ++lv )
		{
			var list = new List< BulletInfo >();
			mBulletList.Add( list );
			var goLv = GetLevelObject( lv + 1 );
			for( int i = 0; goLv.transform.childCount > i; ++i )
			{
				var tr = goLv.transform.GetChild( i );
				var info = BulletInfo.Create( this, m_modelPrefab );
				info.bullet.transform.SetParent( tr, false );
				list.Add( info );
			}
		}

		// あたり判定情報初期化
		InitializeCollisionInfo();
	}

	
	/// <summary>
	/// 再生
	/// </summary>
	protected override void PlayInner()
	{
		mCurrentIndex = 0;
		mCurrentList = mBulletList[level - 1];

		// ダメージ率と判定を登録
		float damageRate = 1.0f;
		for( int i = 0; mCurrentList.Count > i; ++i )
		{
			mCurrentList[i].colli.damageRate = damageRate;
		}
		// The active list is cleared so that bullets from an earlier play are not updated or
		// stopped again.
		mActiveList.Clear();
		Shot();
	}

	/// <summary>
	/// 停止
	/// </summary>
	protected override void StopInner()
	{
		for( int i = 0; mActiveList.Count > i; ++i )
		{
			mActiveList[i].Stop();
		}
		player.ChangeAction( PlayerActionId.Idle, true );
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void UpdateInner()
	{
		bool end = true;
		for( int i = 0; mActiveList.Count > i; ++i )
		{
			if( mActiveList[i].Update() )
			{
				end = false;
			}
		}
		// Stopping needs both conditions: every bullet fired, and none returning true. A bullet
		// that is still shuddering counts as running.
		if( mCurrentIndex >= mCurrentList.Count )
		{
			if( end )
			{
				Stop();
			}
		}
		else
		{
			// Bullets are fired at most one per frame, when the timer elapses.
			if( mShotTimer.IsElapsed() )
			{
				Shot();
			}
		}
	}

	/// <summary>
	/// 弾を打つ
	/// </summary>
	private void Shot()
	{
		// The timer restarts before each bullet leaves, so shots come m_shotSpan apart.
		mShotTimer.Begin( m_shotSpan );
		// UpdateInner checks mCurrentIndex against the list count before calling this, but
		// PlayInner does not, so each level object needs at least one child.
		var bullet = mCurrentList[mCurrentIndex];
		var dir = Vector3.back;
		bullet.Play( dir );
		mActiveList.Add( bullet );

		// 内部インデックスを加算
		++mCurrentIndex;

		// アニメを発射アニメに変更
		player.PlayAnim( PlayerMotionId.Attack, true );
	}

	//** class BulletInfo				*
	//********************************************************
	private class BulletInfo
	{
		//[ Methods ]--------------------------------------

		/// <summary>
		/// 作成
		/// </summary>
		public static BulletInfo Create( ShPlayerSpShot_SRifle rifle, ShFxObject prefab )
		{
			var info = new BulletInfo();
			info.rifle = rifle;
			info.bullet = GameObject.Instantiate( prefab );
			// The model is turned 180° about Y.
			info.bullet.transform.localRotation = Quaternion.AngleAxis( 180.0f, Vector3.up );
			info.bullet.gameObject.SetActive( false );
			info.colli = info.bullet.GetComponent< ShPlayerSpShotCollision >();
			info.collider = info.bullet.GetComponent< Collider >();
			info.mHitEnemyList = new List< ShEnemyObject >( rifle.m_piercingCount );
			return info;
		}

		/// <summary>
		/// 発砲
		/// </summary>
		public void Play( Vector3 dir )
		{
			mUpdate = Update_Move;
			bullet.transform.localPosition = Vector3.zero;
			bullet.gameObject.SetActive( true );
			colli.onTriggerEnter = OnTriggerEnter;
			collider.enabled = true;
			piercingCount = 0;
			mMoveDir = dir;
			// Clearing the hit list lets a reused bullet hit the same enemies again on a later
			// play.
			mHitEnemyList.Clear();
			mTime = 0.0f;
			mStartPosi = Vector3.zero;
			mOffset = Vector3.zero;
			var pos = colli.transform.position;
			// 銃口エフェクトを生成
			ShFxController.Instance.Emit( rifle.m_muzzleFxPrefab, pos );
			ShSound.PlaySE_SpShot( rifle.player );
		}

		/// <summary>
		/// 発砲を停止
		/// </summary>
		public void Stop()
		{
			bullet.gameObject.SetActive( false );
			collider.enabled = false;
		}

		/// <summary>
		/// 更新
		/// </summary>
		public bool Update()
		{
			return mUpdate();
		}

		/// <summary>
		/// 更新 移動中
		/// </summary>
		private bool Update_Move()
		{
			mTime += ShTimeBehaviour.deltaTime_PauseScale;
			// The position is rebuilt from mStartPosi each frame, not accumulated; at speed 20,
			// after 0.5 s the offset is (0, 0, -10).
			mOffset = mMoveDir * rifle.m_speed * mTime;
			var pos = mStartPosi + mOffset;
			colli.SetPosition( pos );
			var limit = -15.0f;
			// Past z = -15 the collider is disabled and the bullet switches to Update_End, which
			// returns false from then on.
			if( pos.z < limit )
			{
				mUpdate = Update_End;
				collider.enabled = false;
				return false;
			}
			return true;
		}

		/// <summary>
		/// 更新 震え中
		/// </summary>
		private bool Update_Vibrate()
		{
			mTime += ShTimeBehaviour.deltaTime_PauseScale;
			// The curve is sampled by time since the hit, scaled by the amplitude, and applied
			// along +z from the hit point.
			float value = rifle.m_vibrationCurve.Evaluate( mTime );
			value *= rifle.m_vibrationAmplitude;
			var localOffset = Vector3.forward * value;
			var pos = mStartPosi + localOffset;
			colli.SetPosition( pos );

			// After m_vibrationTime the bullet resumes moving from wherever the shudder left it,
			// with its time reset to 0.
			if( rifle.m_vibrationTime <= mTime )
			{
				mUpdate = Update_Move;
				mTime = 0.0f;
				mStartPosi = colli.GetPosition();
				mOffset = Vector3.zero;
			}
			return true;
		}

		/// <summary>
		/// 更新 止まっている
		/// </summary>
		private bool Update_Idle()
		{
			return true;
		}

		/// <summary>
		/// 終了中
		/// </summary>
		private bool Update_End()
		{
			return false;
		}

		/// <summary>
		/// コリジョン接触時のイベント
		/// </summary>
		private bool OnTriggerEnter( ShEnemyObject enemy )
		{
			// 既に当たっているかチェック
			for( int i = 0; mHitEnemyList.Count > i; ++i )
			{
				// A repeat contact with an enemy already in the list returns false and changes
				// nothing, so each enemy counts once per shot.
				if( mHitEnemyList[i] == enemy )
				{
					return false;
				}
			}
			mHitEnemyList.Add( enemy );

			// 貫通した数を加算
			// 最大数分貫通したら判定を消す
			++piercingCount;
			// With m_piercingCount 2, the second distinct hit disables the collider; the bullet
			// still shudders and then flies on to the limit.
			if( piercingCount >= rifle.m_piercingCount )
			{
				collider.enabled = false;
			}

			mTime = 0.0f;
			mStartPosi = colli.GetPosition();
			mUpdate = Update_Vibrate;

			// The hit effect is raised one unit above the enemy's position.
			var pos = enemy.position;
			// あたり判定の高さを計算して調整
			pos.y += 1.0f;
			// あたりエフェクト生成
			ShFxController.Instance.Emit( rifle.m_hitFxPrefab, pos );

			return true;
		}

		/// <summary>
		/// 震えているか
		/// </summary>
		public bool IsVibration()
		{
			// Delegate equality compares target and method, so this is true only while
			// Update_Vibrate is the current state.
			if( mUpdate == Update_Vibrate )
			{
				return true;
			}
			return false;
		}

		//[ Properties ]-----------------------------------

		public ShPlayerSpShot_SRifle	rifle {	get; private set;	}
		public ShFxObject				bullet {	get; private set;	}
		public ShPlayerSpShotCollision	colli {	get; private set;	}
		public Collider					collider {	get; private set;	}
		public int						piercingCount {	get; private set;	}	// 貫通回数

		//[ Members ]--------------------------------------
		private float							mTime;			// 機能中の経過時間
		private Vector3							mStartPosi;		// 基準位置
		private Vector3							mOffset;		// 最後に移動した座標
		private System.Func< bool >				mUpdate;		// 状態別の更新
		private List< ShEnemyObject >			mHitEnemyList;	// 判定済みの敵
		private Vector3							mMoveDir;		// 移動方向
	}
	private List< List< BulletInfo > >		mBulletList;		// 全ての弾丸情報リスト
	private List< BulletInfo >				mCurrentList;		// 現在打つことができる弾丸リスト
	private List< BulletInfo >				mActiveList;		// 稼働中の弾丸リスト
	private int								mCurrentIndex;		// 弾を撃った数
	private ShDemoTimer						mShotTimer;			// 弾を打つまでの間隔

}
}

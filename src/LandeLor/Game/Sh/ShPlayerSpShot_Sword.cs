/*
 * Plays the current level's sword slashes one after another, each pairing a collision volume with
 * a slash animation effect. InitializeInner builds, for each level 1 to 3, one Slash per child
 * transform of the level object, with its collision and effect parented beneath that child and
 * hidden. PlayInner starts the level's slashes with delays of 0, m_delay, 2·m_delay and so on.
 * Each slash counts down, turns on its collision and animation, and switches itself off when the
 * animation ends; UpdateInner stops the whole shot once none is playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
//* class ShPlayerSpShot_Sword			*
//************************************************************

public class ShPlayerSpShot_Sword : ShPlayerSpShot
{
	//[ Serialize fields ]-----------------------------------
	[SerializeField]
	ShPlayerSpShotCollision			m_collisionPrefab;
	[SerializeField]
	private ShFxAnimModelObject		m_slashFxPrefab;
	[SerializeField]
	private ShFxAnimModelObject		m_hitFxPrefab;
	[SerializeField]
	private float					m_delay;

	//[ Methods ]--------------------------------------------

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected override void InitializeInner()
	{
		// 予め指定レベルの数だけ斬撃のGameObjectを生成しておく
		mSlashList = new List< List< Slash > >( 3 );
		for( int i = 0; 3 > i; ++i )
		{
			var parent			= new List< Slash >();
			var parentRoot      = GetLevelObject( i + 1 );
			int count           = parentRoot.transform.childCount;

			for( int slashIndex = 0; slashIndex < count; ++slashIndex )
			{
				var tr				= parentRoot.transform.GetChild( slashIndex );
				var slash			= new Slash();
				slash.sword			= this;
				slash.collision		= GameObject.Instantiate( m_collisionPrefab ) as ShPlayerSpShotCollision;
				slash.collision.transform.SetParent( tr, false );
				slash.collision.gameObject.SetActive( false );
				// Collisions are named by level and index, for example "lv2-0".
				slash.collision.name = "lv" + ( i + 1 ) + "-" + slashIndex;
				slash.slashFx		= GameObject.Instantiate( m_slashFxPrefab );
				slash.slashFx.transform.SetParent( slash.collision.transform, false );
				slash.slashFx.enableKill = false;
				parent.Add( slash );
			}
			mSlashList.Add( parent );
		}

		// レベルごとのあたり判定を登録する
		InitializeCollisionInfo();
	}

	/// <summary>
	/// 再生
	/// </summary>
	protected override void PlayInner()
	{
		// mCurrentSlashList is set only here, and StopInner and UpdateInner read it, so PlayInner
		// must run first.
		mCurrentSlashList = mSlashList[level - 1];
		float wait = 0.0f;
		for( int i = 0; mCurrentSlashList.Count > i; ++i )
		{
			mCurrentSlashList[i].Play( wait );
			// With m_delay 0.2, three slashes start at 0, 0.2 and 0.4 s of pause-scaled time.
			wait += m_delay;
		}
	}

	/// <summary>
	/// 停止
	/// </summary>
	protected override void StopInner()
	{
		for( int i = 0; mCurrentSlashList.Count > i; ++i )
		{
			mCurrentSlashList[i].Stop();
		}
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	protected override void UpdateInner()
	{
		bool anyPlaying = false;
		for( int i = 0; mCurrentSlashList.Count > i; ++i )
		{
			mCurrentSlashList[i].Update();
			if( mCurrentSlashList[i].isPlaying )
			{
				anyPlaying = true;
			}
		}
		if( anyPlaying )
		{
			return;
		}
		Stop();
	}

	//** class Slash					*
	//********************************************************
	private class Slash
	{
		//[ Members ]--------------------------------------
		public ShPlayerSpShot_Sword			sword;
		public ShFxAnimModelObject			slashFx;
		public ShPlayerSpShotCollision		collision;
		System.Action						mUpdate;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Slash()
		{
			isPlaying = false;
			mUpdate = Update_Idle;
		}

		//[ Properties ]------------------------------------

		public		bool			isPlaying	{	get;	private set;	}
		public		float			delay		{	get;	private set;	}

		//[ Methods ]--------------------------------------

		/// <summary>
		/// 再生
		/// </summary>
		public void Play( float delay )
		{
			// A Play call on a slash that is already playing is ignored, and its pending delay is
			// left unchanged.
			if( isPlaying )
			{
				return;
			}
			isPlaying = true;
			collision.onTriggerEnter = OnCollisionTriggerEnter;
			// A zero or negative delay starts the slash within this call.
			if( delay > 0.0f )
			{
				this.delay = delay;
				mUpdate = Update_Delay;
			}
			else
			{
				PlayInner();
			}
		}

		/// <summary>
		/// 再生の中の処理
		/// </summary>
		private void PlayInner()
		{
			mUpdate = Update_Play;
			collision.gameObject.SetActive( true );
			collision.EmitCollision();
			slashFx.Play( ShConst.AnimHashId_Take001 );
			ShSound.PlaySE_SpShot( sword.player );
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop()
		{
			// This guard makes repeat Stop calls harmless, for example when StopInner runs after a
			// slash has already ended itself.
			if( isPlaying != true )
			{
				return;
			}
			mUpdate = Update_Idle;
			isPlaying = false;
			collision.KillCollision();
			collision.gameObject.SetActive( false );
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		public void Update()
		{
			mUpdate();
		}

		/// <summary>
		/// アイドル時の更新処理
		/// </summary>
		private void Update_Idle()
		{
		}

		/// <summary>
		/// 再生前遅延時間中の処理
		/// </summary>
		private void Update_Delay()
		{
			delay -= ShTimeBehaviour.deltaTime_PauseScale;
			// The delay counts down in pause-scaled time, and any overshoot past zero is dropped.
			if( 0.0f < delay )
			{
				return;
			}
			PlayInner();
		}

		/// <summary>
		/// 再生中の処理
		/// </summary>
		private void Update_Play()
		{
			// A slash stays active exactly as long as its effect animation plays.
			if( slashFx.isPlaying )
			{
				return;
			}
			Stop();
		}


		/// <summary>
		/// プレイヤースキルショットコリジョンの
		/// エネミーとの接触イベント
		/// </summary>
		private bool OnCollisionTriggerEnter( ShEnemyObject enemy )
		{
			// 交差したコリジョンと目標の敵の位置からエフェクトを召喚する
			var fx = ShFxController.Instance.Emit( sword.m_hitFxPrefab as ShFxObject, enemy.position + ( Vector3.up * 1.5f ) );
			fx.transform.localRotation = collision.transform.rotation;

			return true;
		}
	}
	private List< List< Slash > >		mSlashList;			// 全斬撃情報

	private List< Slash >				mCurrentSlashList;	// 放出する順番の斬撃リスト

}
}

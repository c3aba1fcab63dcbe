/*
 * Snowball enemy bullet that freezes its child Animator while paused and plays effects on contact.
 * A killing hit on the player can emit a hit effect and start the player's snowman change, with
 * this bullet passed along. Being destroyed by a player bullet emits a destroy effect at the
 * bullet's position. Each effect is skipped when its prefab field is unassigned.
 */
namespace LandeLor.Game.Sh
{
	/// <summary>
	/// 雪玉.
	/// </summary>
	public class ShBulletObjectEnemy_SnowBall : ShBulletObjectEnemy
	{
		//=====================================================
		// public function
		//=====================================================
		public ShFxObject			snowmanPrefab		{ get { return m_snowmanPrefab; } }

		/// <summary>
		/// 通常殺された.
		/// </summary>
		public ShFxObject			destroyPrefab		{ get { return m_destroyFxPrefab; } }

		/// <summary>
		/// ダメージ弾がヒットしたとき.
		/// </summary>
		public ShFxObject			hitFxPrefab			{ get { return m_hitFxPrefab; } }


		//=====================================================
		// protected function
		//=====================================================
		/// <summary>
		/// 生成.
		/// </summary>
		public override void Create()
		{
			base.Create();
			// Passing true also finds an Animator on inactive children. The result may be null,
			// which PauseAnimator tolerates.
			mAnimator = GetComponentInChildren<UnityEngine.Animator>(true);
		}

		protected override void PausableBegin()
		{
			base.PausableBegin();
			PauseAnimator(true);
		}

		protected override void PausableEnd()
		{
			base.PausableEnd();
			PauseAnimator(false);
		}

		private void PauseAnimator(bool flag)
		{
			if ( null == mAnimator )
			{
				return;
			}

			if (flag)
			{
				// A speed of 0 freezes playback in place.
				mAnimator.speed = 0.0f;
			}
			else
			{
				// Resuming always sets the speed to 1, whatever speed was set before the pause.
				mAnimator.speed = 1.0f;
			}
		}

		/// <summary>
		/// プレイヤーに当たったあとの処理
		/// </summary>
		protected override void OnPostTriggerEnter(ShBulletObjectEnemy bullet, ShPlayer player, bool isKill)
		{
			// Non-killing hits leave the player untouched.
			if( isKill == false )
				return;

			if (null != m_hitFxPrefab)
			{
				player.EmitDamageFx(m_hitFxPrefab);
			}

			if ( null != m_snowmanPrefab )
			{
				// The snowman change starts only when the prefab is assigned, but it receives this
				// bullet rather than the prefab.
				player.BeginSnowMan(this);
			}
		}

		/// <summary>
		/// プレイヤーの弾に殺された.
		/// </summary>
		public override void KillFromPlayerBullet()
		{
			if ( null != m_destroyFxPrefab )
			{
				LanbeTix.SingletonBehaviour<ShFxController>.Instance.Emit(m_destroyFxPrefab, position, 0.0f, false, true );
			}
		}

		//=====================================================
		// private variable
		//=====================================================
		/// <summary>
		/// 雪だるまへの変化エフェクト.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject			m_snowmanPrefab		= null;


		/// <summary>
		/// プレイヤーにヒットしたときのエフェクト.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject		m_hitFxPrefab	= null;

		/// <summary>
		/// 通常殺されたとき.
		/// </summary>
		[UnityEngine.SerializeField]
		private ShFxObject			m_destroyFxPrefab	= null;
		
		/// <summary>
		/// アニメ.
		/// </summary>
		private UnityEngine.Animator	mAnimator			= null;
	}
}

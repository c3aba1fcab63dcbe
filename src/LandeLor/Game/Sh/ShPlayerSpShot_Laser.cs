/*
 * Fires a laser from every node of the current level, using repeated collisions whose damage is
 * split across beams and repeats. InitializeInner attaches a laser model under each child of each
 * level root. PlayInner arms all collisions and starts a timer, after which Update_Play calls
 * Stop.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Sh
{
	public class ShPlayerSpShot_Laser : ShPlayerSpShot
	{
		//レーザーで発生する当たり判定回数
		[SerializeField] int		m_collisionCount = 2;
		// レーザーが発生している時間
		[SerializeField] float		m_collisionDuration = 0.3f;
		[SerializeField] float		m_collisionEffectTime = 1.0f;

		[SerializeField] GameObject	m_prefabLaser = null;

		ShDemoTimer	mTimer;
		System.Action	mUpdater;

		protected override void InitializeInner()
		{
			this.mTimer	= new ShDemoTimer();
			this.mUpdater	= Update_Idle;

			ForEachLevelObject((levelRoot) =>
			{
				for(int i = 0;i < levelRoot.transform.childCount; i++)
				{
					GameObject laserObj	= Object.Instantiate(this.m_prefabLaser);
					Transform t		= levelRoot.transform.GetChild(i);

					laserObj.transform.SetParent( t, false );
					LanbeTix.Utility.SetLayerRecursively( laserObj, 12 );
				}
			});

			this.InitializeCollisionInfo();
		}

		protected override void UpdateInner()
		{
			this.mUpdater();
		}

		private	void	Update_Idle()
		{
		}

		private void	Update_Play()
		{
			if ( false == this.mTimer.IsElapsed() ) return;

			this.mUpdater	= Update_Idle;

			Stop();
		}


		protected override void PlayInner()
		{
			GameObject	levelObj	= this.GetCurrentLevelObject();

			ShSound.PlaySE_SpShot(this.player);

			int num = this.GetCurrentLevelCollisionCount();
			// Example: 4 collisions with m_collisionCount 2 give 1/4/2 = 0.125 per hit.
			float	damageRate	= 1.0f / num;
			// レーザーでは1回のヒットで与えるダメージを抑制する
			damageRate	/=	this.m_collisionCount;

			// Example: m_collisionEffectTime 1.0 with 2 collisions gives a span of 0.5.
			float	colliSpan	= this.m_collisionEffectTime / this.m_collisionCount;

			ForEachLevelCollision(level, ( colli, index ) => 
			{
				colli.damageRate = damageRate;
				colli.EmitRepeatCollision( 0.2f, colliSpan, this.m_collisionCount, this.m_collisionDuration );
			} );


			// The timer covers the effect time plus a 0.3 margin before Update_Play stops the
			// shot.
			this.mTimer.Begin( this.m_collisionEffectTime + 0.3f );
			this.mUpdater	= Update_Play;
		}

		protected override void StopInner()
		{
		}

	}
}

/*
 * Enemy bullet that stretches in along its local x axis for EFFECT_TIME, then follows its owner or
 * startNode while the owner lives, and shrinks back along x over the same time at the end. Its
 * collider stays off until the main phase, so it cannot hit anything while growing in. Create must
 * run before Alloc, because Alloc uses the timer and collider that Create sets up.
 */
namespace LandeLor.Game.Sh
{
	/// <summary>
	/// なまこ弾.
	/// </summary>
	public class ShBulletObjectEnemy_Namako : ShBulletObjectEnemy
	{
		/// <summary>
		/// エフェクト時間.
		/// </summary>
		private const float	EFFECT_TIME = 0.5f;

		/// <summary>
		/// 当たり判定.
		/// </summary>
		private UnityEngine.BoxCollider	mCollider	= null;

		/// <summary>
		/// タイマー.
		/// </summary>
		private ShDemoTimer				mTimer		= null;

		public override void Create()
		{
			base.Create();
			mCollider = GetComponent<UnityEngine.BoxCollider>();
			mTimer = new ShDemoTimer();
		}

		/// <summary>
		/// アロケート.
		/// </summary>
		public override void Alloc()
		{
			base.Alloc ();

			mTimer.Begin(EFFECT_TIME);

			// DoUpdateMain turns the collider back on.
			mCollider.enabled = false;
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateBegin()
		{
			UnityEngine.Vector3	scale = transform.localScale;
			// Only x follows the timer rate, so y and z keep their prefab scale.
			scale.x = mTimer.ElapsedRate01();
			transform.localScale = scale;
			return	mTimer.IsElapsed();
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateMain()
		{
			mCollider.enabled = true;

			if ( owner.isDead )
			{
				return	true;
			}

			if ( null == startNode )
			{
				position = owner.position;
			}
			else
			{
				position = startNode.position + startOffset;
			}

			UnityEngine.Vector3 dir = transform.localRotation * UnityEngine.Vector3.forward;
			// The end point sits 10 units along the bullet's local forward from its current
			// position.
			this.endPosition = position + dir * 10.0f;
			
			
			return false;
		}

		/// <summary>
		/// 終了前の処理.
		/// </summary>
		protected override void DoUpdatePreEnd()
		{
			mTimer.Begin(EFFECT_TIME);
		}

		/// <summary>
		/// 全体の更新.
		/// </summary>
		protected override bool DoUpdateEnd()
		{
			UnityEngine.Vector3	scale = transform.localScale;
			// This mirrors the begin phase, so x goes from full width down to nothing.
			scale.x = 1.0f - mTimer.ElapsedRate01();
			transform.localScale = scale;
			return	mTimer.IsElapsed();
		}
	}
}

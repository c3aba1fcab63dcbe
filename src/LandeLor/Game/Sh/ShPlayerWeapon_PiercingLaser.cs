/*
 * Fires one piercing laser bullet that stays attached to the player's muzzle. DoFire allocates and
 * readies the bullet and emits a muzzle effect at the muzzle. DoUpdate_Time keeps the bullet at
 * the muzzle and aimed on each tick. DoUpdateMuzzleEffect turns the effect toward targetPosition.
 * DoStop and KillMuzzleFx end the bullet and the effect and drop the references to them.
 */
using UnityEngine;


namespace LandeLor.Game.Sh
{
    /// <summary>
    /// プレイヤーレーザー武器
    /// </summary>
    public class ShPlayerWeapon_PiercingLaser : ShPlayerWeapon
    {
		// <summary>
		// マズルレーザー.
		// </summary>
		private ShFxObject mMuzzleFx;

        /// <summary>
        /// レーザー貫通弾
        /// </summary>
        private ShBulletObjectPlayerLaser mBullet;

        protected override bool DoFire()
        {
			// ビームの弾生成.
			mBullet = Alloc() as ShBulletObjectPlayerLaser;
			// If Alloc returns null or a bullet that is not a laser, nothing fires and false is
			// returned.
			if(null != mBullet)
			{
				Quaternion fireRot= MakeFireRotation();
				Vector3 fireDir = MakeFireDirectionFromMuzzle();
				Vector3 fromPos = player.GetMuzzlePosition ();
				mBullet.Standby (player, fromPos, fireDir, bulletDB);


				//マズルのレーザーだけれどもレーザーは壁の長さすべてを覆うものなのでレーザーと同座にする。
				mMuzzleFx = EmitMuzzleFx(mBullet, player.GetMuzzlePosition ());


				return true;
			}

            return false;
        }

		/// <summary>
		/// 弾の姿勢計算.
		/// </summary>
		protected override void DoUpdate_Time()
        {
            if (null == mBullet)
            {
                return;
            }
            Quaternion fireRot = MakeFireRotation();
            Vector3 powerOffset = fireRot * Vector3.back;
            // The back vector of the current fire rotation re-aims the beam as the player turns.
            mBullet.UpdateRotation(powerOffset);
            mBullet.position = player.GetMuzzlePosition();
        }

        protected override void DoStop()
        {
			if (mBullet != null) {
				mBullet.RequireEnd ();
				// Clearing the reference stops DoUpdate_Time from moving the ended bullet.
				mBullet = null;
			}
        }

		//===================================================================
		/// <summary>
		/// Update.
		/// </summary>
		protected override void DoUpdateMuzzleEffect()
		{
			if (null == mMuzzleFx)
			{
				return;
			}


			Vector3 to = this.targetPosition-this.player.currentPosition;
			to.y = 0f;
			// Vector3.Angle is unsigned, so the sign comes from to.x: a target straight along +X
			// gives 90°, which is flipped to -90° and turns Vector3.back onto +X.
			float angle2 = Vector3.Angle(Vector3.back,to);

			if(to.x>0f)
			{
				angle2*=-1f;
			}

			Quaternion rotateAngle=Quaternion.AngleAxis(angle2, Vector3.up);
			mMuzzleFx.transform.localRotation=rotateAngle;

			mMuzzleFx.transform.localPosition=player.GetMuzzlePosition ();
		}

		/// <summary>
		/// マズルエフェクト殺し
		/// </summary>
		override protected void KillMuzzleFx()
		{
			if(null==mMuzzleFx)
			{
				return;
			}

			mMuzzleFx.Kill ();
			mMuzzleFx=null;
		}
  }
}

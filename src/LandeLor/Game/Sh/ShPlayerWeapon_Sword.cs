/*
 * Each fire spawns one slash bullet at the muzzle, heading along the back vector of the fire
 * rotation. No bullet is kept, so DoStop has nothing to end.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// プレイヤーソード
    /// </summary>
    public class ShPlayerWeapon_Sword : ShPlayerWeapon
    {
        protected override bool DoFire()
        {
            Vector3 fromPos = player.GetMuzzlePosition();

            // If Alloc returns null or a bullet that is not a slash, false is returned and nothing
            // fires.
            ShBulletObjectPlayer_Slash bullet = Alloc() as ShBulletObjectPlayer_Slash;
            if (null != bullet)
            {
                // 撃った時の状態
                Quaternion fireRot = MakeFireRotation();
                Vector3 fireDir = fireRot * Vector3.back;
                bullet.Standby(player, fromPos, fireDir, bulletDB);
                return true;
            }

            return false;
        }

        protected override void DoStop()
        {
        }
    }
}

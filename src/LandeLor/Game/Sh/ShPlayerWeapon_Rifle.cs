/*
 * Skill fire that spreads three bullets from the muzzle at -10°, 0° and +10° of yaw around the
 * fire rotation. Each bullet is shifted sideways by its entry in mFireOffset. The method returns
 * true when at least one bullet was allocated.
 */
using UnityEngine;

namespace LandeLor.Game.Sh
{
    /// <summary>
    /// プレイヤーライフル
    /// </summary>
    public class ShPlayerWeapon_Rifle : ShPlayerWeapon_Default
    {
        private static Vector3[] mFireOffset = new Vector3[]
        {
            new Vector3(0.2f, 0.0f, 0.0f),
            new Vector3(0.0f, 0.0f, 0.0f),
            new Vector3(-0.2f, 0.0f, 0.0f),
        };

        protected override bool DoSkillFire()
        {
            bool isResult = false;


            // ライフルは弾３箇所ランダムで打つ.

            //現状は　左　中央　右　の弾道からスタートして以後ランダムの予定.
            float angle = -10f;
            for(int i=0;i<3;i++)
            {
                ShBulletObjectPlayer bullet = Alloc ();
                if (null != bullet) {
                    // 撃った時の状態
                    Vector3 fromPos = player.GetMuzzlePosition ();
                    Quaternion fireRot = MakeFireRotation ();

                    Quaternion angleRot = Quaternion.AngleAxis (angle, Vector3.up);
                    Quaternion fireRotate = fireRot * angleRot;

                    // The offset turns with the bullet, so for i=0 the bullet starts 0.2 along the
                    // local X axis of the -10° rotation.
                    Vector3 offset = fireRotate * mFireOffset [i];
                    fromPos += offset;
                    Vector3 fireDir = fireRotate * Vector3.back;

                    // The angle advances only for bullets that were allocated, so after a failed
                    // Alloc the next bullet reuses that angle.
                    angle += 10f;
                    bullet.Standby (player, fromPos, fireDir, bulletDB);
                    isResult = true;
                }
            }
            return isResult;
        }
    }
}

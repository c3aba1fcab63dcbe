/*
 * Rifle bullet that hooks the weapon's end-of-fire callback, aims and checks hits each frame, and
 * finishes once firing ends or as soon as the weapon is reloading.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayer_AssultRifle : ShBulletObjectPlayer
	{
		private bool mIsDone;
		
		protected override bool DoUpdateBegin ()
		{
			player.weapon.onEndToFireUser = OnEndToFire;
			mIsDone = false;
			return true;
		}

		protected override bool DoUpdateMain ()
		{
			if(player.weapon.isReloading) {
				return true;
			}

			UpdateRotation();
			UpdateHit(); 

			return mIsDone;			
		}

		private void OnEndToFire()
		{
			mIsDone = true;
		}
	}
}

/*
 * Fires only one multiData offset per shot, stepping through the entries in turn, so two entries
 * alternate between sides. mIndex is set only in PausableAwake.
 */
using UnityEngine;

namespace LandeLor.Game.Sh {
	public class ShPlayerWeapon_HandgunTwin : ShPlayerWeapon_Default {
		private int mIndex;

		protected override void PausableAwake() {
			base.PausableAwake();
			mIndex = 0;
		}

		protected override bool DoFire() {
			var result = false;

			if( multiData.Length <= 0 ) {
				result = OneShot( Vector3.zero );
			} else {
				var data = multiData[mIndex];
				result = OneShot( data.offset );

				mIndex++;
				if( mIndex >= multiData.Length ) {
					mIndex = 0;
				}
			}

			return result;
		}
	}
}

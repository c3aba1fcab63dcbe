/*
 * Player bullet that, after the base Standby, starts an optional ShScalingComponent on the same
 * object from the current displayScale X. Without that component it behaves like the base bullet.
 */
using UnityEngine;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using LanbeTix;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShBulletObjectPlayerPenetration : ShBulletObjectPlayer 
	{
		private ShDemoTimer mDisableCollisionTimer;

		public override void Create()
		{
			base.Create();
		}

		public override void Standby(ShPlayer owner, Vector3 startPosition, Vector3 direction, DbBulletChara db)
		{
			base.Standby(owner, startPosition, direction, db);

			var scalingComponent = GetComponent<ShScalingComponent>();
			if(null != scalingComponent) {
				scalingComponent.Begin(displayScale.x);
			}
		}
	}
}

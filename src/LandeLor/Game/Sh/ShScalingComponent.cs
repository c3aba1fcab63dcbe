/*
 * Curve scaling driven by ShTimeBehaviour's pause-scaled delta time, so its animation follows the
 * game's pause scaling.
 */
using UnityEngine;
using picoFSM;
using LandeLor.Game;
using LandeLor.Game.Common;
using ViewMeshParameter = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter;
using MeshType = LandeLor.Game.Common.EffectTextureFrameAnimation.ViewMeshParameter.MeshType;

namespace LandeLor.Game.Sh
{
	public class ShScalingComponent : CurveScalingComponent
	{
		protected override float GetTimeDelta ()
		{
			return ShTimeBehaviour.deltaTime_PauseScale;
		}
	}
}

/*
 * Colour fade component whose time step is the pause-scaled game delta time.
 */
using LandeLor.Core;
using UnityEngine;

namespace LandeLor.Game.Sh
{
	public class ShFxColorFadingComponent : ColorFadingComponent
	{
		public override float deltaTime
		{
			get
			{
				return ShTimeBehaviour.deltaTime_PauseScale;
			}
		}
	}
}

/*
 * Scroll item contract: a readiness flag, a Vector2 size, setup from a source GameObject, and a
 * size along a given direction.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public interface IScrollItem
	{
		bool isReady { get; }
		Vector2 size { get; }
		void Setup(GameObject src);

		float GetDirSize(DyConst.Direction dir);
	}
}

/*
 * UI object contract with a readiness flag, a Vector2 size and setup from a GameObject;
 * IScrollItem repeats these members and adds GetDirSize.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public interface IUIObject
	{
		bool isReady { get; }
		Vector2 size { get; }
		void Setup(GameObject src);
	}
}

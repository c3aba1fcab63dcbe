/*
 * Menu touch settings: a settable touchLayer integer plus enableLayer and enableTouch flags.
 */
namespace LandeLor.Game.Dy
{
	public interface IMenuTouchObject
	{
		int touchLayer { get; set; }
		bool enableLayer { get; set; }
		bool enableTouch { get; set; }
	}
}

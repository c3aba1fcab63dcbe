/*
 * Objects switched by an integer index, exposing SwitchCount alongside Switch.
 */
namespace LandeLor.Game.Dy
{
	// タップで切り替わるオブジェクト
	public interface IDySchoolObjSwitch
	{
		void Switch(int index);

		int SwitchCount { get; }
	}
}

namespace LanbeTix
{
	/// <summary>A control of 2D sprites (the event 1101 menus name it; they call nothing on it).</summary>
	public interface I2DSpriteCtrl
	{
	}
}

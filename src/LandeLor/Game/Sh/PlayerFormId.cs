/*
 * Formation slots 0 to 9, front row then back row, each row from far left to far right;
 * TruePostition is -1.
 */
namespace LandeLor.Game.Sh
{
	public enum PlayerFormId
	{
		Front_FarLeft = 0,
		Front_NearLeft,
		Front_Center,
		Front_NearRight,
		Front_FarRight,
		Back_FarLeft,
		Back_NearLeft,
		Back_Center,
		Back_NearRight,
		Back_FarRight,

		TruePostition = -1,
	}
}

/*
 * Grades run from VeryGood at 0 to VeryBad at 4, the reverse of DamageEfficiency, where VeryGood
 * is 5.
 */
namespace LandeLor.Game.Sh
{
	public enum PlayerCondition
	{
		VeryGood =  0 ,
		Good     =  1 ,
		Normal   =  2 ,
		Bad      =  3 ,
		VeryBad  =  4 ,
	}
}

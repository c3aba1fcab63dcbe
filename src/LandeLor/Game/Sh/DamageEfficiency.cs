/*
 * Scale from VeryBad at 1 to VeryGood at 5, with Normal at 3 and None at zero.
 */
namespace LandeLor.Game.Sh
{
	public enum DamageEfficiency
	{
		None			=	0 ,
		VeryBad			=	1 ,
		Bad				=	2 ,
		Normal			=	3 ,
		Good			=	4 ,
		VeryGood		=	5 ,
	}
}

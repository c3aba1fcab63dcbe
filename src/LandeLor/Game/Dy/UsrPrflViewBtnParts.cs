/*
 * Profile view button that adds no members to AnimButtonBaseEx behaviour.
 */
namespace LandeLor.Game.Dy
{
	public class UsrPrflViewBtnParts : AnimButtonBaseEx
	{
	}
}

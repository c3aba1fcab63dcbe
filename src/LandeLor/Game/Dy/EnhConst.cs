/*
 * Holds one integer constant for the enhancement result jingle.
 */
namespace LandeLor.Game.Dy
{
	public class EnhConst
	{
		public const int RESULT_JINGLE_ID = 1002;
	}
}

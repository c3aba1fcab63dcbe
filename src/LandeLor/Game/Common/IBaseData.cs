/*
 * Read-only identity of a data record: an integer id and a string name.
 */
namespace LandeLor.Game.Common
{
	public interface IBaseData
	{
		int id
		{
			get;
		}
		string name
		{
			get;
		}
	}
}

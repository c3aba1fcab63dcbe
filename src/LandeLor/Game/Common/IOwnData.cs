/*
 * Owned-item record with long dataID and getDate, plus a settable isNew flag.
 */
namespace LandeLor.Game.Common
{
	public interface IOwnData
	{
		long dataID
		{
			get;
		}
		long getDate
		{
			get;
		}
		bool isNew
		{
			get;
			set;
		}
	}
}

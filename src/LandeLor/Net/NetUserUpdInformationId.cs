using LanbeTix;

namespace LandeLor.Net
{
	// ---------------------------------------------
	// お知らせ確認済み更新

	/// <summary>user/updInformationId: marks the notices (information) as read; no params, common reply only.</summary>
	public class NetUserUpdInformationId : NetBase
	{
		public NetUserUpdInformationId() : base( "user/updInformationId" )
		{
		}
	}
}

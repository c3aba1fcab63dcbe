/*
 * Sends "auth/getDataVersion" with no parameters and with enableSequence off. The AnalyzeResult
 * override only returns the base result.
 */
namespace LandeLor.Net
{
	public class NetAuthGetDataVersion : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetAuthGetDataVersion() : base( "auth/getDataVersion" )
		{
			enableSequence = false;
		}

		/// <summary>
		/// 解析
		/// </summary>
		protected override bool AnalyzeResult()
		{
			return base.AnalyzeResult();
		}
	}
}

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf のフレームヘッダ: そのフレームで描くパーツ数
	/// </summary>
	public class SwfFrameHeader
	{
		public SwfFrameHeader(int dataCount)
		{
			this.dataCount = dataCount;
		}

		public int dataCount { get; private set; }
	}
}

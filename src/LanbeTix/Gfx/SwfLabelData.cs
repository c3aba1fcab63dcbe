/*
 * Immutable pair of a label name and the frame it marks, built by the label section reader.
 */
namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf のラベル: 名前と開始フレーム
	/// </summary>
	public class SwfLabelData
	{
		public SwfLabelData(string label, int frame)
		{
			this.label = label;
			this.frame = frame;
		}

		public string label { get; private set; }
		public int frame { get; private set; }
	}
}

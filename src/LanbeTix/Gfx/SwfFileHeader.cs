/*
 * Reads three int32 section offsets in label, slice, anim order, starting at the given position in
 * a .swf byte array. Release resets all three offsets to 0.
 */
namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf ファイルヘッダ: 各セクションの開始位置 (int32 x 3: ラベル、スライス、アニメ)
	/// </summary>
	public class SwfFileHeader
	{
		public int labelSectionOffset { get; private set; }
		public int sliceSectionOffset { get; private set; }
		public int animSectionOffset { get; private set; }

		public void Setup(byte[] bytes, int offset)
		{
			labelSectionOffset = SwfReader.ReadInt(bytes, ref offset);
			sliceSectionOffset = SwfReader.ReadInt(bytes, ref offset);
			animSectionOffset = SwfReader.ReadInt(bytes, ref offset);
		}

		public void Release()
		{
			labelSectionOffset = 0;
			sliceSectionOffset = 0;
			animSectionOffset = 0;
		}
	}
}

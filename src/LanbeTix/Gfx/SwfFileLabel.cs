/*
 * Reads the label section into label and frame pairs and looks up a frame by label name. Setup
 * replaces any earlier labels.
 */
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf ラベルセクション: int32 個数、各 (int32 フレーム, 文字列 ラベル)
	/// </summary>
	public class SwfFileLabel
	{
		private readonly List<SwfLabelData> mLabels = new List<SwfLabelData>();

		public int labelCount
		{
			get { return mLabels.Count; }
		}

		public void Setup(byte[] bytes, int offset)
		{
			mLabels.Clear();
			int count = SwfReader.ReadInt(bytes, ref offset);
			for (int i = 0; i < count; ++i) {
				int frame = SwfReader.ReadInt(bytes, ref offset);
				string label = SwfReader.ReadString(bytes, ref offset);
				// The file stores the frame before the string, while SwfLabelData takes the label
				// first.
				mLabels.Add(new SwfLabelData(label, frame));
			}
		}

		public void Release()
		{
			mLabels.Clear();
		}

		public SwfLabelData GetLabelData(int index)
		{
			return mLabels[index];
		}

		/// <summary>
		/// ラベルのフレーム (ない場合は -1)
		/// </summary>
		public int GetFrame(string label)
		{
			// Linear search with ordinal string equality; when a label appears twice, the first
			// one read wins.
			foreach (var data in mLabels) {
				if (data.label == label) {
					return data.frame;
				}
			}
			return -1;
		}
	}
}

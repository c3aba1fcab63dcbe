/*
 * Immutable slice record: its name, the texture index it cuts from, and its position and size as
 * given in the slice section. ChangeSlice swaps whole records.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf のスライス (テクスチャの切り出し範囲)
	/// UV・サイズはテクスチャの大きさに対する割合 (左上原点)。
	/// </summary>
	public class SwfSliceData
	{
		public SwfSliceData(string name, int imagePackId, Vector2 sliceUV, Vector2 sliceSize)
		{
			this.name = name;
			this.imagePackId = imagePackId;
			this.sliceUV = sliceUV;
			this.sliceSize = sliceSize;
		}

		public string name { get; private set; }

		/// <summary>テクスチャ番号</summary>
		public int imagePackId { get; private set; }

		public Vector2 sliceUV { get; private set; }

		public Vector2 sliceSize { get; private set; }
	}
}

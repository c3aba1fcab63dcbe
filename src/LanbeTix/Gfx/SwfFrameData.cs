/*
 * Holds one part of a frame as read from the anim section: which slice to draw, its 2x3 transform,
 * and its multiply and add colors, all fixed at construction.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf のフレーム内の 1 パーツ: スライス番号、行列、乗算色、加算色
	/// </summary>
	public class SwfFrameData
	{
		public SwfFrameData(int sliceId, Matrix23 matrix, Color baseColor, Color offsetColor)
		{
			this.sliceId = sliceId;
			this.matrix = matrix;
			this.baseColor = baseColor;
			this.offsetColor = offsetColor;
		}

		public int sliceId { get; private set; }
		public Matrix23 matrix { get; private set; }
		public Color baseColor { get; private set; }
		public Color offsetColor { get; private set; }
	}
}

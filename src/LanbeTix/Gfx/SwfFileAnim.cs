/*
 * Reads the animation section of a .swf byte array into per-frame arrays of parts and serves them
 * by frame and index. Each part holds a slice index, a transform matrix, a multiply color and an
 * add color. Setup replaces any previous contents. GetHeader and GetFrameData index directly, so
 * frame must be below frameCount and index below that frame's dataCount.
 */
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf アニメセクション:
	/// int32 フレーム数, int32 終了フレーム, int32 最大パーツ数,
	/// 各フレーム (int32 パーツ数, 各パーツ (int32 スライス番号, float 行列 x 6, float 乗算色 x 4, float 加算色 x 4))
	/// </summary>
	public class SwfFileAnim
	{
		private readonly List<SwfFrameHeader> mHeaders = new List<SwfFrameHeader>();
		private readonly List<SwfFrameData[]> mFrames = new List<SwfFrameData[]>();
		/// <summary>
		/// Read from the section as stored, not derived from the number of frames.
		/// </summary>
		private int mEndFrame;

		public int frameCount
		{
			get { return mFrames.Count; }
		}

		/// <summary>1 フレームで使われるパーツ数の最大</summary>
		public int maxSpriteCount { get; private set; }

		public void Setup(byte[] bytes, int offset)
		{
			mHeaders.Clear();
			mFrames.Clear();
			int count = SwfReader.ReadInt(bytes, ref offset);
			mEndFrame = SwfReader.ReadInt(bytes, ref offset);
			// The stored maximum is only a starting value; the loop below raises it to the largest
			// actual part count.
			maxSpriteCount = SwfReader.ReadInt(bytes, ref offset);
			for (int f = 0; f < count; ++f) {
				int dataCount = SwfReader.ReadInt(bytes, ref offset);
				var frame = new SwfFrameData[dataCount];
				for (int i = 0; i < dataCount; ++i) {
					int sliceId = SwfReader.ReadInt(bytes, ref offset);
					// C# evaluates arguments left to right, so the six floats fill _00, _01, _02,
					// _10, _11, _12 in file order.
					var m = new Matrix23(
						SwfReader.ReadFloat(bytes, ref offset), SwfReader.ReadFloat(bytes, ref offset), SwfReader.ReadFloat(bytes, ref offset),
						SwfReader.ReadFloat(bytes, ref offset), SwfReader.ReadFloat(bytes, ref offset), SwfReader.ReadFloat(bytes, ref offset));
					// Multiply color comes first, then add color, each as RGBA floats.
					var baseColor = SwfReader.ReadColor(bytes, ref offset);
					var offsetColor = SwfReader.ReadColor(bytes, ref offset);
					frame[i] = new SwfFrameData(sliceId, m, baseColor, offsetColor);
				}
				mHeaders.Add(new SwfFrameHeader(dataCount));
				mFrames.Add(frame);
				if (maxSpriteCount < dataCount) {
					maxSpriteCount = dataCount;
				}
			}
		}

		public void Release()
		{
			mHeaders.Clear();
			mFrames.Clear();
			mEndFrame = 0;
			maxSpriteCount = 0;
		}

		public int GetEndFrame()
		{
			return mEndFrame;
		}

		public SwfFrameHeader GetHeader(int frame)
		{
			return mHeaders[frame];
		}

		public SwfFrameData GetFrameData(int frame, int index)
		{
			return mFrames[frame][index];
		}
	}
}

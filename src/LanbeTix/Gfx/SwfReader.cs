/*
 * Reads values from a byte array at a position passed by ref. Each read moves the position past
 * the value, so consecutive calls walk the data in order.
 */
using System.Text;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf バイト列の読み出し (リトルエンディアン)
	/// 文字列は int32 のバイト長 + UTF-8。
	/// </summary>
	internal static class SwfReader
	{
		public static int ReadInt(byte[] bytes, ref int offset)
		{
			int v = System.BitConverter.ToInt32(bytes, offset);
			offset += 4;
			return v;
		}

		public static float ReadFloat(byte[] bytes, ref int offset)
		{
			float v = System.BitConverter.ToSingle(bytes, offset);
			offset += 4;
			return v;
		}

		public static string ReadString(byte[] bytes, ref int offset)
		{
			int length = ReadInt(bytes, ref offset);
			// The length prefix counts bytes, not characters, so the offset advances by exactly
			// that many bytes.
			string s = Encoding.UTF8.GetString(bytes, offset, length);
			offset += length;
			return s;
		}

		public static UnityEngine.Color ReadColor(byte[] bytes, ref int offset)
		{
			// Components are read in R, G, B, A order.
			float r = ReadFloat(bytes, ref offset);
			float g = ReadFloat(bytes, ref offset);
			float b = ReadFloat(bytes, ref offset);
			float a = ReadFloat(bytes, ref offset);
			return new UnityEngine.Color(r, g, b, a);
		}
	}
}

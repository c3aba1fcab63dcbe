/*
 * Reverses a keyed byte offset in place. The first four bytes are the key, and each later byte is
 * lowered by the key byte at its position modulo four. Arrays shorter than the key are left as
 * they are.
 */
using System;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 配信データの簡易難読化.
	/// 先頭4バイトが鍵で、続くデータの各バイトに鍵のバイトが順に足されている(クエストXMLと同じ方式).
	/// </summary>
	public static class DataObfuscation
	{
		/// <summary>鍵の長さ.</summary>
		private const int KEY_LENGTH = 4;

		/// <summary>
		/// 難読化を戻す.
		/// 配列の中で復元データを先頭へ詰め(末尾の鍵の長さ分は0にする)、data は復元データの長さの配列に置き換える.
		/// </summary>
		/// <param name="data">難読化データ</param>
		public static void EasyDecrypt(ref byte[] data)
		{
			if (data == null || data.Length < KEY_LENGTH)
			{
				return;
			}
			byte[] key = new byte[KEY_LENGTH];
			Buffer.BlockCopy(data, 0, key, 0, KEY_LENGTH);
			int length = data.Length - KEY_LENGTH;
			for (int i = 0; i < length; ++i)
			{
				// The read at i+4 always runs ahead of the write at i, so no source byte is
				// overwritten before it is used. The byte cast wraps: 0x02 minus 0x05 gives 0xFD.
				data[i] = (byte)(data[i + KEY_LENGTH] - key[i % KEY_LENGTH]);
			}
			Array.Clear(data, length, KEY_LENGTH);
			Array.Resize(ref data, length);
		}
	}
}

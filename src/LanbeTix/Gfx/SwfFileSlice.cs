/*
 * Reads the slice section and lets slices be swapped by name and restored later. Two parallel
 * lists are kept: mSlices is what index and name lookups return, and mOriginalSlices keeps the
 * slices as read. Names always resolve against the originals, so a slot stays addressable by its
 * original name even after it is replaced with a slice of a different name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// .swf スライスセクション: int32 個数、各 (文字列 名前, int32 テクスチャ番号, float u, v, w, h)
	/// </summary>
	public class SwfFileSlice
	{
		private readonly List<SwfSliceData> mSlices = new List<SwfSliceData>();
		private readonly List<SwfSliceData> mOriginalSlices = new List<SwfSliceData>();

		public SwfSliceData this[int index]
		{
			get { return mSlices[index]; }
		}

		/// <summary>
		/// 名前でスライスを取得 (ない場合は null)
		/// </summary>
		public SwfSliceData this[string name]
		{
			get
			{
				int index = IndexOf(name);
				return index < 0 ? null : mSlices[index];
			}
		}

		public void Setup(byte[] bytes, int offset)
		{
			mSlices.Clear();
			mOriginalSlices.Clear();
			int count = SwfReader.ReadInt(bytes, ref offset);
			for (int i = 0; i < count; ++i) {
				string name = SwfReader.ReadString(bytes, ref offset);
				int packId = SwfReader.ReadInt(bytes, ref offset);
				float u = SwfReader.ReadFloat(bytes, ref offset);
				float v = SwfReader.ReadFloat(bytes, ref offset);
				float w = SwfReader.ReadFloat(bytes, ref offset);
				float h = SwfReader.ReadFloat(bytes, ref offset);
				var data = new SwfSliceData(name, packId, new Vector2(u, v), new Vector2(w, h));
				mSlices.Add(data);
				mOriginalSlices.Add(data);
			}
		}

		public void Release()
		{
			mSlices.Clear();
			mOriginalSlices.Clear();
		}

		/// <summary>
		/// スライスの差し替え
		/// </summary>
		/// <returns>差し替え前のスライス (名前がない場合は null)</returns>
		public SwfSliceData ChangeSlice(string targetName, SwfSliceData data)
		{
			int index = IndexOf(targetName);
			// An unknown name or a null replacement leaves the list unchanged and returns null.
			if (index < 0 || data == null) {
				return null;
			}
			var old = mSlices[index];
			mSlices[index] = data;
			return old;
		}

		/// <summary>
		/// 差し替えたスライスを元に戻す
		/// </summary>
		public void RestoreSliceList()
		{
			for (int i = 0; i < mSlices.Count; ++i) {
				// Relies on both lists having equal length, which Setup and Release keep.
				mSlices[i] = mOriginalSlices[i];
			}
		}

		private int IndexOf(string name)
		{
			for (int i = 0; i < mOriginalSlices.Count; ++i) {
				if (mOriginalSlices[i].name == name) {
					return i;
				}
			}
			return -1;
		}
	}
}

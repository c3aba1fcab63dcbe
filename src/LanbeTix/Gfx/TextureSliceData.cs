using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Gfx
{
	public class TextureSliceData
	{
		/// <summary>
		/// キー : 名称、バリュー : UV座標
		/// </summary>
		private Dictionary<string, Rect> mDic;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public TextureSliceData()
		{
			mDic = new Dictionary<string, Rect>();
		}

		public void Clear()
		{
			mDic.Clear();
		}

		/// <summary>
		/// スライス情報の追加
		/// </summary>
		/// <param name="name">スライス名</param>
		/// <param name="rect">矩形(UV情報)</param>
		public void Add(string name, Rect rect)
		{
			// Add throws on a duplicate name, and GetRect throws KeyNotFoundException for an
			// unknown one.
			mDic.Add(name, rect);
		}

		/// <summary>
		/// スライス情報の追加
		/// </summary>
		/// <param name="name">名称</param>
		/// <param name="u">x</param>
		/// <param name="v">y</param>
		/// <param name="w">width</param>
		/// <param name="h">height</param>
		public void Add(string name, float u, float v, float w, float h)
		{
			// Rect takes (x, y, width, height), so u and v give the corner and w and h the extent,
			// all in UV units.
			var rect = new Rect(u, v, w, h);
			Add(name, rect);
		}

		/// <summary>
		/// スライス情報の取得
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>矩形(UV情報)</returns>
		public Rect GetRect(string name)
		{
			return mDic[name];
		}
	}
} // LanbeTix.Gfx

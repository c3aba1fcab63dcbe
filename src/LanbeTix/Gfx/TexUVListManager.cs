using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// UV リストの管理: 読み込んだ全リストから名前で UV を引く
	/// </summary>
	public class TexUVListManager
	{
		private readonly List<TexUVList> mLists = new List<TexUVList>();

		/// <summary>
		/// UV リストデータの追加
		/// </summary>
		/// <param name="bytes">UV リストデータ (TexUVList 参照)</param>
		/// <param name="texture">UV の指すテクスチャ (null 可)</param>
		public void Add(byte[] bytes, Texture texture)
		{
			foreach (var list in TexUVList.Parse(bytes)) {
				if (texture != null) {
					list.texture = texture;
				}
				mLists.Add(list);
			}
		}

		/// <summary>
		/// UV データの取得 (先に追加したリストから探す。ない場合は null)
		/// </summary>
		public TexUVData GetUVData(string name)
		{
			foreach (var list in mLists) {
				var data = list.GetUVData(name);
				if (data != null) {
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// UV リストの取得 (ない場合は null)
		/// </summary>
		public TexUVList GetTexUVList(string name)
		{
			foreach (var list in mLists) {
				if (list.name == name) {
					return list;
				}
			}
			return null;
		}
	}
}

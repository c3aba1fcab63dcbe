/*
 * One named pixel rectangle of a texture atlas. It converts itself to a Unity UV rect using its
 * list's texture size.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// テクスチャアトラス内の 1 矩形 (ピクセル単位、テクスチャ左上原点)
	/// </summary>
	public class TexUVData
	{
		public TexUVData(TexUVList list, string name, float x, float y, float width, float height)
		{
			this.list = list;
			this.name = name;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>属する UV リスト</summary>
		public TexUVList list { get; private set; }

		public string name { get; private set; }
		public float x { get; private set; }
		public float y { get; private set; }
		public float width { get; private set; }
		public float height { get; private set; }

		/// <summary>
		/// Unity の UV 矩形 (0..1、左下原点) に変換
		/// </summary>
		public Rect MakeUnityUVRect()
		{
			float tw = list.textureWidth;
			float th = list.textureHeight;
			// Flips y from a top-left to a bottom-left origin. On a 256x256 texture, x 64, y 0,
			// 32x32 becomes (0.25, 0.875, 0.125, 0.125). A zero texture size gives infinite or NaN
			// values.
			return new Rect(x / tw, 1f - (y + height) / th, width / tw, height / th);
		}
	}
}

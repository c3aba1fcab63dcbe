using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// ビューの姿勢: 位置、移動量 (アニメーションによる位置からのずれ)、回転 (度、時計回り)、拡大率、色
	/// </summary>
	public class ViewTransformData
	{
		public ViewTransformData()
		{
			Pos = Vector2.zero;
			Move = Vector2.zero;
			Rot = 0f;
			ScaleX = 1f;
			ScaleY = 1f;
			Col = Color.white;
		}

		/// <summary>位置 (親の左上からの距離、y は下向き)</summary>
		public Vector2 Pos { get; set; }

		/// <summary>位置からの移動量</summary>
		public Vector2 Move { get; set; }

		/// <summary>回転 (度、時計回り)</summary>
		public float Rot { get; set; }

		public float ScaleX { get; set; }

		public float ScaleY { get; set; }

		/// <summary>色 (アルファ込み)</summary>
		public Color Col { get; set; }

		/// <summary>
		/// 値のコピー
		/// </summary>
		public void CopyFrom(ViewTransformData src)
		{
			Pos = src.Pos;
			Move = src.Move;
			Rot = src.Rot;
			ScaleX = src.ScaleX;
			ScaleY = src.ScaleY;
			Col = src.Col;
		}
	}
}

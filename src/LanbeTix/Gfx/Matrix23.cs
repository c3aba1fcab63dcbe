using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 2D アフィン変換行列 (2行3列)
	/// x' = _00 * x + _01 * y + _02, y' = _10 * x + _11 * y + _12
	/// </summary>
	public struct Matrix23
	{
		public float _00;
		public float _01;
		public float _02;
		public float _10;
		public float _11;
		public float _12;

		/// <summary>
		/// 対角成分を指定して生成 (1 で単位行列)
		/// </summary>
		public Matrix23(float diagonal)
		{
			_00 = diagonal;
			_01 = 0f;
			_02 = 0f;
			_10 = 0f;
			_11 = diagonal;
			_12 = 0f;
		}

		/// <summary>
		/// 各成分を指定して生成
		/// </summary>
		public Matrix23(float m00, float m01, float m02, float m10, float m11, float m12)
		{
			_00 = m00;
			_01 = m01;
			_02 = m02;
			_10 = m10;
			_11 = m11;
			_12 = m12;
		}

		/// <summary>
		/// ローカル座標系での平行移動を掛ける
		/// </summary>
		public void Translate(float x, float y)
		{
			_02 += _00 * x + _01 * y;
			_12 += _10 * x + _11 * y;
		}

		public void Translate(Vector2 v)
		{
			Translate(v.x, v.y);
		}

		public void Translate(Vector3 v)
		{
			Translate(v.x, v.y);
		}

		/// <summary>
		/// ローカル座標系での拡大縮小を掛ける
		/// </summary>
		public void Scale(float x, float y)
		{
			_00 *= x;
			_10 *= x;
			_01 *= y;
			_11 *= y;
		}

		/// <summary>
		/// 合成 (b を先に適用してから a を適用する変換)
		/// </summary>
		public static Matrix23 operator *(Matrix23 a, Matrix23 b)
		{
			return new Matrix23(
				a._00 * b._00 + a._01 * b._10,
				a._00 * b._01 + a._01 * b._11,
				a._00 * b._02 + a._01 * b._12 + a._02,
				a._10 * b._00 + a._11 * b._10,
				a._10 * b._01 + a._11 * b._11,
				a._10 * b._02 + a._11 * b._12 + a._12);
		}
	}
}

/*
 * Static 2D overlap tests for screen-space rectangles and circles. CalcScreenRect turns a UI
 * element's world corners into a screen Rect that the tests can then use.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// 2Dの当たり判定ユーティリティ.
	/// </summary>
	public static class CollisionUtility
	{
		/// <summary>
		/// ワールドコーナー(RectTransform.GetWorldCorners)からスクリーン座標系のRectを計算する.
		/// </summary>
		/// <param name="_camera">UIカメラ</param>
		/// <param name="_corners">ワールドコーナー(左下, 左上, 右上, 右下)</param>
		/// <param name="_rect">スクリーン座標系のRect</param>
		public static void CalcScreenRect(Camera _camera, Vector3[] _corners, ref Rect _rect)
		{
			// Only corners 0 and 2 are projected, because they are diagonal. Taking the Min and
			// Max of each axis gives a valid rect even when the projection flips an axis.
			Vector2 a = RectTransformUtility.WorldToScreenPoint(_camera, _corners[0]);
			Vector2 c = RectTransformUtility.WorldToScreenPoint(_camera, _corners[2]);
			_rect.xMin = Mathf.Min(a.x, c.x);
			_rect.yMin = Mathf.Min(a.y, c.y);
			_rect.xMax = Mathf.Max(a.x, c.x);
			_rect.yMax = Mathf.Max(a.y, c.y);
		}

		/// <summary>
		/// 矩形同士が重なっているか.
		/// </summary>
		public static bool RectVsRect(Rect _r1, Rect _r2)
		{
			// Edges count as inclusive, so rects that only touch overlap: xMax 10 against xMin 10
			// returns true.
			return _r1.xMin <= _r2.xMax && _r2.xMin <= _r1.xMax
				&& _r1.yMin <= _r2.yMax && _r2.yMin <= _r1.yMax;
		}

		/// <summary>
		/// 矩形と円が重なっているか.
		/// </summary>
		/// <param name="_rect">矩形</param>
		/// <param name="_circle">円</param>
		/// <param name="_distSq">円の中心から矩形の最近点までの距離の2乗</param>
		public static bool RectVsCircle(Rect _rect, Circle _circle, ref float _distSq)
		{
			// Clamping the centre into the rect gives the nearest point. A centre inside the rect
			// gives distance 0. Example: rect 0..10, centre (13,4), radius 3 gives nearest (10,4)
			// and distSq 9, and 9 <= 9 returns true.
			float nearestX = Mathf.Clamp(_circle.c.x, _rect.xMin, _rect.xMax);
			float nearestY = Mathf.Clamp(_circle.c.y, _rect.yMin, _rect.yMax);
			float dx = _circle.c.x - nearestX;
			float dy = _circle.c.y - nearestY;
			_distSq = dx * dx + dy * dy;
			return _distSq <= _circle.radiu * _circle.radiu;
		}
	}
}

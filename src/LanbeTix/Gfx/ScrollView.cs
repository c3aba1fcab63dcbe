/*
 * Scrolls its content by touch drags. SetTouchData records the touch point and the current scroll
 * values. Each move or end call then sets the values to those start values plus the distance
 * dragged, clamped to how far the content exceeds the view, and pushes the result to uGUI.
 * IsTouchSimple turns the scrolling off.
 */
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 子ビュー (中身) をタッチでスクロールするビュー
	/// 中身の大きさは ContentWidth / ContentHeight、スクロール量は ScrollBarH / ScrollBarV の Value。
	/// </summary>
	public class ScrollView : AbsoluteLayout
	{
		/// <summary>
		/// 1 方向のスクロール量
		/// </summary>
		public class ScrollBar
		{
			/// <summary>スクロール量 (0..Max)</summary>
			public float Value { get; set; }

			/// <summary>スクロール量の最大</summary>
			public float Max { get; set; }
		}

		/// <summary>
		/// Moves are measured from these start values, not from the previous move.
		/// </summary>
		private Vector2 mTouchStart;
		private Vector2 mValueStart;

		public ScrollView()
		{
			ScrollBarH = new ScrollBar();
			ScrollBarV = new ScrollBar();
		}

		/// <summary>中身の幅</summary>
		public float ContentWidth { get; set; }

		/// <summary>中身の高さ</summary>
		public float ContentHeight { get; set; }

		/// <summary>横方向のスクロール</summary>
		public ScrollBar ScrollBarH { get; private set; }

		/// <summary>縦方向のスクロール</summary>
		public ScrollBar ScrollBarV { get; private set; }

		/// <summary>タッチの判定だけに使い、タッチではスクロールしない</summary>
		public bool IsTouchSimple { get; set; }

		/// <summary>
		/// タッチ開始
		/// </summary>
		public void SetTouchData(float x, float y)
		{
			mTouchStart = new Vector2(x, y);
			mValueStart = new Vector2(ScrollBarH.Value, ScrollBarV.Value);
		}

		/// <summary>
		/// タッチ移動: 開始位置からの移動分スクロールする
		/// </summary>
		public void SetTouchMoveData(float x, float y)
		{
			if (IsTouchSimple) {
				return;
			}

			// Max is recomputed on every move, so size changes take effect. Content smaller than
			// the view gives 0, which pins Value at 0.
			ScrollBarH.Max = Mathf.Max(0f, ContentWidth - Width);
			ScrollBarV.Max = Mathf.Max(0f, ContentHeight - Height);
			// Dragging left or up increases Value. With a start Value of 20, a touch moving from x
			// 100 to 70 gives 20 + 30 = 50, then clamped to Max.
			ScrollBarH.Value = Mathf.Clamp(mValueStart.x + (mTouchStart.x - x), 0f, ScrollBarH.Max);
			ScrollBarV.Value = Mathf.Clamp(mValueStart.y + (mTouchStart.y - y), 0f, ScrollBarV.Max);
			ApplyToUGUI();
		}

		/// <summary>
		/// タッチ終了
		/// </summary>
		public void SetTouchEndData(float x, float y)
		{
			SetTouchMoveData(x, y);
		}
	}
}

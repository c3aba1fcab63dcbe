using UnityEngine;

namespace LandeLor.Game.Menu
{
	/// <summary>
	/// 共通フッター(画面下のメニュー)の表示順の制御.
	/// </summary>
	public static class CmnFooter
	{
		/// <summary>
		/// 表示物をフッターより手前の表示順に固定する. 兄弟の最前面へ移し、Canvas を持つなら描画順を指定の値にする.
		/// </summary>
		/// <param name="_sortingOrder">描画順</param>
		/// <param name="_target">対象</param>
		public static void SortingOrderedLock(int _sortingOrder, RectTransform _target)
		{
			if (_target == null)
			{
				return;
			}
			_target.SetAsLastSibling();
			Canvas canvas = _target.GetComponent<Canvas>();
			if (canvas != null)
			{
				canvas.sortingOrder = _sortingOrder;
			}
		}
	}
}

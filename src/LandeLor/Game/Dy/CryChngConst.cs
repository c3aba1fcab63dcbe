namespace LandeLor.Game.Dy
{
	/// <summary>
	/// CryChngで使われる定数クラス
	/// </summary>
	public class CryChngConst
	{
		/// <summary>
		/// ドラッグ＆ドロップのエリア
		/// </summary>
		public enum DragDropArea
		{
			Slot = 1,	// スキルスロット
			List = 2,	// クリスタル一覧
			Recycle = 3,
			Remove = 4,	// 除外ボックス
		}

		/// <summary>
		/// ドラッグ＆ドロップのIDを取得
		/// </summary>
		public static int GetDragDropAreaID(DragDropArea area, int index, int dataIndex)
		{
			// 桁数を大きくしておく（0～DragDropArea.count, 0～999, 0～999）
			return (int)area * 1000000 + (int)index * 1000 + dataIndex;
		}

		/// <summary>
		/// ドラッグ＆ドロップの部位を取得
		/// </summary>
		public static DragDropArea GetDragDropArea(int id)
		{
			return (DragDropArea)(id / 1000000);
		}

		/// <summary>
		/// ドラッグ＆ドロップの部位IDを取得
		/// </summary>
		public static int GetDragDropAreaIndex(int id)
		{
			return id % 1000000 / 1000;
		}

		/// <summary>
		/// ドラッグ＆ドロップのデータIDを取得
		/// </summary>
		public static int GetDragDropDataIndex(int id)
		{
			return id % 1000;
		}
	}
}

/*
 * Packs a drag-drop area, an index, a list index and a data index into one int in decimal fields,
 * and splits such an int back apart. For example, Recycle (2) with 3, 4 and 5 gives 200030405,
 * which decodes to 2, 3, 4 and 5.
 */
namespace LandeLor.Game.Dy
{
	public class EqpChngConst
	{
		public enum DragDropArea
		{
			List = 1,
			Recycle,
		}

		/// <summary>
		/// The fields round-trip only when index is 0 to 9999 and listIndex and dataIndex are 0 to
		/// 99.
		/// </summary>
		public static int GetDragDropAreaID(DragDropArea area, int index, int listIndex, int dataIndex)
		{
			return (int)area * 100000000 + index * 10000 + listIndex * 100 + dataIndex;
		}

		public static DragDropArea GetDragDropArea(int id)
		{
			return (DragDropArea)(id / 100000000);
		}

		public static int GetDragDropAreaIndex(int id)
		{
			return (id % 100000000) / 10000;
		}

		public static int GetDragDropListIndex(int id)
		{
			return (id % 10000) / 100;
		}

		public static int GetDragDropDataIndex(int id)
		{
			return id % 100;
		}
	}
}

/*
 * Plain state object for an equipment menu: the menu type, a close flag, a closet character ID, an
 * index and an equipment item.
 */
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Net;

namespace LandeLor.Game.Dy.StudentData
{
	public class EquipMenuData
	{
		/// <summary> メニューのタイプ. </summary>
		public enum Type
		{
			None = 0,
			Equip,
			Closet,
		}

		public Type type;

		public bool isClose = false;

		/// <summary> クローゼットのキャラクターID. </summary>
		public int closetCharaID = -1;

		public int dataIndex;

		public NetOwnEquipData equipData;

		/// <summary>
		/// Restores every field to its initial value, so one instance can be reused between menus.
		/// </summary>
		public void Clear()
		{
			type = Type.None;

			isClose = false;
			closetCharaID = -1;
			dataIndex = 0;
			equipData = null;
		}
	}
}

/*
 * Holds the closet constants: taste animation names and drag-and-drop areas. Helpers pack an area,
 * an index, a list index and a data index into one decimal int ID and read each part back.
 */
using LanbeTix.Gfx;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Closet care change constant.
	/// </summary>
	public class ClthChngConst
	{
		/// <summary>
		/// Same order as CostumeTaste, so (int)taste picks the matching trigger name.
		/// </summary>
		public static readonly ReadOnlyCollection<string> TASTE_ANIM_TRIGGER_NAME = Array.AsReadOnly(new string[]{"Normal", "Fan", "Ashamed", "Hate"});
		
		public enum DragDropArea
		{
			List	= 1,	// リスト
			Character,		// キャラ
			Recycle,		// 回収ボックス
		}
		
		public enum CostumeTaste
		{
			Normal,
			Fan,
			Ashamed,
			Hate,
		}
		
		/// <summary>
		/// Packs the fields as area times 100000000, plus index times 10000, plus listIndex times
		/// 100, plus dataIndex. Decoding works only while dataIndex and listIndex stay within 0 to
		/// 99 and index within 0 to 9999. Example: Character, 3, 5, 7 gives 200030507.
		/// </summary>
		public static int GetDragDropAreaID(DragDropArea area, int index, int listIndex, int dataIndex)
		{
			return ((int)area) * 100000000 + index * 10000 + listIndex * 100 + dataIndex;
		}
		
		public static DragDropArea GetDragDropArea(int id)
		{
			return (DragDropArea)(id / 100000000);
		}
		
		public static int GetDragDropAreaIndex(int id)
		{
			// Example: 200030507 % 100000000 is 30507, and dividing by 10000 gives 3.
			int area = id % 100000000;
			return area / 10000;
		}
		
		public static int GetDragDropListIndex(int id)
		{
			// Example: 200030507 % 10000 is 507, and dividing by 100 gives 5.
			int area = id % 10000;
			return area / 100;
		}
		
		public static int GetDragDropDataIndex(int id)
		{
			return id % 100;
		}
	}
}

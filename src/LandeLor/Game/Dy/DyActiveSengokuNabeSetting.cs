/*
 * Holds tuning data for the nabe event: a table mapping food IDs to items and categories, each
 * character's liked category, and guide, idle and scale values. GetFoodResult decides the outcome,
 * and a liked category wins before Suppon or Poison are checked.
 */
using System;
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class DyActiveSengokuNabeSetting : ScriptableObject {
		public enum FoodType {
			Mount,	// 山
			Sea,	// 海
			Suppon,	// スッポン
			Poison,	// 毒
		}

		public enum Result {
			Like,	// いいね！
			Hate,	// うわっ
			Suppon,	// すっぽんだ
			Poison,	// 毒ざこだ
		}

		[Serializable]
		public class FoodItemTable {
			public int id;	// 2700001 - 2700009
			public DyEventItemManager.eType item;
			public FoodType type;
		}
		public FoodItemTable[] foodItemTable;

		/// <summary>
		/// Indexed directly by character ID.
		/// </summary>
		public FoodType[] charaLikeTable;

		public float guideDisplaySecond = 2f;

		public float noTouchWait = 5.0f;

		public float foodScale = 1.0f;

		public Result GetFoodResult(int chara, int foodID, out DyEventItemManager.eType itemType) {
			FoodItemTable table = null;
			for(int i = 0; i < foodItemTable.Length; ++i) {
				table = foodItemTable[i];
				if(table.id == foodID) {
					break;
				}
			}
			itemType = table.item;

			FoodType type = charaLikeTable[chara];
			// A Suppon food given to a character who likes Suppon returns Like, because this match
			// is tested first.
			if(table.type == type) {
				return Result.Like;
			}
			if(table.type == FoodType.Suppon) {
				// すっぽんだった
				return Result.Suppon;
			}
			if(table.type == FoodType.Poison) {
				// 毒ざこだった
				return Result.Poison;
			}
			return Result.Hate;
		}

		public DyEventItemManager.eType GetItemType(int foodID) {
			FoodItemTable table = null;
			for(int i = 0; i < foodItemTable.Length; ++i) {
				table = foodItemTable[i];
				if(table.id == foodID) {
					return table.item;
				}
			}
			// Returns NONE when no entry has the ID.
			return DyEventItemManager.eType.NONE;
		}
	}
}

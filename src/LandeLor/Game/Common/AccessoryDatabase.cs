/*
 * Loads accessory records and their upgrade records from a packed byte buffer, and answers lookups
 * by id, grade or level. Accessory records go into a list addressed by item index. Upgrade records
 * go into a two-level dictionary keyed by accessory id and then level. AccessoryLvData objects are
 * created on demand and cached per id and level until ClearLvDataCache is called.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>装飾(アクセサリ)のデータベース.</summary>
	public class AccessoryDatabase : ScriptableObject
	{
		/// <summary>
		/// GetDbData treats position 0 as the record whose item index is 1, so records must be
		/// stored in item-index order with no gaps.
		/// </summary>
		public List<DbAccessory> database;

		/// <summary>
		/// Outer key is accessory_id, inner key is level.
		/// </summary>
		public Dictionary<int, Dictionary<int, DbVersionUpAccessory>> versionUpDatabase;

		/// <summary>レベルデータのキャッシュ.</summary>
		private Dictionary<int, Dictionary<int, AccessoryLvData>> m_cacheLvData = new Dictionary<int, Dictionary<int, AccessoryLvData>>();

		/// <summary>データベースの読み込み.</summary>
		public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.database = new List<DbAccessory>();

			// Each Make call advances readPos past one record, and reading stops once the position
			// reaches fileInfo.end; the range offset to end must hold only whole records.
			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbAccessory param = new DbAccessory();
				param.Make(bytes, ref readPos);
				this.database.Add(param);
			}
		}

		/// <summary>強化アップデータの読み込み.</summary>
		public void LoadVersionUpDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.versionUpDatabase = new Dictionary<int, Dictionary<int, DbVersionUpAccessory>>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbVersionUpAccessory param = new DbVersionUpAccessory();
				param.Make(bytes, ref readPos);

				// アイテムIDを作成しておく.
				for (int i = 0; i < param.material_id.Length; ++i)
				{
					// Material ids are rewritten in place to full material item ids, so later
					// readers see item ids rather than the raw values from the file.
					param.material_id[i] = DyConst.GetItemID(DyConst.ItemType.Material, param.material_id[i]);
				}

				Dictionary<int, DbVersionUpAccessory> subDic = null;
				if (!this.versionUpDatabase.TryGetValue(param.accessory_id, out subDic))
				{
					subDic = new Dictionary<int, DbVersionUpAccessory>(1);
					this.versionUpDatabase.Add(param.accessory_id, subDic);
				}
				// Dictionary.Add throws ArgumentException if the data has two records with the
				// same accessory and level.
				subDic.Add(param.lv, param);
			}
		}

		/// <summary>データベースの取得.</summary>
		public DbAccessory GetDbData(int id)
		{
			if (this.database != null)
			{
				// The item id is reduced to its index, then shifted by one. An index of 0, or one
				// past the list, returns null.
				int index = DyConst.GetItemIndex(id) - 1;
				if (0 <= index && index < this.database.Count)
				{
					return this.database[index];
				}
			}

			return null;
		}

		/// <summary>グレードからデータベースの取得.</summary>
		public DbAccessory GetDbDataByGrade(int _gradeGroupID, int _gradeLv)
		{
			if (this.database != null)
			{
				// Linear scan that returns the first record with both a matching grade group and a
				// matching grade level.
				for (int i = 0; i < this.database.Count; i++)
				{
					DbAccessory param = this.database[i];
					if (param.grade_group_id == _gradeGroupID && param.grade_lv == _gradeLv)
					{
						return param;
					}
				}
			}

			return null;
		}

		/// <summary>強化データの取得.</summary>
		public DbVersionUpAccessory GetVersionUpData(int id, int lv)
		{
			if (this.versionUpDatabase == null)
			{
				return null;
			}

			// The key comes from GetItemIndex(id), matching the accessory_id keys written by
			// LoadVersionUpDatabase. A known accessory with an unknown level also returns null.
			int accessoryId = DyConst.GetItemIndex(id);
			Dictionary<int, DbVersionUpAccessory> subDic = null;
			if (this.versionUpDatabase.TryGetValue(accessoryId, out subDic))
			{
				DbVersionUpAccessory param = null;
				subDic.TryGetValue(lv, out param);
				return param;
			}

			return null;
		}

		/// <summary>レベルデータの取得.</summary>
		public AccessoryLvData GetLvData(int id, int lv)
		{
			// An entry is created for any id and level asked for, whether or not data exists, and
			// the same instance is returned on every later call.
			Dictionary<int, AccessoryLvData> lvDataDic = null;
			if (!m_cacheLvData.TryGetValue(id, out lvDataDic))
			{
				lvDataDic = new Dictionary<int, AccessoryLvData>();
				m_cacheLvData.Add(id, lvDataDic);
			}

			AccessoryLvData lvData = null;
			if (!lvDataDic.TryGetValue(lv, out lvData))
			{
				lvData = new AccessoryLvData(id, lv);
				lvDataDic.Add(lv, lvData);
			}

			return lvData;
		}

		/// <summary>レベルデータのキャッシュをクリア.</summary>
		public void ClearLvDataCache()
		{
			// Needed after data that AccessoryLvData depends on changes, since cached instances
			// are never refreshed.
			m_cacheLvData.Clear();
		}
	}
}

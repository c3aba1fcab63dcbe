/*
 * Loads three tables from a packed byte buffer: costume rows, per-level upgrade rows and costume
 * reference rows. Each loader decodes records one after another from the pack entry's offset up to
 * its end. Costume rows sit in a list addressed by item index. A packed owner/body/head key maps
 * back to a costume ID, so FindCostumeData can resolve a row from its parts. Upgrade rows are
 * grouped by costume ID and then by level, and per-level DressLvData objects are built on demand
 * and cached until ClearLvDataCache runs.
 */
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Common
{
	/// <summary>服のデータベース.</summary>
	public class DressDatabase : ScriptableObject
	{
		/// <summary>
		/// Costume rows in file order; GetDbData treats a row's position as its item index minus
		/// one, so rows must appear in that order starting at index 1.
		/// </summary>
		public List<DbCostume> database;

		/// <summary>
		/// Upgrade rows keyed first by costume_id and then by level; their material IDs are already
		/// converted to item IDs at load.
		/// </summary>
		public Dictionary<int, Dictionary<int, DbVersionUpCostume>> versionUpDatabase;
		public Dictionary<int,DbCostumeReference> costumeReferenceDic;
		/// <summary>
		/// Maps MakeCostumeKey(owner, body, head) to costume_id; rebuilt on each LoadDatabase call.
		/// </summary>
		private Dictionary<int, int> mCostumeIdDic;

		/// <summary>データベースの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				// A null pack entry leaves the existing tables as they were, which may still be
				// null.
				return;
			}

			this.database = new List<DbCostume>();
			mCostumeIdDic = new Dictionary<int, int>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbCostume param = new DbCostume();
				// Make decodes one record and advances readPos past it; the loop stops once
				// readPos reaches fileInfo.end.
				param.Make(bytes, ref readPos);
				this.database.Add(param);

				int costumeKey = MakeCostumeKey(param.owner_id, param.bodyAssetId, param.headAssetId);
				// Dictionary.Add throws if two costumes share the same owner/body/head key, so
				// each combination must be unique in the data.
				mCostumeIdDic.Add(costumeKey, param.costume_id);
			}
		}

		/// <summary>強化アップデータの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadVersionUpDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}

			this.versionUpDatabase = new Dictionary<int, Dictionary<int, DbVersionUpCostume>>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbVersionUpCostume param = new DbVersionUpCostume();
				param.Make(bytes, ref readPos);

				// アイテムIDを作成しておく.
				for (int i = 0; i < param.material_id.Length; ++i)
				{
					// Rewrites each raw material number in place as a Material item ID, so callers
					// can use it directly as an item ID.
					param.material_id[i] = DyConst.GetItemID(DyConst.ItemType.Material, param.material_id[i]);
				}

				Dictionary<int, DbVersionUpCostume> subDic = null;
				if (!this.versionUpDatabase.TryGetValue(param.costume_id, out subDic))
				{
					subDic = new Dictionary<int, DbVersionUpCostume>(1);
					this.versionUpDatabase.Add(param.costume_id, subDic);
				}
				// Add throws if one costume has two rows for the same level.
				subDic.Add(param.lv, param);
			}
		}

		/// <summary>制服コンフィグの読み込み.</summary>
		/// <param name="bytes"></param>
		/// <param name="fileInfo"></param>
		public void LoadCostumeReference(byte[] bytes, DbPackFileInfo fileInfo)
		{
			if (fileInfo == null)
			{
				return;
			}
			costumeReferenceDic = new Dictionary<int, DbCostumeReference>();

			int readPos = fileInfo.offset;
			while (readPos < fileInfo.end)
			{
				DbCostumeReference param = new DbCostumeReference();
				param.Make(bytes, ref readPos);
				// A repeated costumeId in the data makes Add throw.
				costumeReferenceDic.Add(param.costumeId, param);
			}
		}

		public DbCostumeReference FindCostumeReference(int costumeId)
		{
			// Requires LoadCostumeReference to have run first; an unknown ID gives null.
			if (!costumeReferenceDic.ContainsKey(costumeId))
			{
				return null;
			}

			DbCostumeReference param = costumeReferenceDic[costumeId];
			return param;
		}

		/// <summary>データベースの取得.</summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public DbCostume GetDbData(int id)
		{
			if (this.database != null)
			{
				// Converts the item ID to a zero-based list position: if GetItemIndex yields 1,
				// the first row is returned, and any position outside the list gives null.
				int index = DyConst.GetItemIndex(id) - 1;
				if (0 <= index && index < this.database.Count)
				{
					return this.database[index];
				}
			}

			return null;
		}

		/// <summary>DBデータの総数を取得.</summary>
		public int GetDbTotalCount()
		{
			return this.database.Count;
		}

		/// <summary>DBのデータをインデックスで取得.</summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public DbCostume GetDbDataFromIndex(int index)
		{
			if (this.database != null)
			{
				if (index < GetDbTotalCount())
				{
					return this.database[index];
				}
			}

			return null;
		}

		/// <summary>データベースの取得.</summary>
		/// <param name="_gradeGroupID"></param>
		/// <param name="_gradeLv"></param>
		/// <returns></returns>
		public DbCostume GetDbDataByGrade(int _gradeGroupID, int _gradeLv)
		{
			if (this.database != null)
			{
				// Linear scan that returns the first row whose grade group and grade level both
				// match, or null when none does.
				for (int i = 0; i < this.database.Count; i++)
				{
					DbCostume param = this.database[i];
					if (param.grade_group_id == _gradeGroupID && param.grade_lv == _gradeLv)
					{
						return param;
					}
				}
			}

			return null;
		}

		/// <summary>キャラクター、ボディ、ヘッドから制服検索用のキーを作成.</summary>
		/// <returns></returns>
		private int MakeCostumeKey(int ownerId, int bodyId, int headId)
		{
			// Packs the owner into bits 26 and up, the head into bits 13 to 25 and the body into
			// bits 0 to 12. Head and body keep only their low 13 bits, so values of 8192 or more
			// collide. Example: owner 2, body 5, head 3 gives 134217728 + 24576 + 5 = 134242309.
			return ((ownerId << 26) | ((headId & 0x1FFF) << 13) | (bodyId & 0x1FFF));
		}

		public DbCostume FindCostumeData(int chara, int body, int head)
		{
			int costumeKey = MakeCostumeKey(chara, body, head);
			if (mCostumeIdDic.ContainsKey(costumeKey))
			{
				int costumeId = mCostumeIdDic[costumeKey];
				// The stored costume_id goes through GetDbData's item-index conversion, so it must
				// be in the form GetDbData accepts.
				return this.GetDbData(costumeId);
			}
			return null;
		}

		/// <summary>制服強化データの取得.</summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public DbVersionUpCostume GetVersionUpData(int id, int lv)
		{
			// Upgrade rows are keyed by the converted item index of id, without the minus one that
			// GetDbData applies; a missing costume or level gives null.
			int costumeId = DyConst.GetItemIndex(id);
			Dictionary<int, DbVersionUpCostume> subDic = null;
			if (versionUpDatabase.TryGetValue(costumeId, out subDic))
			{
				DbVersionUpCostume param = null;
				subDic.TryGetValue(lv, out param);
				return param;
			}

			return null;
		}

		/// <summary>レベルデータのキャッシュ.</summary>
		private Dictionary<int, Dictionary<int, DressLvData>> m_cacheLvData = new Dictionary<int, Dictionary<int, DressLvData>>();

		/// <summary>レベルデータの取得.</summary>
		/// <param name="id"></param>
		/// <param name="lv"></param>
		/// <returns></returns>
		public DressLvData GetLvData(int id, int lv)
		{
			Dictionary<int, DressLvData> lvDataDic = null;
			// Builds the per-id and per-level caches lazily, so repeated calls with the same id
			// and lv return the same DressLvData instance until the cache is cleared.
			if (!m_cacheLvData.TryGetValue(id, out lvDataDic))
			{
				lvDataDic = new Dictionary<int, DressLvData>();
				m_cacheLvData.Add(id, lvDataDic);
			}

			DressLvData lvData = null;
			if (!lvDataDic.TryGetValue(lv, out lvData))
			{
				lvData = new DressLvData(id, lv);
				lvDataDic.Add(lv, lvData);
			}

			return lvData;
		}

		/// <summary>レベルデータのキャッシュをクリア.</summary>
		public void ClearLvDataCache()
		{
			// After clearing, later GetLvData calls construct fresh DressLvData objects.
			m_cacheLvData.Clear();
		}


		/// <summary>指定idは水着か？.</summary>
		/// <param name="id"></param>
		/// <returns>true : 水着である false : 水着ではない</returns>
		public bool IsSwimmingWear(int id)
		{
			DbCostume costumeData = this.GetDbData(id);
			if (costumeData != null)
			{
				// Only body asset IDs 10 and 11 count; an id with no costume row gives false.
				if ((costumeData.bodyAssetId == 10) | (costumeData.bodyAssetId == 11))
				{
					return true;
				}
			}

			return false;
		}
	}
}
